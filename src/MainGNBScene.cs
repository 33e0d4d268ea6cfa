/*
 * Sets up the main navigation scene and routes the hardware back key through it. Awake resets
 * shared state (resource cache, time scale, running tweens, unit slots) and loads the navigation,
 * so its Instance exists when Start opens the layer held in loadGNBLayer. Because that field is
 * static, callers set it before loading the scene. Update sends Escape either to OnBackKey or, in
 * tutorial mode, only to the open popup.
 */
using UnityEngine;
using Holoville.HOTween;

public class MainGNBScene : MonoBehaviour {
	public static bool IsBackKeyCheck = true;
	private static GNBLayerMode loadGNBLayerMode = GNBLayerMode.GNB_Main;
	public static GNBLayerMode loadGNBLayer
    {
        get
        {
            return loadGNBLayerMode;
        }

        set
        {
            loadGNBLayerMode = value;
        }
    }
	public static bool is_notice_once;

	void Awake ()
	{
        ResourceHelper.ClearCache();
        Singleton<TimeManager>.Instance.TimeScale = 1.0f;

        HOTween.Kill();
        UIUnitSlot.Initialize();

        UIGlobalNavigation.LoadNavigation();
	}
	
	void Start ()
	{
        UIGlobalNavigation.Instance.GNBLayerLoad(loadGNBLayer);

        // SetEventMessage returning true means the tutorial handles the load, so the event view is
        // shown only when it returns false.
        if (!TutorialManager.SetEventMessage(TutorialEvent.GNBSceneLoad))
        {
            UIGlobalNavigation.Instance.EventViewHandler();
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // With IsBackKeyCheck false outside tutorial mode, Escape does nothing.
            if (IsBackKeyCheck == true && !Singleton<DataManager>.Instance.IsTutorialMode)
                OnBackKey();
            else
            {
                if(Singleton<DataManager>.Instance.IsTutorialMode)
                {
                    var popup = UIPopupBase.CurrentPopup();
                    if(popup != null)
                    {
                        popup.OnKeyBack();
                    }
                }
            }

        }
    }

    public void OnBackKey()
    {
        var global_navi = UIGlobalNavigation.Instance;
        if (global_navi.is_move_layer) { return; } //レイヤー移動中は何もしない。

        var popup = UIPopupBase.CurrentPopup();
        if (popup != null)
        {
            //ポップアップ表示中はポップアップの処理を行う。
            popup.OnKeyBack();
            return;
        }
        if (global_navi.currentLayer != null)
        {
            //UI遷移を戻す。
            if (global_navi.currentLayer.gnbLayerMode == GNBLayerMode.GNB_Main)
            {
                //メインのとき
                Singleton<AppManager>.Instance.ExitGamePopup();
            }
            else
            {
                // Layers whose parent is GNB_Main return straight to main; deeper layers step back
                // through their own OnGNBLayerBack.
                if (UIGNBLayer.LayerParent(global_navi.currentLayer.gnbLayerMode) == GNBLayerMode.GNB_Main)
                    global_navi.GNBLayerBack(GNBLayerMode.GNB_Main);
                else
                    global_navi.currentLayer.OnGNBLayerBack();
            }
        }
    }
}
