/*
 * Downloads the user's asset bundle for a PlayMaker state and hands it to the shared bundle model.
 * On entry it compares the server asset version with the locally saved one. Equal versions refresh
 * the cached bundle's usage, and different versions wipe the whole cache first. A coroutine then
 * requests the bundle, passing the asset's code and a CRC of 0. A 2xx response stores the bundle,
 * saves the version locally and records it on the app. The state finishes whether or not the
 * request succeeded.
 */
using UnityEngine.Networking;
using System.Collections;
using Main.DataSource;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Main.DataSource
{
    public class DownloadAssetBundleStateAction : FsmStateAction
    {
        protected AssetModel _asset;
        protected long _resCode;
      
        public override void OnEnter()
        {
            _asset = App.instance.user.asset;
          
            //バージョンが同じ場合はキャッシュのバージョン管理を有効にする
            //　同じ場合はアップデートチェックが走らない
            int version = _asset.version;
            int localSaveAssetVersion = new DownloadStore().Load();
            if (version == localSaveAssetVersion)
            {
                Debug.Log("[LOG] DEADLINE EXTENDED");
                Caching.MarkAsUsed(_asset.assetUrl, Hash128.Parse(version.ToString()));
            }
            else
            {
                Debug.Log("[LOG] CACHE CLEAR");
                // With the cache cleared, the request that follows cannot be served from an older
                // cached copy.
                Caching.ClearCache();
            }

            StartCoroutine(GetAssetBundle());
        }

        private IEnumerator GetAssetBundle()
        {
            using (var content = UnityWebRequestAssetBundle.GetAssetBundle(_asset.assetUrl, _asset.code(), 0))
            {
                yield return content.SendWebRequest();

                _resCode = content.responseCode;
                // 正常系 200
                if (_resCode >= 200 && _resCode < 300)
                {
                    // Only a 2xx response stores the bundle and saves the downloaded version.
                    AssetBundleModel.instance.assetBundle = DownloadHandlerAssetBundle.GetContent(content);
                    new DownloadStore().Save(_asset.version);
                    App.instance.download = _asset.version;
                    Finish();
                    yield break;
                }

                // 異常系
                Finish();
            }
        }
    } // DownloadAssetBundleStateAction
} // Main.DataSource
