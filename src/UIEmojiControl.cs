/*
 * Runs the in-match emoji panel: a slide-out grid of emoji choices, plus one on-screen emoji slot
 * for each player index from 0 to 3. Awake finds child widgets by path. Start loads the emoji
 * list, builds one grid item per entry and snaps the panel shut. Picking an emoji shows it for the
 * local player and sends its index through the game socket manager, while ShowEmojiMessage shows
 * emojis received for other users. OnChangeGameState enables or greys out the panel based on
 * player count and turn, and a disabled panel cannot open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;


public class UIEmojiControl : MonoBehaviour
{
    const int MAX_EMOJI_COUNT = 4;

    /// <summary>
    /// Time-scale independent updating lets the panel slide even while the game's time scale is
    /// slowed or zero.
    /// </summary>
    public UpdateType tweenUpdateType = UpdateType.TimeScaleIndependentUpdate;

    private GameManager gameManager
    {
        get { return GameManager.Instance; }
    }

    public bool IsEnable
    {
        get { return this.gameObject.activeSelf; }
        set
        {
            this.gameObject.SetActive(value);
        }
    }

    UISprite ui_container;
    UIScrollView ui_scroll;
    UIGrid ui_grid;
    UISprite btn_arrow;

    /// <summary>
    /// is_active_box decides whether the panel may open; is_open_box tracks whether it is currently
    /// slid out.
    /// </summary>
    bool is_active_box = true;

    List<ExportEmojiData> emojiDatalist;
    /// <summary>
    /// One displayed emoji per player index; an entry is null when that player shows nothing.
    /// </summary>
    GameObject[] emojiSlotList
        = new GameObject[MAX_EMOJI_COUNT];

    bool is_open_box = false;

    public long MyUserOid;

    public bool IsOpenEmojiBox
    {
        get
        {
            return this.is_open_box;
        }

        set
        {
            // Open and close requests are ignored while the panel is disabled.
            if (IsActiveEmojiBox)
            {
                SetOpenEmojiBox(value);
            }
        }
    }

    public bool IsActiveEmojiBox
    {
        get
        {
            return this.is_active_box;
        }
        set
        {
            if (value)
            {
                ui_container.color = Color.white;
            }
            else
            {
                ui_container.color = Color.gray;
                // The close runs before is_active_box turns false, so the IsOpenEmojiBox setter
                // still sees the panel as active and really slides it shut.
                this.IsOpenEmojiBox = false;
            }
            this.is_active_box = value;
        }
    }

    void Awake()
    {
        Transform t = transform;
        ui_container = t.FindChild("ui_container").GetComponent<UISprite>();
        ui_scroll = t.FindChild("ui_container/ui_scroll").GetComponent<UIScrollView>();
        ui_grid = t.FindChild("ui_container/ui_scroll/ui_grid").GetComponent<UIGrid>();
        btn_arrow = t.FindChild("ui_container/btn_arrow").GetComponent<UISprite>();

        FGEventListener.Get(btn_arrow.gameObject).onClick = OnClickButtonArrow;
    }

    // Use this for initialization
    void Start()
    {
        MyUserOid = Singleton<GameDataBase>.Instance.MyUserOid;
        emojiDatalist = Singleton<DataManager>.Instance.GetEmojiDataList();

        LoadEmojiObjectList();

        this.SetOpenEmojiBox(false, true);
    }

    void LoadEmojiObjectList()
    {
        Transform trans = this.ui_grid.transform;

        FGUtil.DestroyChild(trans);

        if (emojiDatalist != null)
        {
            // Items are added in list order, so a grid child's index equals its emoji's index in
            // emojiDatalist, which OnClickEmojiItem relies on.
            for (int idx = 0; idx < emojiDatalist.Count; idx++)
            {
                ExportEmojiData emoji_data = emojiDatalist[idx];

                GameObject item = NGUITools.AddChild(this.ui_grid.gameObject,
                    ResourceHelper.LoadEmojiObject(emoji_data.res_image)
                    );
                item.name = string.Format("item_{0}", idx);
                item.AddComponent<UIDragScrollView>();
                item.transform.localScale = new Vector3(0.8f, 0.8f);
                Animator animator = item.GetComponent<Animator>();
                // The animator is switched off so the choices in the grid do not play their
                // animation.
                animator.enabled = false;

                UIEventListener.Get(item).onClick = OnClickEmojiItem;

            }
        }

        this.ui_grid.Reposition();
        this.ui_scroll.ResetPosition();
    }

    private void OnClickButtonArrow()
    {
        this.IsOpenEmojiBox = !this.IsOpenEmojiBox;
    }

    void OnClickEmojiItem(GameObject item)
    {
        // Ignored while the player's own emoji is still showing, so one player cannot stack
        // messages.
        if (!this.IsAllowEmoji())
        {
            return;
        }

        this.IsOpenEmojiBox = false;

        Transform item_trans = item.transform;

        Transform trans = ui_grid.transform;

        // The clicked item's position among the grid children serves both as the emoji shown
        // locally and as the index passed to CallEmojiMessage.
        for (int idx = 0; idx < trans.childCount; idx++)
        {
            if (trans.GetChild(idx) == item_trans)
            {
                this.ShowEmojiSlot(GetOwnerUnitIndex(this.MyUserOid), idx);

                var gmanager = this.gameManager;

                if (gmanager != null)
                {
                    StartCoroutine(gmanager.CachedGameSocketManager.CallEmojiMessage(idx));
                }

                return;
            }
        }

    }

    void SetOpenEmojiBox(bool is_open, bool is_force = false)
    {
        if (!this.IsEnable)
        {
            return;
        }

        this.is_open_box = is_open;

        Transform trasnform = this.ui_container.transform;
        Vector3 pos = trasnform.localPosition;

        if (this.is_open_box)
        {
            this.btn_arrow.flip = UIBasicSprite.Flip.Nothing;
            pos.x = 0f;

            this.ui_grid.Reposition();
        }
        else
        {
            this.btn_arrow.flip = UIBasicSprite.Flip.Horizontally;
            // Only x changes: closed puts the container at x 594, open at x 0.
            pos.x = 594f;

        }

        // Start passes is_force to place the container instantly instead of tweening it.
        if (is_force)
        {
            trasnform.localPosition = pos;
            return;
        }

        TweenParms tweenParms = new TweenParms();
        tweenParms.Prop("localPosition", pos);
        tweenParms.UpdateType(this.tweenUpdateType);
        // The scroll view's position is refreshed only after the 0.2-second slide finishes.
        tweenParms.OnComplete(() =>
        {
            this.ui_scroll.UpdatePosition();
        });

        HOTween.To(trasnform, 0.2f, tweenParms);

    }


    bool IsAllowEmoji()
    {
        int index = GetOwnerUnitIndex(this.MyUserOid);

        if (emojiSlotList[index] != null
            && emojiSlotList[index].activeSelf)
        {
            return false;
        }

        return true;
    }

    public void OnChangeGameState()
    {
        GameManager gmanager = this.gameManager;
        GameManager.GameState state_id = 
            (GameManager.GameState)gmanager.CurrentState;

        // A lone player gets a disabled panel, and a kill enables it. In the turn, waiting and
        // enemy-attack states it is disabled only while the local player's unit is acting. Any
        // other state leaves it unchanged.
        if (gmanager.ConnectedUserCount <= 1)
        {
            this.IsActiveEmojiBox = false;
        }
        else if (state_id == GameManager.GameState.KillUnitState)
        {
            this.IsActiveEmojiBox = true;
        }
        else if (state_id == GameManager.GameState.UserTurnState
            || state_id == GameManager.GameState.WaitingState
            || state_id == GameManager.GameState.EnemyAttackState
            )
        {
            if (IsActiveMyTurn())
            {
                this.IsActiveEmojiBox = false;
            }
            else
            {
                this.IsActiveEmojiBox = true;
            }
        }

    }

    private int GetOwnerUnitIndex(long userOid)
    {
        UIUserStatus uiStatus;

        GameManager gmanager = this.gameManager;

        if (gmanager != null)
        {
            UIUserUnit uiUnitList = gmanager.uiGame.GetUIUserUnit();

            if (uiUnitList.GetUIUserStatusByUid(userOid, out uiStatus))
            {
                return uiStatus.index;
            }
        }

        // Falls back to 0 when there is no game manager or the user has no status, so such emojis
        // land in slot 0.
        return 0;
    }

    private bool IsActiveMyTurn()
    {
        GameManager gmanager = this.gameManager;
        
        if (gmanager != null 
            && Singleton<GameDataBase>.Instance.IsUserTurn
            && gmanager.ActiveUnit != null
            && gmanager.ActiveUnit.OwnerUserOid == this.MyUserOid)
        {
            return true;
        }
        return false;
    }

    public void ShowEmojiMessage(long userOid, int emoji_id)
    {
        this.ShowEmojiSlot(GetOwnerUnitIndex(userOid), emoji_id);
    }


    private void ShowEmojiSlot(int index, int emoji_id)
    {
        // Indices outside 0 to 3 would overrun the four-entry slot array, so they are dropped.
        if (index < 0 || index > 3)
        {
            return;
        }

        if (emojiDatalist == null)
        {
            return;
        }

        if (emojiDatalist.Count <= index)
        {
            return;
        }

        ExportEmojiData emoji_data = emojiDatalist[emoji_id];

        GameObject item = emojiSlotList[index];

        // A newer emoji replaces whatever the slot still shows.
        if (item != null)
        {
            Destroy(item);
            item = null;
        }

        item = NGUITools.AddChild(this.gameObject,
            ResourceHelper.LoadEmojiObject(emoji_data.res_image)
            );
        item.name = string.Format("emoji_slot_{0}", index);
        BoxCollider2D box = item.GetComponent<BoxCollider2D>();

        if (box != null)
        {
            // Its collider is turned off so the shown emoji takes no clicks.
            box.enabled = false;
        }

        item.SetActive(true);
        emojiSlotList[index] = item;

        GameManager gmanager = this.gameManager;

        if (gmanager == null)
        {

            // Without a game manager, slots line up in a row: index 0 at x -225, 1 at -75, 2 at 75
            // and 3 at 225, all at y -300, measured in the item's space after zeroing its
            // position.
            item.transform.position = Vector3.zero;
            Vector3 newPos = item.transform.TransformPoint(
                new Vector3(-225 + index * 150, -300));
            item.transform.position = newPos;

        }
        else
        {

            UIUserStatus uiStatus;
            UIUserUnit uiUnitList = gmanager.uiGame.GetUIUserUnit();

            if (uiUnitList.GetUIUserStatus(index, out uiStatus))
            {
                Vector3 newPos = uiStatus.transform.position;
                // With a manager, the emoji sits one world unit above that player's status widget.
                newPos.y = (newPos.y + 1f);
                item.transform.position = newPos;
            }
        }

        AnimationEventTrigger trigger = item.GetComponent<AnimationEventTrigger>();

        if (trigger != null)
        {
            trigger.onAnimationEnd.Add(new EventDelegate(
            () =>
            {
                // Clears the slot only if it still holds this item, since a newer emoji may
                // already occupy it.
                for (int i = 0; i < emojiSlotList.Length; i++)
                {
                    if (emojiSlotList[i] == item)
                    {
                        emojiSlotList[i] = null;
                        break;
                    }
                }
                Destroy(item);
            }
            ));
        }
    }

    IEnumerator EmojiSlotCloseCheck(GameObject emojiSlotitem)
    {
        Animator animator = emojiSlotitem.GetComponent<Animator>();

        if (animator != null)
        {
            animator.SetBool("emoji_ani", true);

            // One frame passes so the animator has entered the state set by the bool before its
            // length is read.
            yield return null; 	// wait one frame
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

            yield return new WaitForSeconds(state.length);
        }
        else
        {
            // Without an animator, the emoji stays for a fixed three seconds.
            yield return new WaitForSeconds(3f);
        }

        for (int i = 0; i < emojiSlotList.Length; i++)
        {
            if (emojiSlotList[i] == emojiSlotitem)
            {
                emojiSlotList[i] = null;
                break;
            }
        }

        Destroy(emojiSlotitem);
    }
}
