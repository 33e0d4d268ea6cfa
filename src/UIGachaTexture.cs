/*
 * Shows a gacha event's banner images in a wrapped horizontal scroll view and advances it
 * automatically. SetGachaTexture destroys the textures recorded so far and hides the pooled items.
 * It then lays out one item per image URL, downloads each image asynchronously, and restarts the
 * auto-scroll coroutine. Item GameObjects are pooled in reuseObj across calls. Downloaded textures
 * are recorded in unloadTextureList so that TextureDelete, which also runs in OnDestroy, can
 * destroy them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGachaTexture : MonoBehaviour
{
    private UIPanel ui_banner_panel;
    private UIScrollView ui_banner_scroll;
    private UIWrapContent ui_banner_wrap;
    private Transform ui_banner_trans;
    private UICenterOnChild ui_banner_center;
    /// <summary>
    /// Handle to the running auto-scroll coroutine. RunBannerMove uses it to stop the old coroutine
    /// before starting a new one.
    /// </summary>
    private Coroutine coroutineBannerProcess;

    private GameObject ui_texture_item;

    [SerializeField]
    private ApiGachaEvent gachaEvent;
    public ApiGachaEvent GachaEvent { get { return gachaEvent; } }

    /// <summary>
    /// Index of the banner the auto-scroll centered last; the next step moves on from it.
    /// </summary>
    private int pageNow;

    /// <summary>
    /// Textures produced by the downloads, destroyed explicitly in TextureDelete.
    /// </summary>
    List<Texture> unloadTextureList = new List<Texture>();
    List<GameObject> reuseObj = new List<GameObject>();

    void Awake()
    {
        Transform my = this.transform;
        ui_banner_scroll = my.FindChild("ui/ui_scroll").GetComponent<UIScrollView>();
        ui_banner_panel = ui_banner_scroll.GetComponent<UIPanel>();
        ui_banner_trans = my.FindChild("ui/ui_scroll/ui_wrap");
        ui_banner_wrap = ui_banner_trans.GetComponent<UIWrapContent>();
        ui_banner_center = my.FindChild("ui/ui_scroll/ui_wrap").GetComponent<UICenterOnChild>();
        // Every centering reported by the center component restarts the auto-scroll, so the 2 s
        // initial wait begins again.
        ui_banner_center.onCenter = OnCenterBannerItem;

        // Template object that is cloned for each new banner item; it is hidden after layout.
        ui_texture_item = my.FindChild("ui_texture_item").gameObject;
    }

    public void OnDestroy()
    {
        TextureDelete();
    }

    public void SetGachaTexture(ApiGachaEvent _event)
    {
        gachaEvent = _event;
        TextureDelete();
        for (int i = 0; i < reuseObj.Count; i++)
        {
            reuseObj[i].SetActive(false);
        }
        LoadTextureList();
        RunBannerMove(true);
    }

    void TextureDelete()
    {
        for (int i = 0; i < unloadTextureList.Count; i++)
        {
            Destroy(unloadTextureList[i]);
        }
    }

    void LoadTextureList()
    {
        // When the event has no image URLs, nothing is laid out and the pooled items stay hidden.
        if (gachaEvent.event_banner_img_array != null && gachaEvent.event_banner_img_array.Length > 0)
        {
            AppManager appManager = Singleton<AppManager>.Instance;
            // Resets the panel's clip offset and position so that item 0 starts in view.
            ui_banner_panel.clipOffset = Vector2.zero;
            ui_banner_panel.transform.localPosition = Vector3.zero;

            for (int i = 0; i < gachaEvent.event_banner_img_array.Length; i++)
            {
                GameObject addObj;
                // Reuses the i-th pooled object if there is one; otherwise it clones the template
                // and adds the clone to the pool. The pool only ever grows.
                if (reuseObj.Count > i)
                {
                    addObj = reuseObj[i];
                    addObj.transform.localPosition = Vector3.zero;
                }
                else
                {
                    addObj = NGUITools.AddChild(ui_banner_trans.gameObject, ui_texture_item);
                    reuseObj.Add(addObj);
                }
                addObj.SetActive(true);
                addObj.name = string.Format("item_{0}", i);
                // Items are spaced by the wrap's itemSize; for example, an itemSize of 300 puts
                // item_2 at x = 600.
                addObj.transform.localPosition = new Vector3(ui_banner_wrap.itemSize * i, 0f, 0f);
                UITexture texture = addObj.GetComponent<UITexture>();

                // The download callback may arrive much later. It skips on an error, or when the
                // captured UITexture compares to null (for example after it was destroyed), and
                // the item then keeps its existing texture.
                appManager.LoadFromCacheOrDownload(gachaEvent.event_banner_img_array[i],
                    (WWW _www) =>
                    {
                        if (string.IsNullOrEmpty(_www.error) && texture != null)
                        {
                            texture.mainTexture = _www.texture;
                            unloadTextureList.Add(texture.mainTexture);
                            _www.Dispose();
                            _www = null;
                        }
                    }
                    );
            }
            ui_texture_item.SetActive(false);

            ui_banner_scroll.ResetPosition();
        }
    }

    void OnCenterBannerItem(GameObject centeredObject)
    {
        RunBannerMove(true);
    }

    void RunBannerMove(bool isRun)
    {
        if (coroutineBannerProcess != null)
        {
            StopCoroutine(coroutineBannerProcess);
        }

        if (isRun)
        {
            coroutineBannerProcess = StartCoroutine(BannerMoveProcess(2f, 1.5f));
        }
    }

    /// <summary>
    /// Scrolls only when the wrap has more than one child. After start_duration it centers the next
    /// child every loop_duration and wraps past the end; with 3 banners, pageNow 2 gives nextPage
    /// 3, which becomes 0.
    /// </summary>
    IEnumerator BannerMoveProcess(float start_duration, float loop_duration)
    {
        if (ui_banner_trans.childCount > 1)
        {
            yield return new WaitForSeconds(start_duration);

            while (true)
            {
                int nextPage = pageNow + 1;
                if (nextPage >= gachaEvent.event_banner_img_array.Length)
                {
                    nextPage -= gachaEvent.event_banner_img_array.Length;
                }

                Transform target = ui_banner_trans.GetChild(nextPage);
                ui_banner_center.CenterOn(target);
                pageNow = nextPage;

                yield return new WaitForSeconds(loop_duration);
            }
        }
    }
}
