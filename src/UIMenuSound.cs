/*
 * Sound option layer with three sliders for BGM, effect and voice volume. The sliders start from
 * FGSoundManager's current volumes. Dragging a slider's handle sets that volume live and updates
 * its mute icon, and ending the drag saves the volumes. A channel's mute icon is shown exactly
 * when its slider value is 0.
 */
using UnityEngine;

public class UIMenuSound : UIGNBLayer
{
    private UISlider soundValue;
    private UISlider soundEffectValue;
    private UISlider soundVoiceValue;

    private GameObject mute_sound;
    private GameObject mute_sound_effect;
    private GameObject mute_voice;

    void Awake()
    {
        Transform trans = this.transform;
        // Each slider's start value is read from FGSoundManager before its drag handlers are
        // attached.
        soundValue = trans.FindChild("sound").GetComponent<UISlider>();        
        soundValue.value = Singleton<FGSoundManager>.Instance.SoundBGMVolume;
        soundEffectValue = trans.FindChild("soundeffect").GetComponent<UISlider>();        
        soundEffectValue.value = Singleton<FGSoundManager>.Instance.SoundEffectVolume;
        soundVoiceValue = trans.FindChild("soundvoice").GetComponent<UISlider>();        
        soundVoiceValue.value = Singleton<FGSoundManager>.Instance.SoundVoiceVolume;

        UIEventTrigger uiEventTrigger;
        // The handlers sit on the slider's btn child, so only dragging that handle changes the
        // volume. onDrag fires during every movement, while onDragEnd saves once per drag.
        uiEventTrigger = soundValue.transform.FindChild("btn").gameObject.AddComponent<UIEventTrigger>();
        uiEventTrigger.onDrag.Add(new EventDelegate(SoundSetting));
        uiEventTrigger.onDragEnd.Add(new EventDelegate(SoundValueSave));
        uiEventTrigger = soundEffectValue.transform.FindChild("btn").gameObject.AddComponent<UIEventTrigger>();
        uiEventTrigger.onDrag.Add(new EventDelegate(SoundEffectSetting));
        uiEventTrigger.onDragEnd.Add(new EventDelegate(SoundValueSave));
        uiEventTrigger = soundVoiceValue.transform.FindChild("btn").gameObject.AddComponent<UIEventTrigger>();
        uiEventTrigger.onDrag.Add(new EventDelegate(SoundVoiceSetting));
        uiEventTrigger.onDragEnd.Add(new EventDelegate(SoundValueSave));

        mute_sound = trans.FindChild("mute_sound").gameObject;
        mute_sound_effect = trans.FindChild("mute_sound_effect").gameObject;
        mute_voice = trans.FindChild("mute_voice").gameObject;

        // Awake only turns mute icons on for zero volumes and never hides them.
        if(soundValue.value==0f)
        {
            mute_sound.SetActive(true);
        }
        if(soundEffectValue.value==0f)
        {
            mute_sound_effect.SetActive(true);
        }
        if(soundVoiceValue.value==0f)
        {
            mute_voice.SetActive(true);
        }

        FGEventListener.Get(trans.FindChild("btn_ok").gameObject).onClick = OnClickBtnOk;
    }
    // Use this for initialization
    void Start()
    {
        string titleText = Singleton<DataManager>.Instance.GetGameText("text_sound_option");
        UIGlobalNavigation.Instance.ShowGNBTitle(titleText, GNBTitleType.SubTitle);
    }

    /// <summary>
    /// The BGM volume follows the slider live. The mute icon shows only at exactly 0; for example,
    /// a value of 0.01 hides it.
    /// </summary>
    void SoundSetting()
    {
        Singleton<FGSoundManager>.Instance.SoundBGMVolume = soundValue.value;
        if (soundValue.value == 0f)
        {
            mute_sound.SetActive(true);
        }
        else
        {
            mute_sound.SetActive(false);
        }
    }

    void SoundEffectSetting()
    {
        Singleton<FGSoundManager>.Instance.SoundEffectVolume = soundEffectValue.value;

        if (soundEffectValue.value == 0f)
        {
            mute_sound_effect.SetActive(true);
        }
        else
        {
            mute_sound_effect.SetActive(false);
        }
    }

    void SoundVoiceSetting()
    {
        Singleton<FGSoundManager>.Instance.SoundVoiceVolume = soundVoiceValue.value;

        if (soundVoiceValue.value == 0f)
        {
            mute_voice.SetActive(true);
        }
        else
        {
            mute_voice.SetActive(false);
        }
    }

    /// <summary>
    /// All three sliders share this handler, which persists the volumes through FGSoundManager at
    /// the end of each drag.
    /// </summary>
    void SoundValueSave()
    {
        Singleton<FGSoundManager>.Instance.SaveSoundVolume();
    }

    void OnClickBtnOk()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        OnGNBLayerBack();
    }

    /// <summary>
    /// Separate from the volume save, this saves the user options through AppManager when the
    /// instance tests true.
    /// </summary>
    public void OnDestroy()
    {
        AppManager appManager = Singleton<AppManager>.Instance;
        if (appManager)
        {
            appManager.SaveUserOption();
        }
    }
}
