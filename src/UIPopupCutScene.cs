/*
 * Plays a scripted cut scene in a popup: a background image, two alternating character portraits
 * and a dialogue box whose text types out letter by letter. PushPopup or SetCutSceneData loads the
 * title and its word list. OnStart slides the dialogue box in and then hands control to
 * CutSceneNextStep, a state machine that each tap moves through an optional background effect, a
 * portrait swap and the text of each word. Running tweens and the typing coroutine are kept in
 * fields, so a tap during an animation finishes it at once instead of starting the next step.
 * Every page read is added to logDataList for the log popup, and the popup closes through
 * OnPopupOk when the words run out or skip is pressed.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIPopupCutScene : UIPopupBase
{
    /// <summary>
    /// Stage of the cut scene loop: None and LoadData both mean the next step reads a new word,
    /// SceneEffect runs that word's effect, ImageAni swaps portraits and TextAni shows its text.
    /// </summary>
    public enum CutSceneState
    {
        None = 0,
        LoadData,
        ImageAni,
        TextAni,
        SceneEffect,
    }

    // instance
	private UITexture ui_bg;
    private UITexture ui_image_left;        
    private UITexture ui_image_right;
    private Vector3 image_scale_org;
    private Vector3 image_scale_tween;

    private UIPanel ui_dialog;
	private UILabel ui_name;
    private UILabel ui_text;
    private UISprite btn_log;
    private UISprite btn_next;
    private UISprite btn_skip;
    private UISprite ui_black;

    // data
    private DataManager dataManager;

    [SerializeField]
    private int word_list_index = -1;

    private ExportCutSceneTitle cutSceneTitle;                                  // 타이틀 데이터
    private List<ExportCutSceneWord> cutSceneWordList;                          // 스토리 단어 데이터
    private ExportCutSceneWord currentWordData;                                 // 현재 처리하는 단어

    /// <summary>
    /// One entry per text page read, in reading order; IntroTitle clears it and OnClickLog passes
    /// this same list to the log popup.
    /// </summary>
    private List<CutSceneLogData> logDataList = new List<CutSceneLogData>();

    /// <summary>
    /// Portrait resource of the last swap; a following word with an equal name keeps the current
    /// portrait with no fade.
    /// </summary>
    private string prev_image;

    // routine
    [SerializeField]
    private CutSceneState cutSceneState;


    public enum SlideFocus
    {
        None = 0,
        Left,
        Right
    }

    /// <summary>
    /// ImageAni toggles this on each new image, so the first image goes left (None becomes Left)
    /// and later ones alternate right, left.
    /// </summary>
    private SlideFocus currentFocus = SlideFocus.None;

    /// <summary>
    /// Non-null while a portrait swap runs; the completion callback on the left sequence sets both
    /// back to null, which is how ImageAni tells a finished swap from a running one.
    /// </summary>
    private Sequence tweenImageLeft;
    private Sequence tweenImageRight;
    private Sequence tweenEffectType;


    // text
    private string page_text = null;
    /// <summary>
    /// ReadNextTextPage takes the whole text as one page, so this index jumps from 0 straight to
    /// the text length.
    /// </summary>
    private int page_text_index = 0;

    /// <summary>
    /// When true, OnFinishedCutScene closes at once and leaves the portraits on screen instead of
    /// fading them out first.
    /// </summary>
    private bool _img_remain = false;
                



    #region MonoBehaviour Functions

    // 스토리 화면 생성
    public static UIPopupCutScene PushPopup(ExportCutSceneTitle titleData)
    {
        if (titleData == null)
        {
            return null;
        }

        string name = "ui_popup_cutscene";
        UIPopupCutScene popup = UIPopupBase.Push(name) as UIPopupCutScene;
        popup.SetCutSceneData(titleData);
        return popup;
    }

    protected override void OnAwake()
    {
        this.dataManager = Singleton<DataManager>.Instance;

        Transform trans = this.transform;

        ui_bg = trans.FindChild("ui_bg/ui_bg").GetComponent<UITexture>();
        ui_image_left = trans.FindChild("ui_bg/ui_image_left").GetComponent<UITexture>();
        ui_image_right = trans.FindChild("ui_bg/ui_image_right").GetComponent<UITexture>();

        image_scale_org = ui_image_left.transform.localScale;
        image_scale_tween = this.image_scale_org * 0.95f;

        ui_dialog = trans.FindChild("ui_dialog").GetComponent<UIPanel>();

        Transform trans_box = trans.FindChild("ui_dialog/ui_box");
        ui_name = trans_box.FindChild("ui_name").GetComponent<UILabel>();
        ui_text = trans_box.FindChild("ui_text").GetComponent<UILabel>();
        btn_log = trans_box.FindChild("btn_log").GetComponent<UISprite>();
        btn_next = trans_box.FindChild("btn_next").GetComponent<UISprite>();
        btn_skip = trans.FindChild("ui_dialog/btn_skip").GetComponent<UISprite>();
        btn_skip.gameObject.SetActive(false);
    }	

    protected override void OnStart()
    {
        IntroTitle();
    }

    public override bool OnKeyBack()
    {		
        return false; // back키 return false
    }	

    #endregion MonoBehaviour Functions

    #region Public Functions

    public bool IMG_REMAIN { get { return _img_remain; } set { _img_remain = value; } }

    public void SetCutSceneData(ExportCutSceneTitle cutSceneData)
    {
        // A null title leaves the word list null too, and the scene then ends on its first step
        // because GetNextWordData finds no words.
        this.cutSceneTitle = cutSceneData;
        this.cutSceneWordList = null;
        if (this.cutSceneTitle != null)
        {
            this.cutSceneWordList = this.dataManager.GetCutSceneWordListById(this.cutSceneTitle.cutscene_id);
        }

        ApplyData();        
    }

    public void SetCutSceneData(int stage_id, ExportCutSceneTitle.SceneType sceneType)
    {
        ExportCutSceneTitle cutSceneData = dataManager.GetCutSceneTitleData(stage_id, sceneType);
        SetCutSceneData(cutSceneData);
    }

    #endregion Public Functions

    #region Local Functions

    // 초기화
    private void ApplyData()
    {
        // Clears text left from earlier data and loads the title's background, or removes the
        // background when there is no title.
        ui_name.text = null;
        ui_text.text = null;
        if (this.cutSceneTitle == null)
        {
            ui_bg.mainTexture = null;
        }
        else
        {
            ui_bg.mainTexture = ResourceHelper.LoadStageImage(this.cutSceneTitle.res_bg);
        }
    }

    

    // 타이틀 출력
    private void IntroTitle()
    {
        this.cutSceneState = CutSceneState.None;

        // Resets the loop so the first step reads word 0.
        word_list_index = -1;
        this.currentWordData = null;

        logDataList.Clear();

		if(cutSceneTitle != null)
		{
			FGSoundManager soundMgr = Singleton<FGSoundManager>.Instance;	
			soundMgr.StopAll ();
			soundMgr.PlayBGM (cutSceneTitle.sound_bgm, true);
		}

        // The clip area starts shifted 800 units, then after a 0.5 second delay tweens back to
        // zero over 0.5 seconds, so the box is fully revealed about one second after start.
        ui_dialog.clipOffset = new Vector2(0, 800f);

        var clip_param = new TweenParms();		
		clip_param.Prop ("clipOffset", new Vector2(0, 0));
        clip_param.Delay(0.5f);

        clip_param.OnComplete(() =>                                            // 텍스트 애니메이션
        {
            // Only once the box is revealed are the tap, skip and log handlers wired, so no input
            // can advance the scene during the intro.
            ui_dialog.clipping = UIDrawCall.Clipping.None;
            btn_skip.gameObject.SetActive(true);

            FGEventListener.Get(ui_bg.gameObject).onClick = OnClickBackGround;
            FGEventListener.Get(btn_skip.gameObject).onClick = OnClickSkip;
            FGEventListener.Get(btn_log.gameObject).onClick = OnClickLog;

            CutSceneNextStep();
        });

        HOTween.To(ui_dialog, 0.5f, clip_param);

	}

    // 화면 터치
    private void OnClickBackGround()
    {
        CutSceneNextStep();
    }

    // 스킵 버튼 터치
    private void OnClickSkip()
    {
        FGSoundManager fgSoundMgr = Singleton<FGSoundManager>.Instance;
        fgSoundMgr.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        OnFinishedCutScene();
    }

    // 로그 버튼 터치
    private void OnClickLog()
    {
        FGSoundManager fgSoundMgr = Singleton<FGSoundManager>.Instance;
        fgSoundMgr.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        UIPopupCutSceneLog popup = UIPopupCutSceneLog.Push("ui_popup_cutscenelog") as UIPopupCutSceneLog;
        popup.SetLogDataList(logDataList);
        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    // 다음 단어 데이터 읽기
    private bool GetNextWordData()
    {
        // From -1 the first call reads index 0. Past the end, or with no list, the index returns
        // to -1 and currentWordData to null, so the caller ends the scene.
        word_list_index++;
        if (this.cutSceneWordList != null && this.cutSceneWordList.Count > word_list_index)
        {
            this.page_text_index = 0;
            this.currentWordData = this.cutSceneWordList[word_list_index];
            return true;
        }
        else
        {
            word_list_index = -1;
            this.currentWordData = null;
            return false;
        }               
    }

    // 컷신 다음 단계 진행
    private void CutSceneNextStep()
    {
        // Steps chain within one call by recursing: a plain word with a new portrait goes
        // LoadData, then ImageAni, which starts a fade whose completion callback moves to TextAni
        // and starts typing with no further tap.
        switch (this.cutSceneState)
        {
            case CutSceneState.None:
            case CutSceneState.LoadData:
                if (GetNextWordData() == false)
                {
                    OnFinishedCutScene();
                    return;
                }

                // 다음 단어가 스크립트이면 연출로 간주함
                if (this.currentWordData.ftype != ExportCutSceneWord.EffectType.None)
                {
                    cutSceneState = CutSceneState.SceneEffect;
                    CutSceneNextStep();
                }
                else
                {
                	cutSceneState = CutSceneState.ImageAni;
					CutSceneNextStep();
				}
                break;

            case CutSceneState.ImageAni:
                // Both null means no swap is running, so a new one starts; otherwise this tap only
                // finishes the running swap.
                if (tweenImageLeft == null || tweenImageRight == null)                  // 애니메이션 끝났을때 다음 단계
                {
                    if (string.Equals(this.currentWordData.res_image, this.prev_image))             // 이전 패널과 새로운 패널이 같을 경우 이미지 애니메이션 스킵
                    {
                        cutSceneState = CutSceneState.TextAni;
                        CutSceneNextStep();
                        return;
                    }

                    if (currentFocus == SlideFocus.Left)                                // 그외는 이미지 스와프
                    {
                        currentFocus = SlideFocus.Right;
                    }
                    else
                    {                        
                        currentFocus = SlideFocus.Left;
                    }

                    SetCharacterImageFocus(currentFocus, this.currentWordData.res_image, () =>
					{
						tweenImageLeft = null;
						tweenImageRight = null;

						cutSceneState = CutSceneState.TextAni;
						CutSceneNextStep();
					});
					prev_image = this.currentWordData.res_image;
                }
                else
                {
                    // Right is completed before left because completing left fires the callback
                    // that sets both fields to null; the reverse order would call Complete on a
                    // null right sequence.
                    tweenImageRight.Complete();                                         // 진행 중인 트위너를 끊고 상태 전환
                    tweenImageLeft.Complete();
                }
                break;

            case CutSceneState.TextAni:                                                 // 텍스트 출력
                // False once the page has been typed and another tap arrives, or when the word has
                // no text; the next word is then read in this same call.
                if (AniTextNextStep() == false)
                {
                    cutSceneState = CutSceneState.LoadData;
                    CutSceneNextStep();
                }
                break;

            case CutSceneState.SceneEffect:
                // A tap during the fade finishes it; its completion callback then moves on to
                // ImageAni.
                if (tweenEffectType != null)
                {
                    tweenEffectType.Complete();
                }
                else
                {
                    SetEffectType(this.currentWordData.ftype, () =>
					{
						tweenEffectType = null;
						cutSceneState = CutSceneState.ImageAni;
						CutSceneNextStep();                        
					});
                }
                break;
        }
    }
	
    private void OnFinishedCutScene()
    {
        // Handlers are removed first so taps during the closing fade cannot advance the scene
        // again.
        FGEventListener.Get(ui_bg.gameObject).onClick = null;
        FGEventListener.Get(btn_skip.gameObject).onClick = null;
        FGEventListener.Get(btn_log.gameObject).onClick = null;
        currentFocus = SlideFocus.None;
        if (!IMG_REMAIN)
        {
            // SlideFocus.None fades both portraits out over 0.2 seconds; sound stops and the popup
            // closes only when that fade completes.
            SetCharacterImageFocus(currentFocus, null, () =>
            {
                tweenImageLeft = null;
                tweenImageRight = null;

                FGSoundManager fgSoundMgr = Singleton<FGSoundManager>.Instance;
                fgSoundMgr.StopAll();

                OnPopupOk();
            });
        }
        else
        {
            tweenImageLeft = null;
            tweenImageRight = null;

            FGSoundManager fgSoundMgr = Singleton<FGSoundManager>.Instance;
            fgSoundMgr.StopAll();

            OnPopupOk();
        }
    }

	private void AniNextButton(bool is_play)
	{
		// true restarts the next button's blink from the beginning; false stops it and leaves the
		// button fully opaque.
		var tween = btn_next.GetComponent<TweenAlpha>();

		if(is_play)
		{
			tween.ResetToBeginning ();
			tween.Play (true);
		}
		else
		{
			tween.enabled = false;
			tween.value = 1f;
		}
	}

    // 텍스트 애니메이션 다음 단계
    private bool AniTextNextStep()
    {
        if (this.currentWordData == null)
        {
            return false;
        }
        ui_name.text = this.currentWordData.Name;

        // No coroutine means typing is not running: either this word's page has not been shown
        // yet, or it finished typing and this tap asks for the next page.
        if (textFlowCoroutine == null)
        {
			AniNextButton(false);

            if (this.page_text_index == 0)
            {
                // 음성 재생
				if (string.IsNullOrEmpty (this.currentWordData.res_sound) == false && this.currentWordData.res_sound != "0") {					
					FGSoundManager fgSoundMgr = Singleton<FGSoundManager>.Instance;
					fgSoundMgr.PlayVoice(this.currentWordData.res_sound, 1f);		 
				}
            }

            // For the text "Hello", the first call reads the page and starts typing; a later call
            // finds page_text_index at 5, ReadNextTextPage fails and the caller moves to the next
            // word. Empty text fails on the first call, so that word only sets the name and voice.
            if (ReadNextTextPage() == false)
            {
                return false;
            }

            textFlowCoroutine = this.StartCoroutine(TextFlowAnimation());
            return true;        
        }
        else
        {
            // A tap during typing stops the coroutine and shows the whole page at once.
            this.StopCoroutine(textFlowCoroutine);
            textFlowCoroutine = null;

            ui_text.text = page_text;

			AniNextButton(true);
        }
        
        return true;
    }

    // 텍스트 페이지 넘기기
    private bool ReadNextTextPage()
    {
        if (this.currentWordData == null)
        {
            return false;
        }

        string fulltext = this.currentWordData.Text;
        if (string.IsNullOrEmpty(fulltext))
        {
            return false;
        }

        if (fulltext.Length > this.page_text_index)
        {
            this.page_text = fulltext;
            this.page_text_index += this.page_text.Length;

            // The page enters the log when it is read, before it has been typed out.
            logDataList.Add(new CutSceneLogData(this.currentWordData.Name, this.page_text));
        }
        else
        {
            this.page_text = null;
            return false;
        }

        return true;
    }

    // 텍스트 애니메이션
    private Coroutine textFlowCoroutine = null;
	private static PopupMessage m_popupMessageCancel;

    IEnumerator TextFlowAnimation()
    {
        float text_time = 0f;

        if (!string.IsNullOrEmpty(this.page_text))
        {
            while (true)
            {
                // 50 characters per second of unscaled time, so typing ignores Time.timeScale; at
                // 60 frames per second about 0.83 characters appear per frame, and a 100 character
                // page takes 2 seconds.
                text_time += Time.unscaledDeltaTime * 50;
                int text_index = (int)text_time;
                if (text_index >= this.page_text.Length)
                {
                    break;
                }

                // When the cut falls on an NGUI markup symbol such as a colour tag, ParseSymbol
                // moves the index past it and the clock follows, so a half tag is never shown and
                // the tag takes no typing time.
                if (NGUIText.ParseSymbol(this.page_text, ref text_index))
                {
                    text_time = text_index;
                }

                ui_text.text = this.page_text.Substring(0, text_index);
                yield return null;
            }
        }

        ui_text.text = this.page_text;
        // Clearing the field tells AniTextNextStep that typing ended on its own.
        textFlowCoroutine = null;

		AniNextButton(true);
        yield return null;
    }

    private void SetEffectType(ExportCutSceneWord.EffectType effectType, TweenDelegate.TweenCallback onComplete)
    {
        // Tints the background to black (or back to white for BGFadeOutBlack) over 0.3 seconds;
        // onComplete sits on the inner tween, and the sequence is kept so a tap can finish it.
        if (effectType == ExportCutSceneWord.EffectType.BGFadeInBlack)
        {
            this.tweenEffectType = new Sequence();
            this.tweenEffectType.Append(
                            HOTween.To(this.ui_bg, 0.3f, new TweenParms().Prop("color", Color.black).OnComplete(onComplete))
                                          );

            this.tweenEffectType.Play();
        }

        else if (effectType == ExportCutSceneWord.EffectType.BGFadeOutBlack)
        {
            this.tweenEffectType = new Sequence();
            this.tweenEffectType.Append(
                            HOTween.To(this.ui_bg, 0.3f, new TweenParms().Prop("color", Color.white).OnComplete(onComplete))
                                          );

            this.tweenEffectType.Play();
        }
        else
        {
            // Other effect types run onComplete immediately, so the word goes straight on to
            // ImageAni.
            if (onComplete != null)
                onComplete();
        }
    }

    /// <summary>
    /// centerfocus picks the slot that gets the new texture and fades from 0 to 1 while the other
    /// fades to 0, both linear over 0.2 seconds; None fades both out. An empty res_name leaves the
    /// chosen slot with no texture.
    /// </summary>
    private void SetCharacterImageFocus(SlideFocus centerfocus, string res_name, TweenDelegate.TweenCallback onComplete)
    {
        Texture tex = null;
        UIWidgetAlpha alpha = null;
        if (centerfocus == SlideFocus.Left)
        {
            if (!string.IsNullOrEmpty(res_name))
            {
                tex = ResourceHelper.LoadCutsceneImage(res_name);
            }
            this.ui_image_left.mainTexture = tex;

            alpha = this.ui_image_left.GetComponent<UIWidgetAlpha>();
            this.ui_image_left.alpha = 0;
            this.tweenImageLeft = new Sequence();
            this.tweenImageLeft.Insert(0f,
                HOTween.To(this.ui_image_left, 0.2f, new TweenParms().Prop("alpha", 1.0f).Ease(EaseType.Linear)));
            this.tweenImageLeft.Play();

            this.tweenImageRight = new Sequence();
            this.tweenImageRight.Insert(0f,
                HOTween.To(this.ui_image_right, 0.2f, new TweenParms().Prop("alpha", 0f).Ease(EaseType.Linear)));
            this.tweenImageRight.Play();
        }
        else if (centerfocus == SlideFocus.Right)
        {
            
            if (!string.IsNullOrEmpty(res_name))
            {
                tex = ResourceHelper.LoadCutsceneImage(res_name);
            }
            this.ui_image_right.mainTexture = tex;
            this.ui_image_right.alpha = 0;

            this.tweenImageRight = new Sequence();
            this.tweenImageRight.Insert(0f,
                HOTween.To(this.ui_image_right, 0.2f, new TweenParms().Prop("alpha", 1.0f).Ease(EaseType.Linear)));
            this.tweenImageRight.Play();

            this.tweenImageLeft = new Sequence();
            this.tweenImageLeft.Insert(0f,
                HOTween.To(this.ui_image_left, 0.2f, new TweenParms().Prop("alpha", 0f).Ease(EaseType.Linear)));
            this.tweenImageLeft.Play();
        }
        else
        {
            this.tweenImageLeft = new Sequence();
            this.tweenImageLeft.Insert(0f,
                HOTween.To(this.ui_image_left, 0.2f, new TweenParms().Prop("alpha", 0f).Ease(EaseType.Linear)));
            this.tweenImageLeft.Play();

            this.tweenImageRight = new Sequence();
            this.tweenImageRight.Insert(0f,
                HOTween.To(this.ui_image_right, 0.2f, new TweenParms().Prop("alpha", 0f).Ease(EaseType.Linear)));
            this.tweenImageRight.Play();
        }

        // In every branch the callback hangs on the left sequence, whichever side fades in.
        this.tweenImageLeft.ApplyCallback(CallbackType.OnComplete, onComplete);
    }

  #endregion Local Functions
}
