/*
 * Popup with a description label: PopupDesc reads and writes its text, ignoring writes when no
 * label is set, and PopupDescKey looks the text up as game text first.
 */
using UnityEngine;

public class UIPopupCommonTitle : UIPopupBase
{
	[SerializeField]
	private UILabel popupDesc;

	public virtual string PopupDesc
	{
		get
		{
			if(popupDesc == null)
			{
				return null;
			}

			return popupDesc.text;
		}

		set
		{
			if(popupDesc == null)
			{
				return;
			}

			popupDesc.text = value;
		}
	}
	
	public virtual string PopupDescKey{

		set{
			string text = Singleton<DataManager>.Instance.GetGameText(value);
			if(text != null){
				PopupDesc = text;
			}
		}
	}

	public virtual Color PopupDescColor{
		
		set{
			popupDesc.color = value;
		}
	}

}
