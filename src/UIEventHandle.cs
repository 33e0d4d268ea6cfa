/*
 * Forwards the OnFinished, OnSubmit and OnSelect messages that a UI object receives to assignable
 * callbacks, passing along its GameObject. GetComponent returns the existing handler or adds one,
 * so repeated calls reuse a single instance.
 */
using UnityEngine;

public class UIEventHandle : MonoBehaviour 
{
	public object parameter;
	public CallBackVoid onFinished;
	public CallBackVoid onSubmit;
	public CallBackBool onSelect;
	
	void OnFinished()
	{
		if(onFinished != null)
			onFinished(gameObject);
	}
	void OnSubmit()
	{
		if(onSubmit != null)
			onSubmit(gameObject);
	}
	
	void OnSelect(bool selected)
	{
		if(onSelect != null)
			onSelect(gameObject,selected);
	}
	
	public static UIEventHandle GetComponent(GameObject go)
	{
		UIEventHandle callBackHandle = go.GetComponent<UIEventHandle>();
		if(callBackHandle == null)
			callBackHandle = go.AddComponent<UIEventHandle>();
		return callBackHandle;
	}

    
}
