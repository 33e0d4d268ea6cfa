// Stand-in for NGUI (UIInput), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// A text field: onChange runs when its value changes; Submit (the return key) runs onSubmit. The
// label the prefab gives it shows the value, as code that reads the label expects; an Integer field
// (set in the prefab) keeps only the characters of a whole number, as NGUI drops the others when typed.
public class UIInput : MonoBehaviour
{
    public enum Validation
    {
        None,
        Integer,
    }

    public UILabel label;
    public Validation validation = Validation.None;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    [SerializeField] private string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (validation == Validation.Integer)
            {
                System.Text.StringBuilder kept = new System.Text.StringBuilder();
                foreach (char c in v)
                {
                    if ((c >= '0' && c <= '9') || (c == '-' && kept.Length == 0))
                    {
                        kept.Append(c);
                    }
                }
                v = kept.ToString();
            }
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            if (label != null)
            {
                label.text = v;
            }
            EventDelegate.Execute(onChange);
        }
    }

    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}
