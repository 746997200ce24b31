/*
 * Snake enemy: a head that swims toward its target in bursts, trailed by a chain of up to
 * BasicChainLength body sprites. CheckEnemyCollision records in DamageObject whether the head (-1)
 * or segment i was hit. Damage uses that to cut the chain at the hit segment instead of hurting
 * the head, at most once per two-unit splitTimer window. Update keeps head HitPoints at 1, then
 * drags each segment toward a point 16 units along its parent's facing. It works from head to tail
 * so each segment follows its parent's new position.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Reactor.Objects;
using Reactor.Rendering;

namespace StellarAttack.Actors.Enemies
{


    public class SnakeShip : BaseFloaterT<SnakeShip>
    {
        /// <summary>
        /// Built once in the constructor. ChainLength says how many segments from the front are
        /// live; the rest are skipped in Update, Draw and collision.
        /// </summary>
        List<Sprite> children = new List<Sprite>();
        public int ChainLength = 0;

        public int BasicChainLength = 10;

        float swimSpeed = 0;
        float timeSinceSwim = 0;

        /// <summary>
        /// Counts down in Update; a segment hit splits the chain only once it reaches zero or
        /// below.
        /// </summary>
        public float splitTimer = 0;

        float offset = 16.0f;
        float wiggleRotation = 0;

        float baseSwimSpeed = -100;
        float maxSwimSpeed = -1000;

        float swimRate = 1.0f;

        /// <summary>
        /// While above zero, Damage ignores all hits. It counts down in Update.
        /// </summary>
        public float invincibility = 0;

        bool animationStarted = false;

        public SnakeShip()
        {
            asset = "Enemies/CircleShip_Layer2";

            ShieldAsset = "Enemies/CircleShip_Additive";
            ShieldFPS = 60;

            additiveOverlay = new Sprite("Enemies/CircleShip_Additive");
            additiveOverlay.LoadContent();

            // Even indices load snake_body1 and odd ones snake_body2, so the body alternates two
            // looks.
            for (int i = 0; i < BasicChainLength; i++)
            {
                string chainAsset = "Enemies/snake_body";

                if (i % 2 == 0) chainAsset += "1";
                else chainAsset += "2";

                Sprite s = new Sprite(chainAsset);
                s.LoadContent();

                children.Add(s);
            }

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

            ChainLength = BasicChainLength;

            // Stacks every segment on the head so the chain unfolds from there, not from where it
            // was last.
            for (int i = 0; i < ChainLength; i++)
            {
                children[i].SetPosition(Position);
            }

            // Blocks splitting for the first 2 units of time after spawn.
            splitTimer = 2;

            // Capped by magnitude: a ratio of 5 gives -500, while a ratio of 20 would give -2000
            // and is clamped to -1000.
            swimSpeed = baseSwimSpeed * _speedRatio < maxSwimSpeed ? maxSwimSpeed : baseSwimSpeed * _speedRatio;

            // Far above swimRate, so the first Update fires a burst at once.
            timeSinceSwim = 100;
        }

        public override void Damage(int HP, Vector2 pos)
        {
            if (invincibility > 0) return;

            // check to see if this was damaging object
            if (DamageObject >= 0 && killedBy != null)
            {
                // Hitting segment 3, for example, sets ChainLength to 3 and keeps segments 0 to 2.
                // Segment hits during the countdown are dropped without any damage.
                if (splitTimer <= 0)
                {
                    ChainLength = DamageObject;
                    splitTimer = 2;
                }
            }
            else
            {
                base.Damage(HP, pos);
            }
        }

        public override void BuildCollision()
        {
            bUseCustomCollision = true;

            collisionHull = new Polygon();
            collisionHull.AddPoint(new Vector2(-25, -25));
            collisionHull.AddPoint(new Vector2(20, -25));
            collisionHull.AddPoint(new Vector2(20, 20));
            collisionHull.AddPoint(new Vector2(-25, 20));

            collisionHull.Create();
        }

        public override void Update(float dt)
        {
            // countdown until we can split again
            if (splitTimer > 0)
                splitTimer -= dt;

            if (invincibility > 0) invincibility -= dt;

            // Caps head health at 1 each frame, so any spawnHP above that has no effect.
            if (HitPoints > 1) HitPoints = 1;

            base.Update(dt);

            timeSinceSwim += dt;

            LookatTarget();

            wiggleRotation += dt ;

            if(!animationStarted && timeSinceSwim > (swimRate * 0.95f))
            {
                ResetAnim();
                shieldSprite.ResetAnim();
                
                animationStarted = true; 
            }
            if (timeSinceSwim > swimRate)
            {
                Vector2 vel1 = Get2DRotation() * swimSpeed;
                // The horizontal kick is five times the vertical one.
                Velocity.X += vel1.X * 5;
                Velocity.Y += vel1.Y;

                timeSinceSwim = 0;

                animationStarted = false;
            }

            Velocity *= 0.98f;

            shieldSprite.Rotation += dt * 10;
            additiveOverlay.Rotation += dt * 10;

            // Runs from head to tail, so segment i reads segment i - 1 after that segment has
            // already moved this frame.
            for (int i = 0; i < ChainLength; i++)
            {
                Vector2 incV;
                Vector2 parentV;
                Vector2 parentPos;

                if (i == 0)
                {
                    parentV = Get2DRotation();
                    parentPos = GetPosition();
                }
                else
                {
                    parentV = children[i - 1].Get2DRotation();
                    parentPos = children[i - 1].GetPosition();
                }

                incV = parentV * offset;

                 Vector2 closeTo = parentPos + incV;

                 float chaseSpeed = 15.0f;

                 // The lerp factor dt * 15 closes a share of the gap each frame; at a dt of 1/60,
                 // that is a quarter of the way to the target point.
                 children[i].Position.X = MathHelper.Lerp(children[i].Position.X, closeTo.X, dt * chaseSpeed);
                 children[i].Position.Y = MathHelper.Lerp(children[i].Position.Y, closeTo.Y, dt * chaseSpeed);

                 // Turns each segment to face away from its parent, and the next segment then uses
                 // that facing as its parent direction.
                 children[i].Set2DRotation(children[i].GetPosition() - parentPos);


                 children[i].Update(dt);
            }
            

        }

        public override Vector2 CheckEnemyCollision(Sprite colliderSprite)
        {
            Vector2 res;

            // The head is tested first and wins over segments. DamageObject -1 sends the next
            // Damage down the normal path.
            res = base.CheckCollision(colliderSprite);

            if (res != Vector2.Zero)
            {
                DamageObject = -1;
                return res;
            }

            // The first overlapping segment from the head wins. Vector2.Zero means no hit
            // anywhere.
            for (int i = 0; i < ChainLength; i++)
            {
                res = children[i].CheckCollision(colliderSprite);

                if (res != Vector2.Zero)
                {
                    DamageObject = i;
                    return res;
                }
            }    
           

            return Vector2.Zero;
        }

        public override void Draw()
        {
            base.Draw();

            // Only live segments draw, so a cut chain disappears past the split point.
            for (int i = 0; i < ChainLength; i++)
            {
                children[i].Draw();
            }
        }

        public override void DrawAdditive()
        {
            base.DrawAdditive();
        }


    }
}
