/*
 * Shows a user's HP as a text label and three stacked progress bars. It animates each change, and
 * a warning sprite pulses while HP is low. SetMaxHp and SetHp store their values and call
 * UpdateUI. UpdateUI completes any running bar tween before it starts a new one. The object
 * registers for IUserStatusEventHandler broadcasts in Awake and unregisters in OnDestroy.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using FrigLib;

[Serializable]
public class UIUserHp :  MonoBehaviour {
	
	private const string formatHp	= "{0}[00C7FF]/{1}[-]";
	public UISprite hpBar;
	public UILabel hpLabel;
	/// <summary>
	/// This starts at 1 so that the ratio in UpdateUI has a nonzero divisor before SetMaxHp is
	/// called.
	/// </summary>
	private int _maxHp		= 1;
	private int _currentHp	= 0;
	
	public UIProgressBar progressBarHpTop;
	public UIProgressBar progressBarHpMiddlePlus;
	public UIProgressBar progressBarHpMiddleMinus;
	public UISprite warningSprite;

    private Tweener tweener = null;
	private Tweener tweenerWarning = null;

	void Awake() {
		BroadcastSystem.RegisterBroadcastReceiver<IUserStatusEventHandler>( gameObject );
	}
	
	void OnDestroy() {
		BroadcastSystem.UnregisterBroadcastReceiver<IUserStatusEventHandler>( gameObject );
	}

	public void SetMaxHp(int maxHp) {
		_maxHp = maxHp;
		UpdateUI();
	}
	
	public void SetHp(int currentHp) {
		// The value is clamped against whatever maximum is stored at the time of the call, so set
		// the maximum first.
		_currentHp = Mathf.Clamp(currentHp, 0,_maxHp);
		
		UpdateUI();
	}

	public void UpdateUI() {

        if (tweener != null && !tweener.isComplete)
        {
            tweener.Complete();
        }
        
        float from = progressBarHpTop.value;
        // Any nonzero ratio below 1% is shown as 1%, so a unit that is still alive keeps a sliver
        // of bar. For example, 1/200 gives 0.005, which becomes 0.01.
        float to = (float)_currentHp / (float)_maxHp;
		if( to != 0.0f ) {
			if( to < 0.01f ) {
				to = 0.01f;
			}
		}

        // The new ratio is compared with the top bar. On a loss, the top and plus bars snap down
        // and the minus bar drains to match after a 1 s delay. On a gain, the plus and minus bars
        // jump up and the top bar fills after the delay.
        if (to < from)
        {
        	progressBarHpTop.value = to;   
        	progressBarHpMiddlePlus.value = to;
            hpLabel.text = String.Format(formatHp, _currentHp, _maxHp);
            
            tweener = HOTween.To(progressBarHpMiddleMinus, 1.0f, new TweenParms().Prop("value", to).Delay(1.0f));
        }
        else
        {
        	progressBarHpMiddlePlus.value = to;  
        	progressBarHpMiddleMinus.value = to;
            hpLabel.text = String.Format(formatHp, _currentHp, _maxHp);

            tweener = HOTween.To(progressBarHpTop, 1.0f, new TweenParms().Prop("value", to).Delay(1.0f));            


        }

		// At or below 30%, a looping alpha pulse up to 0.7 is created once. Above 30%, the pulse
		// is stopped and the sprite is hidden.
		if (to <= 0.3f) {

			if (tweenerWarning == null) {
				warningSprite.alpha = 0.0f;
				
				tweenerWarning = HOTween.To(warningSprite, 1.0f, new TweenParms().Prop("alpha", 0.7f).Loops(-1, LoopType.YoyoInverse));
			}
		}
		else {
			if (tweenerWarning != null) {
				tweenerWarning.Complete();
				tweenerWarning.Kill();
				tweenerWarning = null;
				warningSprite.alpha = 0.0f;
			}
		}
	}
}
