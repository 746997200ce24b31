/*
 * Repair pickup: when a player destroys it, it adds one hit point to that player, plays a sound
 * and announces it before the normal floater death.
 */
namespace StellarAttack.Actors.PowerUps
{
    using Reactor.Audio;

    public class HealthPickup : BaseFloaterT<HealthPickup>
    {
        public HealthPickup()
        {
            this.asset = "PowerUps/HealthPowerup";
            this.floaterType = FloaterType.Powerup;
            this.DamageAmount = 0;
            this.FPS = 60;
        }

        public override void InstaKill()
        {
            if (this.killedBy != null)
            {
                AudioManager.PlaySoundEffect("Sound/Repair");
                this.killedBy.HitPoints++;
                this.killedBy.AnnounceText("+1 Repair");
                this.bCausedChain = false;
            }
            base.InstaKill();
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // This overrides the facing that Spawn set from the velocity, keeping the pickup
            // unrotated.
            this.Rotation = 0;
        }

        public override void Draw()
        {

        }

        /// <summary>
        /// With Draw left empty, the sprite appears only in the additive pass.
        /// </summary>
        public override void DrawAdditive()
        {
            base.Draw();
            base.DrawAdditive();
        }
    }
}
