// Stand-in for the maker's SDK (ads, notifications, rating, store, analytics, sound, loading and snapshot pages):
// a plain stand-in, not the maker's code. Every call logs one line like "[sdk] ShowAds(Bottom)"; only the state
// that the project reads back is kept. The store answers unpaid: its event fires only when a test raises it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Sdk
{
    internal static void Log(string call) { Engine.Write("[sdk] " + call); }

    internal static void Reset()
    {
        Common.Reset();
        WJUtils.Reset();
        LBSnapshot.Current.shown = null;
    }
}

public class WJApplication : MonoBehaviour
{
    public enum MoreGameEvent { Show, Selected, Close }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SuperOnAwake();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused) ApplicationDidEnterBackground();
        else ApplicationWillEnterForeground();
    }

    protected virtual void SuperOnAwake() { Sdk.Log("SuperOnAwake()"); }

    public virtual void ApplicationDidEnterBackground() { Sdk.Log("ApplicationDidEnterBackground()"); }

    public virtual void ApplicationWillEnterForeground() { Sdk.Log("ApplicationWillEnterForeground()"); }

    public virtual void OnMoreGameEvent(MoreGameEvent e) { }
}

public static class Common
{
    public enum AdsPosition { Top, Bottom }

    /// <summary>The banner's height as a share of Screen.height.</summary>
    public const float BannerShare = 0.1f;

    static bool visible;
    static AdsPosition position = AdsPosition.Bottom;

    internal static void Reset()
    {
        visible = false;
        position = AdsPosition.Bottom;
    }

    internal static void Hide() { visible = false; }

    public static void ShowAds(AdsPosition pos)
    {
        Sdk.Log("ShowAds(" + pos + ")");
        visible = true;
        position = pos;
    }

    public static void ShowAdsLastPos()
    {
        Sdk.Log("ShowAdsLastPos()");
        visible = true;
    }

    public static void ShowChartBoost(bool show) { Sdk.Log("ShowChartBoost(" + show + ")"); }

    public static void PlaySoundEffectOneShot(string sound) { Sdk.Log("PlaySoundEffectOneShot(" + sound + ")"); }

    public static bool IsAdsReallyVisible() { return visible; }

    public static Vector2 GetAdsRealSize() { return new Vector2(Screen.width, visible ? Screen.height * BannerShare : 0); }

    /// <summary>Sets pixelOffset.y of each named UIAnchor under "UI Root" to where the banner leaves room.</summary>
    public static void SetUIAnchorOffsetByAds(string[] anchorNames)
    {
        Sdk.Log("SetUIAnchorOffsetByAds(" + string.Join(",", anchorNames) + ")");
        float height = GetAdsRealSize().y;
        foreach (string anchorName in anchorNames)
        {
            GameObject found = GameObject.Find("UI Root/" + anchorName);
            if (found == null) continue;
            found.GetComponent<UIAnchor>().pixelOffset.y = position == AdsPosition.Top ? -height : height;
        }
    }
}

public static class WJUtils
{
    public static bool s_started;
    public static event Action<string, int> OnGetFreeRewardVideoClose;

    /// <summary>The three reminder texts while they are scheduled.</summary>
    public static readonly List<string> ScheduledNotifications = new List<string>();
    static Texture2D lastScreenshot;

    internal static void Reset()
    {
        s_started = false;
        ScheduledNotifications.Clear();
        lastScreenshot = null;
    }

    /// <summary>For tests: the SDK's free-video close event.</summary>
    public static void RaiseFreeRewardVideoClose(string key, int rewarded)
    {
        if (OnGetFreeRewardVideoClose != null) OnGetFreeRewardVideoClose(key, rewarded);
    }

    public static void CallAction_Void(int action, string argument) { Sdk.Log("CallAction_Void(" + action + "," + argument + ")"); }

    public static void SyncHuaWeiStorePlist() { Sdk.Log("SyncHuaWeiStorePlist()"); }

    public static void UpdateMoreGameData(string argument) { Sdk.Log("UpdateMoreGameData(" + argument + ")"); }

    public static void CheckRatingOnStartup(string title, string message, string url, bool force)
    {
        Sdk.Log("CheckRatingOnStartup(" + url + ")");
    }

    public static void PrepareAdsFullScreen(string unit) { Sdk.Log("PrepareAdsFullScreen(" + unit + ")"); }

