using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Base of every modal popup. Push instantiates a popup under a root of its own (a panel drawn
/// above the previous popup, with a background widget), and keeps it on a static stack until Pop
/// closes it. A popup only reports its buttons through onPopupMessage; the handler decides whether
/// to Pop it.
/// </summary>
public class UIPopupBase : MonoBehaviour
{
	/// <summary>
	/// Popup prefabs are loaded from this folder by name, e.g. "prefabs/PopupUI/ui_popup_common_ok".
	/// </summary>
	public const string PopupPrefabPath = "prefabs/PopupUI/";

	/// <summary>
	/// Depth step between stacked popups: the first popup's panel is drawn at 100, the next at 200,
	/// and the panels inside a popup keep their own depths on top of that.
	/// </summary>
	public const int PopupBaseDepth = 100;

	public class PopupParam
	{
		public UIPopupMsg msg;
		public int param;
		public object obj;
	}

	private static List<UIPopupBase> popupList = new List<UIPopupBase>();

	[SerializeField]
	protected UILabel popupTitle;
	[SerializeField]
	protected UILabel popupText;

	/// <summary>
	/// The root made by Push: it holds the popup panel, the background and the popup itself.
	/// </summary>
	protected GameObject popupRoot;

	/// <summary>
	/// The root, or the popup itself for one not opened by Push.
	/// </summary>
	private GameObject RootObject
	{
		get { return (popupRoot != null) ? popupRoot : gameObject; }
	}
	private UITexture popupBG;

	public int popupDepthBase;
	public UIPopupTween popupTween = UIPopupTween.Tween;
	public PopupParam popupParam = new PopupParam();
	public PopupMessage onPopupMessage;
	public Action onClickBackground;

	private bool isKeyBackUsed = true;

	public string PopupTag { get; set; }

	/// <summary>
	/// False leaves the back key to the popup's owner: OnKeyBack then does nothing.
	/// </summary>
	public bool IsKeyBackUsed
	{
		get { return isKeyBackUsed; }
		set { isKeyBackUsed = value; }
	}

	/// <summary>
	/// The part of the popup the open and close tweens scale; the whole popup when not set.
	/// </summary>
	public GameObject Center { get; set; }

	#region Static popup stack

	public static int PopupCount
	{
		get
		{
			RemoveDestroyedPopup();
			return popupList.Count;
		}
	}

	public static UIPopupBase Push(UIPopupPrefab prefab)
	{
		switch (prefab)
		{
			case UIPopupPrefab.OkCancel:
				return Push("ui_popup_common_OkCancel");
			case UIPopupPrefab.Ok:
			default:
				return Push("ui_popup_common_ok");
		}
	}

	/// <summary>
	/// Loads "prefabs/PopupUI/" + prefabName and opens it above the current popup. The prefab name is
	/// the popup's PopupTag until the caller sets another.
	/// </summary>
	public static UIPopupBase Push(string prefabName)
	{
		GameObject prefab = ResourceHelper.LoadPrefab(PopupPrefabPath + prefabName);
		if (prefab == null)
		{
			return null;
		}

		GameObject root = CreatePopupRoot(prefabName);
		GameObject go = NGUITools.AddChild(root, prefab);
		go.name = prefab.name;

		return AttachPopup(root, go, prefabName);
	}

	/// <summary>
	/// Opens an object the caller has already made (an instantiated prefab, a web view, ...). An
	/// object without a popup component gets a plain UIPopupBase, so it still counts as the top popup.
	/// </summary>
	public static UIPopupBase Push(GameObject go)
	{
		GameObject root = CreatePopupRoot(go.name);
		PlaceUnder(go, root.transform);

		return AttachPopup(root, go, go.name);
	}

	/// <summary>
	/// Closes a popup: it leaves the stack at once, OnDestoryPopup runs, and its root is destroyed
	/// after the close tween. A null popup or one already closed is ignored, so a handler and its
	/// caller may both pop the same popup.
	/// </summary>
	public static void Pop(UIPopupBase popup)
	{
		if (popup == null)
		{
			return;
		}
		if (!popupList.Contains(popup))
		{
			return;
		}

		popupList.Remove(popup);

		popup.OnDestoryPopup();

		GameObject root = popup.RootObject;
		if (popup.popupTween == UIPopupTween.Tween)
		{
			popup.OnPopupTweenClose(() =>
			{
				if (root != null)
				{
					Destroy(root);
				}
			});
		}
		else
		{
			Destroy(root);
		}
	}

	/// <summary>
	/// The popup on top of the stack, or null when none is open.
	/// </summary>
	public static UIPopupBase CurrentPopup()
	{
		RemoveDestroyedPopup();
		if (popupList.Count == 0)
		{
			return null;
		}
		return popupList[popupList.Count - 1];
	}

	/// <summary>
	/// Closes every open popup, the top one first.
	/// </summary>
	public static void Clear()
	{
		RemoveDestroyedPopup();
		List<UIPopupBase> list = new List<UIPopupBase>(popupList);
		for (int i = list.Count - 1; i >= 0; --i)
		{
			Pop(list[i]);
		}
	}

	/// <summary>
	/// The topmost open popup whose PopupTag is tagName, or null.
	/// </summary>
	public static UIPopupBase GetPopupTagName(string tagName)
	{
		RemoveDestroyedPopup();
		for (int i = popupList.Count - 1; i >= 0; --i)
		{
			if (popupList[i].PopupTag == tagName)
			{
				return popupList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// A popup destroyed without Pop (by a scene change, or a web view closing itself) is dropped
	/// from the stack here.
	/// </summary>
	private static void RemoveDestroyedPopup()
	{
		popupList.RemoveAll(popup => popup == null);
	}

	/// <summary>
	/// The root ("&lt;popup name&gt;_root") sits on the UI root panel of layer 8 (NGUITools.CreateUI).
	/// Its panel is drawn PopupBaseDepth above the current top popup, and its background
	/// ("ui_popup_bg") covers the screen under the popup.
	/// </summary>
	private static GameObject CreatePopupRoot(string popupName)
	{
		UIPopupBase top = CurrentPopup();
		int depth = ((top != null) ? top.popupDepthBase : 0) + PopupBaseDepth;

		UIPanel uiPanel = NGUITools.CreateUI(false, 8);

		GameObject root = new GameObject(popupName + "_root");
		PlaceUnder(root, uiPanel.transform);

		UIPanel panel = root.AddComponent<UIPanel>();
		panel.depth = depth;

		GameObject bg = new GameObject("ui_popup_bg");
		PlaceUnder(bg, root.transform);

		UITexture texture = bg.AddComponent<UITexture>();
		texture.depth = -1;
		texture.SetDimensions(Screen.width * 2, Screen.height * 2);
		texture.color = new Color(0f, 0f, 0f, 0.7f);

		return root;
	}

	/// <summary>
	/// Puts go on parent's layer under parent, with no position, rotation or scale of its own.
	/// </summary>
	private static void PlaceUnder(GameObject go, Transform parent)
	{
		go.layer = parent.gameObject.layer;
		Transform t = go.transform;
		t.parent = parent;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	private static UIPopupBase AttachPopup(GameObject root, GameObject go, string tagName)
	{
		UIPopupBase popup = go.GetComponent<UIPopupBase>();
		if (popup == null)
		{
			popup = go.AddComponent<UIPopupBase>();
		}

		popup.popupRoot = root;
		popup.popupBG = root.transform.FindChild("ui_popup_bg").GetComponent<UITexture>();
		popup.popupDepthBase = root.GetComponent<UIPanel>().depth;
		popup.PopupTag = tagName;

		// The panels inside the popup keep their depth order above the popup's own panel.
		UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
		for (int i = 0; i < panels.Length; ++i)
		{
			panels[i].depth += popup.popupDepthBase;
		}

		FGEventListener.Get(popup.popupBG.gameObject).onClick = popup.OnClickPopupBackground;

		popupList.Add(popup);

		return popup;
	}

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		OnAwake();
	}

	void Start()
	{
		OnStart();
		PopupOpen();
	}

	/// <summary>
	/// A popup destroyed without Pop (a web view closing itself) takes its root and background
	/// with it.
	/// </summary>
	void OnDestroy()
	{
		popupList.Remove(this);

		if (popupRoot != null)
		{
			Destroy(popupRoot);
		}
	}

	#endregion

	#region Virtual

	/// <summary>
	/// A plain popup (one whose prefab has no popup class of its own) answers its standard buttons:
	/// "btn_ok" sends Ok and "btn_cancel" sends Cancel. Popup classes bind their own buttons.
	/// </summary>
	protected virtual void OnAwake()
	{
		Transform trans = transform;

		Transform btn_ok = trans.FindChild("btn_ok");
		if (btn_ok != null)
		{
			FGEventListener.Get(btn_ok.gameObject).onClick = OnClickPopupOk;
		}

		Transform btn_cancel = trans.FindChild("btn_cancel");
		if (btn_cancel != null)
		{
			FGEventListener.Get(btn_cancel.gameObject).onClick = OnClickPopupCancel;
		}
	}

	protected virtual void OnStart()
	{
	}

	/// <summary>
	/// The back key cancels the popup unless IsKeyBackUsed is off. Returns whether the key was
	/// handled.
	/// </summary>
	public virtual bool OnKeyBack()
	{
		if (!IsKeyBackUsed)
		{
			return false;
		}

		OnPopupCancel();
		return true;
	}

	public virtual void OnPopupOk()
	{
		popupParam.msg = UIPopupMsg.Ok;
		SendPopupMessage();
	}

	public virtual void OnPopupCancel()
	{
		popupParam.msg = UIPopupMsg.Cancel;
		SendPopupMessage();
	}

	/// <summary>
	/// Called by Pop before the popup closes.
	/// </summary>
	protected virtual void OnDestoryPopup()
	{
	}

	/// <summary>
	/// Called when the open tween ends, or at once when the popup opens without a tween.
	/// </summary>
	public virtual void OnOpenComplete()
	{
	}

	protected virtual void OnPopupTweenOpen(Action onFinish)
	{
		Transform target = (Center != null) ? Center.transform : transform;
		target.localScale = new Vector3(0.8f, 0.8f, 1f);

		TweenParms parms = new TweenParms();
		parms.Prop("localScale", Vector3.one);
		parms.Ease(EaseType.EaseOutBack);
		parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		parms.OnComplete(() =>
		{
			onFinish();
		});

		HOTween.To(target, 0.2f, parms);
	}

	protected virtual void OnPopupTweenClose(Action onFinish)
	{
		Transform target = (Center != null) ? Center.transform : transform;
		HOTween.Kill(target);

		TweenParms parms = new TweenParms();
		parms.Prop("localScale", new Vector3(0.8f, 0.8f, 1f));
		parms.Ease(EaseType.EaseInBack);
		parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		parms.OnComplete(() =>
		{
			onFinish();
		});

		HOTween.To(target, 0.15f, parms);
	}

	public virtual void SetButtonType(UIPopupButtonType type)
	{
	}

	#endregion

	#region Popup text

	public virtual string PopupTitle
	{
		get
		{
			if (popupTitle == null)
			{
				return null;
			}
			return popupTitle.text;
		}
		set
		{
			if (popupTitle == null)
			{
				return;
			}
			popupTitle.text = value;
		}
	}

	/// <summary>
	/// The popup's message. Where the popup holds a text field (UIInput, e.g. the nickname popup),
	/// reading gives what the user typed and setting also fills the field.
	/// </summary>
	public virtual string PopupText
	{
		get
		{
			UIInput[] inputs = GetComponentsInChildren<UIInput>(true);
			if (inputs.Length > 0)
			{
				return inputs[0].value;
			}
			if (popupText == null)
			{
				return null;
			}
			return popupText.text;
		}
		set
		{
			UIInput[] inputs = GetComponentsInChildren<UIInput>(true);
			for (int i = 0; i < inputs.Length; ++i)
			{
				inputs[i].value = value;
			}
			if (popupText == null)
			{
				return;
			}
			popupText.text = value;
		}
	}

	/// <summary>
	/// Sets the title from a game text key.
	/// </summary>
	public virtual string PopupTitleKey
	{
		set
		{
			string text = Singleton<DataManager>.Instance.GetGameText(value);
			if (text != null)
			{
				PopupTitle = text;
			}
		}
	}

	/// <summary>
	/// Sets the message from a game text key.
	/// </summary>
	public virtual string PopupTextKey
	{
		set
		{
			string text = Singleton<DataManager>.Instance.GetGameText(value);
			if (text != null)
			{
				PopupText = text;
			}
		}
	}

	#endregion

	#region Background and depth

	public bool BGEnable
	{
		get
		{
			return popupBG != null && popupBG.gameObject.activeSelf;
		}
		set
		{
			if (popupBG == null)
			{
				return;
			}
			popupBG.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// The background's alpha; a property, so a tween can drive it by name.
	/// </summary>
	public float BGAlpha
	{
		get
		{
			if (popupBG == null)
			{
				return 0f;
			}
			return popupBG.alpha;
		}
		set
		{
			if (popupBG == null)
			{
				return;
			}
			popupBG.alpha = value;
		}
	}

	public Color BGColor
	{
		get
		{
			if (popupBG == null)
			{
				return Color.clear;
			}
			return popupBG.color;
		}
		set
		{
			if (popupBG == null)
			{
				return;
			}
			popupBG.color = value;
		}
	}

	/// <summary>
	/// Moves the popup and every panel in it by offset, e.g. 500 - popupDepthBase draws it at 500.
	/// </summary>
	public void AddPopupBaseDepth(int offset)
	{
		popupDepthBase += offset;

		UIPanel[] panels = RootObject.GetComponentsInChildren<UIPanel>(true);
		for (int i = 0; i < panels.Length; ++i)
		{
			panels[i].depth += offset;
		}
	}

	/// <summary>
	/// False hides the popup with its background without closing it; it stays on the stack.
	/// </summary>
	public bool PopupEnable
	{
		get { return RootObject.activeSelf; }
		set { RootObject.SetActive(value); }
	}

	#endregion

	#region Open and messages

	/// <summary>
	/// Plays the open tween (popupTween Tween) and then OnOpenComplete. Start calls it once; a popup
	/// shown again after PopupEnable = false calls it again.
	/// </summary>
	public void PopupOpen()
	{
		if (popupTween == UIPopupTween.Tween)
		{
			OnPopupTweenOpen(OnOpenComplete);
		}
		else
		{
			OnOpenComplete();
		}
	}

	public void OnPopupBtnSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	}

	public void OnPopupCustom(int param)
	{
		OnMessageParam(UIPopupMsg.Custom, param, null);
	}

	public void OnPopupCustom(int param, object obj)
	{
		OnMessageParam(UIPopupMsg.Custom, param, obj);
	}

	public void OnMessageParam(UIPopupMsg msg, int param, object obj)
	{
		popupParam.msg = msg;
		popupParam.param = param;
		popupParam.obj = obj;
		SendPopupMessage();
	}

	private void SendPopupMessage()
	{
		if (onPopupMessage != null)
		{
			onPopupMessage(this);
		}
	}

	private void OnClickPopupOk()
	{
		OnPopupBtnSound();
		OnPopupOk();
	}

	private void OnClickPopupCancel()
	{
		OnPopupBtnSound();
		OnPopupCancel();
	}

	private void OnClickPopupBackground()
	{
		if (onClickBackground != null)
		{
			onClickBackground();
		}
	}

	#endregion
}
