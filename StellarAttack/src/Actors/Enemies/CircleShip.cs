/*
 * Enemy that falls under gravity toward its target and, at random intervals of 1 to 2 time units,
 * kicks off a swim burst while it is heading mostly downward. Spawn picks a target, then scales
 * gravity and swim strength by _speedRatio, with caps. Update turns the ship and times the stroke
 * animation to start just before each burst. It also keeps the inner layer sprite spinning on the
 * ship's position.
 */
using System;

using Microsoft.Xna.Framework;

using Reactor.Objects;
using Reactor.Rendering;

namespace StellarAttack.Actors.Enemies
{
    public class CircleShip : BaseFloaterT<CircleShip>
    {
         float gravity = 0;
    
          float swimSpeed = 0;
          float timeSinceSwim = 0;
          float swimRate = 0;

          float wiggleRotation = 0;

          bool animationStarted = false;

        Sprite middleShip;
        Random rand = null;

        /// <summary>
        /// Spawn scales these base values by _speedRatio and caps them at the max values. The swim
        /// cap works by magnitude, since swim speeds are negative.
        /// </summary>
        float baseGravity = 250;
        float baseSwimSpeed = -300;

        float maxGravity = 500;
        float maxSwimSpeed = -2250;

        public CircleShip()
        {
            asset = "Enemies/CircleShip_Layer2";

            ShieldAsset = "Enemies/CircleShip_Additive";
            ShieldFPS = 60;

            additiveOverlay = new Sprite("Enemies/CircleShip_Additive");
            additiveOverlay.LoadContent();

            rand = new Random();

            middleShip = new Sprite("Enemies/CircleShip_Layer1");
            middleShip.LoadContent();

            bAdditiveAutoRotate = false;
            DamageAmount = 1;

            FPS = 60;
        }

        public override void Spawn(Vector2 pos, int level, int spawnHP)
        {
            shieldSprite.isLooping = false;
            this.isLooping = false;

            ChooseTarget();
            base.Spawn(pos, level, spawnHP);

            // A ratio of 3, for example, gives gravity 750, which is capped to 500. Swim speed
            // becomes -900, which is within the -2250 cap and so kept.
            gravity = baseGravity * _speedRatio > maxGravity ? maxGravity : baseGravity * _speedRatio;
            swimSpeed = baseSwimSpeed * _speedRatio < maxSwimSpeed ? maxSwimSpeed : baseSwimSpeed * _speedRatio;

            swimRate = 1 + (((float)rand.NextDouble()) * 1);

            // A random head start in [0, 1) staggers the first burst between ships spawned
            // together.
            timeSinceSwim = ((float)rand.NextDouble()) * 1;
        }

        public override void BuildCollision()
        {
            bUseCustomCollision = true; 

            collisionHull = new Polygon();
            // Square hull from -25 to 20 on each axis: 45 units wide and shifted 2.5 toward
            // negative x and y.
            collisionHull.AddPoint(new Vector2(-25, -25));
            collisionHull.AddPoint(new Vector2(20, -25));
            collisionHull.AddPoint(new Vector2(20, 20));
            collisionHull.AddPoint(new Vector2(-25, 20));

            collisionHull.Create();
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            timeSinceSwim += dt;

            LookatTarget();

            wiggleRotation += dt * 0.3f;

            // Adds a sine-driven sway on top of the facing set by LookatTarget.
            Rotation += - (float)Math.Sin(wiggleRotation) * 0.5f;



            // The animation restarts at 95% of the interval so the stroke frames begin just before
            // the burst. The flag stops it restarting every frame.
            if(!animationStarted && timeSinceSwim > (swimRate * 0.95f))
            {
                ResetAnim();
                shieldSprite.ResetAnim();
                animationStarted = true; 
            }
            // Bursts only when the normalized Y velocity exceeds 0.8, that is, while moving mostly
            // downward. A zero velocity makes the ratio NaN and the test fails, but the gravity
            // step below gives the ship downward speed for the next frame.
            if (timeSinceSwim > swimRate && ((Velocity.Y / Velocity.Length()) > 0.8 ))
            {
                
                // swimSpeed is negative, so X gets the reversed facing, while Y is subtracted and
                // keeps the facing's sign.
                Vector2 vel = Get2DRotation() * swimSpeed;
                Velocity.X += vel.X;
                Velocity.Y -= vel.Y;

                timeSinceSwim = 0;
                animationStarted = false;
                swimRate = 1 + (((float)rand.NextDouble()) * 1);
            }

            Velocity.Y += gravity * dt;

            // Drag removes 2% of speed per update, independent of dt.
            Velocity *= 0.98f;

            shieldSprite.Rotation += dt * 10;
            additiveOverlay.Rotation += dt * 10;
            // The inner layer is moved onto the ship each frame and spun separately; Draw then
            // draws it over the body.
            middleShip.Position = this.Position;
            middleShip.Rotation += dt * 10;

            middleShip.Update(dt);
        }

        public override void Draw()
        {
            base.Draw();
            middleShip.Draw();
        }

        public override void DrawAdditive()
        {
            base.DrawAdditive();
        }
    }
}
