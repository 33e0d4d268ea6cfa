/*
 * Runs a list of UITweeners together and raises its own onFinished once every one of them has
 * finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TweenConcurrent : UITweener
{
    private int finishedTweensCount;

    [SerializeField]
    private List<UITweener> tweeners = new List<UITweener>();

    /// <summary>
    /// Left empty because progress comes from the children, not from this tweener's own factor.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
    }

    static public TweenConcurrent Begin(GameObject go, float duration)
    {
        TweenConcurrent com = UITweener.Begin<TweenConcurrent>(go, duration);
        return com;
    }


    /// <summary>
    /// Subscribes once, then disables each child so none starts until this component is enabled.
    /// </summary>
    void Awake()
    {
        foreach (var tweener in tweeners)
        {
            tweener.onFinished.Add(new EventDelegate(OnTweenFinished));
            tweener.enabled = false;
        }
    }

    /// <summary>
    /// Enabling resets the count and starts every child. Disabling, including the self-disable
    /// after finishing, turns them all off.
    /// </summary>
    void OnEnable()
    {
        finishedTweensCount = 0;
        if (tweeners != null)
        {
            for (int i = 0; i < tweeners.Count; i++)
            {
                tweeners[i].enabled = true;
            }
        }
    }

    void OnDisable()
    {
        finishedTweensCount = 0;
        if (tweeners != null)
        {
            for (int i = 0; i < tweeners.Count; i++)
            {
                tweeners[i].enabled = false;
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// Fires when the count reaches the list size, e.g. with 3 children the third call fires. An
    /// empty list never fires.
    /// </summary>
    void OnTweenFinished()
    {
        if(++finishedTweensCount == tweeners.Count)
        {
            EventDelegate.Execute(this.onFinished);
            this.enabled = false;
        }
    }
}
