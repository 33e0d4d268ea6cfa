// Stand-in for NGUI (UICamera: clicks, presses and drags on the UI), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Nothing is rendered, so the object under the pointer is found from the UI itself: the topmost
// active object with an enabled BoxCollider2D under an enabled UIRoot whose rectangle holds the
// pointer. Its rectangle is its widget's (from the transform and the widget's size), or the
// collider's box when it has no widget. A screen point is the offset from the screen's centre in
// the root's space (one unit per pixel). Topmost is the highest panel depth, then widget depth,
// then the later object in the hierarchy.
//
// Each frame (EngineHost.OnFrameUpdate) the mouse is read, unless the first UICamera takes neither
// mouse nor touch: a press sends OnPress(true) to the object under the pointer; moving while
// pressed sends it OnDrag(delta) once the pointer has moved more than a few pixels; letting go
// sends OnDragEnd (after a drag), OnPress(false) and, when the pointer moved less than the click
// threshold and is still over that object, OnClick. Messages go to every script on the object, as
// SendMessage does, with no receiver needed: UIEventListener, UIEventTrigger, UIButton, UIToggle
// and UIDragScrollView turn them into their callbacks. A UIProgressBar on the pressed object or its
// parent follows the pointer.
public class UICamera : MonoBehaviour
{
    public enum Layers
    {
        UI_0 = 8,
    }

    public class MouseOrTouch
    {
        public Vector2 totalDelta;

        internal Vector2 pos;
        internal GameObject pressed;
        internal bool pressing;
        internal bool dragStarted;
    }

    private const float DragThreshold = 4f;
    private const float ClickThreshold = 10f;

    public static BetterList<UICamera> list = new BetterList<UICamera>();
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static Vector3 lastWorldPosition = Vector3.zero;

    public bool useMouse = true;
    public bool useTouch = true;

    private Camera mCamera;

    private static MouseOrTouch mTouch = currentTouch;
    private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

    static UICamera()
    {
        EngineHost.OnFrameUpdate += ProcessInput;
        EngineHost.OnReset += ResetState;
    }

    // Makes sure the input hook is in place.
    internal static void Hook()
    {
    }

    private static void ResetState()
    {
        list.Clear();
        UIRoot.list.Clear();
        UIToggle.list.Clear();
        mTouch = new MouseOrTouch();
        currentTouch = mTouch;
        lastWorldPosition = Vector3.zero;
    }

    public Camera cachedCamera
    {
        get
        {
            if (mCamera == null)
            {
                mCamera = GetComponent<Camera>();
            }
            return mCamera;
        }
    }

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    private void OnDestroy()
    {
        list.Remove(this);
    }

    // True when the touch in progress started on a UI object, or, with none in progress, when the
    // pointer is over one.
    public static bool isOverUI
    {
        get
        {
            if (mTouch.pressing)
            {
                return mTouch.pressed != null;
            }
            return Raycast(Input.mousePosition) != null;
        }
    }

