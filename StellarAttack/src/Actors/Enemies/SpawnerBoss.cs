/*
 * Moves the spawner boss along one of two fixed looping spline paths by setting its position
 * directly every frame. LoadContent builds both paths once and calls Reset, which restores the
 * starting hit points, picks a path at random and places the boss at its start. Each Update
 * advances a path parameter between 0 and 1, wraps it, and sets the position from the spline, then
 * lets BaseFloater update the overlay and shield. Damage starts a short red flash on the additive
 * overlay. Below a quarter of starting hit points the flash repeats continuously and the boss
 * moves at double path speed.
 */
namespace StellarAttack.Actors.Enemies
{
    using System;
    using System.Collections.Generic;
    using Managers;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Reactor.Audio;
    using Reactor.Objects;
    using Reactor.Rendering;

    public class SpawnerBoss : BaseFloaterT<SpawnerBoss>
    {
        private static Random rand = new Random();
        private int pathIndex;
        private List<SplinePath> paths;
        private float pathPosition = 0f;
        private float pathSpeed = .05f;
        private float redFlashTime = 0;
        private float totalRedFlashTime = .3f;

        public SpawnerBoss()
        {
            asset = "Enemies/SpawnerShip";

            additiveOverlay = new Sprite("Enemies/SpawnerShipAdditive");
            additiveOverlay.LoadContent();
            DamageAmount = 1;

            this.floaterType = FloaterType.Boss;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            paths = new List<SplinePath>();
            paths.Add(this.GeneratePath1());
            paths.Add(this.GeneratePath2());
            
            // Reset reads paths, so it must come after they are built, and it copies
            // StartingHitPoints, which must already hold its value.
            this.Reset();
        }

        public override void Reset()
        {
            HitPoints = StartingHitPoints;
            pathPosition = 0f;

            bIsVisible = true;

            this.LoadPath();

            Vector2 pos = this.paths[this.pathIndex].GetPosition(0);
            this.SetPosition(pos);
        }

        public override void Damage(int HP, Vector2 pos)
        {
            this.redFlashTime = this.totalRedFlashTime;

            base.Damage(HP, pos);
        }

        public void LoadPath()
        {
            // rand.Next(100) yields 0–99, so values 51–99 choose path 1 (49 in 100) and values
            // 0–50 choose path 0 (51 in 100).
            int pathChoice = rand.Next(100);

            if (pathChoice > 50)
            {
                this.pathIndex = 1;
            }
            else
            {
                this.pathIndex = 0;
            }

            // Both paths have 31 points, so the speed is 1/31 ≈ 0.032 and one full loop takes
            // about 31 units of dt at a _speedRatio of 1.
            this.pathSpeed = 1f / this.paths[this.pathIndex].Points.Count;
        }

        public SplinePath GeneratePath1()
        {
            // The path begins at (800, -400), passes through it midway and ends there, and
            // interior waypoints are added in pairs, so the spline receives two consecutive copies
            // of each.
            SplinePath path = new SplinePath();

            path.AddPoint(new Vector2(800, -400));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(800, 200));
            
            path.AddPoint(new Vector2(800, 200));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(200, 300));
            path.AddPoint(new Vector2(200, 300));
            path.AddPoint(new Vector2(1400, 200));
            path.AddPoint(new Vector2(1400, 200));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, -400));

            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(1400, 200));
            path.AddPoint(new Vector2(1400, 200));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(200, 300));
            path.AddPoint(new Vector2(200, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(800, 200));
            path.AddPoint(new Vector2(800, 200));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, -400));

            return path;
        }

        public SplinePath GeneratePath2()
        {
            SplinePath path = new SplinePath();

            // Same layout as GeneratePath1, but with x = 220 in place of 200 and a different order
            // of waypoints.
            path.AddPoint(new Vector2(800, -400));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(220, 300));
            path.AddPoint(new Vector2(220, 300));
            path.AddPoint(new Vector2(800, 300));

            path.AddPoint(new Vector2(800, 300));
            path.AddPoint(new Vector2(220, 300));
            path.AddPoint(new Vector2(220, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(220, 200));
            path.AddPoint(new Vector2(220, 200));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, -400));

            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(220, 200));
            path.AddPoint(new Vector2(220, 200));
            path.AddPoint(new Vector2(220, 300));
            path.AddPoint(new Vector2(220, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(1400, 300));
            path.AddPoint(new Vector2(220, 300));
            path.AddPoint(new Vector2(220, 300));
            path.AddPoint(new Vector2(800, 200));
            path.AddPoint(new Vector2(800, 200));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, 100));
            path.AddPoint(new Vector2(800, -400));

            return path;
        }

        public override Vector2 GetEnemySpawnerLocation()
        {
            // Returns the boss's current position, where the base class returns Vector2.Zero.
            return this.GetPosition();
        }

        public override void Update(float dt)
        {
            if (this.redFlashTime > 0)
            {
                this.redFlashTime -= dt;
                // Example: just after a hit, redFlashTime is 0.3, so percent is 0 and the overlay
                // is pure red; after 0.15 percent is 0.5 (pink); at 0 it is white.
                float percent = 1 - (this.redFlashTime / this.totalRedFlashTime);

                this.additiveOverlay.drawColor = new Color(new Vector4(1f, percent, percent, 1f));
            }
            else
            {
                this.additiveOverlay.drawColor = Color.White;
                float hitPointPercent = this.HitPoints / (float)this.StartingHitPoints;

                // Below 25% health the flash restarts as soon as it ends and the path speed
                // doubles to 2/31; the LoadPath call in Reset restores the normal speed.
                if (hitPointPercent < .25f)
                {
                    this.redFlashTime = this.totalRedFlashTime;
                    this.pathSpeed = 2f / this.paths[this.pathIndex].Points.Count;
                }
            }

            Rotation += 1.0f * dt;

            pathPosition += pathSpeed * dt * _speedRatio;

            // Subtracting 1 rather than zeroing keeps the leftover progress, so movement stays
            // even across the wrap.
            if (pathPosition > 1.0f)
            {
                pathPosition -= 1;
            }

            Vector2 path = this.paths[this.pathIndex].GetPosition(pathPosition);

            this.SetPosition(path);

            base.Update(dt);
        }
    
        public override void Draw()
        {
            base.Draw();
        }
    }
}
