/*
 * Serializable event codes; explicit values keep stored numbers stable when reordered.
 */
using System;
using UnityEngine;

[Serializable]
[Beebyte.Obfuscator.Skip]
public enum EventCode
{
	RankUp = 0,
	GetUnit = 1,
	Emblem = 2,
}
