/*
 * Decides whether the asset bundle needs downloading and asks the user first when it does. With no
 * asset data the state just finishes. Otherwise it compares the server asset version with the
 * locally saved one. A match sends DOWNLOAD straight away. A mismatch shows a confirmation dialog,
 * built on the next frame, whose OK and Cancel buttons send DOWNLOAD and NOT_DOWNLOAD. The dialog
 * states the size in megabytes, derived from the byte count.
 */
using mg;
using fentedor.Dialog;
using UnityEngine;
using Main.DataSource;
using UniRx;
using HutongGames.PlayMaker;

namespace Main.PlayMaker
{
    public class DownloadAlertStateAction : FsmStateAction
    {
        public override void OnEnter()
        {
            AssetModel assetModel = App.instance.user.asset;
            if (assetModel == null) {
                Finish();
            } else {
                Debug.Log("[LOG]STICKER URL : " + assetModel.assetUrl);
                Debug.Log("[LOG]STICKER VERSION : " + assetModel.version);
                Debug.Log("[LOG]STICKER SIZE : " + assetModel.size);
                
                int loginApiAssetVersion = assetModel.version;
                int localSaveAssetVersion = new DownloadStore().Load();
                // Converts bytes to megabytes by dividing by 1024 twice: 2621440 bytes gives 2.5,
                // labelled "2.5".
                var sizeMB = assetModel.size / 1024F / 1024F;
                // InvariantCulture writes a period as the decimal separator, so the split below
                // looks for a period rather than a culture's comma.
                var sizeMBText = sizeMB.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var sizeMBLabel = "";
                // Truncates, not rounds, to at most three decimals: 1.23456 gives "1.234", and 5
                // gives "5.0", with a decimal point whatever the culture.
                if(sizeMBText.Contains(".")){
                    var splitData = sizeMBText.Split('.');
                    sizeMBLabel = splitData[0] + "." + splitData[1].Substring(0, System.Math.Min(3, splitData[1].Length));
                }
                else
                {
                    sizeMBLabel = sizeMBText + ".0";
                }

                Debug.Log("[LOG]STICKER SIZE STRING : " + sizeMBLabel); 

                Debug.Log($"Login API Asset Version / Local Save Asset Version :{loginApiAssetVersion} / {localSaveAssetVersion}");
                Debug.Log($"File Size : {sizeMB}");
                if (loginApiAssetVersion != localSaveAssetVersion)
                {
                    // アセットのバージョンが異なった時はダウンロード画面へ遷移
                    Observable.NextFrame()
                    .Subscribe(_ =>
                    {
                        // The dialog leaves the state unfinished, and only its button events move
                        // the state machine on.
                        AlertDialog.Builder()
                                .Title("コンテンツダウンロード")
                                .Message($"コンテンツのダウンロードを行います。\nダウンロードサイズ{sizeMBLabel}MB\nWifi環境を推奨いたします。")
                                .Positive(() =>
                                {
                                    Fsm.Event("DOWNLOAD");
                                }, "OK")
                                .Negative(() =>
                               {
                                   Fsm.Event("NOT_DOWNLOAD");
                               }, "Cancel")
                                .Build();
                    });
                }
                else
                {
                    Fsm.Event("DOWNLOAD");
                }
            }
        }
    }
}
