/*
 * Drives a battle HUD indicator: it picks which of two gauges belongs to the local player by host
 * status, blinks a "you" arrow three times before hiding it, and swaps an element icon by name
 * from a lookup on UIBossHp.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core.Easing;

public class UIBattleIndicator : MonoBehaviour 
{
	public UIWidget arrowYou;
	public UISprite elementSprite;
	public UIBattleGuage[] battleGuage = new UIBattleGuage[2];

	public UIBattleGuage GetMyBattleGauge()
	{
		// The host owns slot 0 and the guest slot 1; GetAnotherBattleGauge reads the opposite
		// slot.
		return battleGuage[Singleton<GameDataBase>.Instance.IsHost ? 0 : 1];
	}
	public UIBattleGuage GetAnotherBattleGauge()
	{
		return battleGuage[Singleton<GameDataBase>.Instance.IsHost ? 1 : 0];
	}


	public void ShowArrowYou(bool isHost)
	{
		arrowYou.gameObject.SetActive (true);
		arrowYou.alpha = 0;
		// Only the guest moves the arrow; the host keeps the position it already has.
		if(isHost == false)
		{
			arrowYou.transform.localPosition = new Vector3(244f, -70f, 0f);
		}

		// Three half-second fade-in/fade-out pairs with 0.2s gaps last 6×0.5 + 2×0.2 = 3.4
		// seconds.
		Sequence _seqArrow = new Sequence ();
		_seqArrow.Append (HOTween.To (arrowYou, 0.5f, new TweenParms ().Prop ("alpha", 1f)));
		_seqArrow.Append (HOTween.To (arrowYou, 0.5f, new TweenParms ().Prop ("alpha", 0f)));
		_seqArrow.AppendInterval (0.2f);
		_seqArrow.Append (HOTween.To (arrowYou, 0.5f, new TweenParms ().Prop ("alpha", 1f)));
		_seqArrow.Append (HOTween.To (arrowYou, 0.5f, new TweenParms ().Prop ("alpha", 0f)));
		_seqArrow.AppendInterval (0.2f);
		_seqArrow.Append (HOTween.To (arrowYou, 0.5f, new TweenParms ().Prop ("alpha", 1f)));
		_seqArrow.Append (HOTween.To (arrowYou, 0.5f, new TweenParms ().Prop ("alpha", 0f)));
		// Deactivates the arrow after the final fade, undoing the SetActive(true) made at the
		// start.
		_seqArrow.AppendCallback (() => {
			arrowYou.gameObject.SetActive (false);
		});
		_seqArrow.Play ();
	}


	public void SetElement(CharacterElement element)
	{
		string strElement = UIBossHp.elementSpriteDic[element];
		elementSprite.spriteName = strElement;

	}

}
