/*
 * Pooled explosion particle that can damage players. It spawns at a tenth of full size, grows by 2
 * scale units a second, and hides itself once past full size, about 0.45 s later.
 */
using System.Collections.Generic;
using Reactor.Objects;
using Microsoft.Xna.Framework;
using Reactor.Rendering;

namespace StellarAttack.Actors
{
    public class EnemyExplosion : BaseParticleT<EnemyExplosion>
    {
        public List<PlayerIndex> playersDamaged = new List<PlayerIndex>();
        float rotationRate = 1f;
        public EnemyExplosion()
        {
            this.asset = "Enemies/EnemyExplosion";
            this.AnimationRate = 18;
            this.bCausesPlayerDamage = true;
        }


        public override void Spawn(Microsoft.Xna.Framework.Vector3 Position)
        {
            // Clearing this makes a reused instance start each spawn with an empty list of damaged
            // players.
            this.playersDamaged.Clear();
            this.sprite.XScale = 0.1f;
            this.sprite.YScale = 0.1f;
            base.Spawn(Position);
        }

        public override void Update(float dt)
        {
            // While invisible, base.Update is skipped as well, so nothing advances until the
            // explosion is spawned again.
            if (!this.bIsVisible)
                return;

            this.sprite.XScale += 2f * dt;
            this.sprite.YScale += 2f * dt;

            if (this.sprite.XScale > 1f)
                this.bIsVisible = false;

            base.Update(dt);
        }

        public override void Draw()
        {
            if (!this.bIsVisible)
                return;
            base.Draw();
        }

        public override void DrawAdditive()
        {
            if (!this.bIsVisible)
                return;
            this.sprite.Draw();
            base.DrawAdditive();
        }

       
        
    }
}
