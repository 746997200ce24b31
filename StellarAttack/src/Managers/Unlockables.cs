/*
 * Lists unlockable features, from None through shields, powerups, health and enemy kinds.
 */
using Reactor;

namespace StellarAttack.Managers
{
	public enum Unlockables
	{
		None,
		EnemySheilds,
		Chain,
		RapidFire,
		Advanced_Enemy_Sheilds,
		Health,
		BaseEnemy,
		Swimmers,
		Snakes,
		BuzzBoars
	}
}
