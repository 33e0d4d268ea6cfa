// Stand-in for NGUI (UIToggle), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// A check box: a click flips it; onChange runs when its value changes. Turning one toggle of a
// group (not 0) on turns the others of that group off.
public class UIToggle : MonoBehaviour
{
    internal static List<UIToggle> list = new List<UIToggle>();

    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set { Set(value, true); }
    }

    // Sets the state; onChange runs only when notify is true and the state changed.
    public void Set(bool state, bool notify)
    {
        if (mIsActive == state)
        {
            return;
        }
        if (state && group != 0)
        {
            foreach (UIToggle toggle in list.ToArray())
            {
                if (toggle != this && toggle.group == group)
                {
                    toggle.Set(false, true);
                }
            }
        }
        mIsActive = state;
        if (notify)
        {
            EventDelegate.Execute(onChange);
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

    private void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}
