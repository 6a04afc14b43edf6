/*
 * Serves as an abstract base for NGUI pages. Unity's Awake, Start and OnDestroy forward to virtual
 * Super* methods that subclasses can extend. SuperAwake builds a full-screen event mask, picks the
 * ad reference anchor and subscribes to store and reward events. SuperStart shows ads and starts
 * two polls: one hides the mask and calls OnFinishLoading once loading ends, the other realigns
 * anchors while the ad offset is off. Snapshot, menu and scene-change helpers toggle the same mask
 * to block input. Subclasses supply GetPageNum and may override the notification hooks.
 */
using UnityEngine;

using DG.Tweening;

public abstract class PBase : MonoBehaviour {

	// 返回页帧编号
	protected abstract PageNumber GetPageNum();

	// 将广告栏区域作为引用物 用于其他控件和广告栏对齐
	protected UIAnchor mAdsReferenceAnchor;

	// 广告条位置 顶部或底部
	protected Common.AdsPosition mAdPos = Common.AdsPosition.Bottom;

	#region Unity life cycle

	void Awake() {
		// 没加载 GUILayer 的话ngui的界面不会显示出来
		if (GameObject.Find("FPS Counter") && !Camera.main.gameObject.GetComponent<GUILayer>()) {
				Camera.main.gameObject.AddComponent<GUILayer>();
		}
		SuperAwake();
	}

    void Start () {
		SuperStart();
	}

	void OnDestroy() {
		SuperDestroy();
	}
		
		
	#endregion Unity life cycle



	#region 内置流程控制函数 和 工具函数

	protected virtual void SuperAwake() {
		CloseTheMultiTouch ();
		AutoInitEventMask();
		AutoInitTopAnchor();
		// These static events are unsubscribed in SuperDestroy, so overrides must call the base
		// methods to keep them paired.
		WJUtils.OnGetFreeRewardVideoClose += OnNotityGetFree;
		Store.OnStorePurchasedCallback += OnNotityPurchased;
	}

	protected virtual void SuperStart() {
		ShowAds ();
		// The ad check runs every 0.25 s; the loading check runs every 0.1 s until it cancels
		// itself.
		InvokeRepeating ("OnCheckAdTimer", 0.1f, 0.25f);
		InvokeRepeating ("OnIsLoadingCheck", 0.1f, 0.1f);
		UICamera.mainCamera.nearClipPlane = -10;
		UICamera.mainCamera.farClipPlane = 10;
	}

	protected virtual void OnFinishLoading() {}

	protected virtual void SuperDestroy() {
		Store.OnStorePurchasedCallback -= OnNotityPurchased;
		WJUtils.OnGetFreeRewardVideoClose -= OnNotityGetFree;
		// This kills every tween in the scene, not only this page's.
		DG.Tweening.DOTween.KillAll();
		WJSound2D.StopAllEffect ();
	}

	// 自动初始化顶部对齐锚点
	protected void AutoInitTopAnchor() {
		// OnCheckAdTimer reads this anchor's pixelOffset, so it must be set here in SuperAwake
		// before SuperStart starts that timer.
		mAdsReferenceAnchor = GameObject.Find( (mAdPos == Common.AdsPosition.Top ? "UI Root/Screen_Top" : "UI Root/Screen_Bottom") ).GetComponent<UIAnchor>();
	}

	// 遮罩涂层
	protected UIPanel mEventMask;

	// 自动初始化涂层
	protected void AutoInitEventMask() {
		// 如果新的加载进来，老的将被删除
		if(mEventMask != null) {
			Destroy(mEventMask);
		}

		// Depth 999 and a 9999-unit collider let the mask swallow all touches; it starts active,
		// so input is blocked until loading finishes.
		mEventMask = NGUITools.AddChild<UIPanel>(GameObject.Find("UI Root"));
		mEventMask.name = "Event Mask";
		mEventMask.depth = 999;
		mEventMask.gameObject.SetActive(true);
		UIWidget mask = NGUITools.AddChild<UIWidget>(mEventMask.gameObject);
		mask.gameObject.AddComponent<BoxCollider>().size = new Vector3(9999, 9999);
	}


