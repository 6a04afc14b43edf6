/*
 * Gives static access to asset bundles stored in per-type folders under the persistent data path,
 * and runs bundle updates. Each public static call goes through Instance, which creates a hidden
 * GameObject carrying this component on first use and keeps it across scene loads. Its Awake adds
 * the updater component and builds one bundle cache per AssetBundleType. Loaded bundles are cached
 * by type and name in mAssetBundles, and atlases in mAtlasDic. Every update, forced replace or
 * cache clear first unloads all bundles with Unload(true) and destroys the atlas copies, so assets
 * loaded from those bundles are unloaded as well.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// 资源管理
    /// </summary>
    public sealed class AssetsBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Quantity is a count, not a bundle type. Awake builds a cache for each value below it, so
        /// a new type must be placed before Quantity and needs its own folder case in LoadBundle.
        /// </summary>
        public enum AssetBundleType
        {
            // 模型
            Model = 0,
            // 场景
            Scene,
            // UI
            UI,
            // 总数
            Quantity,
        };

        /// <summary>
        /// Added in Awake. The three update methods hand their work to it.
        /// </summary>
        private AssetsBundleUpdater mAssetsBundleUpdater;
        /// <summary>
        /// One name-to-bundle cache per type, created in Awake. LoadBundle indexes it directly by
        /// type, so it depends on Awake having run.
        /// </summary>
        private Dictionary<AssetBundleType, Dictionary<string, AssetBundle>> mAssetBundles = new Dictionary<AssetBundleType, Dictionary<string, AssetBundle>>();
        /// <summary>
        /// Maps an atlas name to the UIAtlas on an instantiated copy that is kept alive.
        /// UnloadBundles destroys those copies.
        /// </summary>
        private Dictionary<string, UIAtlas> mAtlasDic = new Dictionary<string, UIAtlas>();

        private static AssetsBundleManager sInstance = null;
        /// <summary>
        /// Components are created with AddComponent, as Instance does, not with new.
        /// </summary>
        private AssetsBundleManager() { }
        private static AssetsBundleManager Instance
        {
            get
            {
                // Created on first use. AddComponent runs Awake at once, so the caches and the
                // updater already exist when the getter returns. OnDestroy resets sInstance, so a
                // later call builds a fresh object.
                if (sInstance == null)
                {
                    sInstance = new GameObject().AddComponent<AssetsBundleManager>();
                }
                return sInstance;
            }
        }


        /// <summary>
        /// 清空缓存
        /// </summary>
        public static void ClearCache()
        {
            Instance._ClearCache();
        }

        /// <summary>
        /// 卸载资源（不会卸载场景）
        /// </summary>
        public static void UnloadAllBundles()
        {
            Instance.UnloadBundles();
        }

        /// <summary>
        /// 执行资源更新
        /// </summary>
        /// <param name="processCallback">执行结果返回回调</param>
        /// <param name="predownloadCallback">预下载回调</param>
        /// <param name="onFinishCallback">下载完毕回调</param>
        public static void UpdateBundleFromStreamingAssets(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback)
        {
            Instance._UpdateBundleFromStreamingAssets(processCallback, predownloadCallback, onFinishCallback);
        }

        /// <summary>
        /// 执行资源更新
        /// </summary>
        /// <param name="processCallback">执行结果返回回调</param>
        /// <param name="predownloadCallback">预下载回调</param>
        /// <param name="onFinishCallback">下载完毕回调</param>
        /// <param name="onDownloadProgressCallback">下载进度回调</param>
        /// <param name="ipAddress">资源服务器地址，格式：http://127.0.0.1/优先使用该地址，如果为空会使用AssetsBundlePathSetting.HTTPSERVER_ADDRESS配置好的地址进行更新</param>
        public static void UpdateBundleFromWebService(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback, string ipAddress = "")
        {
            // The private method takes ipAddress third, before the finish callback.
            Instance._UpdateBundleFromWebService(processCallback, predownloadCallback, ipAddress, onFinishCallback, onDownloadProgressCallback);
        }

        /// <summary>
        /// 强制从缓存目录更新
        /// 这将会从缓存目录复制资源到localDownloadPath，形成一个热修复，务必确保缓存目录资源版本更高
        /// </summary>
        public static void ForceReplaceBundleFromStreamingAssets()
        {
            Instance._ForceReplaceBundleFromStreamingAssets();
        }

        /// <summary>
        /// 载入场景
        /// </summary>
        /// <param name="sceneBundleName">场景名字（AssetsBundle包名字）</param>
        /// <returns>是否成功进入场景</returns>
        public static bool LoadScene(string sceneBundleName)
        {
            return Instance._LoadScene(sceneBundleName);
        }

        /// <summary>
        /// 载入Model
        /// </summary>
        /// <param name="modelBundleName">Model名字（AssetsBundle包名字）</param>
        /// <param name="objectName">物体名字</param>
        /// <returns>如果载入失败则为null</returns>
        public static GameObject LoadModel(string modelBundleName, string objectName)
        {
            return Instance._LoadModel(modelBundleName, objectName);
        }

        public static UIAtlas LoadUIAtlas(string atlasName)
        {
            return Instance._LoadUIAtlas(atlasName);
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        private void _ClearCache()
        {
            UnloadBundles();
            // Reading AssetsBundleRootPath creates the folder if it is missing, so the recursive
            // delete always has a target. Later reads of the path properties recreate the folders.
            System.IO.Directory.Delete(AssetsBundlePathSetting.AssetsBundleRootPath, true);
        }

        /// <summary>
        /// 执行资源更新
        /// </summary>
        /// <param name="processCallback">结果回调</param>
        /// <param name="predownloadCallback">预下载回调</param>
        /// <param name="onFinishCallback">下载完毕回调</param>
        private void _UpdateBundleFromStreamingAssets(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback)
        {
            // Cached bundles are dropped before the updater runs, so later loads read the files
            // from disk again instead of returning the old cached bundles.
            UnloadBundles();
            mAssetsBundleUpdater.UpdateBundleFromStreamingAssets(processCallback, predownloadCallback, onFinishCallback);
        }

        /// <summary>
        /// 执行资源更新
        /// </summary>
        /// <param name="processCallback">执行结果返回回调</param>
        /// <param name="predownloadCallback">预下载回调</param>
        /// <param name="onFinishCallback">下载完毕回调</param>
        /// <param name="onDownloadProgressCallback">下载进度回调</param>
        /// <param name="ipAddress">资源服务器地址，格式：http://127.0.0.1/优先使用该地址，如果为空会使用AssetsBundlePathSetting.HTTPSERVER_ADDRESS配置好的地址进行更新</param>
        private void _UpdateBundleFromWebService(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, string ipAddress, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback)
        {
            UnloadBundles();
            mAssetsBundleUpdater.UpdateBundleFromWebService(ipAddress, processCallback, predownloadCallback, onFinishCallback, onDownloadProgressCallback);
        }

        /// <summary>
        /// 强制从缓存目录更新
        /// 这将会从缓存目录复制资源到localDownloadPath，形成一个热修复，务保缓存目录资源版本更高
        /// </summary>
        private void _ForceReplaceBundleFromStreamingAssets()
        {
            UnloadBundles();
            mAssetsBundleUpdater.ForceReplaceBundleFromStreamingAssets();
        }

        /// <summary>
        /// 载入场景
        /// </summary>
        /// <param name="bundleName">场景名字（AssetsBundle包名字）</param>
        /// <returns>是否成功进入场景</returns>
        private bool _LoadScene(string bundleName)
        {
            // Only loads the bundle. It returns true when the file exists and loads, and it never
            // switches the scene itself.
            return LoadBundle(AssetBundleType.Scene, bundleName) != null;
        }

        /// <summary>
        /// 载入Model
        /// </summary>
        /// <param name="bundleName">Model名字（AssetsBundle包名字）</param>
        /// <param name="objectName">物体名字</param>
        /// <returns>如果载入失败则为null</returns>
        private GameObject _LoadModel(string bundleName, string objectName)
        {
            AssetBundle ab = LoadBundle(AssetBundleType.Model, bundleName);
            if (ab)
            {
                // Looks up objectName as a GameObject. Each call instantiates a new copy, while
                // the bundle itself stays cached.
                Object obj = ab.LoadAsset(objectName, typeof(GameObject));
                if (obj != null)
                {
                    return (GameObject)Instantiate(obj);
                }
            }
            return null;
        }

        private UIAtlas _LoadUIAtlas(string atlasName)
        {
            // Atlases are cached separately, so repeated calls return the same instance instead of
            // instantiating it again.
            if (mAtlasDic.ContainsKey(atlasName))
            {
                return mAtlasDic[atlasName];
            }
            AssetBundle ab = LoadBundle(AssetBundleType.UI, atlasName);
            if (ab)
            {
                // The prefab in the bundle must have the same name as the bundle. If the copy has
                // no UIAtlas component, null is cached and returned.
                UnityEngine.Object obj = ab.LoadAsset(atlasName, typeof(GameObject));
                if (obj != null)
                {
                    GameObject go = (GameObject)GameObject.Instantiate(obj);
                    if (go)
                    {
                        // The copy is kept across scene loads because this cache outlives scenes.
                        // UnloadBundles is what destroys it.
                        DontDestroyOnLoad(go);
                        mAtlasDic.Add(atlasName, go.GetComponent<UIAtlas>());
                        return mAtlasDic[atlasName];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 卸载所有的bundles
        /// </summary>
        private void UnloadBundles()
        {
            foreach (KeyValuePair<AssetBundleType, Dictionary<string, AssetBundle>> pair in mAssetBundles)
            {
                foreach (KeyValuePair<string, AssetBundle> pair2 in pair.Value)
                {
                    // Unload(true) also unloads every asset loaded from the bundle, not only the
                    // bundle data.
                    pair2.Value.Unload(true);
                }
                // Only the inner caches are cleared. The per-type entries stay, so LoadBundle can
                // still index them.
                pair.Value.Clear();
            }
            foreach (KeyValuePair<string, UIAtlas> pair in mAtlasDic)
            {
                Destroy(pair.Value.gameObject);
            }
            mAtlasDic.Clear();
        }

        /// <summary>
        /// 载入Bundle
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="bundleName">包名字</param>
        /// <returns>如果载入失败则为null</returns>
        private AssetBundle LoadBundle(AssetBundleType type, string bundleName)
        {
            // Throws KeyNotFoundException for a type that has no cache. Awake creates a cache for
            // every value below Quantity.
            Dictionary<string, AssetBundle> dic = mAssetBundles[type];
            if (dic.ContainsKey(bundleName))
            {
                return dic[bundleName];
            }
            string path = string.Empty;
            // For example, Model with "hero" gives
            // persistentDataPath/AssetsBundle/Model/hero.assetbundle, and reading ModelPath also
            // creates that folder. Any other type leaves path empty, File.Exists returns false,
            // and the method returns null.
            switch (type)
            {
                case AssetBundleType.Scene:
                    path = AssetsBundlePathSetting.ScenePath + "/" + bundleName + ".assetbundle";
                    break;
                case AssetBundleType.UI:
                    path = AssetsBundlePathSetting.UIPath + "/" + bundleName + ".assetbundle";
                    break;
                case AssetBundleType.Model:
                    path = AssetsBundlePathSetting.ModelPath + "/" + bundleName + ".assetbundle";
                    break;
                default:
                    break;
            }
            if (File.Exists(path))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(path);
                // A failed load is not cached, so the next call tries the file again.
                if (bundle)
                {
                    dic.Add(bundleName, bundle);
                    return bundle;
                }
            }
            return null;
        }

        private void Awake()
        {
            // The object is hidden from the hierarchy and kept across scene loads because the
            // static instance and its caches live on it.
            name = "_Assets_Bundle_Manager";
            gameObject.hideFlags = HideFlags.HideInHierarchy;
            mAssetsBundleUpdater = gameObject.AddComponent<AssetsBundleUpdater>();
            DontDestroyOnLoad(gameObject);

            // 初始化Dictionary
            for (int i = 0; i < (int)AssetBundleType.Quantity; i++)
            {
                // Values 0 to Quantity-1, which are Model, Scene and UI.
                mAssetBundles.Add((AssetBundleType)i, new Dictionary<string, AssetBundle>());
            }
        }

        private void OnDestroy()
        {
            // Lets Instance build a new manager after this one is destroyed.
            sInstance = null;
        }
    }
}
