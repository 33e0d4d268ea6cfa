/*
 * Shows a unit after an over-level upgrade: its illustration, new and maximum level, description,
 * stat gauges and a row of stars copied from a template. SetUsercharacter must be called before
 * Unity's Start, because InitData reads the stored unit there without a null check. The star
 * earned by this upgrade is drawn unlit at first and lit 1.5 seconds later by Eff_Star, which also
 * adds an effect prefab. If GetRandomUpgradeSound returns a name, that sound is played.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UIPopupUnitOverLevelIllust : UIPopupBase 
{

    private GameObject star;
	
	private UserCharacter overUnit;

    private UITexture ui_illust;
    private UILabel next_level;
    private UILabel max_level;
    private UILabel unit_description;
    private UIGrid grid;

    private UIMainStatGage statGage;

    void Awake()
    {
        var trans = transform;

        ui_illust = trans.FindChild("ui_image/ui_illust").GetComponent<UITexture>();
        next_level = trans.FindChild("next_level").GetComponent<UILabel>();
        max_level = trans.FindChild("max_level").GetComponent<UILabel>();
        unit_description = trans.FindChild("unit_description").GetComponent<UILabel>();
        statGage = trans.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();
        grid = trans.FindChild("overlevel/grid").GetComponent<UIGrid>();

        star = trans.FindChild("star").gameObject;
    }

    void Start()
    {
        InitData();
    }

    private void InitData()
    {
        ui_illust.mainTexture = ResourceHelper.LoadCharacterImage(overUnit.resImage);
        ui_illust.MakePixelPerfect();
        next_level.text = overUnit.level.ToString();
        max_level.text = overUnit.GetMaxLevelFinal().ToString();
        unit_description.text = overUnit.Info;
        statGage.SetUserCharacter(overUnit, false);

        // The row has one star fewer than the integer grade value; for example, a value of 4 gives
        // three stars. Index 0 is lit from level_upgrade 1, index 1 from 2, and index 2 only at
        // exactly 3. Any other index keeps the template's sprite.
        for (int i = 0; i < (int)overUnit.grade - 1; ++i)
        {
            UISprite spr = NGUITools.AddChild(grid.gameObject, star).GetComponent<UISprite>();
            switch (i)
            {
                case 0:

                    if (overUnit.level_upgrade > 0)
                    {
                        spr.spriteName = "star_on_45";
                    }
                    else
                    {
                        spr.spriteName = "star_off_45";
                    }
                    break;
                case 1:
                    if (overUnit.level_upgrade > 1)
                    {
                        spr.spriteName = "star_on_60";
                    }
                    else
                    {
                        spr.spriteName = "star_off_60";
                    }
                    break;
                case 2:
                    if (overUnit.level_upgrade == 3)
                    {
                        spr.spriteName = "star_on_75";
                    }
                    else
                    {
                        spr.spriteName = "star_off_75";
                    }
                    break;
            }
            // The star for the current level_upgrade (for example index 1 when it is 2) is
            // switched to its off sprite, so "star_on_60" becomes "star_off_60". Eff_Star then
            // lights it together with the effect.
            if (i == overUnit.level_upgrade - 1)
            {
                spr.spriteName=spr.spriteName.Replace("on","off");
                StartCoroutine(Eff_Star(spr));
            }
            spr.MakePixelPerfect();
        }
        // The template is hidden only after every copy has been made from it. Reposition then lays
        // the copies out in the grid.
        star.SetActive(false);
        grid.Reposition();


        if(overUnit.soundData!=null)
        {
            string soundName = overUnit.soundData.GetRandomUpgradeSound();
            if(soundName!=null)
            {
                Singleton<FGSoundManager>.Instance.PlayOneChanel(soundName, 1f);
            }
        }
    }

    public void SetUsercharacter(UserCharacter usercharacter)
    {
        overUnit = usercharacter;
    }

    private IEnumerator Eff_Star(UISprite eff_icon)
    {
        yield return new WaitForSeconds(1.5f);
        GameObject eff = NGUITools.AddChild(eff_icon.gameObject, ResourceHelper.LoadPrefab("UI/ef_result_overlimit_star")).gameObject;
        // Sets the same lit sprite the loop would have given that star, matching level_upgrade 1
        // to 3 with indices 0 to 2.
        switch (overUnit.level_upgrade)
        {
            case 1:
                eff_icon.spriteName = "star_on_45";
                break;
            case 2:
                eff_icon.spriteName = "star_on_60";
                break;
            case 3:
                eff_icon.spriteName = "star_on_75";
                break;
        }
        eff_icon.MakePixelPerfect();
    }

	private void OnClick() {
        OnPopupOk();	
	}
}
