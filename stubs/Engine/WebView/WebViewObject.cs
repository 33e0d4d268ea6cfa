// Stand-in for unity-webview (WebViewObject), written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A web view that fetches nothing: it records the urls it is given, shows or hides as told, and passes
/// its close button's "close" to its callback. Destroying its GameObject closes it and calls onDestroy.
/// </summary>
public class WebViewObject : MonoBehaviour
{
    /// <summary>Host-facing: every url any web view loaded, in order.</summary>
    public static readonly List<string> LoadedUrls = new List<string>();

    /// <summary>Host-facing: the last url any web view loaded (null when none).</summary>
    public static string LastUrl;

    private static readonly List<WebViewObject> liveViews = new List<WebViewObject>();

    public Action onDestroy;

    private Action<string> callback;

    /// <summary>Host-facing: the url this view loaded last.</summary>
    public string Url { get; private set; }

    /// <summary>Host-facing: whether SetVisibility made this view visible.</summary>
    public bool Visible { get; private set; }

    static WebViewObject()
    {
        EngineHost.OnReset += () =>
        {
            LoadedUrls.Clear();
            LastUrl = null;
            liveViews.Clear();
        };
    }

    /// <summary>Host-facing: the views not yet destroyed.</summary>
    public static IList<WebViewObject> LiveViews
    {
        get { return liveViews.AsReadOnly(); }
    }

    void Awake()
    {
        liveViews.Add(this);
    }

    public void Init(Action<string> cb)
    {
        callback = cb;
    }

    /// <summary>The title bar (title, background colour, font size) is not drawn.</summary>
    public void Init(string title, string bgColor, int fontSize, Action<string> cb)
    {
        Init(cb);
    }

    public void LoadURL(string url)
    {
        Url = url;
        LastUrl = url;
        LoadedUrls.Add(url);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
        Visible = v;
    }

    /// <summary>
    /// The close button: a child object of that name; a click on it sends "close" to the callback, as the
    /// plugin's own button does.
    /// </summary>
    public void ShowCloseButton(string buttonName)
    {
        GameObject button = new GameObject(buttonName);
        button.transform.SetParent(transform, false);
        button.AddComponent<WebViewCloseButton>().view = this;
    }

    internal void Send(string msg)
    {
        if (callback != null)
        {
            callback(msg);
        }
    }

    void OnDestroy()
    {
        liveViews.Remove(this);
        Visible = false;
        if (onDestroy != null)
        {
            onDestroy();
        }
    }
}

/// <summary>The web view's close button (see WebViewObject.ShowCloseButton).</summary>
public class WebViewCloseButton : MonoBehaviour
{
    internal WebViewObject view;

    void OnClick()
    {
        if (view != null)
        {
            view.Send("close");
        }
    }
}
