/*
 * Holds one emblem icon's selection data and forwards NGUI clicks to its onClick callback.
 */
using UnityEngine;

public class EmblemData : MonoBehaviour
{
	public System.Action<EmblemData> onClick;
	UIButton button;

	public ApiEquipEmblem SelectEmblemData;

	void Awake()
	{
		button = GetComponent<UIButton>();
	}

	void OnClick()
	{
		if(onClick == null) return;
		
		onClick(this);
	}
}
