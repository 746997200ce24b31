/*
 * Unit tests for engine rules that work outside the running game: grid pathing and placement,
 * polygon and sprite collision, splines, sprite-sheet animation, parent-child movement, 3D
 * transforms, blur weights and the free list. Two more classes use the shared GameFixture, for
 * mouse scaling and looping sounds. The assembly-wide CollectionBehavior turns off parallel runs,
 * because these tests touch static state such as PathNodePool.nodePool, AudioManager's sound
 * table, Guide and the single Game1 held by the fixture. Most tests build their objects directly
 * and check them against worked numbers.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reactor.AI.Pathing;
using Reactor.Objects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StellarAttack.Tests
{
    public class PathingTests
    {
        /// <summary>
        /// Every NavGrid and PathManager built in PathingTests gets these same two lists by ref:
        /// one goal at (4,0) and one spawn at (0,0).
        /// </summary>
        List<Point> bases = new List<Point> { new Point(4, 0) };
        List<Point> spawns = new List<Point> { new Point(0, 0) };

        // A 5x5 grid of 10-unit cells with a static object in each wall cell, or each wall cell blocked.
        NavGrid MakeGrid(bool blockCells, params Point[] walls)
        {
            // Each placement is asserted to succeed, so a wall cell that cannot take an object
            // fails the test at once, and refreshPathing must report that a path exists.
            NavGrid grid = new NavGrid(5, 5, 10, 10, ref bases, ref spawns);
            foreach (Point wall in walls)
                Assert.True(blockCells ? grid.SetGridAsBlocked(wall.X, wall.Y) : grid.PlaceStaticObject(new BaseObject(), wall.X, wall.Y));
            Assert.True(grid.refreshPathing());
            return grid;
        }

        List<Point> Walk(NavGrid grid, Point start)
        {
            PathManager manager = new PathManager(grid, ref bases, ref spawns);
            List<Point> steps = new List<Point> { start };
            Point current = start;
            // The walk is capped at 25 steps, one per cell of the 5x5 grid, so a mover that never
            // reaches the goal ends the walk instead of looping forever. The list starts with the
            // start cell, so an open row from (0,0) gives 5 points.
            for (int i = 0; i < 25 && !manager.reachedGoal(current); i++)
            {
                current = manager.getNextMovement(current);
                steps.Add(current);
            }
            return steps;
        }

        /// <summary>
        /// Runs once with static objects and once with blocked cells, so both ways of walling a
        /// cell must steer the walk the same way.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PathGoesRoundAWallToTheGoal(bool blockCells)
        {
            // The column x=2 is walled from y=0 to y=3, so the only way across is through (2,4).
            NavGrid grid = MakeGrid(blockCells, new Point(2, 0), new Point(2, 1), new Point(2, 2), new Point(2, 3));
            List<Point> steps = Walk(grid, new Point(0, 0));

            Assert.Equal(new Point(4, 0), steps[steps.Count - 1]);
            Assert.Contains(new Point(2, 4), steps);
            foreach (Point step in steps)
                Assert.False(grid.IsGridSpaceOccupied(step.X, step.Y));
            for (int i = 1; i < steps.Count; i++)
            {
                // Each call moves one cell, straight or diagonal, toward the goal.
                Assert.InRange(System.Math.Abs(steps[i].X - steps[i - 1].X), 0, 1);
                Assert.InRange(System.Math.Abs(steps[i].Y - steps[i - 1].Y), 0, 1);
                // Together with the two range checks, this rules out a step of zero on both axes,
                // so a mover stuck in place fails the test.
                Assert.NotEqual(steps[i - 1], steps[i]);
            }
        }

        [Fact]
        public void OpenGridStepsStraightTowardTheGoal()
        {
            NavGrid grid = MakeGrid(false);
            List<Point> steps = Walk(grid, new Point(0, 0));
            // With no walls the walk is the straight row along y=0: four one-cell steps and no
            // diagonals, because the goal shares the start's row.
            Assert.Equal(new List<Point> { new Point(0, 0), new Point(1, 0), new Point(2, 0), new Point(3, 0), new Point(4, 0) }, steps);
        }

        [Fact]
        public void NoDiagonalStepPastABlockedCorner()
        {
            PathManager manager = new PathManager(MakeGrid(false, new Point(3, 0)), ref bases, ref spawns);
            // From (3,1) the goal (4,0) is one diagonal step away, but (3,0) is blocked.
            Assert.False(manager.validateMovement(new Point(3, 1), new Point(4, 0)));
            // With the diagonal refused, the mover first goes straight to (4,1) and then straight
            // to (4,0), taking two steps instead of one.
            Point next = manager.getNextMovement(new Point(3, 1));
            Assert.Equal(new Point(4, 1), next);
            Assert.Equal(new Point(4, 0), manager.getNextMovement(next));
        }

        [Fact]
        public void AWalledOffGoalLeavesTheMoverWhereItIs()
        {
            // (4,0) is closed in by (3,0), (3,1) and (4,1), so no path reaches it.
            NavGrid grid = new NavGrid(5, 5, 10, 10, ref bases, ref spawns);
            // The grid is built by hand, not through MakeGrid, because MakeGrid asserts that
            // refreshPathing succeeds and here it must return false.
            foreach (Point wall in new[] { new Point(3, 0), new Point(3, 1), new Point(4, 1) })
                Assert.True(grid.PlaceStaticObject(new BaseObject(), wall.X, wall.Y));
            Assert.False(grid.refreshPathing());
            // With no path, getNextMovement returns the cell it was given, so the mover at (0,0)
            // stays where it is.
            Assert.Equal(new Point(0, 0), new PathManager(grid, ref bases, ref spawns).getNextMovement(new Point(0, 0)));
        }

        [Fact]
        public void ANodeSetTwiceIsPooledOnce()
        {
            NavGrid grid = MakeGrid(false);
            Path path = new Path(ref grid);
            PathNode node = new PathNode(new Point(1, 1), null, 0, 0);
            // The same node is set twice, and Purge must still hand it to the pool only once.
            path.SetNode(node);
            path.SetNode(node);
            path.Purge();
            Assert.Single(PathNodePool.nodePool, pooled => pooled == node);
            // nodePool is static and shared by the whole run, so the node is taken back out to
            // leave the pool as the other tests expect it.
            PathNodePool.nodePool.Remove(node);
        }

        [Fact]
        public void MoversLeaveTheGridWhenRemovedAndNothingIsPlacedPastItsEdge()
        {
            NavGrid grid = MakeGrid(false);
            // A footprint 2 cells wide at the last column, x=4, would reach past the 5-cell width,
            // so the placement must fail.
            Assert.False(grid.PlaceStaticObject(new BaseObject { Grid_FootPrintX = 2 }, 4, 0));
            // A cell outside the grid, here x=-1, is reported as occupied.
            Assert.True(grid.IsGridSpaceOccupied(-1, 2));

            // More moves than the 25 cells: each removal gives its slot back.
            for (int i = 0; i < 30; i++)
            {
                // Each pass places a new mover at (1,1). A velocity of 10 over UpdateMap(1) covers
                // 10 units, which is exactly one 10-unit cell, and the assert expects the mover at
                // (2,1).
                BaseObject mover = new BaseObject();
                Assert.True(grid.PlaceDynamicObject(mover, 1, 1));
                mover.Velocity = new Vector3(10, 0, 0);
                grid.UpdateMap(1);
                Assert.Same(mover, grid.GetGridUnit(2, 1));
                // Removal uses the mover's current Grid_Position, (2,1), not the cell it was
                // placed in, and the next UpdateMap must leave (2,1) empty.
                Assert.True(grid.RemoveDynamicObject(mover.Grid_Position));
                grid.UpdateMap(1);
                Assert.Null(grid.GetGridUnit(2, 1));
            }
            // After 30 place-and-remove passes, no mover may still be counted on the grid.
            Assert.Equal(0, grid.DynamicObjectCount);
        }
    }

    public class CollisionTests
    {
        /// <summary>
        /// Builds an axis-aligned square of side 2 * half around its own origin and then moves it
        /// by Offset. Create runs only after all four corners are added.
        /// </summary>
        static Polygon Square(float half, Vector2 offset)
        {
            Polygon p = new Polygon();
            p.AddPoint(new Vector2(-half, -half));
            p.AddPoint(new Vector2(half, -half));
            p.AddPoint(new Vector2(half, half));
            p.AddPoint(new Vector2(-half, half));
            p.Create();
            p.Offset = offset;
            return p;
        }

        [Fact]
        public void PolygonsOverlapOnlyWhenNoAxisSeparatesThem()
        {
            Polygon a = Square(10, Vector2.Zero);
            // Squares of half-width 10 span 20. Centres 15 apart on each axis overlap by 5 on both
            // axes, while centres 25 apart on x leave a gap of 5.
            Assert.True(a.PolygonCollisionLowMemory(Square(10, new Vector2(15, 15)), Vector2.Zero, Vector2.Zero));
            Assert.False(a.PolygonCollisionLowMemory(Square(10, new Vector2(25, 0)), Vector2.Zero, Vector2.Zero));

            // A diamond beside the square's corner: the boxes overlap, but the diamond's own edge
            // normal separates them.
            Polygon diamond = new Polygon();
            // The diamond at (19,19) has corners (19,9), (29,19), (19,29) and (9,19), so its box
            // overlaps the square's by 1 on each axis. Along the diagonal normal (1,1)/√2, the
            // square reaches 20/√2 ≈ 14.1 at its corner (10,10), while the diamond starts at 28/√2
            // ≈ 19.8, so that axis separates them.
            diamond.AddPoint(new Vector2(0, -10));
            diamond.AddPoint(new Vector2(10, 0));
            diamond.AddPoint(new Vector2(0, 10));
            diamond.AddPoint(new Vector2(-10, 0));
            diamond.Create();
            diamond.Offset = new Vector2(19, 19);
            Assert.False(a.PolygonCollisionLowMemory(diamond, Vector2.Zero, Vector2.Zero));

            // The push that separates them points from the collider toward this polygon.
            CollisionResult2D hit = a.PolygonCollision(Square(10, new Vector2(15, 0)), Vector2.Zero, Vector2.Zero);
            Assert.True(hit.Intersects);
            // The squares overlap by 10 + 10 − 15 = 5 on x and by 20 on y, so the shortest push is
            // 5 along x. Its sign is negative because the collider sits on the positive side.
            Assert.Equal(new Vector2(-5, 0), hit.Intersection);
        }

        static Sprite MakeSprite(Collisiontype type, int width, int height, Vector3 position)
        {
            // Size and collision type are set before BuildCollision, and one Update with zero
            // elapsed time follows. This is the state every sprite collision test starts from.
            Sprite s = new Sprite();
            s.texWidth = width;
            s.texHeight = height;
            s.collisionType = type;
            s.Position = position;
            s.BuildCollision();
            s.Update(0);
            return s;
        }

        [Fact]
        public void BroadBranchComparesBoxes()
        {
            Sprite a = MakeSprite(Collisiontype.Polygon, 20, 20, new Vector3(0, 0, 0));
            // Equal 20-pixel boxes 19 apart overlap by 1, and 21 apart leave a gap of 1. A hit
            // returns this sprite's position and a miss returns Vector2.Zero.
            Assert.Equal(a.GetPosition(), a.CheckCollision(MakeSprite(Collisiontype.Polygon, 20, 20, new Vector3(19, 0, 0))));
            Assert.Equal(Vector2.Zero, a.CheckCollision(MakeSprite(Collisiontype.Polygon, 20, 20, new Vector3(21, 0, 0))));
        }

        [Fact]
        public void SphericalBranchUsesThisSpritesRadius()
        {
            Sprite round = MakeSprite(Collisiontype.Spherical, 40, 40, new Vector3(100, 100, 0));
            // The small sprites are 12 and 15 units off on both axes, so they sit 12√2 ≈ 17.0 and
            // 15√2 ≈ 21.2 from (100,100). The test expects a hit at 17.0, below half the 40-pixel
            // width. It expects a miss at 21.2, even though 21.2 is within 20 plus the small box's
            // half-width of 2.
            Assert.Equal(new Vector2(100, 100), round.CheckCollision(MakeSprite(Collisiontype.Box, 4, 4, new Vector3(112, 112, 0))));
            Assert.Equal(Vector2.Zero, round.CheckCollision(MakeSprite(Collisiontype.Box, 4, 4, new Vector3(115, 115, 0))));
        }

        [Fact]
        public void RectangularBranchNeedsBoxesAndHullsToMeet()
        {
            Sprite rect = MakeSprite(Collisiontype.Rectangular, 20, 20, new Vector3(50, 50, 0));
            // At (65,60) the boxes are 15 and 10 off, both less than the 20-pixel size, so they
            // meet. At (75,50) the 25-unit offset on x is more than the size.
            Assert.Equal(new Vector2(50, 50), rect.CheckCollision(MakeSprite(Collisiontype.Box, 20, 20, new Vector3(65, 60, 0))));
            Assert.Equal(Vector2.Zero, rect.CheckCollision(MakeSprite(Collisiontype.Box, 20, 20, new Vector3(75, 50, 0))));

            // Boxes overlap but the hexagon's hull does not reach the other box's corner.
            Sprite hex = MakeSprite(Collisiontype.Spherical, 20, 20, new Vector3(69, 69, 0));
            // At (69,69) both boxes are 19 off on each axis, so they overlap by only 1 at the
            // corner, and the box check alone would report a hit.
            Assert.Equal(Vector2.Zero, rect.CheckCollision(hex));
        }
    }
}

namespace StellarAttack.Tests
{
    using System.IO;
    using Microsoft.Xna.Framework.Audio;
    using Reactor.Audio;
    using Reactor.Managers;

    public class EngineObjectTests
    {
        [Fact]
        public void SplineRunsFromTheFirstPointThroughEachSegmentToTheLast()
        {
            SplinePath path = new SplinePath();
            foreach (float x in new[] { 0f, 10f, 20f, 30f })
                path.AddPoint(new Vector2(x, 5));
            // The points lie on y=5 at x = 0, 10, 20 and 30, so halfway between point 1 and point
            // 2 is (15,5), and the two ends are the first and last points.
            Assert.Equal(new Vector2(0, 5), path.GetPosition(0));
            // 4 points: 0.375 is half way through the segment from point 1 to point 2.
            Assert.Equal(new Vector2(15, 5), path.GetPosition(0.375f));
            Assert.Equal(new Vector2(30, 5), path.GetPosition(1));
        }

        [Fact]
        public void AnimatedSpriteReadsItsLayoutAndLoopsOrHoldsTheLastFrame()
        {
            // The layout file is written to Content/TestSheet.txt beside the test binary, and that
            // is the path later passed to LoadAssetData.
            Directory.CreateDirectory(Path.Combine(System.AppContext.BaseDirectory, "Content"));
            // 5 frames laid out 3 per row, each 32x16, so frame n starts at ((n mod 3) * 32, (n /
            // 3) * 16). That gives frames 0 to 4 at (0,0), (32,0), (64,0), (0,16) and (32,16), and
            // leaves the third cell of row two unused.
            File.WriteAllText(Path.Combine(System.AppContext.BaseDirectory, "Content", "TestSheet.txt"),
                "TotalFrames=5\nFramesPerRow=3\nTotalRows=2\nFrameWidth=32\nFrameHeight=16\n");

            foreach (bool looping in new[] { true, false })
            {
                AnimatedSprite sprite = new AnimatedSprite("TestSheet", 10);
                sprite.LoadAssetData("Content/TestSheet.txt");
                sprite.UpdateSpeed(10);
                sprite.isLooping = looping;
                Assert.Equal(32, sprite.GetWidth());
                Assert.Equal(16, sprite.GetHeight());

                List<Point> frames = new List<Point>();
                // In the expected list, each 0.11 s update moves on one frame, starting with frame
                // 1. After frame 4, a looping sprite wraps to (0,0) and then (32,0), while a
                // sprite that does not loop stays on (32,16).
                for (int i = 0; i < 6; i++)
                {
                    sprite.Update(0.11f);
                    frames.Add(new Point(sprite.sourceRectangle.X, sprite.sourceRectangle.Y));
                }
                Point last = looping ? new Point(0, 0) : new Point(32, 16);
                Assert.Equal(new List<Point> { new Point(32, 0), new Point(64, 0), new Point(0, 16), new Point(32, 16), last, looping ? new Point(32, 0) : last }, frames);
            }

            // A scaled sprite still reads whole frames from the sheet.
            AnimatedSprite scaled = new AnimatedSprite("TestSheet", 10);
            scaled.LoadAssetData("Content/TestSheet.txt");
            scaled.UpdateSpeed(10);
            scaled.BuildCollision();
            scaled.XScale = scaled.YScale = 2;
            for (int i = 0; i < 4; i++)
                scaled.Update(0.11f);
            // Four updates reach frame 4 at (32,16), the same source cell an unscaled sprite
            // reads.
            Assert.Equal(new Point(32, 16), new Point(scaled.sourceRectangle.X, scaled.sourceRectangle.Y));

            // With randomizeLoop, each finished loop holds the first frame for 0 to 4 s.
            AnimatedSprite random = new AnimatedSprite("TestSheet", 10);
            random.LoadAssetData("Content/TestSheet.txt");
            random.UpdateSpeed(10);
            random.randomizeLoop = true;
            int changes = 0;
            Point at = Point.Zero;
            // Without holds, a looping 5-frame sprite changes cell on every update, as the looping
            // run above shows, so 500 updates would give 500 changes.
            for (int i = 0; i < 500; i++)
            {
                random.Update(0.11f);
                if (new Point(random.sourceRectangle.X, random.sourceRectangle.Y) != at)
                    changes++;
                at = new Point(random.sourceRectangle.X, random.sourceRectangle.Y);
            }
            // At most 400 changes shows the first frame was held at some point, and at least 1
            // shows the sprite still animated.
            Assert.InRange(changes, 1, 400);
        }

        [Fact]
        public void ChildrenMoveWithTheirParent()
        {
            // The child is added with no offset, so SetPosition on the parent puts the child at
            // the parent's own position.
            BaseObject parent = new BaseObject();
            BaseObject child = new BaseObject();
            parent.AddChild(child);
            parent.SetPosition(new Vector2(10, 20));
            Assert.Equal(new Vector3(10, 20, 0), child.Position);
            parent.Velocity = new Vector3(5, 0, 0);
            child.Velocity = new Vector3(0, 1, 0);
            // Update(2) moves the parent 5 * 2 = 10 on x. The child takes the same move plus its
            // own 1 * 2 = 2 on y, which gives (20,22).
            parent.Update(2);
            Assert.Equal(new Vector3(20, 20, 0), parent.Position);
            Assert.Equal(new Vector3(20, 22, 0), child.Position);

            // Each child keeps its offset from its own parent.
            BaseObject offsetChild = new BaseObject(), grandchild = new BaseObject();
            // Offsets add up along the chain: (10,20) + (5,−5) gives (15,15) for the child, and
            // adding (1,0) gives (16,15) for the grandchild.
            parent.AddChild(offsetChild, new Vector3(5, -5, 0));
            offsetChild.AddChild(grandchild, new Vector3(1, 0, 0));
            parent.SetPosition(new Vector2(10, 20));
            Assert.Equal(new Vector3(15, 15, 0), offsetChild.Position);
            Assert.Equal(new Vector3(16, 15, 0), grandchild.Position);
        }

        [Fact]
        public void Object3DMovesOnceByItsVelocityAndTurnsBackToIdentity()
        {
            BaseObject3D ob = new BaseObject3D();
            ob.Velocity = new Vector3(3, 0, 0);
            // Velocity 3 for 2 seconds must move the object 6, not 12, so the position advances
            // only once per Update.
            ob.Update(2);
            Assert.Equal(new Vector3(6, 0, 0), ob.Position);
            ob.SetRotation(Vector3.Up, MathHelper.PiOver2);
            Assert.NotEqual(Matrix.Identity, ob.RotationMatrix());
            // Going back to the identity rotation must leave the world matrix as the translation
            // (6,0,0) alone, with no trace of the earlier quarter turn.
            ob.SetRotation(Quaternion.Identity);
            Assert.Equal(Matrix.Identity, ob.RotationMatrix());
            Assert.Equal(Matrix.CreateTranslation(6, 0, 0), ob.WorldMatrix());
        }

        [Fact]
        public void BlurKernelWeightsSumToOne()
        {
            // The check is that the weights add up to 1 within 4 decimal places, so the blur
            // neither brightens nor darkens the image, and that weights 1 and 2 are equal.
            Reactor.RMath.GaussianData data = Reactor.RMath.ComputeGaussianArray(1 / 800f, 0, 15, 4);
            Assert.Equal(1f, System.Linq.Enumerable.Sum(data.Weights), 4);
            Assert.Equal(data.Weights[1], data.Weights[2]);
        }

        [Fact]
        public void FreeListHandsBackInsertedObjectsBeforeMakingNew()
        {
            FreeList<BaseObject> pool = new FreeList<BaseObject>();
            BaseObject first = new BaseObject(), second = new BaseObject();
            // After two inserts, Get returns second before first: last in, first out. A third Get
            // on the empty list returns a newly made object rather than null or one already handed
            // out.
            pool.Insert(first);
            pool.Insert(second);
            Assert.Same(second, pool.Get());
            Assert.Same(first, pool.Get());
            BaseObject made = pool.Get();
            Assert.NotNull(made);
            Assert.NotSame(first, made);
            Assert.NotSame(second, made);
        }
    }

    [Collection("Game")]
    public class InputTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test resets the shared game before
        /// it runs.
        /// </summary>
        public InputTests(GameFixture fixture) { fixture.Reset(); }

        [Fact]
        public void MousePositionIsReadInTheVirtualSpace()
        {
            // The window is 1280x720, so the 1600x960 virtual space is scaled by 0.8 and 0.75.
            Microsoft.Xna.Framework.Input.Mouse.SetPosition(400, 300);
            // Dividing the window point (400,300) by the scales gives 400 / 0.8 = 500 and 300 /
            // 0.75 = 400, and both the touch response and the mouse read must return that virtual
            // point.
            Assert.Equal(new Point(500, 400), Reactor.Input.Touch.GetTouchResponse().Position);
            Assert.Equal(new Point(500, 400), Reactor.Input.Touch.GetMousePosition());
        }
    }

    [Collection("Game")]
    public class AudioTests
    {
        public AudioTests(GameFixture fixture) { fixture.Reset(); }

        [Fact]
        public void LoopingSoundKeepsOneInstanceAndResumesWhenPaused()
        {
            // Reset turns sound effects off, so this test turns them on first and off again at the
            // end.
            SettingsManager.EngineSettings.bDisableSFX = false;
            // loopingEffects is a static field of AudioManager, so it is read by passing the type
            // to GameFixture.Get, which reads a static field when given a type.
            var looping = (System.Collections.Generic.Dictionary<string, SoundEffectInstance>)GameFixture.Get(typeof(AudioManager), "loopingEffects");
            AudioManager.PlayLoopingSound("Sound/Repair", 0.2f);
            SoundEffectInstance instance = looping["Sound/Repair"];
            Assert.Equal(SoundState.Playing, instance.State);
            Assert.True(instance.IsLooped);

            AudioManager.PauseLoopingSound("Sound/Repair");
            Assert.Equal(SoundState.Paused, instance.State);
            // Playing a paused loop again must resume the same instance rather than add a second
            // one, and its volume must change from 0.2 to 0.5.
            AudioManager.PlayLoopingSound("Sound/Repair", 0.5f);
            Assert.Same(instance, looping["Sound/Repair"]);
            Assert.Equal(SoundState.Playing, instance.State);
            Assert.Equal(0.5f, instance.Volume);
            AudioManager.StopLoopingSound("Sound/Repair");
            SettingsManager.EngineSettings.bDisableSFX = true;
        }
    }
}
