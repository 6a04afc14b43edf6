using UnityEngine;

namespace TORVILOR
{
    public delegate void EventAssetsBundleDownload(string path, bool success);
    public delegate void EventAssetsBundlePredownload(int count, long size);
    public delegate void EventAssetsBundleUpdateFinish(bool success);
    public delegate void EventAssetsBundleDownloadProgress(long downloaded, long total);

    /// <summary>
    /// Brings the local bundles up to date; AssetsBundleManager adds it to its own object.
    /// </summary>
    public class AssetsBundleUpdater : MonoBehaviour
    {
        public void UpdateBundleFromStreamingAssets(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback)
        {
        }

        public void UpdateBundleFromWebService(string ipAddress, EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback)
        {
        }

        public void ForceReplaceBundleFromStreamingAssets()
        {
        }
    }
}
