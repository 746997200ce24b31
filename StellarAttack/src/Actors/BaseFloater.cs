/*
 * Shared behaviour for floating objects (the enemy, the boss and the power-ups), plus a generic
 * object pool for each floater type. A floater is built once and loads its sprites in LoadContent.
 * Each use starts with Spawn, or Reset in subclasses, which sets hit points, position, a velocity
 * scaled by level, and a facing. Each frame, Update bounces it off the side margins, runs the base
 * sprite update, then moves the overlay and shield sprites to the resulting position. Damage
 * lowers hit points and hands off to InstaKill, which credits the killer and spawns an explosion
 * through ParticleManager; DrawAdditive tints the shield by remaining hit points.
 */
namespace StellarAttack.Actors
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Managers;
    using Reactor.Objects;
    using Reactor.Framework.ClassicGame;
    using Reactor.Rendering;

    public class BaseFloater : AnimatedSprite
    {
        /// <summary>
        /// Static counter shared by all floaters; each constructor takes the next value as
        /// floaterID, so every instance keeps a distinct ID even when pooled objects are reused.
        /// </summary>
        private static int FloaterCount = 0;
        public int DamageObject = -1;
        public int ShieldFPS = 60;
        public bool bAdditiveAutoRotate = true;
        public int StartingHitPoints;
        public bool bIsAITargeted;
        public int floaterID;
        public bool bCausedChain;
        public Player killedBy;
        public bool bIsVisible;
        public Vector3 TargetPosition = Vector3.Zero;
        public int DamageAmount;
        public FloaterType floaterType;
        public int FloaterLevel = 1;
        public string ShieldAsset;
        public int HitPoints = 1;
        private ClassicPlayer targetObject;
        public AnimatedSprite shieldSprite;
        public Sprite additiveOverlay;
        /// <summary>
        /// Movement multipliers set by UpdateSpeedAdjust, which subclasses multiply into their own
        /// speed.
        /// </summary>
        protected float _shieldSpeedRatio = 1;
        protected float _shieldSlowDown = .65f;
        protected float _speedRatio = 1f;
        protected float _speedRatioIncrement = .025f;
        private List<int> potentialTargets = new List<int>();
        private static Random rand = new Random();
        public float objectSpeed;

        public BaseFloater()
        {
            floaterID = FloaterCount;
            FloaterCount++;

            asset = "Enemies/LightShip";
        }

        public override void LoadContent()
        {
            if (!string.IsNullOrEmpty(this.ShieldAsset) && this.shieldSprite == null)
            {
                this.shieldSprite = new AnimatedSprite(this.ShieldAsset, this.ShieldFPS);
                this.shieldSprite.LoadContent();
            }

            base.LoadContent();
        }

        public virtual void Reset()
        {

        }

        public virtual void Spawn(Vector2 pos, int level, int spawnHP)
        {
            this.bIsAITargeted = false;

            this.HitPoints = spawnHP;

            SetPosition(pos);
            bIsVisible = true;
            killedBy = null;

            this.UpdateSpeedAdjust(level, spawnHP);

            // Vertical speed scales linearly with level up to level 50: level 25 gives percent 0.5
            // and Velocity.Y 75, while level 80 is capped at percent 1 and gives 100.
            float percent = level / 50f;
            if (percent > 1)
            {
                percent = 1;
            }

            this.Velocity.Y = MathHelper.Lerp(50, 100, percent);
            // Sideways drift is a random integer from -50 to 49.
            this.Velocity.X = (rand.Next(0, 100) - 50);
            this.objectSpeed = Velocity.Length();

            // The floater is turned to face the reverse of its velocity direction.
            Vector3 a = this.Velocity;
            a.Normalize();
            a = a * -1;
            this.Set2DRotation(a);
        }

        public void UpdateSpeedAdjust(int level, int initalHP)
        {
            // Example: level 20 gives 1 + 20 × 0.025 = 1.5, and any spawn with more than one hit
            // point also gets the 0.65 shield slow-down.
            this._speedRatio = 1f + level * this._speedRatioIncrement;
            this._shieldSpeedRatio = initalHP > 1 ? this._shieldSlowDown : 1f;
        }

        public virtual void Damage(int HP, Vector2 pos)
        {
            // A hidden floater with no hit points ignores further hits, but one at zero hit points
            // that is still visible falls through to InstaKill again.
            if (this.HitPoints <= 0 && !bIsVisible) { return; }

            if (this.HitPoints >= 1)
                this.HitPoints -= HP;

            // Check for death
            if (this.HitPoints <= 0)
            {
                InstaKill();
            }
        }

        /// <summary>
        /// Picks uniformly among living players in slots 0–3; if none are alive it still picks one
        /// of the four at random, so a target is always assigned.
        /// </summary>
        public void ChooseTarget()
        {
            this.potentialTargets.Clear();

            for (int i = 0; i < 4; i++)
            {
                if (ClassicMainGame.players[i].bIsAlive)
                {
                    this.potentialTargets.Add(i);
                }
            }

            int target = 0;
            if (this.potentialTargets.Count > 0)
            {
                target = this.potentialTargets[rand.Next(this.potentialTargets.Count)];

                this.targetObject = ClassicMainGame.players[target];
            }
            else
            {
                int targetPlayer = rand.Next(4);
                this.targetObject = ClassicMainGame.players[targetPlayer];
            }
        }

        public virtual void InstaKill()
        {
            // Zero hit points together with invisibility make later Damage calls return early and
            // make Draw skip this floater.
            HitPoints = 0;
            bIsVisible = false;

            //Add the destructtion count to the player if one destroyed this
            if (killedBy != null)
                killedBy.AddPoints(1);

            ParticleManager.SpawnEnemyExplosion(this.Position, killedBy, this.bCausedChain, false);
        }

        public void LookatTarget()
        {
            if (this.targetObject != null)
            {
                // diff points from the target to this floater; Atan2(x, -y) gives 0 when the
                // target is straight below (larger Y) and -π/2 when it is directly to the right.
                Vector3 diff = this.Position - this.targetObject.Position;
                float angle = (float)Math.Atan2(diff.X, -diff.Y);

                this.Rotation = angle;
            }
        }

        public virtual Vector2 GetEnemySpawnerLocation()
        {
            return Vector2.Zero;
        }

        public override void Update(float dt)
        {
            // X velocity is flipped only while moving toward the 80-unit side margin, so a floater
            // already inside the margin is not flipped back and forth every frame.
            if (Position.X < 80 && Velocity.X < 0)
            {
                Velocity.X *= -1;
            }

            if (Position.X > Render.VirtualWidth - 80 && Velocity.X > 0)
            {
                Velocity.X *= -1;
            }

            // The overlay and shield are placed after base.Update so they follow the position it
            // leaves for this frame.
            base.Update(dt); 
            
            if (additiveOverlay != null)
            {
                this.additiveOverlay.SetPosition(this.Position);
                if (bAdditiveAutoRotate)
                    this.additiveOverlay.Rotation = this.Rotation;
            }

            if (this.shieldSprite != null)
            {
                this.shieldSprite.Position = this.Position;
                this.shieldSprite.Rotation = this.Rotation;

                shieldSprite.Update(dt);
            }
        }

        public override void Draw()
        {
            if (!this.bIsVisible) { return; }
            base.Draw();            
        }

        public virtual Vector2 CheckEnemyCollision(Sprite colliderSprite)
        {
            return this.CheckCollision(colliderSprite);
        }

        public override void DrawAdditive()
        {
            if (!bIsVisible) { return; }

            if (this.additiveOverlay != null)
                this.additiveOverlay.Draw();

            // The shield shows only above 1 hit point: 2 is red, 3 yellow and 4 green, and higher
            // counts keep whatever colour was last set.
            if (this.shieldSprite != null && HitPoints > 1)
            {
                if (HitPoints == 2)
                {
                    this.shieldSprite.drawColor = Color.Red;
                }
                else if (HitPoints == 3)
                {
                    this.shieldSprite.drawColor = Color.Yellow;
                }
                else if (HitPoints == 4)
                {
                    this.shieldSprite.drawColor = Color.Green;
                }
                this.shieldSprite.Draw();
            }

            base.DrawAdditive();
        }
    }

    public class BaseFloaterT<T> : BaseFloater where T : new()
    {
        /// <summary>
        /// There is one pool per closed type T, because static fields are separate for each generic
        /// instantiation; the pool is created lazily on the first Get.
        /// </summary>
        private static FreeList<T> objectPool;
        public static T Get()
        {
            if (objectPool == null)
                objectPool = new FreeList<T>();

            return objectPool.Get();
        }

        /// <summary>
        /// Recycle relies on Get having already created the pool.
        /// </summary>
        public static void Recycle(T ob)
        {
            objectPool.Insert(ob);
        }
    }
}
