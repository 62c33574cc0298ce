/*
 * Caches loaded bundles per scene name in a two-level dictionary, keyed by the lowercased bundle
 * name. LoadAssetBundlePack must run as a coroutine and finish before LoadAsset is called for that
 * bundle. LoadAsset then either keeps the bundle or unloads and forgets it. Instance is the last
 * component to wake. Destroying it unloads every cached bundle but keeps assets already taken from
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mx.Res
{
    /// <summary>
    /// AssetBundle 管理：从本地模型目录加载包（包名与资源名按 Unity 打包规则小写），按场景保存已加载的包。
    /// </summary>
    public class AssetBundleMgr : MonoBehaviour
    {
        public static AssetBundleMgr Instance { get; private set; }

        private Dictionary<string, Dictionary<string, AssetBundle>> sceneBundles = new Dictionary<string, Dictionary<string, AssetBundle>>();

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            foreach (Dictionary<string, AssetBundle> bundles in sceneBundles.Values)
            {
                foreach (AssetBundle bundle in bundles.Values)
                {
                    // false frees only the bundle data and keeps assets already loaded from it.
                    bundle.Unload(false);
                }
            }
            sceneBundles.Clear();
        }

        /// <summary>
        /// 加载场景的一个包，完成后回调
        /// </summary>
        public IEnumerator LoadAssetBundlePack(string sceneName, string abName, DelLoadComplete delLoadComplete)
        {
            // For example, "Tiger" is looked up as LocalModelsPath()/tiger and cached under
            // "tiger".
            string key = abName.ToLower();
            Dictionary<string, AssetBundle> bundles;
            if (!sceneBundles.TryGetValue(sceneName, out bundles))
            {
                bundles = new Dictionary<string, AssetBundle>();
                sceneBundles.Add(sceneName, bundles);
            }

            string error = null;
            // A bundle already cached for this scene is not loaded again, and the callback gets a
            // null error in the same frame.
            if (!bundles.ContainsKey(key))
            {
                UserModel userModel = FenraTo.Data.ModelMgr.Instance.GetModel<UserModel>();
                AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(userModel.LocalModelsPath() + "/" + key);
                yield return request;
                // A failed load stores nothing, so a later call tries the file again.
                if (request.assetBundle == null)
                {
                    error = GetType() + "/LoadAssetBundlePack/加载失败！abName:" + abName;
                    Debug.LogError(error);
                }
                else
                {
                    bundles.Add(key, request.assetBundle);
                }
            }

            if (delLoadComplete != null)
            {
                // The callback gets the abName as passed in, not the lowercased key.
                delLoadComplete(error, abName);
            }
        }

        /// <summary>
        /// 从已加载的包里取资源；不缓存时取完即卸载包（已取出的资源保留）
        /// </summary>
        public Object LoadAsset(string sceneName, string abName, string assetName, bool isCache)
        {
            string key = abName.ToLower();
            Dictionary<string, AssetBundle> bundles;
            AssetBundle bundle;
            if (!sceneBundles.TryGetValue(sceneName, out bundles) || !bundles.TryGetValue(key, out bundle))
            {
                Debug.LogError(GetType() + "/LoadAsset/包未加载！abName:" + abName);
                return null;
            }

            // The asset name is lowercased as well. LoadAsset returns null when no asset matches.
            Object asset = bundle.LoadAsset(assetName.ToLower());
            if (!isCache)
            {
                // Once removed, the bundle must be loaded again before another LoadAsset on it
                // works.
                bundle.Unload(false);
                bundles.Remove(key);
            }
            return asset;
        }
    }
}
