/*
 * Each test boots the program with `Play.Boot` and advances frames with `Engine.Step`. It checks
 * results through the lines SDK calls write to `Engine.Log`, objects found under UI Root, and the
 * Store and WJUtils static event fields read by reflection. `MenuPage` is a minimal `PBase` page
 * that counts purchase and free-video callbacks. This lets J19 check that events reach a live page
 * and stop once it is destroyed.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J2, J18, J19: the P001 page, the app's life and the page helpers, in the scene that the host builds.
public class PageTests
{
    /// <summary>No page of the program uses the menu and snapshot helpers, so this one does.</summary>
    class MenuPage : PBase
    {
        public int purchased, freeVideos;

        protected override PageNumber GetPageNum() { return PageNumber.P001; }

        protected override void OnNotityPurchased() { purchased++; }

        protected override void OnNotityGetFree(string getFreeLockKey, int rewarded) { freeVideos++; }

        public void InitHelpers()
        {
            AutoInitGameMenu();
            AutoInitSnapShot();
            AutoInitSnapShotWatermark();
        }
    }

    static int Count(string line) { return Engine.Log.Count(l => l == line); }

    /// <summary>
    /// Reads the non-public static delegate field by name, where null means no subscribers. `page`
    /// is typed `object`, so `==` compares references, and a destroyed page still matches its own
    /// handlers.
    /// </summary>
    static bool Hooked(Type owner, string eventName, object page)
    {
        var handlers = (Delegate)owner.GetField(eventName, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return handlers != null && handlers.GetInvocationList().Any(d => d.Target == page);
    }

    /// <summary>
    /// Gives the vertical pixel offset of the named anchor under UI Root, which follows the
    /// banner's height.
    /// </summary>
    static float Offset(string anchor) { return GameObject.Find("UI Root/" + anchor).GetComponent<UIAnchor>().pixelOffset.y; }

    [Fact]
    public void J2_PageMasksTouchShowsTheBannerAlignsAnchorsAndHandlesEscape()
    {
        Play.Boot();
        P001Scene page = Play.Get<P001Scene>("P001");
        Assert.True(GameObject.Find("UI Root/Event Mask") != null);
        Engine.Step(6);
        Assert.Null(GameObject.Find("UI Root/Event Mask"));
        Assert.Equal("P001", page.QueryCurrentPage());
        Assert.False(Play.Get<UICamera>("Camera").allowMultiTouch);
        Assert.Equal(-10, UICamera.mainCamera.nearClipPlane);
        Assert.Equal(10, UICamera.mainCamera.farClipPlane);

        Engine.Step(12);
        float banner = Common.GetAdsRealSize().y;
        Assert.Equal(192, banner);
        // All three bottom anchors are lifted by the 192-pixel banner height.
        Assert.All(new[] { "Screen_Bottom", "Screen_BottomRight", "Screen_BottomLeft" }, a => Assert.Equal(banner, Offset(a)));
        WJUtils.HideAds();
        Engine.Step(30);
        Assert.Equal(0, Offset("Screen_Bottom"));
        int shown = Count("[sdk] ShowAds(Bottom)");
        // After `HideAds`, the banner is shown exactly once more within 45 * 60 further frames,
        // and the anchors follow it back up.
        Engine.Step(45 * 60);
        Assert.Equal(shown + 1, Count("[sdk] ShowAds(Bottom)"));
        Assert.Equal(banner, Offset("Screen_BottomLeft"));

        // One escape release gives one call, and the second step shows the release is not handled
        // again.
        Engine.ReleaseKey(KeyCode.Escape);
        Engine.Step(1);
        Assert.Equal(1, Count("[sdk] CallAction_Void(16,)"));
        Engine.Step(1);
        Assert.Equal(1, Count("[sdk] CallAction_Void(16,)"));

        Assert.True(Hooked(typeof(Store), "OnStorePurchasedCallback", page) && Hooked(typeof(WJUtils), "OnGetFreeRewardVideoClose", page));
        // Reloading the scene destroys the old page, and destroying it must unhook both events and
        // stop all effects.
        SceneManager.LoadScene("P001");
        Engine.Step(1);
        Assert.True(page == null);
        Assert.False(Hooked(typeof(Store), "OnStorePurchasedCallback", page) || Hooked(typeof(WJUtils), "OnGetFreeRewardVideoClose", page));
        Assert.Contains("[sdk] StopAllEffect()", Engine.Log);
    }

    [Fact]
    public void J18_BackgroundSchedulesRemindersAndALongAbsenceRefreshes()
    {
        Play.Boot();
        var app = GameObject.Find("ApplicationScene").GetComponent<ApplicationScene>();
        Engine.Broadcast("OnApplicationPause", true);
        Assert.Equal(new[] { "notify:nextday", "notify:thirdday", "notify:fourthday" }, WJUtils.ScheduledNotifications);
        Engine.Broadcast("OnApplicationPause", false);
        Assert.Empty(WJUtils.ScheduledNotifications);
        Assert.Equal(1, Count("[sdk] UpdateMoreGameData()"));

        Engine.Broadcast("OnApplicationPause", true);
        // `Thread.Sleep` passes 30.5 s of wall-clock time, which counts as a long absence, so the
        // data refresh and rating check run again. The instant pause after it does not trigger
        // them.
        Thread.Sleep(TimeSpan.FromSeconds(30.5));
        Engine.Broadcast("OnApplicationPause", false);
        Assert.Equal(2, Count("[sdk] UpdateMoreGameData()"));
        Assert.Equal(2, Engine.Log.Count(l => l.StartsWith("[sdk] CheckRatingOnStartup(")));
        Engine.Broadcast("OnApplicationPause", true);
        Engine.Broadcast("OnApplicationPause", false);
        Assert.Equal(2, Count("[sdk] UpdateMoreGameData()"));

        app.OnMoreGameEvent(WJApplication.MoreGameEvent.Show);
        app.OnMoreGameEvent(WJApplication.MoreGameEvent.Selected);
        app.OnMoreGameEvent(WJApplication.MoreGameEvent.Close);
        // Show and Selected each play the popup sound, and Close plays the close sound.
        Assert.Equal(2, Count("[sdk] PlaySoundEffectOneShot(Common:popup)"));
        Assert.Equal(1, Count("[sdk] PlaySoundEffectOneShot(Common:close)"));
    }

    [Fact]
    public void J19_MenuTakesAPhotoClosesTheSnapshotAndGoesHome()
    {
        Play.Boot();
        var holder = new GameObject("MenuPage");
        // With `worldPositionStays` false, the holder keeps its default local values under UI
        // Root.
        holder.transform.SetParent(GameObject.Find("UI Root").transform, false);
        var page = holder.AddComponent<MenuPage>();
        Engine.Step(7);
        page.InitHelpers();
        GameObject adsMask = Engine.Find("UI Root/AdsMask", false);

        GameObject.Find("UI Root/GameMenu").GetComponent<PopupMenu>().ClickTakePhoto();
        Assert.False(Common.IsAdsReallyVisible() || adsMask.activeSelf);
        Assert.Contains("[sdk] PlayEffectOneShot(camera)", Engine.Log);
        Assert.Contains("[sdk] AppendWatermarkTemplate(SnapshotWaterMark)", Engine.Log);
        Assert.Null(LBSnapshot.Current.Shown);
        // Seven frames later the photo appears at screen width with the watermark's name appended,
        // and the ads mask comes back.
        Engine.Step(7);
        Assert.True(adsMask.activeSelf);
        Assert.Equal(Screen.width, LBSnapshot.Current.Shown.width);
        Assert.Equal("Screenshot+SnapshotWaterMark", LBSnapshot.Current.Shown.name);
        Assert.Contains("[sdk] UmengEvent(useCamera)", Engine.Log);

        GameObject.Find("UI Root/Snapshot").GetComponent<Snapshot>().ClickClose();
        Assert.Null(LBSnapshot.Current.Shown);
        Assert.True(Common.IsAdsReallyVisible());
        Assert.Contains("[sdk] ShowChartBoost(True)", Engine.Log);

        Store.RaisePurchased();
        WJUtils.RaiseFreeRewardVideoClose("key", 1);
        Assert.Equal((1, 1), (page.purchased, page.freeVideos));
        // Seeds `Random` before `ClickGoHome`, yet the test accepts either target. P001 starts the
        // loading scene, while P002 is an unknown scene and logs an error.
        UnityEngine.Random.InitState(3);
        GameObject.Find("UI Root/GameMenu").GetComponent<PopupMenu>().ClickGoHome();
        // Characters 16 to 19 are the four-letter scene name after the 16-character prefix "[sdk]
        // GotoScene(".
        string target = Engine.Log.Last(l => l.StartsWith("[sdk] GotoScene(")).Substring(16, 4);
        Assert.False(Common.IsAdsReallyVisible());
        Assert.Equal(target == "P001", LoadingScene.IsLoading);
        if (target == "P002") Assert.Contains(Engine.Log, l => l.StartsWith("Error: Scene 'P002'"));
        Engine.Step(1);
        UnityEngine.Object.Destroy(page.gameObject);
        Engine.Step(1);
        // Once the page is destroyed, raised events no longer reach it, so both counters stay at
        // 1.
        Store.RaisePurchased();
        WJUtils.RaiseFreeRewardVideoClose("key", 1);
        Assert.Equal((1, 1), (page.purchased, page.freeVideos));
        Assert.False(LoadingScene.IsLoading);
    }
}
