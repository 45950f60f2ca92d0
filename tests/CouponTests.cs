/*
 * Drives the coupon list, its detail page, QR redemption and staff-confirmed use from start to
 * finish through a TestWorld. Results are read from the world's screen transcript as lines such as
 * "[text name] value", "[dialog] title" and "[fsm machine] state". Each test gets its own world
 * and temporary directory. Dispose clears the camera image variable before disposing the world,
 * because that variable is process-wide and would otherwise leak into later tests. Several tests
 * record the transcript's length and search only the text after it, so output from earlier steps
 * cannot satisfy an assertion meant for a later one.
 */
using System;
using System.IO;
using System.Net.Http;
using Main;
using Main.DataSource;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CouponTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();
        /// <summary>
        /// A fresh temporary directory per test instance, so the QR image one test writes is never
        /// the file another test's camera reads.
        /// </summary>
        readonly string _dir = Directory.CreateTempSubdirectory("qr").FullName;

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WEBCAM_IMAGE", null);
            _w.Dispose();
        }

        /// <summary>The camera's frames come from the server's QR code PNG for that coupon code (env WEBCAM_IMAGE).</summary>
        void CameraShows(string code)
        {
            using var client = new HttpClient();
            var path = Path.Combine(_dir, "qr.png");
            // The PNG is fetched synchronously through .Result, so the file is complete on disk
            // before the variable pointing at it is set.
            File.WriteAllBytes(path, client.GetByteArrayAsync("http://127.0.0.1:8765/qr.png?code=" + code).Result);
            Environment.SetEnvironmentVariable("WEBCAM_IMAGE", path);
        }

        void OpenList()
        {
            _w.TitleIdle();
            _w.Do("click couponbutton");
            // Waits for the first coupon's title, which appears only after the list has been
            // fetched and rendered; every caller relies on the list being loaded when this
            // returns.
            Assert.True(_w.Until("[text titleText] デザート10%オフ"));
        }

        [Fact]
        public void ListShowsTheCouponsAndItsInfoAndClosesBackToTheTitle()
        {
            OpenList();
            Assert.Contains("[text titleText] ドリンク1杯無料", _w.Screen);
            Assert.Contains("[text expirationDateText] ~有効期限", _w.Screen);
            _w.Do("click howTo");
            Assert.Contains("[text headerTitle] クーポン利用方法", _w.Screen);
            _w.Do("click infoClose");
            _w.Do("wait 0.1");
            // The short wait lets the closing info view be destroyed before GameObject.Find checks
            // that its text object is gone.
            Assert.Null(GameObject.Find("infoText"));
            // Only Idle lines logged after this mark count; an Idle entry written when the title
            // was first reached would otherwise pass at once.
            var mark = _w.Screen.Length;
            _w.Do("click couponTop");
            Assert.True(_w.Until(() => _w.Screen.Substring(mark).Contains("[fsm Root] Idle")));
            _w.Do("wait 0.1");
            Assert.Null(GameObject.Find("CouponView(Clone)"));
        }

        [Fact]
        public void TheStageHeadersCouponButtonOpensTheListAndClosingReturnsToTheTalk()
        {
            _w.EnterStage();
            _w.Click("couponButton");
            _w.Wait("[text titleText] ドリンク1杯無料");
            // The coupon image loads asynchronously, so the test waits for a non-null sprite
            // before closing, which makes the view finish loading first.
            Assert.True(_w.Until(() => GameObject.Find("couponImage").GetComponent<UnityEngine.UI.Image>().sprite != null));
            var mark = _w.Screen.Length;
            _w.Do("click couponTop");
            // Closed from the stage, the view hands control back to the StageScene machine's Talk
            // state rather than the title's Root Idle.
            Assert.Contains("[fsm StageScene] Talk", _w.Screen.Substring(mark));
        }

        [Fact]
        public void QrRedeemMakesTheCouponUsableAndAsksTheMemberQuestion()
        {
            CameraShows("COUPON-1");
            OpenList();
            _w.Do("click couponItem 1");
            Assert.True(_w.Until("[text termsText] 1回限り有効です。"));
            _w.Do("click qrButton");
            Assert.True(_w.Until("[dialog] 読み取り成功！"));
            // The logged request body carries the selected coupon's id 1 together with the code
            // the camera read, COUPON-1.
            Assert.Contains("\"data\":{\"couponId\":1,\"qr\":\"COUPON-1\"}", _w.Screen);
            Assert.Contains("[text useButton] 使用する", _w.Screen);
            _w.Do("ok");
            Assert.True(_w.Until("[dialog] “まねきねこ会員“ですか？"));
            _w.Do("ok");
            // Answering OK to the member question stores 1 in MemberStore.
            Assert.Equal(1, new MemberStore().Load());
        }

        [Fact]
        public void AWrongQrShowsTheErrorWithRetryAndCancel()
        {
            CameraShows("WRONG");
            OpenList();
            _w.Do("click couponItem 1");
            _w.Do("click qrButton");
            Assert.True(_w.Until("[dialog] 読み取りエラー"));
            _w.Do("ok");
            // Splitting on the dialog title gives three parts only when it appears twice, so
            // pressing OK retried the scan and the same wrong code failed again.
            Assert.True(_w.Until(() => _w.Screen.Split("[dialog] 読み取りエラー").Length == 3));
            _w.Do("cancel");
            // Cancel closes the reader, and the one-second wait lets its clone be destroyed before
            // the check; pressing the button afterwards must open a new reader.
            _w.Do("wait 1");
            Assert.Null(GameObject.Find("qrReader(Clone)"));
            _w.Do("click qrButton");
            Assert.True(_w.Until(() => GameObject.Find("qrReader(Clone)") != null));
        }

        [Fact]
        public void UseAfterTheStaffConfirmMarksItUsedAndTheListDropsIt()
        {
            OpenList();
            _w.Do("click couponItem 2");
            _w.Do("click useButton");
            Assert.True(_w.Until("[dialog] 使用済みにします(店内スタッフ操作用)"));
            _w.Do("ok");
            Assert.True(_w.Until("[text alertText] 使用済み"));
            // Only the refetched list counts: it must still show the drink coupon and must drop
            // the dessert coupon (item 2) that was just used.
            var before = _w.Screen.Length;
            _w.Do("click couponList");
            Assert.True(_w.Until(() => _w.Screen.Substring(before).Contains("[text titleText] ドリンク1杯無料")));
            Assert.DoesNotContain("[text titleText] デザート10%オフ", _w.Screen.Substring(before));
        }

        [Fact]
        public void AFailedUseShowsTheErrorAndLetsTheButtonBePressedAgain()
        {
            OpenList();
            _w.Do("click couponItem 2");
            // Meanwhile the coupon is used elsewhere, so the server refuses this use.
            var body = "{\"userToken\":\"" + App.instance.user.userToken + "\",\"data\":{\"couponId\":2}}";
            // Uses the app's own user token so the server records coupon 2 as used for this user;
            // EnsureSuccessStatusCode stops the test early if this setup call is refused.
            new HttpClient().PostAsync("http://127.0.0.1:8765/api/coupon_use", new StringContent(body)).Result.EnsureSuccessStatusCode();
            _w.Do("click useButton");
            _w.Do("ok");
            Assert.True(_w.Until("[dialog] クーポンエラー"));
            _w.Do("ok");
            var before = _w.Screen.Length;
            _w.Do("click useButton");
            // A second press reaches the staff confirmation again, showing the error left the use
            // button enabled.
            Assert.Contains("[dialog] 使用済みにします", _w.Screen.Substring(before));
        }

        [Fact]
        public void TheEmptyMessageFollowsARefetchThatLeavesNoVisibleCoupon()
        {
            OpenList();
            var list = UnityEngine.Object.FindObjectOfType<UICouponListBox>();
            // A USED coupon with an empty master; rebuilding the list from only this entry leaves
            // nothing visible, which must bring up the empty-list alert text.
            var used = new CouponModel { state = (int)CouponModel.StateType.USED, coupon = new CouponModel.Master() };
            list.ClearData().UpdateData(new[] { used });
            Assert.Contains("[text alertText] ご利用いただけるクーポンはありません", _w.Screen);
        }
    }
}
