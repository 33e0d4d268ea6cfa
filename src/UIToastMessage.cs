/*
 * Shows short toast messages one at a time through a single shared instance. ShowMessage creates
 * the instance from a prefab under a new UI root on first use, queues the message with its
 * duration clamped, and asks for display. ToastMessageProc shows the head of the queue: it fades
 * the panel alpha in, then fades it out after the message's duration. OnCompleteToast then removes
 * that message and either starts the next one or hides the object. A non-null ui_tweener marks a
 * toast in progress, so messages added meanwhile wait in the list.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToastMessage : MonoBehaviour
{
    public struct ToastData
    {
        public string message;
        public float duration;
        public UIToastMessage.AlignMode align;

        public ToastData(string msg, float duration, UIToastMessage.AlignMode align)
        {
            this.message = msg;
            this.duration = duration;
            this.align = align;
        }
    }

    public enum AlignMode
    {
        Top,
        Center,
        Bottom
    }

    private static UIToastMessage instance;
    private UIPanel ui_panel;
    private UILabel ui_message;
    private Tweener ui_tweener;
    private UIToastMessage.AlignMode align_mode;
    private List<UIToastMessage.ToastData> toastDataList = new List<UIToastMessage.ToastData>();

    public string message
    {
        get
        {
            return this.ui_message.text;
        }
        set
        {
            this.ui_message.text = value;
        }
    }

    public UIToastMessage.AlignMode alignMode
    {
        get
        {
            return this.align_mode;
        }
        set
        {
            this.align_mode = value;
            switch (this.align_mode)
            {
                case UIToastMessage.AlignMode.Top:
                    // Top and Bottom sit 350 units above and below the panel centre.
                    this.ui_message.transform.localPosition = new Vector3(0f, 350f);
                    break;
                case UIToastMessage.AlignMode.Center:
                    this.ui_message.transform.localPosition = Vector3.zero;
                    break;
                default:
                    this.ui_message.transform.localPosition = new Vector3(0f, -350f);
                    break;
            }
        }
    }

    public static UIToastMessage ShowMessage(string message, UIToastMessage.AlignMode align = UIToastMessage.AlignMode.Bottom, float duration = 2f)
    {
        if (instance == null)
        {
            GameObject original = ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_toast_message");
            instance = NGUITools.AddChild(NGUITools.CreateUI(false, 8).gameObject, original).GetComponent<UIToastMessage>();
            instance.name = original.name;
        }
        // The duration is clamped to 1–5 seconds: 0.5 becomes 1, and 10 becomes 5.
        instance.toastDataList.Add(new UIToastMessage.ToastData(message, Mathf.Clamp(duration, 1f, 5f), align));
        instance.ShowToast();
        return instance;
    }

    private void Awake()
    {
        // The first instance to wake is kept; any later copy destroys itself before it caches
        // widgets.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            UnityEngine.Object.Destroy(base.gameObject);
            return;
        }
        this.ui_panel = base.GetComponent<UIPanel>();
        this.ui_message = base.transform.FindChild("ui_message").GetComponent<UILabel>();
        // The panel starts fully transparent, so nothing shows until the fade-in begins.
        this.ui_panel.alpha = 0f;
    }

    private void ShowToast()
    {
        if (toastDataList.Count > 0)
        {
            ToastMessageProc();
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void ToastMessageProc()
    {
        float tween_duration = 0.3f;

        // A running tween means the list head is still on screen. OnCompleteToast reaches the new
        // entry later, so returning here avoids restarting the current toast.
        if (ui_tweener != null)
        {
            return;
        }

        if (toastDataList.Count == 0)
        {
            ui_tweener = null;
            gameObject.SetActive(false);
            return;
        }
        // The struct is captured by the callback below, so the fade-out uses this message's own
        // duration.
        var toastData = toastDataList[0];

        message = toastData.message;
        alignMode = toastData.align;
        ui_panel.alpha = 0f;
        gameObject.SetActive(true);

        var param = new TweenParms();
        param.Prop("alpha", 1f);
        // The fade-in callback chains the fade-out, whose Delay keeps the text fully visible for
        // the duration. With the default of 2 seconds, one toast takes 0.3 + 2 + 0.3 = 2.6
        // seconds.
        param.OnComplete(new TweenDelegate.TweenCallback(() =>
        {
            ui_tweener = null;
            param = new TweenParms();
            param.Prop("alpha", 0f);
            param.Delay(toastData.duration);
            param.OnComplete(new TweenDelegate.TweenCallback(OnCompleteToast));
            ui_tweener = HOTween.To(ui_panel, tween_duration, param);
        }));
        ui_tweener = HOTween.To(ui_panel, tween_duration, param);
    }
    private void OnCompleteToast()
    {
        ui_tweener = null;
        // The message is removed only after its fade-out finishes, so index 0 stays the one on
        // screen for its whole run.
        toastDataList.RemoveAt(0);
        if (toastDataList.Count > 0)
        {
            ToastMessageProc();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
