/*
 * Lays out a looping carousel of widgets along a Bezier curve, all driven by one value,
 * currentWidgetRate, which is kept in [0,1). Item i sits at currentWidgetRate + i/count, wrapped,
 * and is scaled by its distance from the curve's midpoint, so rates near 0 or 1 form the front
 * slot. NGUI press and drag messages move the rate directly, snap it to the nearest slot, step one
 * slot on a flick, or fire the click and long-click callbacks, and HOTween animates the snaps.
 * InitWidget must run before any positioning (Start calls it), since it sets the slot width and
 * copies the curve points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

// 레벨 선택 위젯계산
public class MainWidgetControl : MonoBehaviour
{
    public enum MainWidgetState
    {
        None = 0,
        Drag,
        Move,
        RePosition,
        PositionComplete,
    }

    [Serializable]
    public class WidgetItem
    {
        public int index;
        public float curveLength;
        public Transform target;
    }

    public Vector2 widgetScaleMinMax = new Vector2(0.5f, 1f);
    
    int widgetListCount = 0;
    /// <summary>
    /// Share of the curve per item, 1/count; 4 items give 0.25.
    /// </summary>
    float widgetItemRate = 1f;
    public float currentWidgetRate = 0f;
    public int selectIndex = 0;

    public MainWidgetState widgetState = MainWidgetState.None;
    public List<WidgetItem> widgetList;
    Tweener tweenCenter = null;

    [SerializeField]
    Vector3[] arrPointList = null;
    public Transform[] curvePointList = null;

    // event ------------
    public System.Action onClick = null;
    public System.Action onLongClick = null;
    public System.Action onChangePosition = null;
    public System.Action onCompletePosition = null;


    bool isPressed = false;
    bool isLongClick = false;
    /// <summary>
    /// Real-time stamp of the last press or release, used for the long-click check and unaffected
    /// by time scale.
    /// </summary>
    float lastPressTime;

    Vector3 prevTouchPos;
    Vector3 prevTouchDelta;

    #region unity function ----
    void Start() {
        InitWidget();

    }

    // 롱클릭 체크
    void Update() {
        // check long click event
        if (isPressed && widgetState == MainWidgetState.None && onLongClick != null) {
            // A hold longer than 0.7 s without dragging fires the long click once; clearing
            // isPressed stops it repeating, and isLongClick makes the coming release be ignored.
            if (Time.realtimeSinceStartup - lastPressTime > 0.7f) {
                isPressed = false;
                isLongClick = true;

                onLongClick();
                SetWidgetState(MainWidgetState.RePosition);
            }
            
        } else {
            // Once nothing can become a long click, the component turns itself off so Update stops
            // running; OnPress turns it back on.
            enabled = false;
        }
    }
    #endregion

    #region mouse input event ---
    public void OnPress(bool pressed) {
        isPressed = pressed;
        lastPressTime = Time.realtimeSinceStartup;

        if (pressed) {
            enabled = true;
            isLongClick = false;
            prevTouchPos = Input.mousePosition;
            // Entering None on press stops any snap tween and records the center item as
            // selectIndex, which the release compares against to detect a flick.
            SetWidgetState(MainWidgetState.None);

        } else {
            if (isLongClick) {
                isLongClick = false;
                return;
            }

            // click event
            if (widgetState == MainWidgetState.None && onClick != null) {
                onClick();
            }

            // A flick is a drag whose last frame moved more than 5 px while the center item is
            // still the one under the finger at press; a leftward flick calls MoveLeft, which
            // centers the previous index.
            if (widgetState == MainWidgetState.Drag && Mathf.Abs(prevTouchDelta.x) > 5f && GetCenterIndex() == selectIndex) {
                if (prevTouchDelta.x < 0f) {
                    MoveLeft();
                } else {
                    MoveRight();
                }
                return;
            }

            // Every other release snaps to the nearest slot.
            SetWidgetState(MainWidgetState.RePosition);
        }
    }

    public void OnDrag(Vector2 delta) {
        if (!isPressed) return;

        prevTouchDelta = delta;

        Vector3 nowTouchPos = Input.mousePosition;
        float touchDeltaX = (nowTouchPos.x - prevTouchPos.x);

        if (widgetState == MainWidgetState.None) {
            float dragCheckRange = 5f;

            // Dragging begins only after the finger has moved over 5 px horizontally from the
            // press point; until then the release still counts as a click.
            if (Mathf.Abs(touchDeltaX) > dragCheckRange) {
                SetWidgetState(MainWidgetState.Drag);
            }
        } else if(widgetState == MainWidgetState.Drag) {
            // The rate changes by 0.0005 per pixel against the finger direction, so 100 px to the
            // right lowers it by 0.05, and 2000 px is one full loop.
            AddWidgetPosition((-touchDeltaX) * 0.0005f);
            prevTouchPos = nowTouchPos;
        }
    }
    #endregion

    #region widget control API ---
    public void InitWidget() {
        widgetListCount = 0;
        widgetItemRate = 1f;

        // A null list keeps the count at zero, so layout does nothing.
        if (widgetList != null) {
            widgetListCount = widgetList.Count;
            widgetItemRate /= widgetListCount;
        }

        SetCurvePointList();
        SetWidgetPosition(0f);
        SetWidgetState(MainWidgetState.None);
    }

    //스플라인을 위한 포인트 계산
    public void SetCurvePointList() {
        // Null curve points become the origin instead of failing.
        arrPointList = Array.ConvertAll(curvePointList, a => (a == null) ? Vector3.zero : a.localPosition);
    }


    // 위젯 상태저장
    public void SetWidgetState(MainWidgetState widgetState) {
        this.widgetState = widgetState;

        // None halts the tween and re-reads the center; RePosition snaps to the center item;
        // PositionComplete drops back to None first, so selectIndex is current when
        // onCompletePosition runs. Drag and Move only record the state.
        if (widgetState == MainWidgetState.None) {
            StopTweener();
            selectIndex = GetCenterIndex();
        } else if (widgetState == MainWidgetState.RePosition) {
            MoveWidgetCenter(GetCenterIndex());
        } else if (widgetState == MainWidgetState.PositionComplete) {
            SetWidgetState(MainWidgetState.None);
            if (onCompletePosition != null) {
                onCompletePosition();
            }
        }
    }
    #endregion

    #region widget positon control ---
    public void SetWidgetPosition(float rate) {
        currentWidgetRate = RateAbsCheck(rate);

        for (int i=0; i<widgetListCount; i++) {
            // Example with 4 items and currentWidgetRate 0.9: item 2 gets 0.9 + 0.5 = 1.4, which
            // wraps to 0.4.
            float widget_rate = RateAbsCheck(currentWidgetRate + (widgetItemRate * i));

            widgetList[i].curveLength = widget_rate;
            // 포인트에 따라 위치 잡힘
            widgetList[i].target.localPosition = FGUtil.SplineBezier(widget_rate, arrPointList);
            // 포인트에 따라 index 잡힘
            widgetList[i].index = GetRateIndex(widget_rate);

            // 위치에 따라 scale 잡힘
            float scale_rate = Mathf.Abs(widget_rate - 0.5f) * 2f;
            float scale_dif = widgetScaleMinMax.y - widgetScaleMinMax.x;

            // Maps a midpoint distance of 0..1 onto the min..max range; with the default 0.5..1,
            // rate 0.25 gives distance 0.5 and scale 0.75, and rates 0 or 1 get full size.
            scale_rate = (scale_rate * scale_dif) + widgetScaleMinMax.x;

            // The two-argument Vector3 constructor leaves the z scale at 0.
            widgetList[i].target.localScale = new Vector3(scale_rate, scale_rate);
        }

        if (onChangePosition != null) {
            onChangePosition();
        }
    }

    // 변위적용
    public void AddWidgetPosition(float addRate) {
        SetWidgetPosition(addRate + currentWidgetRate);
    }
    #endregion

    #region move widget ---
    public void MoveLeft() {
        SetWidgetState(MainWidgetState.Move);
        MoveWidgetCenter(GetCenterIndex() - 1);
    }

    public void MoveRight() {
        SetWidgetState(MainWidgetState.Move);
        MoveWidgetCenter(GetCenterIndex() + 1);
    }

    // move center
    public void MoveWidgetCenter(int indexID) {
        float speed = 2f;
        float targetPos = 0f;
        selectIndex = GetLoopIndex(indexID);

        // The target moves the short way to the front: a curve length above 0.5 is pushed up to 1,
        // otherwise it is pulled down to 0; for example, 0.75 needs +0.25.
        WidgetItem targetWidget = widgetList[selectIndex];

        if (targetWidget.curveLength > 0.5f) {
            targetPos = 1f - targetWidget.curveLength;
        } else {
            targetPos = 0f - targetWidget.curveLength;
        }

        StopTweener();

        if (targetPos != 0f) {
            // The true flag makes the tween on currentWidgetRate relative, and it lasts 2 s per
            // full loop of distance, so +0.25 takes 0.5 s; each update re-lays out the items, and
            // completion goes through PositionComplete.
            tweenCenter = HOTween.To(
                this,
                speed * Mathf.Abs(targetPos),
                new TweenParms()
                    .Prop("currentWidgetRate", targetPos, true)
                    .Ease(EaseType.EaseOutCirc)
                    .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                    .OnUpdate(() => {
                        SetWidgetPosition(currentWidgetRate);
                    })
                    .OnComplete(() => {
                        SetWidgetState(MainWidgetState.PositionComplete);
                    })
                );
        } else {
            // When the item is already in front, completion happens at once with no tween.
            SetWidgetState(MainWidgetState.PositionComplete);
        }
    }

    void StopTweener() {
        if (tweenCenter != null) {
            tweenCenter.Kill();
        }
        tweenCenter = null;
    }
    #endregion

    #region rate control ---
    // 숫자에 따른 index 구하기.
    // Rate는 가운데로부터 반 큼
    public int GetRateIndex(float rate) {
        // Adding half a slot before flooring rounds to the nearest slot; with 4 items, 0.1 becomes
        // 0.225 and gives slot 0, while 0.9 becomes 1.025, wraps to 0.025 and also gives slot 0.
        float posRate = RateAbsCheck(rate + (widgetItemRate * 0.5f));
        int posIndex = Mathf.FloorToInt(posRate / widgetItemRate);

        return posIndex;
    }

    public int GetCenterIndex() {
        // Offsetting the rate moves items the other way, so the front item is count minus the
        // offset slot; with 4 items and rate 0.25, offset slot 1 gives item 3, whose rate 0.25 +
        // 0.75 wraps to 0.
        return GetLoopIndex(widgetListCount - GetRateIndex(currentWidgetRate));
    }

    public float GetIndexRate(int index) {
        return index * widgetItemRate;
    }
    #endregion

    #region widget util ---
    public int GetLoopIndex(int index) {
        // The C# remainder keeps the sign of the dividend, so -1 stays -1 and is shifted to 3 for
        // 4 items; with zero items the remainder throws.
        index = index % widgetListCount;
        if (index < 0) {
            index = index + widgetListCount;
        }
        return index;
    }

    float RateAbsCheck(float t) {
        if (t < 0f || t >= 1f) {
            // Wraps into [0,1): -0.25 becomes 0.75, and exactly 1 becomes 0.
            t = t - Mathf.Floor(t);
        }
        return t;
    }
    #endregion 
}
