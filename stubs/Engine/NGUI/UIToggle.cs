// Stand-in for NGUI (UIToggle), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// A check box: a click flips it; onChange runs when its value changes.
public class UIToggle : MonoBehaviour
{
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
        mIsActive = state;
        if (notify)
        {
            EventDelegate.Execute(onChange);
        }
    }

    private void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}