	// 菜单界面
	protected GameObject mGameMenu;

	// 自动初始化菜单
	protected void AutoInitGameMenu() {
		if (mGameMenu != null) {
			Destroy (mGameMenu);
		}

		// The menu's photo and home buttons are wired to OnClickTakePhoto and OnClickGohome.
		mGameMenu = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load("UI/PopupMenu") as GameObject);
		mGameMenu.name = "GameMenu";
		PopupMenu p = mGameMenu.GetComponent<PopupMenu>();
		p.OnClickTakePhoto += OnClickTakePhoto;
		p.OnClickGoHome += OnClickGohome;
	}



	//快照界面
	protected Snapshot mSnapshot;
	// 快照水印模板
	protected GameObject mSnapshotWaterMark;

	// 自动初始化snapshot
	protected void AutoInitSnapShot() {
		// 如果新的加载进来，老的将被删除
		if (mSnapshot != null) {
			Destroy (mSnapshot.gameObject);
		}

		GameObject parent = GameObject.Find ("UI Root");
		GameObject snapshot = NGUITools.AddChild (parent, Resources.Load ("UI/Snapshot") as GameObject);
		snapshot.name = "Snapshot";
		mSnapshot = snapshot.GetComponent<Snapshot> ();
		mSnapshot.OnClickClose += OnSnapshotClickClose;
	}

	protected void AutoInitSnapShotWatermark() {
		if (mSnapshotWaterMark != null) {
			Destroy (mSnapshotWaterMark.gameObject);
		}
		string path = "UI/SnapshotWaterMark";
		mSnapshotWaterMark = NGUITools.AddChild (GameObject.Find("UI Root"), (Resources.Load (path) as GameObject));
		mSnapshotWaterMark.name = "SnapshotWaterMark";
		// The watermark template stays hidden; DoSnapshot hands it to AppendWatermarkTemplate.
		mSnapshotWaterMark.SetActive (false);
	}



	// 每帧都会调用一次
	// 用于全局处理快捷键之类
	void LateUpdate () {
		// Escape is ignored while a scene is loading.
		if( Input.GetKeyUp(KeyCode.Escape) && !LoadingScene.IsLoading ) { // 插屏左上角退出
			WJUtils.CallAction_Void(16, "");
		}
	}

	// 检测场景加载是否完成 隐藏导航  用于处理异步加载
	protected void OnIsLoadingCheck() {
		if(!LoadingScene.IsLoading) {
			if(mEventMask)
				mEventMask.gameObject.SetActive(false);
			// Runs once: the poll cancels itself before the OnFinishLoading hook fires.
			CancelInvoke ("OnIsLoadingCheck");
			OnFinishLoading ();
		}
	}

	// 处理广告栏刻度, 让ngui的UIAnchor对齐广告条
	protected void AdsUpdate () {
		string[] recs = {"Screen_Bottom", "Screen_BottomRight", "Screen_BottomLeft"};
		Common.SetUIAnchorOffsetByAds (recs);
	}

	protected void OnCheckAdTimer() {
		float offset = mAdsReferenceAnchor.pixelOffset.y;
		bool is_open;
		if (mAdPos == Common.AdsPosition.Top) {
			// For a bottom ad 50 px tall that is visible with an offset of 20, 20 < 49 holds, so
			// AdsUpdate keeps running every 0.03 s until the offset reaches 49. With the ad
			// hidden, any offset above 1 keeps it running. Top ads mirror this with negative
			// offsets.
			is_open = (offset > -Common.GetAdsRealSize ().y + 1 && Common.IsAdsReallyVisible ()) || (offset < -1 && !Common.IsAdsReallyVisible ());
		} else {
			is_open = (offset < Common.GetAdsRealSize ().y - 1 && Common.IsAdsReallyVisible ()) || (offset > 1 && !Common.IsAdsReallyVisible ());
		}
		if (is_open) {
            if (!IsInvoking("AdsUpdate"))
            {
                InvokeRepeating("AdsUpdate", 0.03f, 0.03f);
            }
        } else {
			if (IsInvoking ("AdsUpdate")) {
				CancelInvoke ("AdsUpdate");
			}
		}
	}



	#region snapshot callback

	// 菜单界面拍照
	protected void OnClickTakePhoto() {
		DoSnapshot ();
		SetSceneTouchEnable (false);
	}

	// 快照界面的关闭按钮
	protected void OnSnapshotClickClose() {
		OnNotifySnapshotClose ();
	}

	// 右上角的 "<" 按钮， 跳转到随机场景
	protected void OnClickGohome() {
		// Random.Range with integers excludes the maximum, so this picks "P001" or "P002".
		GotoScene("P00" + Random.Range(1, 3).ToString());
	}

	#endregion snapshot callback



	#region snapshot notify

	// 拍照之前
	protected virtual void OnNotifySnapshotBefore() {
		HideAds ();
		// AdsMask is hidden so it does not appear in the capture; OnNotifySnapshotAfter shows it
		// again.
		var obj = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "AdsMask");
		if (obj != null) {
			obj.SetActive (false);
		}
		SetSceneTouchEnable (false);
	}

	// 拍照之后
	protected virtual void OnNotifySnapshotAfter() {
		var obj = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "AdsMask");
		if (obj != null) {
			obj.SetActive (true);
		}
		SetSceneTouchEnable (true);
	}

	// 突出快照场景
	protected virtual void OnNotifySnapshotClose() {
		WJUtils.ReleaseLastScreenshot();
		Common.ShowAdsLastPos();
		Common.ShowChartBoost(true);
	}

	protected virtual void OnNotityPurchased()
	{
	
	}

	protected virtual void OnNotityGetFree(string getFreeLockKey, int rewarded)
	{
		
	}


	#endregion snapshot notify

	public string QueryCurrentPage() {
		// Returns the enum member's name.
		return GetPageNum().ToString();
	}
		
	protected void SetSceneTouchEnable (bool enable) {
		// The mask blocks touches, so enabling touch means hiding it.
		mEventMask.gameObject.SetActive(!enable);
	}
		
	// 拍照
	protected void DoSnapshot () {
		OnNotifySnapshotBefore ();
		WJSound2D.PlayEffectOneShot ("camera");
		Texture2D tex2d = WJUtils.CaptureScreen (Camera.main);
		WJUtils.AppendWatermarkTemplate (
			mSnapshotWaterMark,
			(tex2d2) => {
				OnNotifySnapshotAfter ();
				LBSnapshot.Current.ShowSnapshot (tex2d2);
                WJUtils.UmengEvent ("useCamera");
                return;
            },
			0.1f, -10);
	}

	protected void ShowAds() {
		Common.ShowAds (mAdPos);
	}

	protected void HideAds() {
		WJUtils.HideAds();
	}

	///<summary>
	/// 打开全局多指触控
	/// </summary>
	protected void OpenTheMultiTouch () {
		// Applies to every UICamera found in the scene.
		var list = Object.FindObjectsOfType<UICamera> ();
		for(int i = 0; i < list.Length; ++i) {
			list [i].allowMultiTouch = true;
		}
	}

	/// <summary>
	/// 不响应多指触摸
	/// </summary>
	protected void CloseTheMultiTouch () {
		var list = FindObjectsOfType<UICamera> ();
		for(int i = 0; i < list.Length; ++i) {
			list [i].allowMultiTouch = false;
		}
	}

	// 图鉴跳转
	protected void GotoScene(string sceneName, string loadingSceneName = "LoadingScene") {
		HideAds ();
		// Ads are hidden and touch is blocked for the transition.
		LoadingScene.GotoScene(sceneName, loadingSceneName, 1);
		SetSceneTouchEnable (false);
	}


	#endregion 内置流程控制函数 和 工具函数

}
