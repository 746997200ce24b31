/*
 * Fills the upper screen with explosions: Update spawns one at a random spot every 0.1 units of
 * dt, while textScale grows from its Reset value of 0.01 to 1 over about one unit of dt.
 */
namespace StellarAttack.Actors.Scenes
{
    using System;
    using Managers;
    using Microsoft.Xna.Framework;
    using Reactor.Objects;
    using Reactor.Rendering;

    public class BossWinScene
    {
        private static Random rand = new Random();
        private float textScale;
        public float timeSinceExplosion = 0f;

        public BossWinScene()
        {
        }

        public void Reset()
        {
            this.textScale = .01f;
        }

        public void LoadContent()
        {
          
        }

        public void Update(float dt)
        {
            if (this.textScale < 1)
            {
                this.textScale += dt;
            }

            if (this.textScale > 1)
            {
                this.textScale = 1;
            }

            timeSinceExplosion += dt;

            if (timeSinceExplosion > .1f)
            {
                timeSinceExplosion = 0;

                float x = rand.Next(0, Render.VirtualWidth);
                // The y range leaves out the bottom 300 units of the virtual screen; these
                // explosions have no owner and do not chain.
                float y = rand.Next(0, Render.VirtualHeight - 300);

                Vector3 explosionPos = new Vector3(x, y, 0);

                ParticleManager.SpawnEnemyExplosion(explosionPos, null, false, false);
            }
        }

        public void Draw()
        {

        }
    }
}
