/*
 * Collects a four-digit code from an on-screen number pad and passes it out through popupParam.obj
 * when OK is pressed. OK stays grey and unclickable until four digits are entered, and
 * PasswordCheck re-evaluates this after every key press and at start.
 */
using UnityEngine;
using System;

public class UIPopupPasswordSetting : UIPopupBase
{
    UILabel ui_password;
    UISprite btn_ok;

    Transform ui_number_pad;

    protected override void OnAwake()
    {
        var trans = base.transform;

        ui_password = trans.FindChild( "ui_password" ).GetComponent<UILabel>();
        ui_password.text = null;

        ui_number_pad = trans.FindChild( "ui_number_pad" );
        for( var i = 0; i < ui_number_pad.childCount; i++ )
        {
            var child = ui_number_pad.GetChild( i );

            UIEventListener.Get( child.gameObject ).onClick = OnClickNumberPad;
        }

        btn_ok = trans.FindChild( "btn_ok" ).GetComponent<UISprite>();
        FGEventListener.Get( btn_ok.gameObject ).onClick = OnClickOk;

        var btn_cancel = trans.FindChild( "btn_cancel" );
        FGEventListener.Get( btn_cancel.gameObject ).onClick = OnClickCancel;
    }

    protected override void OnStart()
    {
        PasswordCheck();
    }

    /// <summary>
    /// Fills the code only when the string parses as an integer; other strings leave the label as
    /// it was.
    /// </summary>
    public void SetPasswordNumber( string number )
    {
        var outNumber = 0;

        if( int.TryParse( number, out outNumber ) )
        {
            ui_password.text = number;
        }
    }

    /// <summary>
    /// The key meaning comes from the button's name after its first four characters: "back" deletes
    /// the last digit, and any other suffix is appended as typed while fewer than four characters
    /// are present.
    /// </summary>
    void OnClickNumberPad( GameObject go )
    {
        Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH );

        var field = go.name.Substring( 4 );

        var currentPassword = ui_password.text;
        var length = currentPassword.Length;

        if( field.Equals( "back" ) )
        {
            if( length > 0 )
            {
                ui_password.text = ui_password.text.Substring( 0, length - 1 );
            }
        }
        else
        {
            if( length < 4 )
            {
                ui_password.text += field;
            }
        }

        PasswordCheck();
    }

    /// <summary>
    /// Turning off the BoxCollider2D is what stops clicks on OK; the grey color only signals it.
    /// </summary>
    void PasswordCheck()
    {
        if( ui_password.text.Length < 4 )
        {
            btn_ok.color = Color.grey;
            btn_ok.GetComponent<BoxCollider2D>().enabled = false;
        }
        else
        {
            btn_ok.color = Color.white;
            btn_ok.GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    void OnClickCancel()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH );

        OnPopupCancel();
    }

    void OnClickOk()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH );

        popupParam.obj = ui_password.text;
        OnPopupOk();
    }
}