    public static void RegisterNotification() { Sdk.Log("RegisterNotification()"); }

    public static void AddCommonLocalNotifications(string nextDay, string thirdDay, string fourthDay)
    {
        Sdk.Log("AddCommonLocalNotifications(" + nextDay + "," + thirdDay + "," + fourthDay + ")");
        ScheduledNotifications.Clear();
        ScheduledNotifications.AddRange(new[] { nextDay, thirdDay, fourthDay });
    }

    public static void ClearAllLocalNotifications()
    {
        Sdk.Log("ClearAllLocalNotifications()");
        ScheduledNotifications.Clear();
    }

    public static void HideAds()
    {
        Sdk.Log("HideAds()");
        Common.Hide();
    }

    /// <summary>Searches the active and inactive descendants of root.</summary>
    public static GameObject FindGameObjectByNameInAllChildren(GameObject root, string name)
    {
        if (root == null) return null;
        foreach (Transform child in root.transform.children)
        {
            if (child.gameObject.name == name) return child.gameObject;
            GameObject found = FindGameObjectByNameInAllChildren(child.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>A blank texture of the screen's size.</summary>
    public static Texture2D CaptureScreen(Camera camera)
    {
        Sdk.Log("CaptureScreen(" + (camera == null ? "null" : camera.name) + ")");
        lastScreenshot = new Texture2D(Screen.width, Screen.height) { name = "Screenshot" };
        return lastScreenshot;
    }

    /// <summary>Calls back after the delay with the watermarked capture: a new blank texture of the last capture's size,
    /// named after the capture and the watermark.</summary>
    public static void AppendWatermarkTemplate(GameObject watermark, Action<Texture2D> callback, float delay, int depth)
    {
        string watermarkName = watermark == null ? "null" : watermark.name;
        Sdk.Log("AppendWatermarkTemplate(" + watermarkName + ")");
        Texture2D shot = new Texture2D(lastScreenshot.width, lastScreenshot.height) { name = lastScreenshot.name + "+" + watermarkName };
        Engine.After(delay, () => callback(shot));
    }

    public static void ReleaseLastScreenshot()
    {
        Sdk.Log("ReleaseLastScreenshot()");
        lastScreenshot = null;
        LBSnapshot.Current.shown = null;
    }

    public static void UmengEvent(string eventName) { Sdk.Log("UmengEvent(" + eventName + ")"); }
}

public static class Store
{
    public static event Action OnStorePurchasedCallback;

    /// <summary>For tests only: nothing in the stand-in buys anything.</summary>
    public static void RaisePurchased()
    {
        if (OnStorePurchasedCallback != null) OnStorePurchasedCallback();
    }
}

public static class WJSound2D
{
    public static void StopAllEffect() { Sdk.Log("StopAllEffect()"); }

    public static void PlayEffectOneShot(string sound) { Sdk.Log("PlayEffectOneShot(" + sound + ")"); }
}

public class MessageTemplate
{
    public string Text { get; private set; }

    /// <summary>The stand-in has no texts: the key is the text.</summary>
    public static MessageTemplate Tem(string key) { return new MessageTemplate { Text = key }; }
}

public static class LoadingScene
{
    public static bool IsLoading { get { return Engine.SceneLoadPending; } }

    public static void GotoScene(string scene, string loadingScene, int mode)
    {
        Sdk.Log("GotoScene(" + scene + "," + loadingScene + "," + mode + ")");
        SceneManager.LoadScene(scene);
    }
}

public class LBSnapshot
{
    public static readonly LBSnapshot Current = new LBSnapshot();
    internal Texture2D shown;

    public Texture2D Shown { get { return shown; } }

    public void ShowSnapshot(Texture2D texture)
    {
        Sdk.Log("ShowSnapshot(" + texture.width + "x" + texture.height + ")");
        shown = texture;
    }
}

public class PopupMenu : MonoBehaviour
{
    public event Action OnClickTakePhoto;
    public event Action OnClickGoHome;

    public void ClickTakePhoto()
    {
        if (OnClickTakePhoto != null) OnClickTakePhoto();
    }

    public void ClickGoHome()
    {
        if (OnClickGoHome != null) OnClickGoHome();
    }
}

public class Snapshot : MonoBehaviour
{
    public event Action OnClickClose;

    public void ClickClose()
    {
        if (OnClickClose != null) OnClickClose();
    }
}
