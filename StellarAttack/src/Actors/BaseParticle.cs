/*
 * Base for pooled particles that are each backed by an animated sprite, such as the explosions.
 * LoadContent creates the sprite once. Spawn repositions and restarts the sprite with a random
 * rotation and clears the hit list, and Update advances the sprite animation before the base
 * object. ObjectsHit records the IDs already struck, so that CanHitObject can stop a particle from
 * hitting the same object twice in one life.
 */
namespace StellarAttack.Actors
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Reactor.Objects;

    public class BaseParticle : BaseObject2D
    {
        private static Random rand = new Random();
        public int InheritedKillStreak = 0;
        public List<int> ObjectsHit = new List<int>(10);

        public string asset;
        public AnimatedSprite sprite;
        public bool bIsVisible = false;

        public bool bCausesChain = true;
        public bool bCausesPlayerDamage;
        public int AnimationRate = 32;
        public Player owner = null;

        public Color drawColor;

        public BaseParticle()
        {
        }

        public virtual void Spawn(Vector3 Position)
        {
            this.sprite.collisionType = Collisiontype.Box;
            this.sprite.Position = Position;
            this.sprite.AdjustCollisionHull();
            this.sprite.ResetAnim();
            // A random whole number of degrees from 0 to 359 is converted to radians.
            this.sprite.Rotation = rand.Next(0, 360) * MathHelper.Pi / 180;
            bIsVisible = true;

            this.Rotation = 0;

            // The hit list is cleared on every Spawn so a reused particle forgets its earlier
            // targets.
            this.ObjectsHit.Clear();
        }

        public void SetDrawColor(Color color)
        {
            this.drawColor = color;
            this.sprite.drawColor = color;
        }

        public void TrackHitOb(int ObjectID)
        {
            this.ObjectsHit.Add(ObjectID);
        }

        public bool CanHitObject(int ObjectID)
        {
            return !(this.ObjectsHit.Contains(ObjectID));
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The guard lets ParticleManager's repeated LoadContent calls reuse the existing
            // sprite.
            if (this.sprite == null)
            {
                this.sprite = new AnimatedSprite(asset, AnimationRate);
                this.sprite.LoadContent();
            }            
        }

        public override void Update(float dt)
        {
            this.sprite.Update(dt);
            base.Update(dt);
        }
    }
}
