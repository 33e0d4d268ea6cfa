/*
 * Plays the animated reveal of a cube being equipped on a character. Awake caches the Animator and
 * UI widgets and wires two click handlers: the skip button jumps the animation to its result
 * state, and a click anywhere on the popup confirms it. SetCubeEquip must run before UnitVoice,
 * since it stores the character whose upgrade sound UnitVoice plays.
 */
using UnityEngine;

public class UIPopupCubeEquip : UIPopupBase
{

  private Transform trans;
  private Animator ani_controll;

  private UITexture character_img;
  private UILabel ui_desc;
  private UILabel ui_name;
  private UISprite ui_grade;
  private UISprite cube_img;

  UserCharacter baseUnit;

  void Awake()
  {
    trans = this.transform;
    ani_controll = this.GetComponent<Animator>();

    character_img = trans.FindChild("character_img").GetComponent<UITexture>();
    ui_desc = trans.FindChild("ui_box/ui_desc").GetComponent<UILabel>();
    ui_name = trans.FindChild("ui_box/ui_name").GetComponent<UILabel>();
    ui_grade = trans.FindChild("ui_box/ui_grade").GetComponent<UISprite>();
    cube_img = trans.FindChild("fx_grade/ob_cube/ob_cube_img").GetComponent<UISprite>();

    // The skip handler is on the button itself, while the popup-wide handler on this object closes
    // the popup through OnPopupOk.
    UIEventListener.Get(trans.FindChild("btn_skip").gameObject).onClick = OnClickSkipBtn;
    UIEventListener.Get(this.gameObject).onClick = OnClickPopup;
  }

  public void SetCubeEquip(UserCharacter _baseUnit, ExCubeSkill cube)
  {
    baseUnit = _baseUnit;

    // The Animator's "Grade" integer is taken from the cube grade enum value, so animator
    // transitions are chosen by that number.
    ani_controll.SetInteger("Grade", (int)cube.CubeGrade);
    character_img.mainTexture = ResourceHelper.LoadCharacterImage(_baseUnit.resourceData.resImage);
    ui_desc.text = cube.SkillDescription;
    ui_name.text = cube.SkillName;
    // Both the grade sprite and the cube image use the element icon name, so they show the same
    // sprite.
    ui_grade.spriteName = SpriteNameHelper.GetCubeIconName(cube.CubeElement);
    cube_img.spriteName = SpriteNameHelper.GetCubeIconName(cube.CubeElement);
  }


  private void OnClickSkipBtn(GameObject obj)
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1);
    // Disabling the button's collider stops further taps, so the skip jump can happen only once
    // per popup.
    obj.GetComponent<BoxCollider2D>().enabled = false;
    ani_controll.Play("ui_popup_cube_equip_result_01");
  }

  private void OnClickPopup(GameObject obj)
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1);
    this.OnPopupOk();
  }

  public void UnitVoice()
  {
    if (baseUnit.soundData != null)
    {
      // The character may have no upgrade sounds, in which case nothing plays.
      var soundname = baseUnit.soundData.GetRandomUpgradeSound();

      if (soundname != null)
      {
        Singleton<FGSoundManager>.Instance.PlayOneChanel(soundname,1);
      }
    }
  }

  public override bool OnKeyBack()
  {
    // Returns true without calling anything here.
    return true;
  }
}