    // The UI camera whose camera sees the layer.
    public static UICamera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        for (int i = 0; i < list.size; i++)
        {
            UICamera uiCamera = list[i];
            if (uiCamera == null)
            {
                continue;
            }
            Camera camera = uiCamera.cachedCamera;
            if (camera != null && (camera.cullingMask & mask) != 0)
            {
                return uiCamera;
            }
        }
        return null;
    }

    // Host-facing: a tap on go. Sends OnClick to the scripts on go, as NGUI does for a click on it,
    // when go is active, its 2D colliders (if it has any) are not all disabled and no UIButton on
    // it is disabled.
    public static void Click(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return;
        }
        Collider2D[] colliders = go.GetComponents<Collider2D>();
        if (colliders.Length > 0)
        {
            bool anyEnabled = false;
            for (int i = 0; i < colliders.Length; i++)
            {
                anyEnabled |= colliders[i].enabled;
            }
            if (!anyEnabled)
            {
                return;
            }
        }
        foreach (UIButton button in go.GetComponents<UIButton>())
        {
            if (!button.isEnabled)
            {
                return;
            }
        }
        MouseOrTouch tap = new MouseOrTouch();
        currentTouch = tap;
        lastWorldPosition = go.transform.position;
        try
        {
            Notify(go, "OnClick", null, false);
        }
        finally
        {
            currentTouch = mTouch;
        }
    }

    // ---- input

    private static void ProcessInput()
    {
        if (list.size > 0 && list[0] != null && !list[0].useMouse && !list[0].useTouch)
        {
            if (mTouch.pressing)
            {
                mTouch.pressing = false;
                mTouch.pressed = null;
            }
            return;
        }
        Vector3 mouse = Input.mousePosition;
        Vector2 pos = new Vector2(mouse.x, mouse.y);
        currentTouch = mTouch;

        if (Input.GetMouseButtonDown(0))
        {
            mTouch.pressing = true;
            mTouch.dragStarted = false;
            mTouch.totalDelta = Vector2.zero;
            mTouch.pos = pos;
            mTouch.pressed = Raycast(pos);
            lastWorldPosition = PointerWorld(mTouch.pressed, pos);
            if (mTouch.pressed != null)
            {
                UIProgressBar bar = BarOf(mTouch.pressed);
                if (bar != null)
                {
                    bar.PointerPressed(true, pos);
                }
                Notify(mTouch.pressed, "OnPress", true, true);
            }
        }
        else if (mTouch.pressing)
        {
            Move(pos);
        }

        if (mTouch.pressing && !Input.GetMouseButton(0))
        {
            Move(pos);
            mTouch.pressing = false;
            GameObject pressed = mTouch.pressed;
            mTouch.pressed = null;
            if (pressed == null)
            {
                return;
            }
            if (mTouch.dragStarted)
            {
                Notify(pressed, "OnDragEnd", null, false);
            }
            UIProgressBar bar = BarOf(pressed);
            if (bar != null)
            {
                bar.PointerPressed(false, pos);
            }
            Notify(pressed, "OnPress", false, true);
            if (mTouch.totalDelta.magnitude < ClickThreshold && Raycast(pos) == pressed)
            {
                Notify(pressed, "OnClick", null, false);
            }
        }
    }

    private static void Move(Vector2 pos)
    {
        Vector2 delta = pos - mTouch.pos;
        if (delta.x == 0f && delta.y == 0f)
        {
            return;
        }
        mTouch.pos = pos;
        mTouch.totalDelta = mTouch.totalDelta + delta;
        lastWorldPosition = PointerWorld(mTouch.pressed, pos);
        if (!mTouch.dragStarted && mTouch.totalDelta.magnitude > DragThreshold)
        {
            mTouch.dragStarted = true;
        }
        if (mTouch.dragStarted && mTouch.pressed != null)
        {
            UIProgressBar bar = BarOf(mTouch.pressed);
            if (bar != null)
            {
                bar.PointerAt(pos);
            }
            Notify(mTouch.pressed, "OnDrag", delta, true);
        }
    }

    private static UIProgressBar BarOf(GameObject go)
    {
        if (go == null)
        {
            return null;
        }
        UIProgressBar bar = NGUITools.FirstComponent<UIProgressBar>(go);
        if (bar == null && go.transform.parent != null)
        {
            bar = NGUITools.FirstComponent<UIProgressBar>(go.transform.parent.gameObject);
        }
        return bar;
    }

    // ---- screen and UI space

    // The world point of a screen point, in the space of the root above t (of the first root when
    // t is under none).
    internal static Vector3 ScreenToWorld(Transform t, Vector2 screenPos)
    {
        UIRoot root = t == null ? null : NGUITools.FindInParents<UIRoot>(t.gameObject);
        if (root == null)
        {
            root = FirstRoot();
        }
        Vector3 local = ScreenToRootLocal(screenPos);
        return root == null ? local : root.transform.TransformPoint(local);
    }

    private static Vector3 ScreenToRootLocal(Vector2 screenPos)
    {
        return new Vector3(screenPos.x - Screen.width * 0.5f, screenPos.y - Screen.height * 0.5f, 0f);
    }

    private static Vector3 PointerWorld(GameObject over, Vector2 screenPos)
    {
        return ScreenToWorld(over == null ? null : over.transform, screenPos);
    }

    private static UIRoot FirstRoot()
    {
        foreach (UIRoot root in UIRoot.list)
        {
            if (root != null && root.isActiveAndEnabled)
            {
                return root;
            }
        }
        return null;
    }

    // The topmost UI object with an enabled box collider under the screen point, or null.
    internal static GameObject Raycast(Vector2 screenPos)
    {
        GameObject best = null;
        int bestPanel = 0;
        int bestWidget = 0;
        Vector3 local = ScreenToRootLocal(screenPos);
        foreach (UIRoot root in UIRoot.list.ToArray())
        {
            if (root == null || !root.isActiveAndEnabled)
            {
                continue;
            }
            Transform rootTransform = root.transform;
            foreach (BoxCollider2D box in root.GetComponentsInChildren<BoxCollider2D>())
            {
                if (!box.enabled)
                {
                    continue;
                }
                GameObject go = box.gameObject;
                UIWidget widget = NGUITools.FirstComponent<UIWidget>(go);
                Vector3[] corners;
                if (widget != null)
                {
                    corners = widget.worldCorners;
                }
                else
                {
                    Vector2 size = box.size;
                    Vector2 offset = box.offset;
                    corners = UIRect.ToWorld(go.transform, UIRect.RectCorners(offset.x, offset.y, size.x, size.y, new Vector2(0.5f, 0.5f)));
                }
                if (!Contains(rootTransform, corners, local))
                {
                    continue;
                }
                UIPanel panel = NGUITools.FindInParents<UIPanel>(go);
                int panelDepth = panel == null ? 0 : panel.depth;
                int widgetDepth = widget == null ? 0 : widget.depth;
                if (best == null || panelDepth > bestPanel || panelDepth == bestPanel && widgetDepth >= bestWidget)
                {
                    best = go;
                    bestPanel = panelDepth;
                    bestWidget = widgetDepth;
                }
            }
        }
        return best;
    }

    private static bool Contains(Transform root, Vector3[] worldCorners, Vector3 point)
    {
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;
        foreach (Vector3 corner in worldCorners)
        {
            Vector3 p = root.InverseTransformPoint(corner);
            minX = Mathf.Min(minX, p.x);
            minY = Mathf.Min(minY, p.y);
            maxX = Mathf.Max(maxX, p.x);
            maxY = Mathf.Max(maxY, p.y);
        }
        return maxX > minX && maxY > minY && point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
    }

    // ---- messages

    // Calls the method of that name (any visibility; with the value when it takes one parameter,
    // else without) on every script of go, as SendMessage does, but with no receiver required. An
    // exception is logged and the other scripts still get the message; a method returning
    // IEnumerator is started as a coroutine.
    internal static void Notify(GameObject go, string funcName, object value, bool hasValue)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return;
        }
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            MethodInfo method = FindMessage(behaviour.GetType(), funcName, hasValue);
            if (method == null)
            {
                continue;
            }
            object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
            object result = null;
            try
            {
                result = method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, behaviour);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e, behaviour);
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && behaviour != null && behaviour.isActiveAndEnabled)
            {
                behaviour.StartCoroutine(routine);
            }
        }
    }

    private static MethodInfo FindMessage(Type type, string name, bool hasValue)
    {
        string key = type.AssemblyQualifiedName + "|" + name + "|" + hasValue;
        MethodInfo method;
        if (messageCache.TryGetValue(key, out method))
        {
            return method;
        }
        method = hasValue ? (ScriptMethods.FindMethod(type, name, 1) ?? ScriptMethods.FindMethod(type, name, 0)) : ScriptMethods.FindMethod(type, name, 0);
        messageCache[key] = method;
        return method;
    }
}
