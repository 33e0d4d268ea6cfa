/*
 * Maps a JSON start-position record and turns its integer arrays into Vector3 values with z fixed
 * at 0. Users are numbered 1–4 and mobs 1–5, and each number reads its arrays at number - 1.
 * Direction codes become diagonal vectors built from ±1 on x and y.
 */
using UnityEngine;
using System;

[Serializable]
public class ExPosition	// 100만 x 100만 영역에 이용자 캐릭터와 몬시터의 시작 위치 정보를 정의한다. ex) 12D
{
	[Newtonsoft.Json.JsonProperty("position_id")]
	public int id;

	[Newtonsoft.Json.JsonProperty("user_x")]
	public int[] userX;

	[Newtonsoft.Json.JsonProperty("user_y")]
	public int[] userY;

	[Newtonsoft.Json.JsonProperty("user_dir")]
	public int[] userDirection;

	[Newtonsoft.Json.JsonProperty("mob_x")]
	public int[] mobX;

	[Newtonsoft.Json.JsonProperty("mob_y")]
	public int[] mobY;

	[Newtonsoft.Json.JsonProperty("mob_dir")]
	public int[] mobDirection;

	/// <summary>
	/// Example: userNumber 2 reads userX[1] and userY[1].
	/// </summary>
	public Vector3 GetUserPosition(int userNumber)
	{
		if (userNumber < 1 || userNumber > 4) throw new ArgumentOutOfRangeException("select number is out of range - select number (1 ~ 4)");

		return new Vector3(userX[userNumber-1], userY[userNumber-1], 0);
	}

	public Vector3 GetMobPosition(int mobNumber)
	{
		if (mobNumber < 1 || mobNumber > 5) throw new ArgumentOutOfRangeException("select number is out of range - select number (1 ~ 5)");
		
		return new Vector3(mobX[mobNumber-1], mobY[mobNumber-1], 0);
	}

	public Vector3 GetUserDirection(int userNumber)
	{
		if (userNumber < 1 || userNumber > 4) throw new ArgumentOutOfRangeException("select number is out of range - select number (1 ~ 4)");
		
		// Codes 1–4 each select a diagonal, and any other code falls through to the same vector as
		// code 1.
		switch (userDirection[userNumber-1]) {
		case 1:	// Right, Down
			return new Vector3(1,-1,0);

		case 2:	// Left, Down
			return new Vector3(-1, -1, 0);

		case 3:	// Right, Up
			return new Vector3(1, 1, 0);
			
		case 4:	// Left, Up
			return new Vector3(-1, 1, 0);

		default:	// Right, Down
			return new Vector3(1,-1,0);
		}
	}

	/// <summary>
	/// This method has no range check, so a mobNumber outside the array bounds throws from the
	/// array access instead of ArgumentOutOfRangeException.
	/// </summary>
	public Vector3 GetMobDirection(int mobNumber)
	{
		switch (mobDirection[mobNumber-1]) {
		case 1:	// Right, Down
			return new Vector3(1,-1,0);
			
		case 2:	// Left, Down
			return new Vector3(-1, -1, 0);
			
		case 3:	// Right, Up
			return new Vector3(1, 1, 0);
			
		case 4:	// Left, Up
			return new Vector3(-1, 1, 0);
			
		default:	// Right, Down
			return new Vector3(1,-1,0);
		}
	}
}
