/*
 * Counts down a revive offer in whole seconds once StartWaiting runs, and confirms the popup when
 * it reaches zero. Unscaled time keeps it running even when the game's time scale changes.
 */
using UnityEngine;

public class UIPopupGameBattleRevive : UIPopupBase {

	float waitTime;
	float elapsedTime;
	float remainTime;
	bool played = false;
	
	public UILabel labelNumber;
	public UILabel labelTip;
	public UISprite spriteGuage;
	
	protected override void OnAwake()
	{
		base.OnAwake();
	}
	
	void Update()
	{
		if(!played) {
			return;
		}
		
		elapsedTime += Time.unscaledDeltaTime;
		// Example: waitTime 5 and elapsed 3.2 show 2, with a gauge fill of 0.36.
		remainTime = Mathf.CeilToInt(waitTime - elapsedTime);
		
		labelNumber.text = remainTime.ToString();
		spriteGuage.fillAmount = Mathf.Clamp01(1.0f - (elapsedTime / waitTime));
		
		if(remainTime <= 0) {
			OnPopupOk();
		}
	}
	
	public void StartWaiting(int waitTime, string tip)
	{
		played = true;
		
		this.waitTime = waitTime;
		labelNumber.text = waitTime.ToString();
		labelTip.text = tip;
	}
}
