using UnityEngine;

/// <summary>
/// Name-stable numeric modes from 0 to 2.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum GamePlayMode
{
	SingleMode = 0,		// 싱글모드
	MultiMode = 1,		// 멀티모드
	MultiBattleMode = 2,		// 멀티배틀모드
}
