using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Main;
using Main.DataSource;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Ways into the overlays as a user goes: the title idle box, or the stage of a user who chose an agent.</summary>
    static class OverlayFlow
    {
        public static void TitleIdle(TestWorld w)
        {
            w.Load("TitleScene");
            Click(w, "agreeButton");
            Click(w, "skipButton");
            Expect(w, "[dialog] コンテンツダウンロード");
            w.Do("cancel");
            Expect(w, "[fsm Root] Idle");
        }

        /// <summary>A user who agreed, chose a01 and saw the talk tips starts the stage.</summary>
        public static void Stage(TestWorld w)
        {
            var user = App.instance.user;
            user.terms = 1;
            user.mainAgentId = "a01";
            new UserStore().Save(user);
            App.instance.option.tutorialOptions.talkViewTips = 1;
            new OptionsStore().Save(App.instance.option);
            w.Load("StageScene");
            Expect(w, "[fsm StageScene] Talk");
        }

        /// <summary>Clicks the object once it is on the screen (and its Start has run).</summary>
        public static void Click(TestWorld w, string name)
        {
            Assert.True(w.Until(() => GameObject.Find(name) != null || GameObject.Find(name + "(Clone)") != null), "no " + name + ":\n" + w.Screen);
            w.Do("wait 0.1");
            w.Do("click " + name);
        }

        public static void Expect(TestWorld w, string text) => Assert.True(w.Until(text), "no \"" + text + "\" on the screen:\n" + w.Screen);

        /// <summary>The camera's frames come from the server's QR code PNG for that coupon code (env WEBCAM_IMAGE).</summary>
        public static void Camera(string dir, string code)
        {
            using var client = new System.Net.Http.HttpClient();
            var path = Path.Combine(dir, "qr.png");
            File.WriteAllBytes(path, client.GetByteArrayAsync("http://127.0.0.1:8765/qr.png?code=" + code).Result);
            Environment.SetEnvironmentVariable("WEBCAM_IMAGE", path);
        }
    }

    public class CouponTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();
        readonly string _dir = Directory.CreateTempSubdirectory("qr").FullName;

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WEBCAM_IMAGE", null);
            _w.Dispose();
        }

        void OpenList()
        {
            OverlayFlow.TitleIdle(_w);
            _w.Do("click couponbutton");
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
            Assert.Null(GameObject.Find("infoText"));
            var mark = _w.Screen.Length;
            _w.Do("click couponTop");
            Assert.True(_w.Until(() => _w.Screen.Substring(mark).Contains("[fsm Root] Idle")));
            _w.Do("wait 0.1");
            Assert.Null(GameObject.Find("CouponView(Clone)"));
        }

        [Fact]
        public void TheStageHeadersCouponButtonOpensTheListAndClosingReturnsToTheTalk()
        {
            OverlayFlow.Stage(_w);
            OverlayFlow.Click(_w, "couponButton");
            OverlayFlow.Expect(_w, "[text titleText] ドリンク1杯無料");
            Assert.True(_w.Until(() => GameObject.Find("couponImage").GetComponent<UnityEngine.UI.Image>().sprite != null));
            var mark = _w.Screen.Length;
            _w.Do("click couponTop");
            Assert.Contains("[fsm StageScene] Talk", _w.Screen.Substring(mark));
        }

        [Fact]
        public void QrRedeemMakesTheCouponUsableAndAsksTheMemberQuestion()
        {
            OverlayFlow.Camera(_dir, "COUPON-1");
            OpenList();
            _w.Do("click couponItem 1");
            Assert.True(_w.Until("[text termsText] 1回限り有効です。"));
            _w.Do("click qrButton");
            Assert.True(_w.Until("[dialog] 読み取り成功！"));
            Assert.Contains("\"data\":{\"couponId\":1,\"qr\":\"COUPON-1\"}", _w.Screen);
            Assert.Contains("[text useButton] 使用する", _w.Screen);
            _w.Do("ok");
            Assert.True(_w.Until("[dialog] “まねきねこ会員“ですか？"));
            _w.Do("ok");
            Assert.Equal(1, new MemberStore().Load());
        }

        [Fact]
        public void AWrongQrShowsTheErrorWithRetryAndCancel()
        {
            OverlayFlow.Camera(_dir, "WRONG");
            OpenList();
            _w.Do("click couponItem 1");
            _w.Do("click qrButton");
            Assert.True(_w.Until("[dialog] 読み取りエラー"));
            _w.Do("ok");
            Assert.True(_w.Until(() => _w.Screen.Split("[dialog] 読み取りエラー").Length == 3));
            _w.Do("cancel");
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
            new HttpClient().PostAsync("http://127.0.0.1:8765/api/coupon_use", new StringContent(body)).Result.EnsureSuccessStatusCode();
            _w.Do("click useButton");
            _w.Do("ok");
            Assert.True(_w.Until("[dialog] クーポンエラー"));
            _w.Do("ok");
            var before = _w.Screen.Length;
            _w.Do("click useButton");
            Assert.Contains("[dialog] 使用済みにします", _w.Screen.Substring(before));
        }

        [Fact]
        public void TheEmptyMessageFollowsARefetchThatLeavesNoVisibleCoupon()
        {
            OpenList();
            var list = UnityEngine.Object.FindObjectOfType<UICouponListBox>();
            var used = new CouponModel { state = (int)CouponModel.StateType.USED, coupon = new CouponModel.Master() };
            list.ClearData().UpdateData(new[] { used });
            Assert.Contains("[text alertText] ご利用いただけるクーポンはありません", _w.Screen);
        }

        [Fact]
        public void RedeemSendsTheTextAfterTheFirstEqualsAndCouponsMoveReadableUsableUsed()
        {
            CouponModel[] coupons = null;
            new LoginUseCase().Execute().Subscribe(_ => new GetCouponUseCase().Execute(false).Subscribe(ls => coupons = ls));
            Assert.True(_w.Until(() => coupons != null));
            Assert.Equal(new[] { true, true }, coupons.Select(c => c.visible));
            Assert.Equal(2, App.instance.user.couponCount.numUnreadCoupons);
            var coupon = coupons[0];
            Assert.Equal(CouponModel.StateType.READABLE, coupon.stateType);
            new SendCouponQRUseCase().Execute(coupon, "http://127.0.0.1:8765/qr?code=COUPON-1").Subscribe();
            Assert.True(_w.Until(() => coupon.stateType == CouponModel.StateType.USABLE));
            new UseCouponUseCase().Execute(coupon).Subscribe();
            Assert.True(_w.Until(() => coupon.stateType == CouponModel.StateType.USED));
            Assert.False(coupon.visible);
            Assert.False(coupon.unread);
        }
    }
}
