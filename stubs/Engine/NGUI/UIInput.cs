// Stand-in for NGUI (UIInput), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// A text field: onChange runs when its value changes; Submit (the return key) runs onSubmit.
public class UIInput : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    [SerializeField] private string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }

    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}
