/*
 * Shows one novel person as a thumbnail tile in one of four view states. Assigning NovelPerson
 * stores the data and calls ApplyData, which makes sure the widget lookup has run and loads the
 * thumbnail. It then picks a state: no data gives None, a Preparing novel type gives Preparing, a
 * locked novel gives Lock, and anything else gives Show with the new badge taken from the data.
 * The ViewState setter switches the cover, shadow, thumbnail and icon group on or off, and for
 * Preparing and Lock it sets the mark sprite and the localized caption. Clicks on the frame raise
 * onClick with this tile.
 */
using System;
using UnityEngine;

public class UINovelThumbnail : MonoBehaviour
{
    public enum StateView
    {
        None,           // 비우기
        Preparing,      // 서비스 준비중
        Lock,           // 잠김
        Show,           // 보기
    }

    UITexture ui_thumbnail;
    GameObject ui_frame;
    UISprite ui_cover;
    UISprite ui_shadow;
    UISprite ui_new;

    GameObject ui_icon_group;
    UISprite ui_mark;
    UILabel ui_desc;


    public Action<UINovelThumbnail> onClick;
    private ExportNovelPerson novelPersonData;

    public ExportNovelPerson NovelPerson
    {
        get
        {
            return novelPersonData;
        }
        set
        {
            this.novelPersonData = value;
            ApplyData();
        }
    }

    private bool IsNewIcon
    {
        set { ui_new.gameObject.SetActive(value); }
    }

    private UINovelThumbnail.StateView ViewState
    {
        set
        {
            // An empty slot shows only the cover, with no image, shadow or icon.
            if (value == StateView.None)
            {
                ui_icon_group.SetActive(false);
                ui_cover.gameObject.SetActive(true);
                ui_shadow.gameObject.SetActive(false);
                ui_thumbnail.gameObject.SetActive(false);
            }
            else if (value == StateView.Preparing)
            {
                ui_icon_group.SetActive(true);
                ui_cover.gameObject.SetActive(true);
                ui_shadow.gameObject.SetActive(true);
                ui_thumbnail.gameObject.SetActive(true);
                // MakePixelPerfect runs after the sprite name changes so the mark resizes to the
                // new sprite's native size.
                ui_mark.spriteName = "icon_quest_chapter_default_i";
                ui_mark.MakePixelPerfect();
                ui_desc.text = Singleton<DataManager>.Instance.GetGameText("text_preparing");
            }
            else if (value == StateView.Lock)
            {
                ui_icon_group.SetActive(true);
                ui_cover.gameObject.SetActive(true);
                ui_shadow.gameObject.SetActive(true);
                ui_thumbnail.gameObject.SetActive(true);
                ui_mark.spriteName = "mininovel_lock";
                ui_mark.MakePixelPerfect();
                ui_desc.text = Singleton<DataManager>.Instance.GetGameText("text_lock");
            }
            else
            {
                // Show hides the cover and the icon group so the image appears without an overlay,
                // and keeps the shadow.
                ui_icon_group.SetActive(false);
                ui_cover.gameObject.SetActive(false);
                ui_shadow.gameObject.SetActive(true);
                ui_thumbnail.gameObject.SetActive(true);
            }
        }
    }


    void Awake()
    {
        InitUI();
    }

    private void InitUI()
    {
        // A non-null ui_thumbnail means the lookup has already run. This guard lets ApplyData call
        // InitUI safely even when NovelPerson is assigned before Awake, for example on an object
        // that is still inactive.
        if (ui_thumbnail)
        {
            return;
        }

        Transform tr = transform;

        ui_thumbnail = tr.FindChild("ui_thumbnail").GetComponent<UITexture>();

        Transform trFrame = tr.FindChild("ui_frame");
        ui_frame = trFrame.gameObject;
        FGEventListener.Get(ui_frame).onClick = OnClickThumbnail;

        ui_cover = trFrame.FindChild("ui_cover").GetComponent<UISprite>();
        ui_shadow = trFrame.FindChild("ui_shadow").GetComponent<UISprite>();

        ui_new = tr.FindChild("ui_new").GetComponent<UISprite>();

        ui_icon_group = tr.FindChild("ui_icon_group").gameObject;
        ui_mark = tr.FindChild("ui_icon_group/ui_mark").GetComponent<UISprite>();
        ui_desc = tr.FindChild("ui_icon_group/ui_desc").GetComponent<UILabel>();
    }

    public void ApplyData()
    {
        InitUI();
        if (novelPersonData == null)
        {
            ui_thumbnail.mainTexture = null;
            IsNewIcon = false;
            ViewState = StateView.None;
        }
        else
        {
            ui_thumbnail.mainTexture = ResourceHelper.LoadNovelImage(AppManager.LanguageAppendPrefix(novelPersonData.res_thumb));
            // Preparing is checked before the unlock flag, so a preparing novel shows Preparing
            // even if it is unlocked. The new badge stays hidden in both of these non-Show states.
            if (novelPersonData.novel_type == NovelType.Preparing)
            {
                IsNewIcon = false;
                ViewState = StateView.Preparing;
            }
            else if (!novelPersonData.IsUnlock)
            {
                IsNewIcon = false;
                ViewState = StateView.Lock;
            }
            else
            {
                IsNewIcon = novelPersonData.IsNewNovel;
                ViewState = StateView.Show;
            }
        }
    }

    private void OnClickThumbnail()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    public void AddDragScrollView()
    {
        if (ui_frame.GetComponent<UIDragScrollView>() == null)
        {
            ui_frame.AddComponent<UIDragScrollView>();
        }
    }


public void SetWidgetDepth(int base_depth)
    {
        // base_depth is raised to at least 1. Each widget keeps only the last digit of its depth,
        // and base_depth becomes the tens: depth 23 with base 4 gives 3 + 40 = 43, and base 0 is
        // treated as 1, giving 13.
        base_depth = base_depth < 1? 1: base_depth;
        var uiWidgets = GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < uiWidgets.Length; i++)
        {
            uiWidgets[i].depth = (uiWidgets[i].depth % 10) + (base_depth * 10);
        }
    }

    public Vector2 GetThumbnailSize()
    {
        return new Vector2(ui_thumbnail.width, ui_thumbnail.height);
    }
}
