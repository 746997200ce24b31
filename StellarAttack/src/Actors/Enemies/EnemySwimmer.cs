/*
 * Enemy that moves in pulsed strokes. Each frame it turns toward its target and adds a slow sine
 * wiggle to its rotation. Every swimRate seconds it adds one impulse along its facing, and its
 * velocity decays every frame. Its one-shot animation and shield animation restart just before
 * each stroke, so they play in step with it.
 */
using System;
using Reactor.Managers;
using Reactor.Objects;
using Reactor.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace StellarAttack.Actors.Enemies
{
    public class EnemySwimmer : BaseFloaterT<EnemySwimmer>
    {
        #region Vars
        Random rand;
        float swimRate = 1f;
        float timeSinceSwim = 0f;
        float baseSwimSpeed = -125f;
        float swimSpeed = 0f;
        float wiggleRotation = 0f;
        bool animationStarted;
        #endregion

        #region Constructors
        public EnemySwimmer()
            : base()
        {
            this.asset = "Enemies/MediumShip";
            this.ShieldAsset = "Enemies/LightShipShield"; this.ShieldFPS = 60;

            this.additiveOverlay = new Sprite("Enemies/LightShipAdditive");
            this.additiveOverlay.LoadContent();
         
            this.rand = new Random();

            this.DamageAmount = 1;

            this.FPS = 60;
        }
        #endregion

        #region Core Functions
        public override void Spawn(Vector2 pos, int level, int spawnHP)
        {
            this.shieldSprite.isLooping = false;
            this.isLooping = false;
            this.ChooseTarget();
           
           base.Spawn(pos, level, spawnHP);
            // Computed after base.Spawn, from the speed and shield ratios as they stand then. With
            // both ratios at 1 the stroke strength is -125, and the negative sign pushes opposite
            // to the Get2DRotation direction.
            this.swimSpeed = this.baseSwimSpeed * this._speedRatio * this._shieldSpeedRatio;
            // A random start in [0, 1) staggers swimmers spawned together, so they do not all
            // stroke in the same frame.
            this.timeSinceSwim = (float)this.rand.NextDouble();
        }

        public override void BuildCollision()
        {
            this.bUseCustomCollision = true;
            this.collisionHull = new Polygon();
            this.collisionHull.AddPoint(new Vector2(-25, -25));
            this.collisionHull.AddPoint(new Vector2(20, -25));
            this.collisionHull.AddPoint(new Vector2(20, 20));
            this.collisionHull.AddPoint(new Vector2(-25, 20));
            this.collisionHull.Create();
        }

        public override void Update(float dt)
        {   
            base.Update(dt);

            this.timeSinceSwim += dt;
            this.LookatTarget();


            this.wiggleRotation += dt * 0.3f;
            this.Rotation += -(float)Math.Sin(wiggleRotation) * 0.5f;
            // Restarts the animations once 95 percent of the interval has passed, 0.95 s at the
            // default rate, so they lead the impulse slightly.
            if (!this.animationStarted && this.timeSinceSwim > this.swimRate * 0.95f)
            {   
                this.ResetAnim();
                this.shieldSprite.ResetAnim();
                this.animationStarted = true;
            }
            if (this.timeSinceSwim > this.swimRate)
            {
               
                Vector2 ForceToAdd = this.Get2DRotation() * this.swimSpeed;
                this.Velocity.X += ForceToAdd.X;
                this.Velocity.Y += ForceToAdd.Y;

                this.timeSinceSwim = 0;
                this.animationStarted = false;
            }
            // Damping is applied per frame, so it depends on frame rate: at 60 frames a second
            // about 40 percent of the speed remains after one second.
            this.Velocity *= 0.985f;
        }
        #endregion
    }
}
