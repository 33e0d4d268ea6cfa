/*
 * Contract for objects that convert to and from a JSON string.
 */
using UnityEngine;

internal interface IGameSave
{
	void FromJson( string json );
	string ToJson();
}
