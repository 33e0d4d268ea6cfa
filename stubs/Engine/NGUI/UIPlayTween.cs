// Stand-in for NGUI (UIPlayTween), written from the views that use it: an expanding list item whose prefab plays
// a tween on a click (UIEpisodeTeamItem's "tween", whose open state the code reads from its being active).
using UnityEngine;

// On a click plays the tweeners of tweenTarget forward and back in turn (NGUI's Toggle direction), enabling the
// target before the way forward and disabling it once the way back has finished (EnableThenPlay,
// DisableAfterReverse).
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;

    private bool forward = true;
    private bool disablePending;

    private void OnClick()
    {
        bool playForward = forward;
        forward = !forward;
        if (playForward)
        {
            disablePending = false;
            tweenTarget.SetActive(true);
        }
        else
        {
            disablePending = true;
        }
        foreach (UITweener tweener in tweenTarget.GetComponents<UITweener>())
        {
            tweener.Play(playForward);
        }
    }

    private void Update()
    {
        if (!disablePending)
        {
            return;
        }
        foreach (UITweener tweener in tweenTarget.GetComponents<UITweener>())
        {
            if (tweener.enabled)
            {
                return;
            }
        }
        disablePending = false;
        tweenTarget.SetActive(false);
    }
}
