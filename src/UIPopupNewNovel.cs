/*
 * Announces a newly opened novel. In Start the title flips in from 90 degrees about X over one
 * second, while the icon shrinks from 1.8x to normal size over half a second. The collider and the
 * touch_screen object are enabled only when the icon tween completes, so touches register only
 * after that animation.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIPopupNewNovel : UIPopupBase {
	Transform trans;
	Transform icon;
	GameObject touch_screen;

	void Awake() {
		trans = this.transform;
		icon = trans.FindChild("icon");
		icon.localScale = new Vector3(1.8f, 1.8f);
		touch_screen = trans.FindChild("touch_screen").gameObject;
		touch_screen.SetActive(false);
		PopupTitleKey = "novel_new_open";
	}

	void Start() {
		popupTitle.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		HOTween.To(popupTitle.transform, 1f, new TweenParms().Prop("localRotation", Quaternion.Euler(Vector3.zero)).Ease(EaseType.EaseOutCubic));

		HOTween.To(icon, 0.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutCubic).OnComplete(() => {
			trans.GetComponent<Collider2D>().enabled = true;
			touch_screen.SetActive(true);
		}));
	}
}
