/*
 * Shows one area's image, act number and name on a clickable entry and reports clicks to a
 * listener. Awake caches the three child widgets, so AreaInfo can be assigned only after Awake has
 * run. Assigning null blanks every widget, and a click is passed to onClickItem with this entry as
 * the argument.
 */
using UnityEngine;

public class UIActImage : MonoBehaviour
{
	public System.Action<UIActImage> onClickItem;

	[SerializeField]
	ExAreaData areaInfo;

	UITexture	ui_image;
	UILabel		ui_act_number;
	UILabel		ui_act_name;

	public ExAreaData AreaInfo
	{
		get
		{
			return areaInfo;
		}
		set
		{
			this.areaInfo = value;
			if (this.areaInfo == null)
			{
				this.ui_image.mainTexture = null;
				this.ui_act_number.text = null;
				this.ui_act_name.text = null;
			}
			else
			{
				this.ui_image.mainTexture = ResourceHelper.LoadStageImage(this.areaInfo.image);
				this.ui_act_number.text = string.Format("Act {0}", this.areaInfo.no);
				this.ui_act_name.text = this.areaInfo.Name;
			}
		}
	}

	void Awake()
	{
		Transform t = this.transform;
		this.ui_image = t.FindChild("ui_image").GetComponent<UITexture>();
		this.ui_act_number = t.FindChild("ui_act_number").GetComponent<UILabel>();
		this.ui_act_name = t.FindChild("ui_act_name").GetComponent<UILabel>();
	}

	void OnClick()
	{
		if (this.onClickItem == null)
		{
			return;
		}
		this.onClickItem(this);
	}
}
