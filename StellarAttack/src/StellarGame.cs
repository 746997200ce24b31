/*
 * Runs a wave-based shooter on top of ClassicMainGame. Each Update does one of three things: it
 * counts down the game-over scene, plays the boss-win scene, or runs WaveManager. After that it
 * moves missiles and floaters and resolves collisions. WaveManager sets up each wave: the level
 * number, the spawn count and rate, the enemy mix, boss settings and unlocks. It also holds the
 * next wave back behind the wave-score display and a countdown. Enemies and powerups come from
 * per-type pools through BaseFloaterT<T>.Get and are returned with Recycle. Missiles come from a
 * fixed ring. Music fades in through musicVolume, which the start, pause, stop and resume methods
 * share with Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reactor.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using StellarAttack.Actors;
using StellarAttack.Actors.Enemies;
using StellarAttack.Actors.PowerUps;
using StellarAttack.Managers;
using Reactor.Rendering;
using Reactor.Input;
using Microsoft.Xna.Framework.Graphics;
using Reactor.Content;
using Reactor.Framework.ClassicGame;
using Reactor.Audio;
using StellarAttack.Actors.Scenes;
namespace StellarAttack
{
    /// <summary>
    /// Holds all per-session state in fields that several methods read and write in turn: the wave
    /// counters, the timers, the music flags and the floater and missile collections.
    /// </summary>
    public class StellarGame : ClassicMainGame
    {
        /// <summary>
        /// Chooses the enemy mix in SpawnEnemy: 0–3 pick one type and 4–7 pick between two types.
        /// WaveManager derives it from currentLevel; for example, level 33 gives 33 % 8 = 1.
        /// </summary>
        int WaveSpawnType = 0;
        /// <summary>
        /// Horizontal positions for the wave-info banner: UpdateWaveInfo eases WaveInfoPosition
        /// from its hidden start of -1600 toward the visible 800.
        /// </summary>
        public float WaveInfoVisiblePosition = 800;
        public float WaveInfoHiddenStartPosition = -1600;
        public float WaveInfoHiddenEndPosition = 1600;
        public float WaveInfoPosition = -1600;

        /// <summary>
        /// Vertical positions for the wave-score panel: UpdateWaveScore eases WaveScorePosition
        /// between 960 (hidden) and 300 (visible), and DrawWaveScores places its text relative to
        /// it.
        /// </summary>
        public float WaveScoreVisiblePosition = 300;
        public float WaveScoreHiddenPosition = 960;
        public float WaveScorePosition = 960;

        public bool bShowWaveScores = true;
        /// <summary>
        /// MaxShipCount caps a wave at 50 units per active player (200 with four). MaxBulletCount
        /// sets the size of the missile pool, which is fixed when the constructor runs.
        /// </summary>
        public static int MaxShipCount = 50;
        public static int MaxBulletCount = 50;

        /// <summary>
        /// Static, so the font loads once and is shared by every instance.
        /// </summary>
        public static SpriteFont LCDFont;
        Sprite background;
        Sprite GameTitleOverlay;
        /// <summary>
        /// Every enemy and powerup currently in play. SpawnEnemy adds to it, and
        /// UpdateAndCleanupFloaters removes and recycles entries once they are hidden or have left
        /// the screen.
        /// </summary>
        public List<BaseFloater> activeFloaters = new List<BaseFloater>();
        /// <summary>
        /// Fixed missile pool. FireMissile reuses slots round-robin through missileIndex, whether
        /// or not the missile in the slot is still visible.
        /// </summary>
        List<Missile> missiles = new List<Missile>();
        Sprite WaveScoreBackground;

        /// <summary>
        /// spawnerBoss is the only object assigned to CurrentBoss here. CurrentBoss stays null
        /// until the first boss level, and every access to it is guarded by bBossLevel.
        /// </summary>
        public SpawnerBoss spawnerBoss = null;
        public BaseFloater CurrentBoss = null;
        int missileIndex = 0;

        BossWinScene bossWinScene = null;
        GameOverScene gameOverScene = null;
        /// <summary>
        /// musicVolume starts at 0 on every start or resume and Update raises it to 0.3.
        /// CurrentSongAsset remembers the last track started so ResumeMusic can replay it.
        /// </summary>
        float musicVolume = 0;
        bool bMusicPlaying = false;
        public string CurrentSongAsset = "";

        private string bossMusicSound = "Sound/BossTrackLoop";
        private string musicSound = "Sound/StellarAttack_GameWav2";

        /// <summary>
        /// While above zero the game-over scene runs in place of wave logic; DoGameOver sets it to
        /// 10 seconds.
        /// </summary>
        float gameOverScreenTime = 0;
        /// <summary>
        /// Wave number. It is 0 before the first wave and moves up by one, or by the trial-mode
        /// skips, in WaveManager.
        /// </summary>
        int currentLevel = 0;
        /// <summary>
        /// Countdown between waves. It starts at 10, so the first wave waits 10 seconds and the
        /// wave-score display is not armed for it.
        /// </summary>
        float timeUntilNextWave = 10;
        /// <summary>
        /// Spawns left in the wave. On boss levels SpawnEnemy does not decrement it, so the wave
        /// ends when WaveManager zeroes it after the boss is hidden.
        /// </summary>
        int unitsToSpawn = 0;
        public bool levelStarted = false;
        public bool bBossLevel = false;
        /// <summary>
        /// spawnRate is the number of seconds between spawns. timeSinceSpawn can start negative
        /// because SpawnEnemy subtracts random jitter.
        /// </summary>
        float spawnRate = 1;
        float timeSinceSpawn = 0;        
        float timeInBossScene = 0;
        bool bRunBossWinScene = false;
        bool bBossMusicStarted = false;
        /// <summary>
        /// Item unlocked at the start of the current wave. It forces the spawn type in SpawnEnemy
        /// and is shown in DrawWaveInfo.
        /// </summary>
        Unlockables unlockedThisWave = Unlockables.None;
        public float WaveInfoTimeShown = 0;//seconds
        public float TimeToShowWaveScores = 0;
        /// <summary>
        /// Reused buffer: hits are gathered for all floaters first and damaged in a second pass, so
        /// each collision test sees the state before any damage of that frame.
        /// </summary>
        List<BaseFloater> floatersToKill = new List<BaseFloater>();

        Random rand = new Random();
        bool bFirstPlay = true;

        /// <summary>
        /// Fills the missile pool with MaxBulletCount missiles once; changing MaxBulletCount later
        /// does not resize it.
        /// </summary>
        public StellarGame()
            : base()
        {
            for (int i = 0; i < MaxBulletCount; i++)
            {
                missiles.Add(new Missile());
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The font is static, so a repeated LoadContent skips reloading it.
            if (LCDFont == null)
            {
                LCDFont = ReactorContent.LoadFont("LCDFont");
            }

            background = new Sprite("World/Background");
            background.LoadContent();
            background.CenterToScreen();

            WaveScoreBackground = new Sprite("World/WaveScoreBackground");
            WaveScoreBackground.LoadContent();

            GameTitleOverlay = new Sprite("World/GameTitleOverlay");
            GameTitleOverlay.LoadContent();
            GameTitleOverlay.CenterToScreen();

            // The boss fetched here is placed at (800, 800) and becomes CurrentBoss on every fifth
            // level.
            spawnerBoss = SpawnerBoss.Get();
            spawnerBoss.LoadContent();
            spawnerBoss.SetPosition(800, 800, 0);

            bossWinScene = new BossWinScene();
            bossWinScene.LoadContent();

            gameOverScene = new GameOverScene();
            gameOverScene.LoadContent();
        }

        /// <summary>
        /// Stops any playing track first so only one loop runs. The new track starts at volume 0
        /// and Update fades it in.
        /// </summary>
        public void StartMusic()
        {
            if (bMusicPlaying)
                StopMusic();

            CurrentSongAsset = musicSound;
            bMusicPlaying = true;
            musicVolume = 0;
            AudioManager.PlayLoopingSound(musicSound, musicVolume);
        }
        /// <summary>
        /// Same as StartMusic but plays the boss loop and records it as CurrentSongAsset.
        /// </summary>
        public void StartBossMusic()
        {
            if (bMusicPlaying)
                StopMusic();

            CurrentSongAsset = bossMusicSound;

            bMusicPlaying = true;
            musicVolume = 0;
            AudioManager.PlayLoopingSound(bossMusicSound, musicVolume);
        }

        /// <summary>
        /// Replays the remembered track only when nothing is flagged as playing and a track has
        /// been started before; an empty CurrentSongAsset means none has.
        /// </summary>
        public void ResumeMusic()
        {
            if (!bMusicPlaying)
            {
                if (!string.IsNullOrEmpty(CurrentSongAsset))
                {
                    bMusicPlaying = true;
                    musicVolume = 0;
                    AudioManager.PlayLoopingSound(CurrentSongAsset, musicVolume);
                }
            }
        }

        /// <summary>
        /// Pauses rather than stops the loop and clears bMusicPlaying, so a later ResumeMusic calls
        /// PlayLoopingSound on the same asset from volume 0.
        /// </summary>
        public void PauseMusic()
        {
            if (!bMusicPlaying)
                return;

            bMusicPlaying = false;
            musicVolume = 0;
            if (!string.IsNullOrEmpty(CurrentSongAsset))
                AudioManager.PauseLoopingSound(CurrentSongAsset);
            AudioManager.PlaySoundEffect("Sound/PauseInterrupt", 0.3f);
        }

        /// <summary>
        /// Returns early when nothing is playing, so the interrupt sound only plays when a track
        /// was actually cut off.
        /// </summary>
        public void StopMusic()
        {
            if (!bMusicPlaying)
                return;

            bMusicPlaying = false;
            musicVolume = 0;
            if (!string.IsNullOrEmpty(CurrentSongAsset))
                AudioManager.StopLoopingSound(CurrentSongAsset);
            AudioManager.PlaySoundEffect("Sound/MusicInterrupt", 0.3f);
        }

        /// <summary>
        /// Gives the game-over scene 10 seconds; Update then calls RunGameOverScreen instead of
        /// WaveManager until the timer drops below zero.
        /// </summary>
        public void DoGameOver()
        {
            gameOverScreenTime = 10;
        }

        /// <summary>
        /// Wave state, unlocks and music are reset only when timeUntilNextWave is below 5, while
        /// the players are always reset. With the initial countdown of 10 the wave block is
        /// skipped; after it runs, the countdown is 3, so later calls run it again.
        /// </summary>
        public override void ResetGame()
        {
            gameOverScreenTime = 0;
            if (timeUntilNextWave < 5)
            {
                timeSinceSpawn = 0;
                ClearFloaters();
                unitsToSpawn = 0;
                timeUntilNextWave = 3;
                levelStarted = false;
                bBossLevel = false;
                currentLevel = 0;
                unlockedThisWave = Unlockables.None;
                ItemLockManager.ResetLockStates();
                timeInBossScene = 0;
                bRunBossWinScene = false;
                bBossMusicStarted = false;
                StopMusic();
                StartMusic();
            }

            // Maps player index to screen slot as 0→1, 1→2, 2→0, 3→3. The x position is 200 plus a
            // quarter of the virtual width per slot, so player 2 sits at x = 200 and player 0 at
            // 200 + width/4.
            for (int i = 0; i < 4; i++)
            {
                int backwardsindex = i;

                if (i == 0)
                {
                    backwardsindex = 1;
                }
                else if (i == 1)
                {
                    backwardsindex = 2;
                }
                else if (i == 2)
                {
                    backwardsindex = 0;
                }
                else if (i == 3)
                {
                    backwardsindex = 3;
                }
                // Players are created on first use, so players[] is filled for all four indices
                // once this loop runs.
                if (players[i] == null)
                {
                    players[i] = new Player((PlayerIndex)i);
                }
                // Every player goes back to automatic AI and unassigned, so CheckEnemyCollisions
                // sees no active players until someone joins.
                players[i].AIMode = PlayerAIMode.Auto;
                players[i].PlayerAssigned = false;
                players[i].Reset();
                players[i].TimeAlive = 0;
                players[i].LoadContent();
                players[i].SetPosition(new Vector2(200 + (Render.VirtualWidth * ((float)backwardsindex) * 0.25f), 870));                
            }            
        }

        /// <summary>
        /// Only hides the floaters. UpdateAndCleanupFloaters removes and recycles them on its next
        /// pass.
        /// </summary>
        public void ClearFloaters()
        {
            for (int i = activeFloaters.Count - 1; i >= 0; i--)
            {
                activeFloaters[i].bIsVisible = false;
            }
        }

        /// <summary>
        /// Assumes CurrentBoss is set; WaveManager calls it only while bBossLevel is true.
        /// </summary>
        public void RunBoss(float dt)
        {
            CurrentBoss.Update(dt);            
        }

        /// <summary>
        /// Spawns while units remain and the level has started. Once the screen is clear it sets up
        /// the next wave once, which leaves levelStarted false and unitsToSpawn positive so setup
        /// does not repeat. It then steps the score and countdown timers until the level starts
        /// again.
        /// </summary>
        public void WaveManager(float dt)
        {
            // The boss updates every frame of a boss level; once it is hidden, zeroing
            // unitsToSpawn stops spawning so the wave can end.
            if (bBossLevel && levelStarted)
            {
                RunBoss(dt);

                if (!CurrentBoss.bIsVisible)
                {
                    unitsToSpawn = 0;
                }
            }

            if (unitsToSpawn > 0 && levelStarted)
            {
                timeSinceSpawn += dt;
                // SpawnEnemy resets timeSinceSpawn, so spawns happen about once per spawnRate plus
                // jitter.
                if (timeSinceSpawn > spawnRate)
                {
                    // While the boss is alive, enemies come from its spawner location; otherwise
                    // they come from a random point along the top.
                    if (bBossLevel && CurrentBoss.bIsVisible)
                    {
                        SpawnEnemy(CurrentBoss.GetEnemySpawnerLocation());
                    }
                    else
                    {
                        SpawnEnemy(GetRandomSpawn());
                    }
                }
            }
            else
            {
                // Wave transitions wait until every floater has been removed, including stray
                // powerups.
                if (activeFloaters.Count <= 0)
                {
                    if (unitsToSpawn <= 0)
                    {
                        AudioManager.PlaySoundEffect("Sound/LevelComplete");

                        // Trial mode skips levels: 0→1→3→5→6→9→10→11, then one step at a time to
                        // 14, 14→16→20, and one step after that. The skips still land on every
                        // level that CheckUnlockedItems checks.
                        if (Guide.IsTrialMode)
                        {
                            if (currentLevel == 0)
                            {
                                currentLevel = 1;
                            }
                            else if (currentLevel == 1)
                            {
                                currentLevel = 3;

                            }
                            else if (currentLevel == 3)
                            {
                                currentLevel = 5;
                            }
                            else if (currentLevel == 5)
                            {
                                currentLevel = 6;
                            }
                            else if (currentLevel == 6)
                            {
                                currentLevel = 9;
                            }
                            else if (currentLevel == 9)
                            {
                                currentLevel = 10;
                            }
                            else if (currentLevel == 10)
                            {
                                currentLevel = 11;
                            }
                            else if (currentLevel == 14)
                            {
                                currentLevel = 16;
                            }
                            else if (currentLevel == 16)
                            {
                                currentLevel = 20;
                            }
                            else
                            {
                                currentLevel++;
                            }
                        }
                        else
                        {
                            currentLevel++;
                        }

                        // Levels up to 30 use level % 4, which gives single types 0–3. Levels
                        // 31–40 use level % 8, which gives 0–7. Levels 41–50 use 4 + level % 4,
                        // which gives the mixed types 4–7. Later levels are fixed at 7. For
                        // example, level 45 gives 4 + 1 = 5.
                        if (currentLevel <= 30)
                        {
                            WaveSpawnType = currentLevel % 4;
                        }
                        else if (currentLevel <= 40)
                        {
                            WaveSpawnType = currentLevel % 8;
                        }
                        else if (currentLevel <= 50)
                        {
                            WaveSpawnType = 4 + (currentLevel % 4);
                        }
                        else
                        {
                            WaveSpawnType = 7;
                        }

                        // Counts assigned players; zero, as with no one joined, is treated as four
                        // so unattended play runs at full size.
                        int activePlayers = 0;

                        for (int i = 0; i < 4; i++)
                        {
                            if (players[i].PlayerAssigned)
                            {
                                activePlayers++;
                            }
                        }

                        if (activePlayers == 0)
                        {
                            activePlayers = 4;
                        }

                        // Wave size is 20 + (int)(level × 5 × players/4). For example, level 10
                        // with two players gives 20 + 25 = 45, which is under the cap of 50 × 2 =
                        // 100.
                        float difficultyAdjust = activePlayers / 4f;

                        unitsToSpawn = 20 + (int)(currentLevel * 5 * difficultyAdjust);
                        if (unitsToSpawn > MaxShipCount * activePlayers)
                            unitsToSpawn = MaxShipCount * activePlayers;                        

                        // Every fifth level is a boss level. Music stops here and Update starts
                        // the boss track once the level begins.
                        if (currentLevel % 5 == 0)
                        {
                            bBossLevel = true;
                            CurrentBoss = spawnerBoss;

                            StopMusic();
                            bBossMusicStarted = false;


                            // Boss hit points are (25 + ((level + 1) / 5) × 5) × players, using
                            // integer division. For example, level 10 with two players gives (25 +
                            // 2 × 5) × 2 = 70.
                            CurrentBoss.StartingHitPoints = (25 + ((currentLevel + 1) / 5) * 5) * (activePlayers);
                            CurrentBoss.UpdateSpeedAdjust(currentLevel, 1);
                            CurrentBoss.Reset();
                        }
                        else
                        {
                            bBossLevel = false;
                        }

                        CheckUnlockedItems();

                        // The ramp is min(level², 1000) / 100, capped at 1, so it is full from
                        // level 10. For example, level 5 gives 0.25, so a normal wave lerps
                        // 0.7→0.3 to 0.6 s, and a boss wave with two players gives 0.75 / 2 =
                        // 0.375 s.
                        float level = currentLevel * currentLevel;
                        if (level > 1000)
                            level = 1000;

                        float levelSpawnAmount = level / 100;
                        if (levelSpawnAmount > 1)
                            levelSpawnAmount = 1;

                        if (!bBossLevel)
                            spawnRate = MathHelper.Lerp(0.7f, 0.3f, levelSpawnAmount);
                        else
                            spawnRate = MathHelper.Lerp(0.9f, 0.3f, levelSpawnAmount) / activePlayers;


                        // The score display and countdown are re-armed only after the previous
                        // countdown finished. Attract mode shortens them to 1 s and 0.5 s.
                        if (timeUntilNextWave <= 0)
                        {
                            TimeToShowWaveScores = 7;
                            timeUntilNextWave = 3;

                            if (Reactor.Framework.ClassicGame.classicGame.bAttractMode)
                            {
                                TimeToShowWaveScores = 1;
                                timeUntilNextWave = 0.5f;
                            }
                        }
                        levelStarted = false;
                    }


                    // Runs in sequence: the wave scores show while TimeToShowWaveScores lasts,
                    // then the countdown runs while wave info is drawn, then kills are reset and
                    // the level starts. The last branch needs bShowWaveScores false, which
                    // UpdateWaveScore sets once the score timer falls below 0.2.
                    if (TimeToShowWaveScores > 0)
                    {
                        bShowWaveScores = true;
                        TimeToShowWaveScores -= dt;
                    }
                    else if (timeUntilNextWave > 0)
                    {                                                
                        bShowWaveScores = false;
                        levelStarted = false;
                        timeUntilNextWave -= dt;
                    }
                    else if (levelStarted == false && !bShowWaveScores)
                    {
                        foreach (Player player in players)
                        {                            
                            player.KillsThisWave = 0;
                        }
                        levelStarted = true;                        
                    }
                }
            }

        }

        /// <summary>
        /// Grants at most one unlock per wave, keyed on exact level numbers, and only if the item
        /// is still locked.
        /// </summary>
        public void CheckUnlockedItems()
        {
            unlockedThisWave = Unlockables.None;

            if (currentLevel == 1 && ItemLockManager.IsLocked(Unlockables.BaseEnemy))
            {
                unlockedThisWave = Unlockables.BaseEnemy;
            }

            if (currentLevel == 3 && ItemLockManager.IsLocked(Unlockables.Swimmers))
            {
                unlockedThisWave = Unlockables.Swimmers;
            }

            if (currentLevel == 6 && ItemLockManager.IsLocked(Unlockables.RapidFire))
            {
                unlockedThisWave = Unlockables.RapidFire;
            }            
            else if (currentLevel == 11 && ItemLockManager.IsLocked(Unlockables.EnemySheilds))
            {
                unlockedThisWave = Unlockables.EnemySheilds;
            }
            else if (currentLevel == 16 && ItemLockManager.IsLocked(Unlockables.Chain))
            {
                unlockedThisWave = Unlockables.Chain;
            }
            else if (currentLevel == 21 && ItemLockManager.IsLocked(Unlockables.BuzzBoars))
            {
                unlockedThisWave = Unlockables.BuzzBoars;
            }
            else if (currentLevel == 26 && ItemLockManager.IsLocked(Unlockables.Health))
            {
                unlockedThisWave = Unlockables.Health;
            }
            else if (currentLevel == 31 && ItemLockManager.IsLocked(Unlockables.Snakes))
            {
                unlockedThisWave = Unlockables.Snakes;
            }
            else if (currentLevel == 36 && ItemLockManager.IsLocked(Unlockables.Advanced_Enemy_Sheilds))
            {
                unlockedThisWave = Unlockables.Advanced_Enemy_Sheilds;
            }

            // The lock manager is told about the unlock only after a matching level and
            // still-locked item were found.
            if (unlockedThisWave != Unlockables.None)
            {
                ItemLockManager.UnlockItem(unlockedThisWave);                
            }
        }

        /// <summary>
        /// After 5 seconds the win scene ends and normal music restarts; WaveManager resumes on the
        /// next Update.
        /// </summary>
        public void RunBossEndLevel(float dt)
        {
            timeInBossScene += dt;

            bossWinScene.Update(dt);

            if (timeInBossScene > 5)
            {
                bRunBossWinScene = false;
                
                StopMusic();
                StartMusic();
            }
        }

        /// <summary>
        /// When the timer passes zero, ResetGame runs and the timer is pinned to 0 so the scene
        /// stops drawing.
        /// </summary>
        public void RunGameOverScreen(float dt)
        {
            gameOverScreenTime -= dt;

            gameOverScene.Update(dt);

            if (gameOverScreenTime < 0)
            {
                ResetGame();
                gameOverScreenTime = 0;
            }
        }

        /// <summary>
        /// Order matters: score easing, music fade, boss music, then exactly one mode (game over
        /// before boss scene before waves), then missiles, floaters and collisions, so collisions
        /// use this frame's positions.
        /// </summary>
        public override void Update(float dt)
        {
            UpdateWaveScore(dt);

            if (bMusicPlaying)
            {
                // Fades in at 0.3 per second, so a track reaches its 0.3 ceiling in one second.
                if (musicVolume < 0.3f)
                {
                    musicVolume += 0.3f * dt;
                    if (musicVolume > 0.3f)
                        musicVolume = 0.3f;
                    AudioManager.SetLoopingSoundVolume(CurrentSongAsset, musicVolume);
                }
            }

            // Boss music waits until the countdown has ended and the level has started, and plays
            // only once per boss level.
            if (bBossLevel && !bBossMusicStarted && levelStarted == true)
            {
                StartBossMusic();
                bBossMusicStarted = true;
            }

            if (gameOverScreenTime > 0)
            {
                RunGameOverScreen(dt);
            }
            else if (bRunBossWinScene)
            {
                RunBossEndLevel(dt);
            }
            else
            {
                WaveManager(dt);
            }            

            foreach (Missile missile in missiles)
            {
                if (missile.isVisible)
                    missile.Update(dt);
            }

            UpdateAndCleanupFloaters(dt);

            CheckEnemyCollisions();

            background.Update(dt);
            base.Update(dt);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not skip entries. A floater is removed when hidden or
        /// when it is more than its own height below the screen.
        /// </summary>
        public void UpdateAndCleanupFloaters(float dt)
        {
            for (int i = activeFloaters.Count - 1; i >= 0; i--)
            {
                if (!activeFloaters[i].bIsVisible || activeFloaters[i].Position.Y > Render.VirtualHeight + activeFloaters[i].GetHeight())
                {
                    // Recycles by exact runtime type into that type's pool; any type without a
                    // branch here throws, so each new floater type needs one.
                    Type type = activeFloaters[i].GetType();

                    if (type == typeof(ChainPowerup))
                    {
                        BaseFloaterT<ChainPowerup>.Recycle(activeFloaters[i] as ChainPowerup);
                    }
                    else if (type == typeof(Enemy))
                    {
                        BaseFloaterT<Enemy>.Recycle(activeFloaters[i] as Enemy);
                    }
                    else if (type == typeof(RapidFirePowerup))
                    {
                        BaseFloaterT<RapidFirePowerup>.Recycle(activeFloaters[i] as RapidFirePowerup);
                    }
                    else if (type == typeof(HealthPickup))
                    {
                        BaseFloaterT<HealthPickup>.Recycle(activeFloaters[i] as HealthPickup);
                    }
                    else if (type == typeof(EnemySwimmer))
                    {
                        BaseFloaterT<EnemySwimmer>.Recycle(activeFloaters[i] as EnemySwimmer);
                    }
                    else if (type == typeof(CircleShip))
                    {
                        BaseFloaterT<CircleShip>.Recycle(activeFloaters[i] as CircleShip);
                    }
                    else if (type == typeof(SnakeShip))
                    {
                        BaseFloaterT<SnakeShip>.Recycle(activeFloaters[i] as SnakeShip);
                    }
                    else
                    {
                        throw new Exception("Unkown floater type!");
                    }
                    
                    activeFloaters.RemoveAt(i);
                }
                else
                {
                    // Only floaters that stay in the list are updated this frame.
                    activeFloaters[i].Update(dt);
                }
            }
        }

        /// <summary>
        /// Returns Vector2.Zero for no hit or the hit position otherwise. It tests chain explosions
        /// first, which kill outright; then regular explosions, which the caller turns into damage;
        /// then, for enemies only, contact with players.
        /// </summary>
        public Vector2 PerformCollision(BaseFloater floater)
        {
            Vector2 hitPosition = Vector2.Zero;

            if (floater.floaterType != FloaterType.Powerup)
            {
                // Chain explosions skip powerups and bosses. Tracking the floater ID keeps the
                // same explosion from hitting it twice.
                foreach (EnemyExplosion eeo in ParticleManager.EnemyExplosions)
                {
                    if (floater.floaterType != FloaterType.Boss)
                    {
                        if (eeo.bIsVisible && eeo.bCausesChain)
                        {
                            // Stops once the floater is hidden, since further hits would count
                            // twice.
                            if (!floater.bIsVisible)
                                break;

                            if (eeo.CanHitObject(floater.floaterID))
                            {
                                Vector2 result = floater.CheckEnemyCollision(eeo.sprite);
                                if (result != Vector2.Zero)
                                {
                                    floater.killedBy = eeo.owner;
                                    floater.bCausedChain = eeo.bCausesChain;
                                    eeo.TrackHitOb(floater.floaterID);

                                    hitPosition = eeo.sprite.GetPosition();
                                    floater.InstaKill();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (hitPosition == Vector2.Zero)
            {
                // Regular explosions are checked only if no chain explosion hit, and the first one
                // that hits wins.
                foreach (Explosion eo in ParticleManager.explosions)
                {
                    if (eo.bIsVisible)
                    {
                        if (!floater.bIsVisible)
                            break;

                        if (eo.CanHitObject(floater.floaterID))
                        {
                            Vector2 result = Vector2.Zero;

                            result = floater.CheckEnemyCollision(eo.sprite);

                            if (result != Vector2.Zero)
                            {
                                floater.killedBy = eo.owner;
                                floater.bCausedChain = eo.bCausesChain;
                                eo.TrackHitOb(floater.floaterID);

                                hitPosition = eo.sprite.GetPosition();
                                break;
                            }
                        }
                    }
                }

                if (hitPosition == Vector2.Zero)
                {
                    // There is no break, so every player touching the enemy takes 1 damage.
                    // killedBy is null, so no player is credited.
                    if (floater.floaterType == FloaterType.Enemy)
                    {
                        foreach (Player player in players)
                        {
                            Vector2 result = player.CheckCollision(floater);
                            if (result != Vector2.Zero)
                            {
                                floater.killedBy = null;
                                floater.bCausedChain = false;
                                hitPosition = floater.GetPosition();
                                player.TakeDamage(1);
                            }
                        }
                    }
                }
            }

            return hitPosition;
        }

        /// <summary>
        /// Kills every floater at once, stops the music and restarts the win scene; Update then
        /// runs RunBossEndLevel.
        /// </summary>
        public void BossKilled()
        {
            foreach (BaseFloater floater in activeFloaters)
            {
                floater.InstaKill();
            }

            bRunBossWinScene = true;
            StopMusic();
            timeInBossScene = 0;
            bossWinScene.Reset();
        }

        /// <summary>
        /// Records whether any assigned player was alive before collisions, so game over fires only
        /// when the last one dies this frame, never when no one has joined.
        /// </summary>
        public void CheckEnemyCollisions()
        {
            bool activePlayers = false;

            foreach (Player player in players)
            {
                if (player.bIsAlive && player.PlayerAssigned)
                {
                    activePlayers = true;
                    break;
                }
            }
                        
            // Cleared before the early return so stale entries never carry into the next frame.
            floatersToKill.Clear();

            if (!levelStarted)
                return;

            // The boss takes 1 damage at the hit position, and hiding it means it died.
            if (bBossLevel)
            {
                Vector2 result = PerformCollision(CurrentBoss);
                if (result != Vector2.Zero)
                {
                    CurrentBoss.Damage(1, result);

                    if (!CurrentBoss.bIsVisible)
                    {
                        BossKilled();
                    }
                }
            }

            foreach (BaseFloater floater in activeFloaters)
            {
                if (floater.bIsVisible)
                {
                    Vector2 result = PerformCollision(floater);
                    if (result != Vector2.Zero)
                    {
                        floatersToKill.Add(floater);
                    }
                }
            }

            // Damage is applied after the scan, so every floater was tested before any took
            // damage.
            foreach (BaseFloater floater in floatersToKill)
            {
                floater.Damage(1, Vector2.Zero);
            }

            if (activePlayers)
            {
                bool bActivePlayers = false;

                foreach (Player player in players)
                {
                    if (player.bIsAlive && player.PlayerAssigned)
                    {
                        bActivePlayers = true;
                        break;
                    }
                }

                if (!bActivePlayers)
                    DoGameOver();
            }
        }

        /// <summary>
        /// Uses the missile pool as a ring: missileIndex wraps to 0 after the last slot, so the
        /// 51st shot reuses the first missile.
        /// </summary>
        public void FireMissile(float startX, float startY, float goalX, float goalY, Player owner)
        {
            AudioManager.PlaySoundEffect("Sound/PlayerFire",0.1f);
            missiles[missileIndex].Fire(startX, startY, goalX, goalY, owner);
            // A missile triggers chains only if its owner has chain bullets left when it is fired.
            missiles[missileIndex].bCauseChain = owner.ChainAttackBullets > 0;
            missileIndex++;
            if (missileIndex > missiles.Count - 1)
                missileIndex = 0;
        }
        /// <summary>
        /// Resets the spawn timer minus 0–0.19 s of jitter. Above 250 floaters it returns without
        /// spawning and without decrementing unitsToSpawn, so the wave waits.
        /// </summary>
        public void SpawnEnemy(Vector2 Location)
        {
            timeSinceSpawn = 0;
            timeSinceSpawn -= rand.Next(0, 20) * 0.01f;

            if (activeFloaters.Count > 250)
            {
                return;
            }

            BaseFloater floater = null;

            // Powerup odds are 3 in 100, or 5 on boss levels.
            float powerupChance = 3;
            if (bBossLevel)
                powerupChance = 5;

            if (rand.Next(0, 100) < powerupChance)
            {
                // Rolls 0–99: below 40 tries rapid fire, below 80 chain, else health. A locked
                // choice falls through, so a roll of 10 with rapid fire locked tries chain next.
                // With none unlocked nothing spawns and the count is unchanged.
                int randomPowerUp = rand.Next(0, 100);

                if (randomPowerUp < 40 && ItemLockManager.IsUnlocked(Unlockables.RapidFire))
                {
                    floater = BaseFloaterT<RapidFirePowerup>.Get();
                }
                else if (randomPowerUp < 80 && ItemLockManager.IsUnlocked(Unlockables.Chain))
                {
                    floater = BaseFloaterT<ChainPowerup>.Get();
                }
                else if (ItemLockManager.IsUnlocked(Unlockables.Health))
                {
                    floater = BaseFloaterT<HealthPickup>.Get();                    
                }

                if (floater != null)
                {
                    floater.LoadContent();
                    // Powerups ignore Location and appear at a random top position with 1 health.
                    floater.Spawn(GetRandomSpawn(), currentLevel, 1);
                }
            }
            else
            {
                // On the wave that unlocks swimmers, buzz boars or snakes, only that new type
                // spawns.
                int spawnType = WaveSpawnType;

                if (unlockedThisWave == Unlockables.Swimmers)
                    spawnType = 1;
                else if (unlockedThisWave == Unlockables.BuzzBoars)
                    spawnType = 2;
                else if (unlockedThisWave == Unlockables.Snakes)
                    spawnType = 3;

                // Types 1–3 fall back to the base Enemy while their unlock is still locked.
                if (spawnType == 0)
                {
                    floater = BaseFloaterT<Enemy>.Get();
                }
                else if (spawnType == 1)
                {
                    if (!ItemLockManager.IsUnlocked(Unlockables.Swimmers))                   
                        floater = BaseFloaterT<Enemy>.Get();
                    else
                        floater = BaseFloaterT<EnemySwimmer>.Get();
                }
                else if (spawnType == 2)
                {
                    if (!ItemLockManager.IsUnlocked(Unlockables.BuzzBoars))
                        floater = BaseFloaterT<Enemy>.Get();
                    else
                        floater = BaseFloaterT<CircleShip>.Get();
                }
                else if (spawnType == 3)
                {
                    if (!ItemLockManager.IsUnlocked(Unlockables.Snakes))
                        floater = BaseFloaterT<Enemy>.Get();
                    else
                        floater = BaseFloaterT<SnakeShip>.Get();
                }

                else if (spawnType > 3 && spawnType < 8)
                {
                    int randomSpawn = rand.Next(2);

                    if (spawnType == 4)
                    {
                        if (randomSpawn != 0)
                            floater = BaseFloaterT<EnemySwimmer>.Get();
                        else
                            floater = BaseFloaterT<Enemy>.Get();
                    }
                    else if (spawnType == 5)
                    {
                        if (randomSpawn != 0)
                            floater = BaseFloaterT<EnemySwimmer>.Get();
                        else
                            floater = BaseFloaterT<SnakeShip>.Get();
                    }
                    else if (spawnType == 6)
                    {
                        if (randomSpawn != 0)
                            floater = BaseFloaterT<CircleShip>.Get();
                        else
                            floater = BaseFloaterT<SnakeShip>.Get();
                    }
                    else if (spawnType == 7)
                    {
                        if (randomSpawn != 0)
                            floater = BaseFloaterT<CircleShip>.Get();
                        else
                            floater = BaseFloaterT<Enemy>.Get();
                    }
                }
                else
                {                    
                    // Picks among the four enemy kinds with equal odds.
                    int randomSpawn = rand.Next(4);
                    if (randomSpawn == 0)
                        floater = BaseFloaterT<Enemy>.Get();
                    else if (randomSpawn == 1)
                        floater = BaseFloaterT<EnemySwimmer>.Get();
                    else if (randomSpawn == 2)
                        floater = BaseFloaterT<CircleShip>.Get();
                    else
                        floater = BaseFloaterT<SnakeShip>.Get();
                }

                // Rolls in [min(level, 50), 50), so the roll rises with level. At level 25 it is
                // 25–49, so 20 of 25 values reach the 3-health tier once unlocked. From level 50,
                // Next(50, 50) returns 50, so every enemy reaches it.
                float healthChance = rand.Next(Math.Min(currentLevel, 50), 50);

                int healthAmount = 1;

                if (healthChance >= 30 && ItemLockManager.IsUnlocked(Unlockables.Advanced_Enemy_Sheilds))
                {
                    healthAmount = 3;
                }
                else if (healthChance >= 20 && ItemLockManager.IsUnlocked(Unlockables.EnemySheilds))
                {
                    healthAmount = 2;
                }

                floater.LoadContent();
                floater.Spawn(Location, currentLevel, healthAmount);
            }

            // The pitch offset is 0 to 0.099. Boss levels do not use up the wave count.
            if (floater != null)
            {
                float pitchAdjust = (rand.Next(100) * 0.001f);

                AudioManager.PlaySoundEffect("Sound/Spawn2",0.2f,pitchAdjust);

                if (!bBossLevel)
                    unitsToSpawn--;
                activeFloaters.Add(floater);
            }
        }

        /// <summary>
        /// Doubles a random value in [0, width/2), which gives an even x in [0, width − 2] on the
        /// top edge.
        /// </summary>
        public Vector2 GetRandomSpawn()
        {
            Vector2 newRandom = new Vector2(rand.Next(0, (Render.VirtualWidth/2)), 0);
            newRandom.X = newRandom.X * 2;
            return newRandom;
        }

        /// <summary>
        /// Eases toward the visible position with factor dt only during the first 3 seconds of
        /// WaveInfoTimeShown; nothing here resets that timer.
        /// </summary>
        public void UpdateWaveInfo(float dt)
        {
            WaveInfoTimeShown += dt;

            if (WaveInfoTimeShown < 3)
            {
                WaveInfoPosition = MathHelper.Lerp(WaveInfoPosition, WaveInfoVisiblePosition, 1 * dt);
            }
        }

        /// <summary>
        /// Eases at factor 4 × dt each frame. Clearing the flag once less than 0.2 s remains starts
        /// the slide out just before the timer ends and lets WaveManager start the level.
        /// </summary>
        public void UpdateWaveScore(float dt)
        {
            if (bShowWaveScores)
            {
                if (WaveScorePosition > WaveScoreVisiblePosition)
                    WaveScorePosition = MathHelper.Lerp(WaveScorePosition, WaveScoreVisiblePosition, 4 * dt);
            }
            else
            {
                if (WaveScorePosition < WaveScoreHiddenPosition)
                    WaveScorePosition = MathHelper.Lerp(WaveScorePosition, WaveScoreHiddenPosition, 4 * dt);
            }

            if (TimeToShowWaveScores < 0.2f)
            {
                if (bShowWaveScores)
                {
                    bShowWaveScores = false;
                }
            }
        }

        /// <summary>
        /// Draws a panel and stats under each of the four players, using WaveScorePosition so the
        /// panel slides with the eased position.
        /// </summary>
        public void DrawWaveScores()
        {
            for (int i = 0; i < 4; i++)
            {
                WaveScoreBackground.SetPosition(players[i].Position.X, WaveScorePosition + 380, 0);
                WaveScoreBackground.Draw();

                Color TextColor = Color.White;
                Color TextShadeColor = Color.Black;

                float nextLine = WaveScorePosition + 115;
                string mText = "WAVE SCORE";
                Vector2 drawPosition = ClassicMainGame.ScoreFontSmall.MeasureString(mText);
                drawPosition *= 0.5f;
                
                Render.g_Render.DrawString(mText, ClassicMainGame.ScoreFontSmall, new Vector2(players[i].Position.X, nextLine), TextColor, 0, drawPosition, 1f);

                nextLine = WaveScorePosition + 200;
                mText = "STREAK: " + players[i].MaxKillStreak;
                drawPosition = ClassicMainGame.ScoreFontSmall.MeasureString(mText);
                // Zeroing X left-aligns text at x − 150. The origin keeps the full text height, so
                // each line sits above its y, and nextLine then advances one line height.
                drawPosition.X = 0;
                Render.g_Render.DrawString(mText, ClassicMainGame.ScoreFontSmall, new Vector2(players[i].Position.X-150, nextLine), TextColor, 0, drawPosition, 1f);

                nextLine += drawPosition.Y;

                mText = "KILLS: " + ((Player)players[i]).KillsThisWave;
                drawPosition = ClassicMainGame.ScoreFontSmall.MeasureString(mText);
                drawPosition.X = 0;
                Render.g_Render.DrawString(mText, ClassicMainGame.ScoreFontSmall, new Vector2(players[i].Position.X - 150, nextLine), TextColor, 0, drawPosition, 1f);

                nextLine += drawPosition.Y;

                float shots = ((Player)players[i]).ShotsFired;

                // Efficiency is score divided by shots, times 100, truncated. Results beyond
                // ±50000, as a zero shot count can produce, are shown as 100.
                int efficiency = (int)((players[i].GetScore() / shots) * 100.0f);
                if (efficiency > 50000 || efficiency < -50000)
                    efficiency = 100;

                mText = "EFFICIENCY: " + efficiency.ToString() + "%";
                drawPosition = ClassicMainGame.ScoreFontSmall.MeasureString(mText);
                drawPosition.X = 0;
                Render.g_Render.DrawString(mText, ClassicMainGame.ScoreFontSmall, new Vector2(players[i].Position.X - 150, nextLine), TextColor, 0, drawPosition, 1f);
            }
        }

        /// <summary>
        /// Centers the wave number on screen. Optional unlock and trial lines go below it, each
        /// moved down by one full height of the text above (twice its halved size).
        /// </summary>
        public void DrawWaveInfo()
        {
            Vector2 drawPosition = new Vector2(Render.VirtualWidth/2, Render.VirtualHeight / 2);

            string newString = "Wave: " + currentLevel;

            Vector2 dim = ClassicMainGame.ScoreFont.MeasureString(newString);

            dim *= 0.5f;

            Render.g_Render.DrawStringBorder("Wave: " + currentLevel, 
                ClassicMainGame.ScoreFont,
                drawPosition,
                Color.White, 
                0, 
                dim, 
                1, 
                1.2f, 
                Color.DarkGray);

            if (unlockedThisWave != Unlockables.None)
            {
                drawPosition.Y += dim.Y * 2;

                // Underscores in the enum name become spaces in the displayed text.
                newString = "Unlocked: " + unlockedThisWave.ToString().Replace("_", " ");
                dim = ClassicMainGame.ScoreFontSmall.MeasureString(newString);

                dim *= 0.5f;

                Render.g_Render.DrawStringBorder(newString,
                    ClassicMainGame.ScoreFontSmall,
                    drawPosition,
                    Color.White,
                    0,
                    dim,
                    1,
                    1.2f,
                    Color.DarkGray);
            }

            if (Guide.IsTrialMode)
            {
                drawPosition.Y += dim.Y * 2;

                newString = "Progression Accelerated for Trial Mode";                
                dim = ClassicMainGame.ScoreFontSmall.MeasureString(newString);

                dim *= 0.5f;

                Render.g_Render.DrawStringBorder(newString,
                    ClassicMainGame.ScoreFontSmall,
                    drawPosition,
                    Color.White,
                    0,
                    dim,
                    1,
                    1.2f,
                    Color.DarkGray);
            }
        }

        /// <summary>
        /// Draws the background, wave scores (not in attract mode or while suspended), players,
        /// boss and floaters, then one overlay in the same order of priority Update uses, with wave
        /// info only between waves.
        /// </summary>
        public override void Draw()
        {
            background.Draw();

            if (bShowWaveScores && !Reactor.Framework.ClassicGame.classicGame.bAttractMode && Reactor.Framework.ClassicGame.classicGame.CurrentState != GameState.Suspend)
            {
                DrawWaveScores();
            }

            for (int i = 0; i < 4; i++)
            {
                players[i].Draw();
            }

            if (bBossLevel && CurrentBoss.bIsVisible && levelStarted == true)
            {
                CurrentBoss.Draw();
            }
            foreach (BaseFloater floater in activeFloaters)
            {
                floater.Draw();
            }

            if (gameOverScreenTime > 0)
            {
                gameOverScene.Draw();
            }
            else if (bRunBossWinScene)
            {
                bossWinScene.Draw();
            }
            else if (levelStarted == false && !bShowWaveScores && !Reactor.Framework.ClassicGame.classicGame.bAttractMode)
            {
                DrawWaveInfo();
            }

            base.Draw();
        }

        /// <summary>
        /// Shows the title overlay only while no player is assigned. Every pooled missile's Draw is
        /// called, whatever its visibility.
        /// </summary>
        public override void DrawAdditive()
        {            
            if (gameOverScreenTime > 0)
            {
                gameOverScene.DrawAdditive();
            }

            bool bNoPlayers = true;

            for (int i = 0; i < 4; i++)
            {
                if (players[i].PlayerAssigned)
                {
                    bNoPlayers = false;
                }

                players[i].DrawAdditive();
            }

            if (bNoPlayers)
            {                           
                GameTitleOverlay.Draw();
            }
            else
            {
                bFirstPlay = false;
            }                            

            if (bBossLevel && CurrentBoss.bIsVisible && levelStarted == true)
            {
                CurrentBoss.DrawAdditive();
            }

            foreach (BaseFloater floater in activeFloaters)
            {
                floater.DrawAdditive();
            }

            foreach (Missile missile in missiles)
            {
                missile.Draw();
            }

            base.DrawAdditive();
        }

    }
}
