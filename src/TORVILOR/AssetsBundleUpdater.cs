/*
 * Both update entry points hand UpdateBundles a fetch function: either a file read under
 * StreamingAssets/AssetsBundle or a blocking HTTP GET. UpdateBundles pulls the source manifest,
 * picks the bundles whose local copy is missing or stale, fetches them one at a time and rewrites
 * the local manifest. Once the manifest has loaded, callers hear a predownload call, then a
 * download and a progress call for each pending bundle, then one finish call.
 * ForceReplaceBundleFromStreamingAssets skips the comparison and copies everything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;

namespace TORVILOR
{
    public delegate void EventAssetsBundleDownload(string path, bool success);
    public delegate void EventAssetsBundlePredownload(int count, long size);
    public delegate void EventAssetsBundleUpdateFinish(bool success);
    public delegate void EventAssetsBundleDownloadProgress(long downloaded, long total);

    /// <summary>
    /// Brings the local bundles up to date from StreamingAssets or a web server; AssetsBundleManager adds it to its
    /// own object. A source holds the manifest and each bundle at its manifest path, and so does the local copy.
    /// </summary>
    public class AssetsBundleUpdater : MonoBehaviour
    {
        /// <summary>
        /// 清单文件名
        /// </summary>
        public const string MANIFEST_FILE_NAME = "AssetsBundleManifest.json";

        private static byte[] ReadFromStreamingAssets(string path)
        {
            return File.ReadAllBytes(Application.streamingAssetsPath + "/AssetsBundle/" + path);
        }

        public void UpdateBundleFromStreamingAssets(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback)
        {
            UpdateBundles(ReadFromStreamingAssets, processCallback, predownloadCallback, onFinishCallback, null);
        }

        public void UpdateBundleFromWebService(string ipAddress, EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback)
        {
            string address = string.IsNullOrEmpty(ipAddress) ? AssetsBundlePathSetting.HTTPSERVER_ADDRESS : ipAddress;
            if (!address.Contains("://"))
            {
                address = "http://" + address;
            }
            address = address.TrimEnd('/');
            // Each fetch blocks the calling thread until its GET ends or the 30-second timeout
            // passes; an error status or a timeout throws and lands in UpdateBundles' catch
            // blocks. The client lives only for this one update.
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                UpdateBundles(path => client.GetByteArrayAsync(address + "/" + path).GetAwaiter().GetResult(), processCallback, predownloadCallback, onFinishCallback, onDownloadProgressCallback);
            }
        }

        /// <summary>
        /// Copies every bundle that the StreamingAssets manifest lists, and that manifest, over the local ones.
        /// </summary>
        public void ForceReplaceBundleFromStreamingAssets()
        {
            // Nothing here is caught, so a missing bundle throws and stops the copy; because the
            // manifest is written last, the local manifest is replaced only after every bundle has
            // been copied.
            byte[] manifestData = ReadFromStreamingAssets(MANIFEST_FILE_NAME);
            var manifest = new AssetsBundleManifest();
            manifest.Serialize(System.Text.Encoding.UTF8.GetString(manifestData));
            foreach (string path in manifest.ResHashValues.Keys)
            {
                WriteLocal(path, ReadFromStreamingAssets(path));
            }
            WriteLocal(MANIFEST_FILE_NAME, manifestData);
        }

        /// <summary>
        /// A bundle is pending when its local entry is missing, its hash differs, or its file is missing. A failed
        /// bundle keeps its old local entry.
        /// </summary>
        private void UpdateBundles(Func<string, byte[]> fetch, EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback)
        {
            var source = new AssetsBundleManifest();
            try
            {
                source.Serialize(System.Text.Encoding.UTF8.GetString(fetch(MANIFEST_FILE_NAME)));
            }
            catch (Exception e)
            {
                Debug.LogError("AssetsBundleUpdater: no manifest at the source: " + e.Message);
                // Without a source manifest the update ends at once: only the finish callback
                // runs, with false, and nothing local changes.
                if (onFinishCallback != null) onFinishCallback(false);
                return;
            }
            string root = AssetsBundlePathSetting.AssetsBundleRootPath;
            // With no local manifest the comparison starts from an empty one, so every source
            // bundle is pending.
            AssetsBundleManifest local = ReadManifest(root + "/" + MANIFEST_FILE_NAME);
            // Local entries that the source no longer lists are neither pending nor removed; they
            // stay in the local manifest and on disk.
            List<KeyValuePair<string, AssetsBundleManifest.BundleInfo>> pending = source.ResHashValues.Where(kvp =>
                !local.ResHashValues.ContainsKey(kvp.Key) || local.ResHashValues[kvp.Key].hash != kvp.Value.hash || !File.Exists(root + "/" + kvp.Key)).ToList();
            // total adds up the manifest sizes, while downloaded adds the bytes actually fetched,
            // so the two meet at the end only when those sizes match the files.
            long total = pending.Sum(kvp => kvp.Value.size);
            if (predownloadCallback != null) predownloadCallback(pending.Count, total);

            bool allSucceeded = true;
            long downloaded = 0;
            foreach (var kvp in pending)
            {
                bool success = true;
                try
                {
                    byte[] data = fetch(kvp.Key);
                    WriteLocal(kvp.Key, data);
                    // The entry is copied in only after the file is written, so a bundle whose
                    // fetch or write failed keeps its old hash and is pending again on the next
                    // update.
                    local.ResHashValues[kvp.Key] = kvp.Value;
                    downloaded += data.Length;
                }
                catch (Exception e)
                {
                    Debug.LogWarning("AssetsBundleUpdater: " + kvp.Key + " failed: " + e.Message);
                    success = false;
                    allSucceeded = false;
                }
                if (processCallback != null) processCallback(kvp.Key, success);
                if (onDownloadProgressCallback != null) onDownloadProgressCallback(downloaded, total);
            }
            // The local manifest is rewritten whenever anything was pending, failures included;
            // with nothing pending, finish is called with true and no file is touched.
            if (pending.Count > 0)
            {
                File.WriteAllText(root + "/" + MANIFEST_FILE_NAME, local.ToJson());
            }
            if (onFinishCallback != null) onFinishCallback(allSucceeded);
        }

        private static AssetsBundleManifest ReadManifest(string path)
        {
            var manifest = new AssetsBundleManifest();
            if (File.Exists(path))
            {
                manifest.Serialize(File.ReadAllText(path));
            }
            return manifest;
        }

        private static void WriteLocal(string path, byte[] data)
        {
            string target = AssetsBundlePathSetting.AssetsBundleRootPath + "/" + path;
            // The bundle's folder goes to EnsurePath before the write, and an existing file is
            // overwritten.
            AssetsBundlePathSetting.EnsurePath(Path.GetDirectoryName(target));
            File.WriteAllBytes(target, data);
        }
    }
}
