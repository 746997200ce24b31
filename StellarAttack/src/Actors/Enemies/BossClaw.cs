/*
 * Animated sprite subclass for the boss claw that adds no behaviour of its own.
 */
using Reactor.Objects;
using Microsoft.Xna.Framework;

namespace StellarAttack.Actors.Enemies
{
    public class BossClaw : AnimatedSprite
    {
        public BossClaw() : base()
        {

        }
    }
}
