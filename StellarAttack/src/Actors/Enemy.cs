/*
 * The basic light enemy turns toward a randomly chosen living player and flies along its rotation.
 * Spawn picks the target before BaseFloater.Spawn runs, then fixes moveSpeed from the level and
 * shield ratios that Spawn computed; Update rebuilds the velocity from the current rotation every
 * frame.
 */
namespace StellarAttack.Actors
{
    using System;
    using Managers;
    using Microsoft.Xna.Framework;
    using Reactor.Objects;

    public class Enemy : BaseFloaterT<Enemy>
    {
        private float wiggleRotation;
        private float baseMoveSpeed = -80f;
        private float moveSpeed;

        public Enemy()
        {
            asset = "Enemies/LightShip";
            this.ShieldAsset = this.asset + "Shield";
            this.ShieldFPS = 60;

            additiveOverlay = new Sprite("Enemies/LightShipAdditive");
            additiveOverlay.LoadContent();

            DamageAmount = 1;
            FPS = 60;            
        }

        public override void Spawn(Vector2 pos, int level, int spawnHP)
        {
            this.ChooseTarget();
            base.Spawn(pos, level, spawnHP);

            // Example: level 20 with 2 hit points gives -80 × 1.5 × 0.65 = -78; the negative sign
            // makes the velocity point opposite to Get2DRotation's vector.
            this.moveSpeed = this.baseMoveSpeed * this._speedRatio * this._shieldSpeedRatio;
        }

        public override void BuildCollision()
        {
            bUseCustomCollision = true;

            collisionHull = new Reactor.Objects.Polygon();
            collisionHull.AddPoint(new Vector2(-25f, -25f));
            collisionHull.AddPoint(new Vector2(20f, -25f));
            collisionHull.AddPoint(new Vector2(20f, 20f));
            collisionHull.AddPoint(new Vector2(-25f, 20f));
            collisionHull.Create();
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            this.LookatTarget();
            wiggleRotation += dt * .3f;

            // LookatTarget resets Rotation every frame when a target exists, so the sine adds a
            // swaying offset of up to ±0.5 radians with a period of about 21 units of dt.
            this.Rotation += -(float)Math.Sin(wiggleRotation) * .5f;

            // moveSpeed already holds the level and shield ratios.
            Vector2 rotVel = this.Get2DRotation() * this.moveSpeed;

            this.Velocity.X = rotVel.X;
            this.Velocity.Y = rotVel.Y;
        }

        public override void DrawAdditive()
        {
            base.DrawAdditive();
        }
    }
}
