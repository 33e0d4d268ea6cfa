/*
 * Stores one length in two units, game meters and user meters, and keeps both fields in step: each
 * property setter stores its value and recomputes the other through the static converters. The
 * scale maps a 6.2 game-meter width onto 100 user meters. Operators combine the game-meter fields
 * and assign through MeterGame, so results stay consistent.
 */
using UnityEngine;
using Newtonsoft.Json;
using Candlelight;
using System;



/// <summary>
/// Meter value that determines the world space in terms of meters.
/// </summary>
[Serializable]
[JsonConverter( typeof( GameMeterDataConverter ) )]
public struct GameMeterData
{
	public static float UserMeterToGameMeter( float userMeter )
	{
		// Example: 50 user meters times 0.062 gives 3.1 game meters, half the game width.
		return userMeter * GAME_METER_PER_USER_METER;
	}

	public static float GameMeterToUserMeter( float gameMeter )
	{
		return gameMeter * USER_METER_PER_GAME_METER;
	}

	[PropertyBackingField( "MeterGame" )]
	[SerializeField]
	float meterGame;

	public float MeterGame
	{
		get { return meterGame; }

		set
		{
			meterGame = value;

			// Without this recompute the user value would keep its previous number.
			meterUser = GameMeterToUserMeter( meterGame );
		}
	}

	[SerializeField]
	[PropertyBackingField( "MeterUser" )]
	float meterUser;

	public float MeterUser
	{
		get { return meterUser; }

		set
		{
			meterUser = value;

			meterGame = UserMeterToGameMeter( meterUser );
		}
	}

	public const float GAME_WIDTH_METER   = 6.2f;
	public const float GAME_HEIGTH_METER  = 7f;
	
	public const float USER_WIDTH_METER  = 100f;
	/// <summary>
	/// Keeps the game area's aspect ratio: 100 * 7 / 6.2 is about 112.9 user meters.
	/// </summary>
	public const float USER_HEIGHT_METER = USER_WIDTH_METER * ( GAME_HEIGTH_METER / GAME_WIDTH_METER );

	public const float GAME_METER_PER_USER_METER = GAME_WIDTH_METER / USER_WIDTH_METER;
	public const float USER_METER_PER_GAME_METER = USER_WIDTH_METER / GAME_WIDTH_METER;

	public static GameMeterData operator +( GameMeterData lhs, GameMeterData rhs )
	{
		return new GameMeterData()
		{
			MeterGame = lhs.meterGame + rhs.meterGame
		};
	}

	public static GameMeterData operator -( GameMeterData lhs, GameMeterData rhs )
	{
		return new GameMeterData()
		{
			MeterGame = lhs.meterGame - rhs.meterGame
		};
	}
	
	public static GameMeterData operator *( GameMeterData lhs, GameMeterData rhs )
	{
		// The user value of the product comes from the multiplied game meters.
		return new GameMeterData()
		{
			MeterGame = lhs.meterGame * rhs.meterGame
		};
	}

	public static GameMeterData operator *( GameMeterData lhs, float rhs )
	{
		return new GameMeterData()
		{
			MeterGame = lhs.meterGame * rhs
		};
	}

	public static GameMeterData operator *( float lhs, GameMeterData rhs )
	{
		return new GameMeterData()
		{
			MeterGame = lhs * rhs.meterGame
		};
	}
}
