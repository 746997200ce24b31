/*
 * Pooled lightning explosion particle that can damage players, with the same growth and lifetime
 * as EnemyExplosion: scale starts at 0.1 and grows 2 units a second until it passes 1.
 */
using System.Collections.Generic;
using Reactor.Objects;
using Microsoft.Xna.Framework;
using Reactor.Rendering;

namespace StellarAttack.Actors
{
    public class LightningExplosion : BaseParticleT<LightningExplosion>
    {
        public List<PlayerIndex> playersDamaged = new List<PlayerIndex>();
        float rotationRate = 1f;
        public LightningExplosion()
        {
            this.asset = "Enemies/LightningExplosion";
            this.AnimationRate = 18;
            this.bCausesPlayerDamage = true;
        }


        public override void Spawn(Microsoft.Xna.Framework.Vector3 Position)
        {
            // Cleared on every spawn so a pooled instance does not carry over players recorded in
            // an earlier use.
            this.playersDamaged.Clear();
            this.sprite.XScale = 0.1f;
            this.sprite.YScale = 0.1f;
            base.Spawn(Position);
        }

        public override void Update(float dt)
        {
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
            // The additive pass draws the sprite itself and then defers to the base, and does both
            // only while visible.
            this.sprite.Draw();
            base.DrawAdditive();
        }



    }
}
