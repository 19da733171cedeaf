using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DurakAssetBundle
{
    /// <summary>
    /// Loads each asset bundle once by URL, keeps it with its AssetBundleInfo and answers requests
    /// for named assets in it.
    /// </summary>
    public class DurakAssetBundleManager
    {
        private static DurakAssetBundleManager instance;
        private readonly Dictionary<string, AssetBundleInfo> infos = new Dictionary<string, AssetBundleInfo>();
        private readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        public static DurakAssetBundleManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DurakAssetBundleManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Answers with the named assets once the bundle is loaded: at once when it is kept,
        /// otherwise after the load, which starts with the first request of the URL.
        /// </summary>
        public void GetFromAssetBundle<T>(string bundleUrl, string[] names, Action<AssetBundleResponseDictionary<T>> onLoaded)
            where T : UnityEngine.Object
        {
            QueueCoroutineManager.Instance.RunNow(Answer(bundleUrl, names, onLoaded));
        }

        private IEnumerator Answer<T>(string url, string[] names, Action<AssetBundleResponseDictionary<T>> onLoaded)
            where T : UnityEngine.Object
        {
            if (!infos.ContainsKey(url))
            {
                AssetBundleInfo info = new AssetBundleInfo { url = url, rawUrl = url, type = typeof(T).Name };
                infos[url] = info;
                WWW www = WWW.LoadFromCacheOrDownload(info.url, (int)info.version);
                yield return www;
                bundles[url] = www.assetBundle;
            }
            while (!bundles.ContainsKey(url))
            {
                yield return null;
            }
            Dictionary<string, T> assets = new Dictionary<string, T>();
            foreach (string name in names)
            {
                assets[name] = bundles[url].LoadAsset<T>(name);
            }
            onLoaded(new AssetBundleResponseDictionary<T> { url = url, objectName = names, response = assets });
        }
    }
}
