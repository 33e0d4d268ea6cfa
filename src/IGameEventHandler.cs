/*
 * Event-system handler for pause, resume, unit hits, boss HP changes, unit cards, bomb collisions,
 * OnReserveControll and ink.
 */
using UnityEngine;
using UnityEngine.EventSystems;

internal interface IGameEventHandler : IEventSystemHandler
{
	void OnGamePause();
	void OnGameResume();

	void OnUnitHit(Unit target, int damage, bool singleShotHit, int luckDamage = 0);
	void OnChangeBossUnitHP(Unit target, int hp);
	void OnGetUnitCard(Unit target);
	void OnCollisionGameItemBomb();
	void OnReserveControll();
	void OnInk();
}
