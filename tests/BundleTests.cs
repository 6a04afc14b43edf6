/*
 * Each test builds a StreamingAssets bundle source of three files plus a manifest in a fresh temp
 * folder. It then drives `AssetsBundleManager` and checks what lands in the persistent
 * AssetsBundle copy. The constructor resets `Engine`, points its paths at that folder and builds
 * the resources the bundles name, and `Dispose` resets `Engine` again. `Process`, `Predownload`,
 * `Finish` and `Progress` are passed as callbacks and append to `processed` or `events`, so each
 * test asserts the exact order of calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TORVILOR;
using UnityEngine;
using Xunit;

// J20, J21: bundle updates from a folder and from a local HTTP server, then loading from the local copies.
public class BundleTests : IDisposable
{
    readonly string persistent, streaming, source, local;
    readonly List<string> processed = new List<string>();
    readonly List<string> events = new List<string>();

    public BundleTests()
    {
        // Each instance gets its own GUID-named folder, and xUnit creates one instance per test,
        // so no test sees bundles copied by another.
        string dir = Path.Combine(Path.GetTempPath(), "bundle-tests-" + Guid.NewGuid().ToString("N"));
        persistent = Path.Combine(dir, "persistent");
        streaming = Path.Combine(dir, "StreamingAssets");
        source = Path.Combine(streaming, "AssetsBundle");
        local = Path.Combine(persistent, "AssetsBundle");
        Engine.Quiet = true;
        Engine.Reset();
        Engine.SetPaths(persistent, streaming);
        // Only ball and atlas get resources. The ball bundle's text also names ghost, which has no
        // resource, and J20 expects `LoadModel` of ghost to give null.
        Engine.BuildAssets(() =>
        {
            Engine.AddResource("ball", new GameObject("ball"));
            Engine.AddResource("atlas", new GameObject("atlas").AddComponent<UIAtlas>().gameObject);
        });
        Bundle("Model/ball.assetbundle", "ball\nghost", "h1");
        Bundle("UI/atlas.assetbundle", "atlas", "h2");
        Bundle("Scene/arena.assetbundle", "arena", "h3");
    }

    public void Dispose() { Engine.Reset(); }

    /// <summary>
    /// Collects every `Bundle` call in order. Tests compare the local manifest's JSON with it to
    /// check that an update recorded exactly what the source holds.
    /// </summary>
    readonly AssetsBundleManifest manifest = new AssetsBundleManifest();

    void Bundle(string path, string content, string hash)
    {
        string file = Path.Combine(source, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, content);
        // The size is the character count, which equals the byte count for these ASCII texts.
        // ball\nghost is 10 and atlas and arena are 5 each, giving the total of 20 seen in the
        // predownload events.
        manifest.ResHashValues[path] = new AssetsBundleManifest.BundleInfo(hash, content.Length);
        // The whole manifest is rewritten after each bundle, so the source always lists every
        // bundle written so far.
        File.WriteAllText(Path.Combine(source, AssetsBundleUpdater.MANIFEST_FILE_NAME), manifest.ToJson());
    }

    void Process(string path, bool ok) { processed.Add(path + (ok ? "" : " failed")); }

    void Predownload(int count, long size) { events.Add("pre " + count + " " + size); }

    void Finish(bool ok) { events.Add("finish " + ok); }

    void Progress(long done, long total) { events.Add("progress " + done + "/" + total); }

    AssetsBundleManifest LocalManifest()
    {
        var read = new AssetsBundleManifest();
        read.Serialize(File.ReadAllText(Path.Combine(local, AssetsBundleUpdater.MANIFEST_FILE_NAME)));
        return read;
    }

    /// <summary>Serves the StreamingAssets bundle folder on 127.0.0.1 until disposed.</summary>
    sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly int Port;

        public Server(string folder)
        {
            // Port 0 lets the OS pick a free loopback port. The probe is then stopped so
            // `HttpListener` can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // `GetContext` throws once `Dispose` stops the listener, and returning here
                    // ends the serving task.
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    // The URL path is read relative to the folder. A missing file gets a 404 with
                    // an empty body, which is how the failed download is produced.
                    string file = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                    context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                    if (File.Exists(file)) context.Response.OutputStream.Write(File.ReadAllBytes(file));
                    context.Response.Close();
                }
            });
        }

        public void Dispose() { listener.Stop(); }
    }

    [Fact]
    public void J21_UpdateFromStreamingAssetsCopiesOnlyNewAndChangedBundles()
    {
        AssetsBundleManager.UpdateBundleFromStreamingAssets(Process, Predownload, Finish);
        Assert.Equal(new[] { "pre 3 " + (10 + 5 + 5), "finish True" }, events);
        Assert.Equal(3, processed.Count);
        Assert.Equal("atlas", File.ReadAllText(Path.Combine(local, "UI/atlas.assetbundle")));

        // Atlas gets a new hash and extra is new. The local arena file is gone while its manifest
        // entry still matches.
        Bundle("UI/atlas.assetbundle", "atlas\nnew", "h2b");
        Bundle("Model/extra.assetbundle", "extra", "h4");
        File.Delete(Path.Combine(local, "Scene/arena.assetbundle"));
        processed.Clear();
        events.Clear();
        AssetsBundleManager.UpdateBundleFromStreamingAssets(Process, Predownload, Finish);
        // Exactly these three are copied, in the order their paths were first added to the
        // manifest. So a local file that is missing is recopied just like one whose hash changed.
        Assert.Equal(new[] { "UI/atlas.assetbundle", "Scene/arena.assetbundle", "Model/extra.assetbundle" }, processed);
        Assert.Equal("atlas\nnew", File.ReadAllText(Path.Combine(local, "UI/atlas.assetbundle")));
        Assert.Equal(manifest.ToJson(), LocalManifest().ToJson());

        processed.Clear();
        events.Clear();
        AssetsBundleManager.UpdateBundleFromStreamingAssets(Process, Predownload, Finish);
        Assert.Equal(new[] { "pre 0 0", "finish True" }, events);
        Assert.Empty(processed);
    }

    [Fact]
    public void J21_UpdateFromAWebServerDownloadsReportsProgressAndFailures()
    {
        using (var server = new Server(source))
        {
            // The arena file leaves the server but stays in the manifest, so its download gets a
            // 404.
            File.Delete(Path.Combine(source, "Scene/arena.assetbundle"));
            AssetsBundleManager.UpdateBundleFromWebService(Process, Predownload, Finish, Progress, "127.0.0.1:" + server.Port);
            Assert.Equal(new[] { "Model/ball.assetbundle", "UI/atlas.assetbundle", "Scene/arena.assetbundle failed" }, processed);
            // Progress grows by each finished bundle's size: 10 after ball, 15 after atlas, and
            // still 15 after the failed arena. The one failure makes finish false.
            Assert.Equal(new[] { "pre 3 20", "progress 10/20", "progress 15/20", "progress 15/20", "finish False" }, events);
            Assert.Equal("ball\nghost", File.ReadAllText(Path.Combine(local, "Model/ball.assetbundle")));
            // The failed bundle is left out of the local manifest, so later runs fetch it again,
            // as the runs below with one bundle of 5 bytes show.
            Assert.False(LocalManifest().ResHashValues.ContainsKey("Scene/arena.assetbundle"));
            Assert.NotNull(AssetsBundleManager.LoadModel("ball", "ball"));

            events.Clear();
            AssetsBundlePathSetting.HTTPSERVER_ADDRESS = "http://127.0.0.1:" + server.Port + "/";
            // An empty address gives the same result as the host-and-port address passed first,
            // here using `HTTPSERVER_ADDRESS` with scheme and trailing slash. Leaving the argument
            // out does the same.
            AssetsBundleManager.UpdateBundleFromWebService(Process, Predownload, Finish, Progress, "");
            Assert.Equal(new[] { "pre 1 5", "progress 0/5", "finish False" }, events);
            events.Clear();
            AssetsBundleManager.UpdateBundleFromWebService(Process, Predownload, Finish, Progress);
            Assert.Equal(new[] { "pre 1 5", "progress 0/5", "finish False" }, events);
        }
        events.Clear();
        // With the server gone the manifest cannot be fetched, so only finish is reported, with no
        // predownload or progress.
        AssetsBundleManager.UpdateBundleFromWebService(Process, Predownload, Finish, Progress, AssetsBundlePathSetting.HTTPSERVER_ADDRESS);
        Assert.Equal(new[] { "finish False" }, events);
    }

    [Fact]
    public void J21_ForcedReplaceCopiesEveryBundleAndTheManifest()
    {
        AssetsBundleManager.UpdateBundleFromStreamingAssets(Process, Predownload, Finish);
        File.WriteAllText(Path.Combine(local, "Model/ball.assetbundle"), "stale");
        File.WriteAllText(Path.Combine(local, AssetsBundleUpdater.MANIFEST_FILE_NAME), "[]");
        AssetsBundleManager.ForceReplaceBundleFromStreamingAssets();
        Assert.Equal("ball\nghost", File.ReadAllText(Path.Combine(local, "Model/ball.assetbundle")));
        Assert.Equal(manifest.ToJson(), LocalManifest().ToJson());
    }

    [Fact]
    public void J20_ManagerLoadsFromTheLocalBundlesUnloadsAndClearsTheCache()
    {
        AssetsBundleManager.UpdateBundleFromStreamingAssets(Process, Predownload, Finish);
        GameObject first = AssetsBundleManager.LoadModel("ball", "ball");
        GameObject second = AssetsBundleManager.LoadModel("ball", "ball");
        // Each `LoadModel` call instantiates a new copy, and `Find` returns the first one.
        Assert.True(first != null && second != null && first != second);
        Assert.Same(first, GameObject.Find("ball(Clone)"));
        // An unknown bundle, a name with no built resource and a name from another bundle all give
        // null.
        Assert.Null(AssetsBundleManager.LoadModel("nope", "ball"));
        Assert.Null(AssetsBundleManager.LoadModel("ball", "ghost"));
        Assert.Null(AssetsBundleManager.LoadModel("ball", "atlas"));
        UIAtlas atlas = AssetsBundleManager.LoadUIAtlas("atlas");
        Assert.NotNull(atlas);
        Assert.Same(atlas, AssetsBundleManager.LoadUIAtlas("atlas"));
        Assert.True(AssetsBundleManager.LoadScene("arena"));
        Assert.False(AssetsBundleManager.LoadScene("nope"));

        AssetsBundleManager.UnloadAllBundles();
        // The unload takes effect on the next step, after which the cached atlas compares equal to
        // null.
        Engine.Step(1);
        Assert.True(atlas == null);
        AssetsBundleManager.ClearCache();
        Assert.False(Directory.Exists(local));
    }
}
