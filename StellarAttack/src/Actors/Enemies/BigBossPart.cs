/*
 * Models a boss as a tree of parts that follow their parent on a spring and take damage one by
 * one. Each part may have an animated sprite. AddChild links a part under a parent with an offset.
 * Update then walks the tree from the top, pulling each sprite-bearing child toward its parent's
 * position plus that offset. GetClosestDamagablePart, GetTotalHealth and CollidesWith recurse over
 * the same tree and count only parts flagged as hurtable, while Draw hides a hurtable part and its
 * whole subtree once its hit points reach zero.
 */
using System;
using System.Collections.Generic;
using Reactor.Objects;
using Microsoft.Xna.Framework;
using Reactor.Rendering;
using Reactor.Framework.ClassicGame;

namespace StellarAttack.Actors.Enemies
{
    public class BigBossPart
    {
        static Random rand = new Random();
        AnimatedSprite sprite = null;
        public BigBossPart Parent;
        List<BigBossPart> children = new List<BigBossPart>();
        public int HitPoints = 10;
        public float SpringCoeffecient = 20.0f;
        public Vector2 VirtualPosition;
        public bool bCanBeHurt;
        public Vector2 Offset;

        public BigBossPart()
        {
        }

        public BigBossPart(string asset)
        {
            this.sprite = new AnimatedSprite(asset, 30);
            this.sprite.LoadContent();
        }

        /// <summary>
        /// Parts without a sprite report VirtualPosition, which Update never moves, so it must be
        /// set from outside for such a part to anchor its children.
        /// </summary>
        public Vector2 GetPosition()
        {
            if (this.sprite != null)
                return this.sprite.GetPosition();
            else
                return this.VirtualPosition;
        }

        public void AddChild(string asset, Vector2 offset)
        {
            BigBossPart childPart = new BigBossPart(asset);
            this.AddChild(childPart, offset);
        }

        public void AddChild(BigBossPart part, Vector2 offset)
        {
            part.Offset = offset;
            part.Parent = this;
            this.children.Add(part);
        }

        /// <summary>
        /// Depth-first search that carries the best candidate through the ref arguments. The caller
        /// seeds closestDist, for example with float.MaxValue, and closestPart with null. Each part
        /// is tested before its children, and the strict comparison keeps the earlier visited part
        /// on a tie.
        /// </summary>
        public void GetClosestDamagablePart(Vector2 point, ref BigBossPart closestPart, ref float closestDist)
        {
            if (this.bCanBeHurt && this.HitPoints > 0) 
            {
                float dist = (point - this.GetPosition()).Length();
                if (dist < closestDist)
                {   
                    closestDist = dist;
                    closestPart = this;
                }
            }

            foreach (BigBossPart child in this.children)
            {   
                child.GetClosestDamagablePart(point, ref closestPart, ref closestDist);
            }
        }

        public int GetHP()
        {
            if (this.bCanBeHurt)
                return this.HitPoints;
            else
                return 0;
        }

        public void GetTotalHealth(ref int childrenHP)
        {
            childrenHP += this.GetHP();
            foreach (BigBossPart child in this.children)
            {
                child.GetTotalHealth(ref childrenHP);
            }
        }

        /// <summary>
        /// Children are tested first and the first non-zero result is returned. Vector2.Zero stands
        /// for no hit, so a part checks itself only when no descendant reported one.
        /// </summary>
        public Vector2 CollidesWith(Sprite collider)
        {
            foreach (BigBossPart child in this.children)
            {
                Vector2 result = child.CollidesWith(collider);
                if (result != Vector2.Zero)
                    return result;
            }
            if (this.sprite != null && this.bCanBeHurt && this.HitPoints > 0)
                return this.sprite.CheckCollision(collider);
            return Vector2.Zero;
        }

        public void Update(float dt)
        {
            if (this.sprite != null)
            {
                if (this.Parent != null)
                {
                    Vector2 current = this.sprite.GetPosition();
                    Vector2 target = this.Parent.GetPosition() + Offset;
                    Vector2 center = Vector2.Zero;
                    // Each frame covers the fraction dt * SpringCoeffecient of the remaining gap.
                    // At dt 0.016 with the default 20 that is 32 percent, so the part trails its
                    // parent smoothly.
                    center.X = MathHelper.Lerp(current.X, target.X, dt * this.SpringCoeffecient);
                    center.Y = MathHelper.Lerp(current.Y, target.Y, dt * this.SpringCoeffecient);
                    this.sprite.SetPosition(center);

                }
                this.sprite.Update(dt);
            }

            foreach (BigBossPart child in this.children)
            {
                child.Update(dt);
            }
        }

        public void Draw()
        {
            // Parts that cannot be hurt always draw. Hurtable parts at zero or fewer hit points
            // are skipped along with all of their children.
            if (this.bCanBeHurt == false || this.HitPoints > 0)
            {
                foreach (BigBossPart child in this.children)
                {
                    child.Draw();
                }

                if (this.sprite != null)
                    this.sprite.Draw();


                if (this.bCanBeHurt)
                    Render.g_Render.DrawString("HP: " + this.HitPoints, ClassicMainGame.ScoreFont, this.GetPosition(), Color.White, 0f, Vector2.Zero, 1f);
            }
        }

    }
}
