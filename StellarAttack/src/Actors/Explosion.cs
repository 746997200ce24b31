/*
 * Pooled explosion particle using the player explosion asset. It has the same grow-then-hide life
 * as the other explosions: scale runs from 0.1 up past 1 at 2 units a second, about 0.45 s.
 */
using System;
using Reactor.Objects;
using Microsoft.Xna.Framework;
using Reactor.Rendering;

namespace StellarAttack.Actors
{
    public class Explosion : BaseParticleT<Explosion>
    {
        static Random rand = new Random();
        float rotationRate = 1f;
        public Explosion()
        {
            this.asset = "Player/Explosion";

            this.AnimationRate = 18;
        }


        public override void Spawn(Microsoft.Xna.Framework.Vector3 Position)
        {
            this.sprite.XScale = 0.1f;
            this.sprite.YScale = 0.1f;
            // Random.Next excludes its upper bound, so the rate falls between 0.50 and 2.99.
            this.rotationRate = rand.Next(50, 300) * 0.01f;


            base.Spawn(Position);
        }

        public override void Update(float dt)
        {
            if (!this.bIsVisible)
                return;

            this.sprite.XScale += 2f * dt;
            this.sprite.YScale += 2f * dt;

            // The frame in which the scale passes full size still runs base.Update before the
            // particle stops updating.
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
