/*
 * Each click toggles the widget's alpha between 0.2 and 1 over 0.3 seconds. It first finishes and
 * kills any fade still running, so two tweens never compete over alpha.
 */
using UnityEngine;

using Holoville.HOTween;

public class UIElementsButton : MonoBehaviour {

    bool clicked;
    UIWidget widget;

    Tweener tweener;

    void Awake()
    {
        widget = GetComponent<UIWidget>();
        clicked = false;

        tweener = null;
    }

	void OnClick()
    {
        if (tweener != null)
        {
            if (false == tweener.isComplete)
            {
                tweener.Complete();
                tweener.Kill();
            }
        }

        clicked = !clicked;

        if (clicked)
        {
            tweener = HOTween.To(widget, 0.3f, new TweenParms().Prop("alpha", 0.2f));
        }
        else
        {
            tweener = HOTween.To(widget, 0.3f, new TweenParms().Prop("alpha", 1f));
        }
    }
}
