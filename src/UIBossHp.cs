/*
 * Shows a boss health gauge with two stacked progress bars, an element icon and a pulsing warning
 * sprite. Setting TargetUnit copies the unit's max HP, HP and element. SetHp and SetMaxHp then
 * call UpdateUI, which fills the top bar at once and lets the middle bar catch up after a delay,
 * so recent damage stays visible. At 30% fill or less a looping fade runs on the warning sprite
 * until the fill rises again. Show and Hide slide the whole gauge vertically.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

[Serializable]
public class UIBossHp : MonoBehaviour
{
    /// <summary>
    /// Fill fraction at or below which the warning starts; 300 of 1000 HP gives exactly 0.3 and
    /// already triggers it.
    /// </summary>
    private const float WarningAlramRate = 0.3f;
    static public Dictionary<CharacterElement, string> elementSpriteDic;

    public UISprite hpBar;
    public UISprite elementSprite;
    private const string formatHp = "{0}/{1}";

    private int _maxHp;
    private int _currentHp;
    public UIProgressBar progressBarHpTop, progressBarHpMiddle;
    public UISprite warningSprite;

    private Tweener tweener;
    private Tweener tweenerWarning;

    private Unit targetUnit;

    /// <summary>
    /// Runs once before the type is first used. Elements other than these five have no entry, so
    /// SetElement throws KeyNotFoundException for them.
    /// </summary>
    static UIBossHp()
    {
        if (elementSpriteDic == null)
        {
            elementSpriteDic = new Dictionary<CharacterElement, string>(5);

            elementSpriteDic[CharacterElement.FIRE]   = ("icon_bossgage_f");
            elementSpriteDic[CharacterElement.WATER]  = ("icon_bossgage_w");
            elementSpriteDic[CharacterElement.TREE]   = ("icon_bossgage_t");
            elementSpriteDic[CharacterElement.LIGHT]  = ("icon_bossgage_l");
            elementSpriteDic[CharacterElement.DARK]   = ("icon_bossgage_n");
        }
    }

    public Unit TargetUnit
    {
        get { return targetUnit; }
        set
        {
            targetUnit = value;
            // Max HP is set before SetHp so that the clamp there uses this unit's maximum, not the
            // previous target's.
            _maxHp = targetUnit.HPMax;
            SetHp(targetUnit.HP);
            SetElement(targetUnit.Element);
        }
    }

    public float CurrentProgress
    {
        get
        {
            return progressBarHpTop.value;
        }
    }

    public void SetMaxHp(int maxHp)
    {
        _maxHp = maxHp;
        UpdateUI();
    }

    public void SetHp(int currentHp)
    {
        // Keeps HP between 0 and the current max: -20 becomes 0, and 1200 with a max of 1000
        // becomes 1000.
        _currentHp = Mathf.Clamp(currentHp, 0, _maxHp);
        UpdateUI();
    }

    public void UpdateUI()
    {
        if (tweener != null && false == tweener.isComplete)
        {
            tweener.Complete();
        }

        float progress = (float)_currentHp / _maxHp;
        // A nonzero fill under 1% is raised to 1% so a nearly dead boss still shows a sliver: 5 of
        // 1000 HP gives 0.005, drawn as 0.01, while exactly 0 stays empty.
        if (progress != 0 && progress <= 0.01f)
        {
            progress = 0.01f;
        }
        progressBarHpTop.value = progress;
        HOTween.To(progressBarHpMiddle, 1f, new TweenParms().Prop("value", progress).Delay(1f));

        if (CurrentProgress <= WarningAlramRate)
        {
            if (tweenerWarning == null)
            {
                warningSprite.gameObject.SetActive(true);
                tweenerWarning = HOTween.To(warningSprite, 1f, new TweenParms().Prop("alpha", 0.7f).Loops(-1, LoopType.YoyoInverse));
            }
        }
        else
        {
            if (tweenerWarning != null)
            {
                // Finishing and killing the loop, then zeroing alpha, leaves the sprite hidden and
                // tweenerWarning null so the next low-HP stretch starts a fresh loop.
                tweenerWarning.Complete();
                tweenerWarning.Kill();
                tweenerWarning = null;

                warningSprite.alpha = 0f;
                warningSprite.gameObject.SetActive(false);
            }
        }
    }

    public CharacterElement element;

    public void SetElement(CharacterElement element)
    {
        this.element = element;
        string imageName = elementSpriteDic[element];
        elementSprite.spriteName = imageName;
    }

    public void Show()
    {
        gameObject.SetActive(true);

        Sequence seq = new Sequence();

        // Starts 200 units above its resting spot, then a relative one-second tween brings it back
        // down.
        gameObject.transform.localPosition += new Vector3(0, +200f, 1f);
        seq.Append(HOTween.To(gameObject.transform, 1f, new TweenParms().Prop("localPosition", new Vector3(0, -200f, 1f), true)));

        seq.Play();
    }

    public void Hide()
    {
        Sequence seq = new Sequence();

        // The gauge stays visible for two seconds before sliding up 200 units and being
        // deactivated.
        seq.AppendInterval(2f);
        seq.Append(HOTween.To(gameObject.transform, 1f, new TweenParms().Prop("localPosition", new Vector3(0, +200f, 1f), true)));

        seq.AppendCallback(() =>
        {
            this.gameObject.SetActive(false);
        });


        seq.Play();
    }
}
