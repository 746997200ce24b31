/*
 * xUnit tests that drive the Stellar game through a shared GameFixture, checking wave progression,
 * wave sizes, unlocks, pickups, fire rates, chain explosions, shields, snakes, the boss wave and
 * game over. Private game state is read and written by member name through GameFixture.Get and
 * GameFixture.Set, so the tests can end waves, inspect timers and override counters without
 * playing in real time. Time moves either through f.Game.RunGame with fixed 1/60 s steps or
 * through the fixture's Frames helpers. Most tests follow the same order: seat a player with Join,
 * set levelStarted, place floaters with Spawn, fire explosions from ParticleManager, then call
 * CheckEnemyCollisions and assert on the result.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Reactor.Framework.ClassicGame;
using StellarAttack.Actors;
using StellarAttack.Actors.Enemies;
using StellarAttack.Actors.PowerUps;
using StellarAttack.Managers;
using Xunit;

namespace StellarAttack.Tests
{
    /// <summary>
    /// Every test in the "Game" collection shares one fixture, and xUnit runs collection members
    /// one at a time, so the static game state is never touched by two tests at once.
    /// </summary>
    [Collection("Game")]
    public class WaveTests
    {
        GameFixture f;
        /// <summary>
        /// xUnit builds a new instance for each test, so Reset runs before every test and no test
        /// depends on state left by an earlier one.
        /// </summary>
        public WaveTests(GameFixture fixture) { f = fixture; f.Reset(); }

        /// <summary>
        /// These properties read private fields by name, so renaming the fields in the game breaks
        /// the tests only when they run, not when they compile.
        /// </summary>
        int Level { get { return (int)GameFixture.Get(f.Stellar, "currentLevel"); } }
        int UnitsToSpawn { get { return (int)GameFixture.Get(f.Stellar, "unitsToSpawn"); } }
        Unlockables Unlocked { get { return (Unlockables)GameFixture.Get(f.Stellar, "unlockedThisWave"); } }

        /// <summary>
        /// Holds Start on a pad for one 1/60 s frame and then releases it, which seats a player on
        /// that pad.
        /// </summary>
        void Join(int pad)
        {
            f.Press(pad, GameFixture.Start);
            f.Game.RunGame(1 / 60f);
            f.Release(pad, GameFixture.Start);
        }

        // The board is cleared and the wave's remaining spawns dropped, so the wave manager moves on.
        void EndWave()
        {
            // Clearing the floaters and setting unitsToSpawn to zero both matter: with either one
            // skipped, WaveManager would still see a wave in progress.
            f.Stellar.ClearFloaters();
            f.Stellar.UpdateAndCleanupFloaters(0);
            GameFixture.Set(f.Stellar, "unitsToSpawn", 0);
            // A single short tick is enough for the wave manager to start the next wave and update
            // currentLevel.
            f.Stellar.WaveManager(0.01f);
        }

        /// <summary>
        /// Returns the level reached after each ended wave, in order, so the level-skipping pattern
        /// can be compared as a list.
        /// </summary>
        List<int> Levels(int waves)
        {
            List<int> levels = new List<int>();
            for (int i = 0; i < waves; i++)
            {
                EndWave();
                levels.Add(Level);
            }
            return levels;
        }

        T Spawn<T>(Vector2 position, int hitPoints = 1) where T : BaseFloater, new()
        {
            // Fetches an instance from the static Get method of BaseFloaterT<T> through
            // reflection, because Get is reached through the closed generic type. The cast goes
            // through object because T is only known to derive from BaseFloater.
            T floater = (T)(object)typeof(BaseFloaterT<T>).GetMethod("Get").Invoke(null, null);
            floater.LoadContent();
            // The middle argument is the level (the homing test passes 20 there), so every floater
            // from this helper spawns as a level-1 unit with the requested hit points or shield.
            floater.Spawn(position, 1, hitPoints);
            // Adding the floater to activeFloaters is what makes CheckEnemyCollisions consider it.
            f.Stellar.activeFloaters.Add(floater);
            return floater;
        }

        static List<string> Callouts(Player player)
        {
            // Returns the text of each callout in the order the player received them.
            return ((List<TextAnnouncement>)GameFixture.Get(player, "TextCallouts")).Select(t => t.Text).ToList();
        }

        [Fact]
        public void ClearedBoardShowsScoresThenCountdownThenStartsTheNextWave()
        {
            Join(0);
            // Frames advance until the first wave starts, with a cap of 600 frames (10 s) so the
            // test cannot hang.
            for (int i = 0; i < 600 && !f.Stellar.levelStarted; i++)
                f.Game.RunGame(1 / 60f);
            Assert.True(f.Stellar.levelStarted);
            int level = Level;

            f.Stellar.ClearFloaters();
            GameFixture.Set(f.Stellar, "unitsToSpawn", 0);
            float scores = 0, countdown = 0;
            // The loop ends only once the score screen has been seen and the next wave has
            // started, and it is capped at 15 s. Frames showing scores count toward scores; frames
            // that show neither scores nor a started wave count toward the countdown.
            for (int i = 0; i < 60 * 15 && (scores == 0 || !f.Stellar.levelStarted); i++)
            {
                f.Game.RunGame(1 / 60f);
                if (f.Stellar.bShowWaveScores) scores += 1 / 60f;
                else if (!f.Stellar.levelStarted) countdown += 1 / 60f;
            }
            Assert.True(f.Stellar.levelStarted);
            // After a single cleared wave the level is expected to rise by two, not one.
            Assert.Equal(level + 2, Level);
            Assert.InRange(scores, 6.5f, 7.1f);
            Assert.InRange(countdown, 3f, 3.5f);
            for (int i = 0; i < 120; i++)
                f.Game.RunGame(1 / 60f);
            // Two more seconds of play must be enough for the new wave to put floaters on the
            // board.
            Assert.NotEmpty(f.Stellar.activeFloaters);
        }

        [Fact]
        public void WaveSizeFollowsLevelAndSeatsUpToTheShipCap()
        {
            // Nobody seated counts as four: level 1 gives 20 + 1*5*1.
            Assert.Equal(new List<int> { 1 }, Levels(1));
            // The existing formula works out as 20 + 1*5*1 = 25.
            Assert.Equal(25, UnitsToSpawn);

            Join(0);
            Assert.Equal(new List<int> { 1, 3 }, Levels(2));
            // With one player joined at level 3 the factor is 0.25: 3*5*0.25 = 3.75, cut to 3, so
            // 23 units.
            Assert.Equal(20 + (int)(3 * 5 * 0.25f), UnitsToSpawn);

            int max = StellarGame.MaxShipCount;
            // MaxShipCount is static, so it is put back before the assertion, leaving other tests
            // with the original cap. A cap of 10 lowers the wave size to exactly 10.
            StellarGame.MaxShipCount = 10;
            Levels(1);
            StellarGame.MaxShipCount = max;
            Assert.Equal(10, UnitsToSpawn);
        }

        [Fact]
        public void TrialSkipsLevelsAndUnlocksArriveOnTheirWavesUntilReset()
        {
            var unlocks = new Dictionary<int, Unlockables>();
            var enemyTypes = new Dictionary<Unlockables, System.Type>
            {
                { Unlockables.Swimmers, typeof(EnemySwimmer) }, { Unlockables.BuzzBoars, typeof(CircleShip) }, { Unlockables.Snakes, typeof(SnakeShip) },
            };
            // Ends a wave and records any unlock under the level it arrived on. On waves that
            // unlock an enemy type, it also fills the board and checks that every spawned enemy is
            // of that type.
            System.Action nextWave = () =>
            {
                EndWave();
                if (Unlocked != Unlockables.None)
                    unlocks[Level] = Unlocked;
                if (enemyTypes.ContainsKey(Unlocked))
                {
                    // The wave that unlocks an enemy spawns only that enemy (power-ups aside).
                    for (int n = 0; n < 30; n++)
                        f.Stellar.SpawnEnemy(new Vector2(800, 0));
                    Assert.All(f.Stellar.activeFloaters.Where(x => x.floaterType != FloaterType.Powerup), x => Assert.IsType(enemyTypes[Unlocked], x));
                }
            };
            List<int> levels = new List<int>();
            for (int i = 0; i < 11; i++)
            {
                nextWave();
                levels.Add(Level);
            }
            // In trial mode the levels skip: eleven waves reach 16 and not 11, and the next wave
            // after that jumps straight to 20.
            Assert.Equal(new List<int> { 1, 3, 5, 6, 9, 10, 11, 12, 13, 14, 16 }, levels);
            Assert.Equal(Unlockables.Chain, Unlocked);
            Assert.Equal(20, Levels(1)[0]);

            // Bought: one level a wave.
            Guide.IsTrialMode = false;
            // After buying, 17 waves starting from 20 end at 37, one level per wave.
            for (int i = 0; i < 17; i++)
                nextWave();
            Assert.Equal(37, Level);
            // Trial unlocks land on 1, 3, 6, 11 and 16, and the bought waves add one unlock every
            // five levels from 21 through 36.
            Assert.Equal(new Dictionary<int, Unlockables>
            {
                { 1, Unlockables.BaseEnemy }, { 3, Unlockables.Swimmers }, { 6, Unlockables.RapidFire },
                { 11, Unlockables.EnemySheilds }, { 16, Unlockables.Chain }, { 21, Unlockables.BuzzBoars },
                { 26, Unlockables.Health }, { 31, Unlockables.Snakes }, { 36, Unlockables.Advanced_Enemy_Sheilds },
            }, unlocks);

            // ResetGame locks every item unlocked during the run again and sets the level back to
            // 0.
            f.Stellar.ResetGame();
            Assert.All(unlocks.Values, item => Assert.True(ItemLockManager.IsLocked(item)));
            Assert.Equal(0, Level);
        }

        [Fact]
        public void PickupsKilledByAnExplosionGiveTheirPowerToTheShooter()
        {
            Join(0);
            Player player = f.Seat(0);
            f.Stellar.levelStarted = true;
            int hitPoints = player.HitPoints;

            Spawn<RapidFirePowerup>(new Vector2(300, 300));
            Spawn<ChainPowerup>(new Vector2(800, 300));
            Spawn<HealthPickup>(new Vector2(1300, 300));
            foreach (float x in new[] { 300f, 800f, 1300f })
                ParticleManager.SpawnExplosion(new Vector3(x, 300, 0), player, false);
            f.Stellar.CheckEnemyCollisions();

            Assert.Equal(50, player.RapidFireBullets);
            Assert.Equal(15, player.ChainAttackBullets);
            Assert.Equal(hitPoints + 1, player.HitPoints);
            // The callouts come in the same order as the pickups were spawned and hit.
            Assert.Equal(new[] { "+50 RapidFire", "+15 Chain", "+1 Repair" }, Callouts(player));

            // A pickup that reaches a turret neither hurts it nor is used up.
            HealthPickup touching = Spawn<HealthPickup>(player.GetPosition());
            f.Stellar.CheckEnemyCollisions();
            Assert.Equal(hitPoints + 1, player.HitPoints);
            Assert.True(touching.bIsVisible);
        }

        int ShotsInOneSecond(Player player)
        {
            // Running 90 frames first lets any cooldown left from earlier firing run out before
            // counting starts. A is then held for 60 frames, one second.
            f.Frames(90);
            int shots = player.ShotsFired;
            f.Press(0, GameFixture.A);
            f.Frames(60);
            f.Release(0, GameFixture.A);
            return player.ShotsFired - shots;
        }

        [Fact]
        public void RapidFireShortensTheCooldown()
        {
            f.Press(0, GameFixture.Start);
            f.Frame(1 / 60f);
            f.Release(0, GameFixture.Start);
            Player player = f.Seat(0);
            int normal = ShotsInOneSecond(player);
            player.RapidFireBullets = 50;
            int rapid = ShotsInOneSecond(player);
            // At normal speed one second gives 2–3 shots; rapid fire gives 6–7, and each rapid
            // shot uses one RapidFireBullet.
            Assert.InRange(normal, 2, 3);
            Assert.InRange(rapid, 6, 7);
            Assert.Equal(50 - rapid, player.RapidFireBullets);
        }

        [Fact]
        public void ChainShotsSetOffExplosionsThatKillNeighbours()
        {
            Join(0);
            Player player = f.Seat(0);
            f.Stellar.levelStarted = true;

            // The second enemy is out of the missile's blast but inside the blast of the first.
            foreach (bool chain in new[] { false, true })
            {
                Enemy hit = Spawn<Enemy>(new Vector2(600, 300));
                // The enemies are 125 units apart: far enough from the missile's blast at 600, but
                // inside the blast of an enemy destroyed at 600.
                Enemy neighbour = Spawn<Enemy>(new Vector2(725, 300));
                ParticleManager.SpawnExplosion(new Vector3(600, 300, 0), player, chain);
                f.Stellar.CheckEnemyCollisions();
                // The second collision pass lets the chain explosion created by the first kill
                // reach the neighbour.
                f.Stellar.CheckEnemyCollisions();
                Assert.False(hit.bIsVisible);
                Assert.Equal(!chain, neighbour.bIsVisible);
                ParticleManager.Update(1f);
                // Two one-second particle updates clear the explosions before the next round. The
                // neighbour is then hidden by hand so it does not take part in the chain round.
                ParticleManager.Update(1f);
                neighbour.bIsVisible = false;
            }
            // Each kill scores once: the chain kill is not counted again as a hit.
            Assert.Equal(3, player.GetScore());
        }

        [Fact]
        public void ShieldsTakeHitsAndSnakesAreCutWhereHit()
        {
            Join(0);
            Player player = f.Seat(0);
            f.Stellar.levelStarted = true;

            foreach (int shield in new[] { 2, 3 })
            {
                // The last Spawn argument is the shield count, so each plain explosion removes one
                // hit point until the enemy disappears at zero.
                Enemy enemy = Spawn<Enemy>(new Vector2(800, 300), shield);
                for (int hit = 1; hit <= shield; hit++)
                {
                    Assert.True(enemy.bIsVisible);
                    ParticleManager.SpawnExplosion(new Vector3(800, 300, 0), player, false);
                    f.Stellar.CheckEnemyCollisions();
                    Assert.Equal(shield - hit, enemy.HitPoints);
                }
                Assert.False(enemy.bIsVisible);
                ParticleManager.Update(1f);
            }

            SnakeShip snake = Spawn<SnakeShip>(new Vector2(100, 300));
            var segments = (List<Reactor.Objects.Sprite>)GameFixture.Get(snake, "children");
            System.Action<int> hitSegment = i =>
            {
                snake.SetPosition(new Vector2(100, 300));
                for (int n = 0; n < segments.Count; n++)
                    segments[n].SetPosition(new Vector2(250 + 130 * n, 300));
                Vector3 at = i < 0 ? snake.Position : segments[i].Position;
                ParticleManager.SpawnExplosion(at, player, false);
                f.Stellar.CheckEnemyCollisions();
                ParticleManager.Update(1f);
            };
            // With splitTimer at zero the first hit can cut the snake. Cutting at segment 6 leaves
            // six segments, 0 through 5.
            snake.splitTimer = 0;
            hitSegment(6);
            Assert.Equal(6, snake.ChainLength);
            hitSegment(3);
            // A second hit right after a cut leaves the length unchanged. Only after 125 frames,
            // about 2.1 s, does a hit at segment 3 cut the snake down to 3.
            Assert.Equal(6, snake.ChainLength);
            for (int i = 0; i < 125; i++)
                snake.Update(1 / 60f);
            hitSegment(3);
            Assert.Equal(3, snake.ChainLength);
            Assert.True(snake.bIsVisible);
            hitSegment(-1);
            Assert.False(snake.bIsVisible);
        }

        [Fact]
        public void BossWaveSpawnsFromTheBossUntilItDiesAndWins()
        {
            Join(0);
            Join(1);
            while (Level < 5)
                EndWave();
            Assert.Equal(5, Level);
            SpawnerBoss boss = f.Stellar.spawnerBoss;
            Assert.True(f.Stellar.bBossLevel);
            Assert.Same(boss, f.Stellar.CurrentBoss);
            // Integer division makes 6/5 equal 1, so with two players joined the boss starts with
            // (25 + 5) * 2 = 60 hit points.
            Assert.Equal((25 + (6 / 5) * 5) * 2, boss.StartingHitPoints);

            for (int i = 0; i < 600 && !f.Stellar.levelStarted; i++)
                f.Game.RunGame(1 / 60f);
            f.Game.RunGame(1 / 60f);
            Assert.Equal("Sound/BossTrackLoop", f.Stellar.CurrentSongAsset);

            // The boss comes in from above along its spline and enemies come out of it.
            float startY = boss.Position.Y;
            Vector3 spawnedAt = Vector3.Zero;
            // Stores the boss's position from just before the first frame in which an enemy
            // appears, so the enemy's spawn point can be compared with where the boss was.
            for (int i = 0; i < 600 && spawnedAt == Vector3.Zero; i++)
            {
                Vector3 bossAt = boss.Position;
                f.Game.RunGame(1 / 60f);
                if (f.Stellar.activeFloaters.Any(x => x.floaterType == FloaterType.Enemy))
                    spawnedAt = bossAt;
            }
            Assert.True(boss.Position.Y > startY);
            Assert.InRange((f.Stellar.activeFloaters.First(x => x.floaterType == FloaterType.Enemy).Position - spawnedAt).Length(), 0, 30);

            // Explosions wear it down; below a quarter it flashes and speeds up.
            Player player = f.Seat(0);
            System.Action hit = () =>
            {
                ParticleManager.SpawnExplosion(boss.Position, player, false);
                f.Stellar.CheckEnemyCollisions();
                ParticleManager.Update(1f);
            };
            // Hits continue until HitPoints*4 falls below StartingHitPoints; for 60 that means
            // under 15 hit points.
            while (boss.HitPoints * 4 >= boss.StartingHitPoints)
                hit();
            for (int i = 0; i < 25; i++)
                boss.Update(1 / 60f);
            Assert.True((float)GameFixture.Get(boss, "redFlashTime") > 0);
            // Below a quarter of its health the boss's path speed is 2/31.
            Assert.Equal(2f / 31, (float)GameFixture.Get(boss, "pathSpeed"));

            while (boss.HitPoints > 0)
                hit();
            Assert.False(boss.bIsVisible);
            Assert.All(f.Stellar.activeFloaters, x => Assert.False(x.bIsVisible));
            Assert.True((bool)GameFixture.Get(f.Stellar, "bRunBossWinScene"));

            int explosions = ParticleManager.EnemyExplosions.Count;
            // Over the first second of the win scene, new enemy explosions keep appearing.
            f.Frames(60);
            Assert.True(ParticleManager.EnemyExplosions.Count > explosions);
            // Once about 5.2 s have passed in total, the win scene has ended and the regular music
            // track is playing again.
            f.Frames(4 * 60 + 10);
            Assert.False((bool)GameFixture.Get(f.Stellar, "bRunBossWinScene"));
            Assert.Equal("Sound/StellarAttack_GameWav2", f.Stellar.CurrentSongAsset);
        }

        [Fact]
        public void EnemiesHomeFasterEachLevelAndSlowerWithShields()
        {
            // Level 20 moves 50% faster than the base 80 units a second; a shield slows it to 65%.
            foreach (int shield in new[] { 1, 2 })
            {
                Enemy enemy = BaseFloaterT<Enemy>.Get();
                enemy.LoadContent();
                enemy.Spawn(new Vector2(800, 300), 20, shield);
                enemy.Update(1 / 60f);
                // At level 20 the speed is 80 * 1.5 = 120. With a second shield it drops to 120 *
                // 0.65 = 78, checked to two decimal places.
                Assert.Equal(shield == 1 ? 120f : 78f, enemy.Velocity.Length(), 2);
                enemy.bIsVisible = false;
            }
        }

        [Fact]
        public void EnemiesDamageTurretsAndTheLastDeathShowsGameOverThenAttract()
        {
            Join(0);
            Player player = f.Seat(0);
            f.Stellar.levelStarted = true;

            Spawn<Enemy>(player.GetPosition());
            f.Stellar.CheckEnemyCollisions();
            // An enemy touching the turret costs one hit point, bringing the starting 10 down to
            // 9, and starts the red flash.
            Assert.Equal(9, player.HitPoints);
            Assert.True((float)GameFixture.Get(player, "flashRedTime") > 0);

            player.HitPoints = 1;
            Spawn<Enemy>(player.GetPosition());
            f.Stellar.CheckEnemyCollisions();
            Assert.False(player.bIsAlive);
            // When its last hit point is gone, the turret dies and the player is unseated.
            Assert.False(player.PlayerAssigned);

            // Game over shows for 10 s, then the board resets into attract mode.
            f.Frames(60 * 9 + 50);
            // After 590 frames (about 9.8 s) the game-over screen is still showing. Twenty more
            // frames bring the total past 10 s, which clears the timer, enters attract mode and
            // restores the player to 10 hit points.
            Assert.True((float)GameFixture.Get(f.Stellar, "gameOverScreenTime") > 0);
            f.Frames(20);
            Assert.Equal(0f, (float)GameFixture.Get(f.Stellar, "gameOverScreenTime"));
            Assert.True(classicGame.bAttractMode);
            Assert.True(player.bIsAlive);
            Assert.Equal(10, player.HitPoints);
        }
    }
}
