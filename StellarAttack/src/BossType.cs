/*
 * Lists the boss kinds; the spawner boss is the only one.
 */
namespace StellarAttack
{
	public enum BossType
	{
		SpawnerBoss
	}
}
