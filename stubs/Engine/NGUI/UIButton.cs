// Stand-in for NGUI (UIButton), written from the project's callers.
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    // Sent by UICamera; runs onClick while the button is enabled.
    private void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
