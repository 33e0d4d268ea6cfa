/*
 * Pause popup that shows the stage's rank thresholds and which ranks are reached. Clicking the
 * popup more than 50 times turns on a hidden toggle for the FPS counter overlay, and the back key
 * acts like OK.
 */
using UnityEngine;

public class UIPopupPause : UIPopupBase
{
    public GameObject objectS;
    public GameObject objectA;
    public GameObject objectB;

    int clickCount;


    protected override void OnAwake()
    {
        clickCount = 0;
    }

    /// <summary>
    /// Once the count passes 50, each further click switches the FPS counter between Normal and
    /// Disabled.
    /// </summary>
    void OnClick()
    {
        if ( ++clickCount > 50 )
        {
            if ( CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.OperationMode != CodeStage.AdvancedFPSCounter.OperationMode.Normal )
                CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Normal;
            else
                CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Disabled;
        }
    }

    public static UIPopupBase Push()
    {
        var uiPopupName = "ui_popup_pause";

        var ui = UIPopupBase.Push( uiPopupName );

        return ui;
    }

    public override void OnPopupOk()
    {
        base.OnPopupOk();
    }

    public override void OnPopupCancel()
    {
        base.OnPopupCancel();
    }

    public override bool OnKeyBack()
    {
        OnPopupOk();

        return true;
    }

    /// <summary>
    /// The thresholds step by 4 from sRank, so sRank 10 labels S, A and B with 10, 14 and 18; a
    /// grade's check is set when rank compares at or above it in the StageRank order.
    /// </summary>
    public void SetClearData( int sRank, StageRank rank )
    {
        objectS.FindComponentInChildren<UILocaleText>( "Label" ).SetValue( sRank.ToString() );
        objectA.FindComponentInChildren<UILocaleText>( "Label" ).SetValue( ( sRank + 4 ).ToString() );
        objectB.FindComponentInChildren<UILocaleText>( "Label" ).SetValue( ( sRank + 8 ).ToString() );

        objectS.FindComponentInChildren<UIToggle>( "ui_toggle_check" ).Set( rank >= StageRank.S, true );
        objectA.FindComponentInChildren<UIToggle>( "ui_toggle_check" ).Set( rank >= StageRank.A, true );
        objectB.FindComponentInChildren<UIToggle>( "ui_toggle_check" ).Set( rank >= StageRank.B, true );
    }
}
