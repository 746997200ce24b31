/*
 * Builds the boss from a tree of BigBossPart pieces under PrimaryNode, moves it along a spline,
 * and sends each hit to the nearest damagable piece. Update first advances pathPosition and moves
 * this object, then copies its position into PrimaryNode so the whole tree follows before the
 * parts update. Damage and collision both go through the part tree. The boss hides once the
 * combined health of the parts reaches zero. Reset restores part health and position, and Draw
 * shows only the tree, never this object's own sprite.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Reactor.Objects;
using Reactor.Rendering;

namespace StellarAttack.Actors.Enemies
{
    public class BigBoss : BaseFloaterT<BigBoss>
    {
        /// <summary>
        /// Holds the spline routes. Only one is built and pathIndex stays 0, so Update always reads
        /// paths[0].
        /// </summary>
        private List<SplinePath> paths;

        private List<BigBossPart> damagablePartRefs;


        /// <summary>
        /// Fraction of the path covered per unit of dt at a _speedRatio of 1, so one full lap takes
        /// 20 units of dt (1 / 0.05).
        /// </summary>
        private float pathSpeed = 0.05f;
        private float pathPosition = 0.0f;
        private int pathIndex = 0;

        /// <summary>
        /// Root of the part tree. It is built without an asset name and carries the position that
        /// every other part hangs from.
        /// </summary>
        private BigBossPart PrimaryNode = default(BigBossPart);

        private BigBossPart SideRight = default(BigBossPart);
        private BigBossPart SideLeft = default(BigBossPart);

        private BigBossPart Middle = default(BigBossPart);
        private BigBossPart EmitterRight = default(BigBossPart);
        private BigBossPart EmitterLeft = default(BigBossPart);

        private BigBossPart ClawRight = default(BigBossPart);
        private BigBossPart ClawLeft = default(BigBossPart);

        private static Random rand = new Random();

        public BigBoss()
        {
            asset = "Enemies/BawsBodyMiddle";

            floaterType = FloaterType.Boss;

            PrimaryNode = new BigBossPart();


            Middle = new BigBossPart("Enemies/BawsBodyMiddle");
            BigBossPart Mouth = new BigBossPart("Enemies/BawsBodyMouth");
            BigBossPart BottomRight = new BigBossPart("Enemies/BawsBodyBottomRight");
            SideRight = new BigBossPart("Enemies/BawsBodySideRight");
            EmitterRight = new BigBossPart("Enemies/BawsEmitterRight");
            ClawRight = new BigBossPart("Enemies/BawsClaw");
            BigBossPart SawRight = new BigBossPart("Enemies/BawsSaw");
            BigBossPart SawDoorRight = new BigBossPart("Enemies/BawsSawDoorRight");
            BigBossPart TopRight = new BigBossPart("Enemies/BawsBodyTopRight");

            BigBossPart BottomLeft = new BigBossPart("Enemies/BawsBodyBottomLeft");
            SideLeft = new BigBossPart("Enemies/BawsBodySideLeft");
            EmitterLeft = new BigBossPart("Enemies/BawsEmitterLeft");
            ClawLeft = new BigBossPart("Enemies/BawsClaw");
            BigBossPart SawLeft = new BigBossPart("Enemies/BawsSaw");
            BigBossPart SawDoorLeft = new BigBossPart("Enemies/BawsSawDoorLeft");
            BigBossPart TopLeft = new BigBossPart("Enemies/BawsBodyTopLeft");

            // Right-hand pieces hang off TopRight and left-hand ones off TopLeft, with mostly
            // mirrored x offsets. Middle sits under TopRight but also carries BottomLeft and
            // ClawLeft, so both claws move with it.
            PrimaryNode.AddChild(TopRight, new Vector2(400, 40));
            TopRight.AddChild(EmitterRight, new Vector2(-18, 230));
            TopRight.AddChild(SideRight, new Vector2(220, 120));
            SideRight.AddChild(SawRight, new Vector2(0, 0));

            SideRight.AddChild(SawDoorRight, new Vector2(35, 110));

            TopRight.AddChild(Middle, new Vector2(-400, 150));
            Middle.AddChild(BottomRight, new Vector2(206, 0));
            BottomRight.AddChild(ClawRight, new Vector2(-50, 135));

            Middle.AddChild(Mouth, new Vector2(0, 130));

            PrimaryNode.AddChild(TopLeft, new Vector2(-400, 40));
            TopLeft.AddChild(EmitterLeft, new Vector2(18, 230));

            TopLeft.AddChild(SideLeft, new Vector2(-240, 120));
            SideLeft.AddChild(SawLeft, new Vector2(0, 0));
            SideLeft.AddChild(SawDoorLeft, new Vector2(-35, 110));

            Middle.AddChild(BottomLeft, new Vector2(-206, 0));
            BottomLeft.AddChild(ClawLeft, new Vector2(50, 135));

            // set up the critical spring damping
            Mouth.SpringCoeffecient = 30;
            EmitterLeft.SpringCoeffecient = 6;
            EmitterRight.SpringCoeffecient = 6;
            ClawLeft.SpringCoeffecient = 40;
            ClawRight.SpringCoeffecient = 40;
            SideLeft.SpringCoeffecient = 30;
            SawDoorLeft.SpringCoeffecient = 40;
            SideRight.SpringCoeffecient = 30;
            TopLeft.SpringCoeffecient = 10;
            TopRight.SpringCoeffecient = 15;
            // These later values replace the 30 given to SideLeft and SideRight above, so both
            // sides end up at 5.
            SideLeft.SpringCoeffecient = 5;
            SideRight.SpringCoeffecient = 5;
            SawDoorRight.SpringCoeffecient = 40;

            paths = new List<SplinePath>();
            paths.Add(GeneratePath());

            // Needs every part field assigned above, since ResetBody sets health on SideRight,
            // SideLeft, Middle and both claws.
            ResetBody();
        }

        /// <summary>
        /// Puts the boss at the horizontal centre of the virtual screen, 140 down. It marks five
        /// parts as hurtable, with 70 hit points between them (10 + 10 + 30 + 10 + 10).
        /// </summary>
        public void ResetBody()
        {
            Vector2 center = new Vector2(Render.VirtualWidth / 2, Render.VirtualHeight / 2);
            Vector2 cPos = new Vector2(center.X, 140);
            SetPosition(cPos);

            SideRight.bCanBeHurt = true;
            SideRight.HitPoints = 10;
            SideLeft.bCanBeHurt = true;
            SideLeft.HitPoints = 10;
            Middle.bCanBeHurt = true;
            Middle.HitPoints = 30;
            ClawRight.bCanBeHurt = true;
            ClawRight.HitPoints = 10;
            ClawLeft.bCanBeHurt = true;
            ClawLeft.HitPoints = 10;
        }


        public override Vector2 GetEnemySpawnerLocation()
        {
            // Next(100) gives 0 to 99. So 51 to 99 (49 values) pick the left emitter, and 0 to 50
            // (51 values) pick the right.
            int res = rand.Next(100);

            if (res > 50)
                return EmitterLeft.GetPosition();
            else
                return EmitterRight.GetPosition();
        }

        /// <summary>
        /// Most stops are added twice. The route starts and ends at (800, -500) and returns there
        /// once midway; the other stops weave between x 600 and 1000 near the top.
        /// </summary>
        public SplinePath GeneratePath()
        {
            SplinePath path = new SplinePath();

            path.AddPoint(new Vector2(800, -500));
            path.AddPoint(new Vector2(800, -500));

            path.AddPoint(new Vector2(800, 50));
            path.AddPoint(new Vector2(800, 50));

            path.AddPoint(new Vector2(1000, 30));
            path.AddPoint(new Vector2(1000, 30));

            path.AddPoint(new Vector2(800, 20));
            path.AddPoint(new Vector2(800, 20));

            path.AddPoint(new Vector2(1000, 30));
            path.AddPoint(new Vector2(1000, 30));
            path.AddPoint(new Vector2(600, 30));
            path.AddPoint(new Vector2(600, 30));

            path.AddPoint(new Vector2(1000, 20));
            path.AddPoint(new Vector2(1000, 20));
            path.AddPoint(new Vector2(800, 10));
            path.AddPoint(new Vector2(800, 10));

            path.AddPoint(new Vector2(800, -500));
            path.AddPoint(new Vector2(800, 10));
            path.AddPoint(new Vector2(800, 10));

            path.AddPoint(new Vector2(1000, 20));
            path.AddPoint(new Vector2(1000, 20));

            path.AddPoint(new Vector2(1000, 30));
            path.AddPoint(new Vector2(1000, 30));
            path.AddPoint(new Vector2(600, 30));
            path.AddPoint(new Vector2(600, 30));

            path.AddPoint(new Vector2(1000, 30));
            path.AddPoint(new Vector2(1000, 30));
            path.AddPoint(new Vector2(800, 20));
            path.AddPoint(new Vector2(800, 20));

            path.AddPoint(new Vector2(800, 10));
            path.AddPoint(new Vector2(800, 10));

            path.AddPoint(new Vector2(800, -500));

            return path;
        }

        public override void Reset()
        {
            ResetBody();
            // Sets this object's own hit points, but Damage decides death by the parts' total, not
            // by this value.
            HitPoints = 5000;
            // Moves the tree root onto the body at once, so the parts start from the reset
            // position before the next Update.
            PrimaryNode.VirtualPosition = GetPosition();
            bIsVisible = true;
        }

        public override void Damage(int HP, Vector2 pos)
        {
            // A hidden boss ignores damage.
            if (bIsVisible == false) return;

            // The search starts from the largest distance and no part, and GetClosestDamagablePart
            // narrows both through the refs. If it finds no part, closestPart stays null and no
            // part loses health.
            float closestDistance = float.MaxValue;
            BigBossPart closestPart = null;

            PrimaryNode.GetClosestDamagablePart(pos, ref closestPart, ref closestDistance);

            if(closestPart != null)
            {
                Vector2 loc = closestPart.GetPosition();
                StellarAttack.Managers.ParticleManager.SpawnLightingExplosion(new Vector3(loc.X, loc.Y, 0), null, false, false);
                closestPart.HitPoints -= HP;
            }

            // Sums health across the tree after the hit. The boss hides as soon as that sum is
            // zero or less, even if this hit reached no part.
            int total = 0;
            PrimaryNode.GetTotalHealth(ref total);

            if (total <= 0) bIsVisible = false;
        }

        /// <summary>
        /// Collision is tested against the part tree, not the body sprite.
        /// </summary>
        public override Vector2 CheckEnemyCollision(Sprite colliderSprite)
        {
            return PrimaryNode.CollidesWith(colliderSprite);
        }

        public override void Update(float dt)
        {
            if (bIsVisible == false) return;

            pathPosition += pathSpeed * dt * _speedRatio;
            // Wraps the position back by 1: for example 0.98 + 0.05 gives 1.03, which becomes
            // 0.03.
            if (pathPosition > 1) pathPosition = pathPosition - 1;
            
            Vector2 loc = paths[pathIndex].GetPosition(pathPosition);

            Position.X = loc.X;
            Position.Y = loc.Y;

            base.Update(dt);

            // Copied after base.Update so the root follows this object's final position for the
            // frame before the parts update.
            PrimaryNode.VirtualPosition = GetPosition();

            PrimaryNode.Update(dt);

        }

        public override void Draw()
        {
            if (bIsVisible == false) return;

            // Only the part tree draws. base.Draw is not called, so the body's own asset never
            // shows.
            PrimaryNode.Draw();
        }

    }
}
