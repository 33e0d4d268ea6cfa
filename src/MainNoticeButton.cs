/*
 * Shows a count badge on the child notice_count label and reports NGUI clicks to the onClick
 * callback, passing itself so one handler can serve several buttons told apart by index.
 */
using UnityEngine;

public class MainNoticeButton : MonoBehaviour
{
    public System.Action<MainNoticeButton> onClick;
    public int index = -1;

    UILabel ui_notice_count;

    void Awake() {
        ui_notice_count = this.gameObject.transform.FindChild("notice_count").GetComponent<UILabel>();
    }

    public void SetNotiCount(int noti_count) {
        // A count of zero or less hides the badge instead of showing 0.
        if (noti_count > 0) {
            ui_notice_count.gameObject.SetActive(true);
            ui_notice_count.text = string.Format("{0}", noti_count);
        } else {
            ui_notice_count.gameObject.SetActive(false);
        }
    }

    void OnClick() {
        if (onClick == null) return;
        onClick(this);
    }

}
