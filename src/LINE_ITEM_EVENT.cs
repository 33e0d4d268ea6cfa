/// <summary>
/// Item event categories with explicit codes 0 to 20; fixed values keep existing numbers unchanged
/// when new members are appended.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum LINE_ITEM_EVENT
{
	SOCIAL_REWARD = 0,
	BUY_ITEM = 1,
	MONSTER_KILL = 2,
	GACHA = 3,
	MUTATION_RESULT = 4,
	EVOLUTION_RESULT = 5,
	REINFORCE_RESULT = 6,
	SYNTHESIS_RESULT = 7,
	USE_ITEM = 8,
	SELL_ITEM = 9,
	EVENT_ADMIN = 10,
	DELETE_ITEM = 11,
	MUTATION_MATARIAL = 12,
	EVOLUTION_MATARIAL = 13,
	REINFORCE_MATARIAL = 14,
	SYNTHESIS_MATERIAL = 15,
	POSTBOX = 16,
	GAME_CLEAR = 17,
	ACHIEVEMENT = 18,
	NEW_ACCOUNT = 19,
	BATTLE_SHOP = 20,
}
