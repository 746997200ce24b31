/*
 * Lists the three kinds of floating actor: enemy, powerup and boss.
 */
using Microsoft.Xna.Framework;

namespace StellarAttack.Actors
{
	public enum FloaterType
	{
		Enemy,
		Powerup,
		Boss
	}
}
