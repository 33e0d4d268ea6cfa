/*
 * Age check popup for purchases: it fills two labels with the monthly limit for two age groups
 * from the crystal product data, and each of three buttons closes the popup with code 16, 19 or 20
 * for the caller to read.
 */
using UnityEngine;

public class UIPopupPurchaseAgeCheck : UIPopupBase
{
	// Use this for initialization
	void Awake()
	{
		var transform = this.transform;

		var limit16 = transform.FindChild("info/limit0").GetComponent<UILabel>();
		// The "month_limit" game text is a format string whose {0} takes the limit amount.
		limit16.text = string.Format(Singleton<DataManager>.Instance.GetGameText("month_limit"), Singleton<AppManager>.Instance.crystalProduct.minors16);
		var limit19 = transform.FindChild("info/limit1").GetComponent<UILabel>();
		limit19.text = string.Format(Singleton<DataManager>.Instance.GetGameText("month_limit"), Singleton<AppManager>.Instance.crystalProduct.minors19);

		var btns = transform.FindChild("btns");
		FGEventListener.Get(btns.FindChild("btn0").gameObject).onClick = OnClickBtn16;
		FGEventListener.Get(btns.FindChild("btn1").gameObject).onClick = OnClickBtn19;
		FGEventListener.Get(btns.FindChild("btn2").gameObject).onClick = OnClickBtn20;
	}

	void OnClickBtn16()
	{
		OnPopupCustom(16);
	}
	void OnClickBtn19()
	{
		OnPopupCustom(19);
	}
	void OnClickBtn20()
	{
		OnPopupCustom(20);
	}

	void Start()
	{

	}
}
