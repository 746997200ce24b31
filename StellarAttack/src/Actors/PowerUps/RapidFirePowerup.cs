/*
 * Rapid-fire power-up: when a player destroys it, it gives that player 50 rapid-fire bullets,
 * plays a sound and announces the bonus, then falls through to the normal floater death.
 */
namespace StellarAttack.Actors.PowerUps
{
    using Reactor.Audio;

    public class RapidFirePowerup : BaseFloaterT<RapidFirePowerup>
    {
        public RapidFirePowerup()
        {
            this.asset = "PowerUps/RapidFirePowerup";
            this.floaterType = FloaterType.Powerup;
            this.DamageAmount = 0;
            this.FPS = 60;
        }

        public override void InstaKill()
        {
            if (this.killedBy != null)
            {
                AudioManager.PlaySoundEffect("Sound/RapidFire");
                this.killedBy.RapidFireBullets += 50;
                this.killedBy.AnnounceText("+50 RapidFire");
                // The flag is cleared before base.InstaKill so that the explosion it spawns does
                // not chain.
                this.bCausedChain = false;
            }
            base.InstaKill();
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            this.Rotation = 0;
        }

        public override void Draw()
        {

        }

        /// <summary>
        /// The normal sprite is rendered in the additive pass because Draw does nothing.
        /// </summary>
        public override void DrawAdditive()
        {
            base.Draw();
            base.DrawAdditive();
        }
    }
}
