/*
 * Runs start-up setup during the splash, then loads scene P001 after a one-second delay. It also
 * handles app lifecycle events. Going to the background stamps the time and schedules local
 * notifications. Coming back after more than 30 seconds repeats the more-game refresh and the
 * rating prompt, and every return clears pending notifications. mIsPlayed is set on such a long
 * return and cleared on the next background entry.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ApplicationScene : WJApplication 
{
	// 第一轮Splash结束就加载的第一个场景的名称
	private const string FIRST_SCENE_NAME = "P001";
	// 第一轮Splash结束的等待时间（单位为秒）
	private const float SPLASH_WAIT_TIME = 1.0f;
	private bool mIsPlayed = false;
	/// <summary>
	/// Starts at the object's creation time, so a foreground event before any background entry
	/// measures from then.
	/// </summary>
	private System.DateTime mEnterBackgroundTime = System.DateTime.Now;
	
	
	// 在Splash过程中进行的初始化
	override protected  void SuperOnAwake()
	{
		base.SuperOnAwake();
		
		Initialize();		
	
		// Invoke finds LoadFirstScene by its name as a string, so renaming that method breaks the
		// scene load; Initialize has already run by then.
		Invoke ("LoadFirstScene", SPLASH_WAIT_TIME);
		
		// 向服务器注册下载设备
		WJUtils.RegisterNotification();
	}
	
	override public void ApplicationDidEnterBackground()
	{
		base.ApplicationDidEnterBackground();
		// Every background entry is timed from now, so only the latest visit counts.
		mEnterBackgroundTime = System.DateTime.Now;
		if (mIsPlayed)
		{
			mIsPlayed = false;
		}
		
		WJUtils.AddCommonLocalNotifications(MessageTemplate.Tem("notify:nextday").Text, 
		                                    MessageTemplate.Tem("notify:thirdday").Text,
		                                    MessageTemplate.Tem("notify:fourthday").Text);
	
		Debug.Log ("ApplicationDidEnterBackground");
	}
	
	override public void ApplicationWillEnterForeground()
	{
		base.ApplicationWillEnterForeground();
		
		// 在后台停留半分钟后要通知服务器
		if ((System.DateTime.Now - mEnterBackgroundTime).TotalSeconds > 30.0)
		{
			WJUtils.UpdateMoreGameData(string.Empty);
			
			WJUtils.CheckRatingOnStartup(string.Empty, 
				"If you like this game please rate it to keep free updates coming. Thanks!", 
				"market://details?id=com.garsadex.zhuang.vivo", false);
			mIsPlayed = true;
		}
		
		
		// 清除活动推送消息
		WJUtils.ClearAllLocalNotifications();
		
		Debug.Log ("ApplicationWillEnterForeground");
	}
	
	override public void OnMoreGameEvent(WJApplication.MoreGameEvent e)
	{
		switch (e)
		{
		case WJApplication.MoreGameEvent.Show:
		// Show and Selected share the popup sound; any other event value plays nothing.
		case WJApplication.MoreGameEvent.Selected:
			Common.PlaySoundEffectOneShot("Common:popup");
			break;
		case WJApplication.MoreGameEvent.Close:
			Common.PlaySoundEffectOneShot("Common:close");
			break;
		}
	}
	
	void Initialize()
	{
		WJUtils.s_started = true;
		
		WJUtils.CallAction_Void(14, string.Empty);
		
		WJUtils.SyncHuaWeiStorePlist();
		WJUtils.UpdateMoreGameData(string.Empty);
		WJUtils.CheckRatingOnStartup(string.Empty, 
			"If you like this game please rate it to keep free updates coming. Thanks!", 
			"market://details?id=com.garsadex.zhuang.vivo", false);
		
		WJUtils.PrepareAdsFullScreen("ca-app-pub-0000000000000000/0000000000");
	}
	
	void ShowLibiigame(string icon, float scaleY)
	{
		GameObject go = GameObject.Find(icon);
		// Tweens only the Y scale, over 0.6 seconds with an overshooting ease; Find returns null
		// when no active object has that name.
		go.transform.DOScale(new Vector3(1,scaleY,1),0.6f).SetEase(Ease.OutBack);	
	}
	
	private void LoadFirstScene()
	{
		SceneManager.LoadScene(FIRST_SCENE_NAME);
	}
}
