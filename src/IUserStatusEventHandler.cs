/*
 * Event-system handler notified of HP, per-unit SP and play time changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

internal interface IUserStatusEventHandler : IEventSystemHandler
{
	void OnChangeHP( int hp );
	void OnChangeSP( Unit target, int sp );
	void OnChangePlayTime( float time );
}
