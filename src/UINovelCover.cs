/*
 * Shows one novel team as a cover tile. Assigning NovelTeam stores the data and calls ApplyData,
 * which loads the thumbnail, toggles the new badge, and fills the name and unlock-count labels.
 * Awake has to run first, because it finds the child widgets by path and sets the frame's click to
 * raise onClick with this cover.
 */
using System;
using UnityEngine;

public class UINovelCover : MonoBehaviour
{
    private UITexture ui_thumbnail;
    private GameObject ui_frame;
    private UISprite ui_new;
    private UILabel ui_name;
    private UILabel ui_count;

    public Action<UINovelCover> onClick;
    private ExportNovelTeam novelTeamData;

    public ExportNovelTeam NovelTeam
    {
        get
        {
            return novelTeamData;
        }
        set
        {
            // The field is stored before ApplyData runs, because ApplyData reads it; assigning
            // null clears the tile.
            this.novelTeamData = value;
            ApplyData();
        }
    }

    private bool IsNewIcon
    {
        get { return ui_new.gameObject.activeSelf; }
        set { ui_new.gameObject.SetActive(value); }
    }

    public bool ThumbnailEnable
    {
        get { return ui_thumbnail.gameObject.activeSelf; }
        set { ui_thumbnail.gameObject.SetActive(value); }
    }

    void Awake()
    {
        Transform tr = transform;
        ui_thumbnail = tr.FindChild("ui_thumbnail").GetComponent<UITexture>();
        ui_new = tr.FindChild("ui_new").GetComponent<UISprite>();
        ui_name = tr.FindChild("ui_desc/ui_name").GetComponent<UILabel>();
        ui_count = tr.FindChild("ui_desc/ui_count").GetComponent<UILabel>();

        // Clicks are taken on the frame object, and AddDragScrollView adds its component to the
        // same object, so drags that start on the frame also reach a parent scroll view.
        ui_frame = tr.FindChild("ui_frame").gameObject;
        FGEventListener.Get(ui_frame).onClick = OnClickThumbnail;
    }

    public void ApplyData()
    {
        if (novelTeamData == null)
        {
            // Null data resets the texture, badge, name and count, so a reused tile does not keep
            // the previous team.
            ui_thumbnail.mainTexture = null;
            IsNewIcon = false;
            SetTeamName(string.Empty);
            SetTeamCount(0, 0);
        }
        else
        {
            ui_thumbnail.mainTexture = ResourceHelper.LoadNovelImage(AppManager.LanguageAppendPrefix(novelTeamData.res_thumb));
            IsNewIcon = novelTeamData.HasNewNovel;
            // When the team lookup returns null, the name label keeps whatever text it had before.
            var teamData = Singleton<DataManager>.Instance.GetTeamDataById(novelTeamData.team_id);
            if(teamData != null)
            {
                SetTeamName(teamData.Name);
            }
            SetTeamCount(novelTeamData.UnLockCount, novelTeamData.PersonCount);
        }
    }

    private void SetTeamName(string name)
    {
        ui_name.text = name;
        // (아이콘 + 조각 2개)미니노벨 하나의 글자크기가 94이다
        // 그 이상 넘어가면 글자 뒤에 ..을 보이게 하고 넘어가지 않게 하기위해 글자 순환하여 length를 줄여서 전체 글자의 크기가 이보다 작을 때 까지 구한다.
        if (ui_name.printedSize.x > 94f)
        {
            // The loop drops one character at a time and adds two dots, then re-measures. For a
            // 10-character name it tries 9 characters, then 8, and so on, and stops at the first
            // width under 94. If none fits, it ends at one character plus "..".
            for (int i = name.Length - 1; i > 0; i--)
            {
                ui_name.text = string.Format("{0}..", name.Substring(0, i));
                if (ui_name.printedSize.x < 94f)
                {
                    break;
                }
            }
        }
    }

    private void SetTeamCount(int min, int max)
    {
        // Uses NGUI colour tags: min 3 and max 5 print "3" followed by "/5" in colour 00D8FF, and
        // [-] closes the colour.
        ui_count.text = string.Format("{0}[00D8FF]/{1}[-]", min, max);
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

    public Vector2 GetThumbnailSize()
    {
        return new Vector2(ui_thumbnail.width, ui_thumbnail.height);
    }
}
