/*
 * Shows the result of a unit evolution: a white overlay fades out while the unit's name,
 * description, grade badge, background and illustration appear. SetUserCharacter fills the widgets
 * found in OnAwake and reads the Mutation flag to pick the background, so Mutation has to be set
 * before that call. OnStart plays the result sound and starts the fade. The popup can only be
 * closed after the fade ends, when a click trigger is added to the root object and routed to
 * OnPopupOk.
 */
using System.Collections;
using UnityEngine;

public class UIPopupUnitEvolutionIllust : UIPopupBase
{
    private UILabel ui_unit_name;
    private UILabel ui_unit_desc;

    private UISprite ui_unit_grade;

    private UIWidgetAlpha White_dot;
    private UITexture ui_illust;
    private Transform ui_bg;

    private Transform trans;

    private bool mutation = false;

    public bool Mutation
    {
        set
        {
            mutation = value;
        }
    }
    protected override void OnAwake()
    {
        trans = transform;
        
        ui_unit_name = trans.FindChild("ui_box/ui_name").GetComponent<UILabel>();
        ui_unit_desc = trans.FindChild("ui_box/ui_desc").GetComponent<UILabel>();

        ui_unit_grade = trans.FindChild("ui_box/ui_grade").GetComponent<UISprite>();

        White_dot = trans.FindChild("white_dot").GetComponent<UIWidgetAlpha>();
        // The overlay starts fully opaque, so WhiteOut has the whole range from 1 down to 0 to
        // fade through.
        White_dot.alpha = 1f;
        ui_illust = trans.FindChild("ui_image/ui_illust").GetComponent<UITexture>();
        ui_bg = trans.FindChild("ui_bg");
    }

    protected override void OnStart()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_EVOLUTION_RESULT, 1.0f);
        StartCoroutine(WhiteOut());
    }

    
    /// <summary>
    /// Each pass waits 0.01 s, lowers alpha by 0.01 and then starts a fresh copy of itself while
    /// alpha is still above zero. From 1 that is about 100 passes, and each pass lasts at least one
    /// frame.
    /// </summary>
    private IEnumerator WhiteOut()
    {


        yield return new WaitForSeconds(0.01f);
        White_dot.alpha -= 0.01f;

        if (White_dot.alpha > 0)
        {
            StartCoroutine(WhiteOut());
        }
        else
        {

            // The trigger is added only once the fade has finished, so clicks during the fade do
            // nothing.
            var closeBtn = trans.gameObject.AddComponent<UIEventTrigger>();
            closeBtn.onClick.Add(new EventDelegate(OnClickClose));
        }
    }

    public void SetUserCharacter(UserCharacter afterunit)
    {
        if (afterunit != null)
        {
            ui_unit_name.text = afterunit.Name;
            ui_unit_desc.text = afterunit.Info;
            ui_unit_grade.spriteName = SpriteNameHelper.GetGradeNameBigEX(afterunit.gradeEX);
            ui_unit_grade.MakePixelPerfect();
            ui_unit_grade.transform.localScale = new Vector3(0.6f, 0.6f);

            // Every background is hidden first so that exactly one ends up active. With Mutation
            // false, a grade R unit shows the child named "r".
            for (int i = 0; i < ui_bg.childCount; ++i)
            {
                ui_bg.GetChild(i).gameObject.SetActive(false);
            }
            if (mutation)
            {
                ui_bg.FindChild("mutation").gameObject.SetActive(true);
            }
            else
            {
                ui_bg.FindChild(afterunit.grade.ToString().ToLower()).gameObject.SetActive(true);
            }
            ui_illust.mainTexture = ResourceHelper.LoadCharacterImage(afterunit.resImage);
            ui_illust.MakePixelPerfect();

            if (afterunit.soundData != null)
            {
                string soundName = afterunit.soundData.GetRandomUpgradeSound();
                if (soundName != null)
                {
                    Singleton<FGSoundManager>.Instance.PlayOneChanel(soundName, 1f);
                }
            }

            
        }
    }

    private void OnClickClose()
    {
        OnPopupOk();
    }
}
