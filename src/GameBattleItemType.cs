/// <summary>
/// Item kinds used in battle; 0 means none.
/// </summary>
public enum GameBattleItemType
{
	NONE = 0,
	HP = 1,
	SP = 2,
	INK = 3,
	SHUFFLE = 4,		/* SHUFFLE EVENT */
	REVERSAL = 5,		/* FREE BOMB*/
	CHICKEN = 6,		/* TURN MODE*/
};
