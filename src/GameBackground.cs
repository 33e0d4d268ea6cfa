/*
 * Drives the stage background. Awake takes the fence effect from the FXManager pool, parents it
 * under this object, and builds a plain white sprite for the dimming overlay. LoadBG swaps in a
 * stage image and MoveToBG tweens it to a new position. ShowBackgroundBlack and
 * HideBackgroundBlack fade the overlay in and out with HOTween sequences.
 */
using UnityEngine;
using Holoville.HOTween;

public class GameBackground : MonoBehaviour
{
    [SerializeField]
    private GameObject backgroundImage;

    [SerializeField]
    private GameObject backgroundBlack;

    [SerializeField]
    private FXData fxFence;

    public GameObject GetBackgroundImage()
    {
        return backgroundImage;
    }

    void Awake()
    {
        // ActivateFX by name alone builds a single instance if none is idle. The fence stays
        // parented here until it is released, when AddDisabledFXData returns a GAME effect under
        // the manager.
        fxFence = Singleton<FXManager>.Instance.ActivateFX("ef_fence");
        fxFence.transform.parent = transform;
        fxFence.transform.localPosition = Vector3.zero;
        fxFence.transform.localScale = Vector3.one;

        // White pixels let the SpriteRenderer's color alone set the overlay's color and alpha.
        Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        texture.SetPixel(0, 0, Color.white);
        texture.SetPixel(1, 0, Color.white);
        texture.SetPixel(0, 1, Color.white);
        texture.SetPixel(1, 1, Color.white);
        texture.Apply();

        SpriteRenderer sr = backgroundBlack.GetComponent<SpriteRenderer>();
        sr.sprite = Sprite.Create(texture, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));

        backgroundBlack.SetActive(false);
    }

    public void LoadBG(string name)
    {
        Texture2D originTexture = ResourceHelper.LoadStageImage(name) as Texture2D;
        // The sprite covers the whole loaded texture, with its pivot at the center.
        backgroundImage.GetComponent<SpriteRenderer>().sprite = Sprite.Create(originTexture,
            new Rect(0, 0, originTexture.width, originTexture.height),
            new Vector2(0.5f, 0.5f));
    }

    public void MoveToBG(Vector3 to)
    {
        // Tweens the image's world position over 0.9 seconds.
        HOTween.To(backgroundImage.transform, 0.9f, new TweenParms().Prop("position", to));
    }

    public void SetAnimationFenceAttack(bool value)
    {
        Animator anim = fxFence.GetComponent<Animator>();
        anim.SetBool("Attack", value);
    }

    public void ShowBackgroundBlack()
    {
        backgroundBlack.SetActive(true);

        Color colorStart = Color.black;
        // The overlay starts as fully transparent black and fades in 0.2 seconds to alpha 160/255,
        // about 63 percent.
        colorStart.a = 0;

        SpriteRenderer sr = backgroundBlack.GetComponent<SpriteRenderer>();
        sr.color = colorStart;

        Color colorEnd = Color.black;
        colorEnd.a = 160.0f / 255.0f;

        // HOTW TWEEN version
        Sequence s = new Sequence();
        s.Append(HOTween.To(sr, 0.2f, new TweenParms().Prop("color", colorEnd)));
        s.AppendCallback(() =>
            {
                // Sets the final color exactly once the tween ends.
                sr.color = colorEnd;
            });
        s.Play();
    }

    public void HideBackgroundBlack()
    {
        Color colorEnd = Color.black;
        colorEnd.a = 0;

        SpriteRenderer sr = backgroundBlack.GetComponent<SpriteRenderer>();

        // HOT TWEEN version
        Sequence s = new Sequence();
        // Fades out over 2 seconds. The overlay is deactivated only after the fade, in the
        // callback.
        s.Append(HOTween.To(sr, 2.0f, new TweenParms().Prop("color", colorEnd)));
        s.AppendCallback(() =>
            {
                sr.color = colorEnd;
                backgroundBlack.SetActive(false);
            });
        s.Play();
    }
}
