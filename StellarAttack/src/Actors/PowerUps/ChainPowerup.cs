/*
 * Chain power-up: when a player destroys it, it plays a sound, gives that player 15 chain attack
 * bullets and announces this, then runs the normal floater death.
 */
namespace StellarAttack.Actors.PowerUps
{
    using Reactor.Audio;

    public class ChainPowerup : BaseFloaterT<ChainPowerup>
    {
        public ChainPowerup()
        {
            this.asset = "PowerUps/ChainPowerup";
            this.floaterType = FloaterType.Powerup;
            this.DamageAmount = 0;
            this.FPS = 60;
        }

        public override void InstaKill()
        {
            if (this.killedBy != null)
            {

                AudioManager.PlaySoundEffect("Sound/Chain");
                this.killedBy.ChainAttackBullets += 15;
                this.killedBy.AnnounceText("+15 Chain");
                // Clearing bCausedChain before base.InstaKill makes the resulting explosion
                // non-chaining.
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
        /// Draw is empty, so the sprite is drawn only here, in the additive pass.
        /// </summary>
        public override void DrawAdditive()
        {
            base.Draw();
            base.DrawAdditive();
        }
    }
}
