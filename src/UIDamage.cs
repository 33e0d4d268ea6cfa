/*
 * Floating damage number. SetDamage rewrites the label only when the value changes. Play resets
 * scale and alpha, then moves the label 30 units along direction, grows it to 1.3x, and fades it
 * out between 0.2 and 0.5 seconds.
 */
using UnityEngine;

using Holoville.HOTween;


public class UIDamage : MonoBehaviour
{
    public UILabel  target;
    public int      damage;
    public Vector3  direction;

    public void SetDamage(int value)
    {
        if (this.damage != value)
        {
            this.damage = value;
            this.target.text = this.damage.ToString();
        }
    }

    public void SetDirection(Vector3 direction)
    {
        this.direction = direction;
    }

    public void Play()
    {
        this.transform.localScale = Vector3.one;
        this.target.alpha = 1f;
        HOTween.To(this.transform, 0.5f, new TweenParms().Prop("localPosition", direction*30f, true));
        HOTween.To(this.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1.3f, 1.3f, 1f)));
        HOTween.To(this.target, 0.3f, new TweenParms().Prop("alpha", 0f).Delay(0.2f));
    }

}
