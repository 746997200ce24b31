/*
 * Top-level game built on Reactor's classicGame base. It sets engine and graphics options and
 * creates StellarGame as the shared mainGame during LoadContent. It also warms the actor, particle
 * and pickup pools and the sound effects at start-up, and labels controller buttons for the pause
 * menu. Pause and logo events are forwarded to the game's music. Update and the alpha and additive
 * draw passes run ParticleManager work after the base class, each timed by the profiler.
 */
using System;
using System.Collections.Generic;
using Reactor.Framework.ClassicGame;
using Reactor.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reactor.Rendering;
using StellarAttack.Managers;
using StellarAttack.Actors;
using StellarAttack.Actors.PowerUps;
using StellarAttack.Actors.Enemies;
using Reactor.Managers;
using Reactor.Audio;

namespace StellarAttack
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : classicGame
    {
        

        /// <summary>
        /// These settings are written in the constructor, before XNA calls LoadContent, so both
        /// music and sound effects start enabled.
        /// </summary>
        public Game1() : base()
        {
            GameName = "StellarAttack";
            Version = "0.1a";

            IsMouseVisible = true;

            SettingsManager.EngineSettings.bDisableMusic = false;
            SettingsManager.EngineSettings.bDisableSFX = false;

            // Multisampling is requested on the graphics device manager in the constructor, before
            // XNA creates the device.
            this.graphics.PreferMultiSampling = true;
            this.BuyMenuImageAsset = "BuyMenuImage";

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize(); 
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // ParticleManager is loaded first, before mainGame exists and before the base class
            // loads.
            ParticleManager.LoadContent();



            // PauseGame and OnLogoFinished cast mainGame to StellarGame, which holds because it is
            // assigned here.
            classicGame.mainGame = new StellarGame();
            classicGame.mainGame.LoadContent();
            base.LoadContent();
            SetControllerButtons();
            PreloadContent();
        }



        /// <summary>
        /// Takes 150 instances of each enemy and explosion type and 25 of each pickup from their
        /// pools, loads every one, then recycles them all, so each pool is stocked with loaded
        /// objects before play begins.
        /// </summary>
        public void PreloadContent()
        {
            List<Actors.Enemy> enemies = new List<Actors.Enemy>();
            List<EnemySwimmer> swims = new List<EnemySwimmer>();
            List<EnemyExplosion> enemyExplosions = new List<EnemyExplosion>();
            List<SnakeShip> snakes = new List<SnakeShip>();
            List<CircleShip> circles = new List<CircleShip>();
            List<Explosion> playerExplosions = new List<Explosion>();

            // Each pass takes one of each of six types: three enemy ship types, the swimmer, and
            // the enemy and player explosions.
            for (int i = 0; i < 150; i++)
            {
                Actors.Enemy test = Actors.BaseFloaterT<Actors.Enemy>.Get();
                test.LoadContent();
                enemies.Add(test);

                SnakeShip snake = Actors.BaseFloaterT<SnakeShip>.Get();
                snake.LoadContent();
                snakes.Add(snake);

                CircleShip circle = Actors.BaseFloaterT<CircleShip>.Get();
                circle.LoadContent();
                circles.Add(circle);

                EnemySwimmer swim = Actors.BaseFloaterT<EnemySwimmer>.Get();
                swim.LoadContent();
                swims.Add(swim);

                EnemyExplosion exp = Actors.BaseParticleT<EnemyExplosion>.Get();
                exp.LoadContent();
                enemyExplosions.Add(exp);

                Explosion pexp = Actors.BaseParticleT<Explosion>.Get();
                pexp.LoadContent();
                playerExplosions.Add(pexp);
            }
            // Every instance taken above is returned here, index by index, leaving none in use
            // when play starts.
            for (int i = 0; i < 150; i++)
            {
                Actors.BaseFloaterT<Actors.Enemy>.Recycle(enemies[i]);
                Actors.BaseFloaterT<EnemySwimmer>.Recycle(swims[i]);
                Actors.BaseParticleT<Actors.EnemyExplosion>.Recycle(enemyExplosions[i]);
                Actors.BaseParticleT<Actors.Explosion>.Recycle(playerExplosions[i]);
                Actors.BaseFloaterT<SnakeShip>.Recycle(snakes[i]);
                Actors.BaseFloaterT<CircleShip>.Recycle(circles[i]);

            }

            List<ChainPowerup> chains = new List<ChainPowerup>();
            List<RapidFirePowerup> rapids = new List<RapidFirePowerup>();
            List<HealthPickup> healths = new List<HealthPickup>();
            // Pickups are warmed the same way, with 25 of each of the three kinds.
            for (int i = 0; i < 25; i++)
            {
                ChainPowerup chain = Actors.BaseFloaterT<ChainPowerup>.Get();
                chain.LoadContent();
                chains.Add(chain);

                RapidFirePowerup rapid = Actors.BaseFloaterT<RapidFirePowerup>.Get();
                rapid.LoadContent();
                rapids.Add(rapid);

                HealthPickup hp = Actors.BaseFloaterT<HealthPickup>.Get();
                hp.LoadContent();
                healths.Add(hp);
            }

            for (int i = 0; i < 25; i++)
            {
                Actors.BaseFloaterT<ChainPowerup>.Recycle(chains[i]);
                Actors.BaseFloaterT<RapidFirePowerup>.Recycle(rapids[i]);
                Actors.BaseFloaterT<HealthPickup>.Recycle(healths[i]);
            }

            // Sound effects are loaded here during LoadContent, alongside the pools, rather than
            // at first use.
            AudioManager.LoadSoundEffect("Sound/BossTrackLoop");
            AudioManager.LoadSoundEffect("Sound/Repair");
            AudioManager.LoadSoundEffect("Sound/Chain");
            AudioManager.LoadSoundEffect("Sound/RapidFire");
            AudioManager.LoadSoundEffect("Sound/hifiLaunch");
            AudioManager.LoadSoundEffect("Sound/LevelComplete");
            AudioManager.LoadSoundEffect("Sound/MediumExplode");
            AudioManager.LoadSoundEffect("Sound/MusicInterrupt");
            AudioManager.LoadSoundEffect("Sound/PauseInterrupt");
            AudioManager.LoadSoundEffect("Sound/PlayerFire");
            AudioManager.LoadSoundEffect("Sound/QuickBoom");
            AudioManager.LoadSoundEffect("Sound/Spawn2");
            AudioManager.LoadSoundEffect("Sound/StellarAttack_GameWav2");
        }

        #region Content Functions
        /// <summary>
        /// Several buttons share one label: the four face buttons and both triggers register FIRE,
        /// and both bumpers register QUICKAIM.
        /// </summary>
        public void SetControllerButtons()
        {
            pauseMenu.SetButton(ReactorGamePadButton.A, "FIRE");
            pauseMenu.SetButton(ReactorGamePadButton.B, "FIRE");
            pauseMenu.SetButton(ReactorGamePadButton.X, "FIRE");
            pauseMenu.SetButton(ReactorGamePadButton.Y, "FIRE");
            pauseMenu.SetButton(ReactorGamePadButton.RightTrigger, "FIRE");
            pauseMenu.SetButton(ReactorGamePadButton.LeftTrigger, "FIRE");

            pauseMenu.SetButton(ReactorGamePadButton.Dpad, "AIM");
            pauseMenu.SetButton(ReactorGamePadButton.Dpad, "AIM");

            pauseMenu.SetButton(ReactorGamePadButton.Start, "PAUSE");

            pauseMenu.SetButton(ReactorGamePadButton.RightBumper, "QUICKAIM");
            pauseMenu.SetButton(ReactorGamePadButton.LeftBumper, "QUICKAIM");

        }
        #endregion

        #region Events
        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {   
            base.UnloadContent();
        }

        public override void PauseGame(bool pause, int ControllerIndex)
        {
            // Music is paused or resumed before the base pause logic runs, and the cast relies on
            // mainGame being the StellarGame assigned in LoadContent.
            if (pause)
                ((StellarGame)classicGame.mainGame).PauseMusic();
            else
                ((StellarGame)classicGame.mainGame).ResumeMusic();
            base.PauseGame(pause, ControllerIndex);
        }

        /// <summary>
        /// Music starts only once the logo sequence ends, and the base handler is not called here.
        /// </summary>
        public override void OnLogoFinished()
        {
            ((StellarGame)classicGame.mainGame).StartMusic();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Profiler sections are started and stopped under the same name, so each pair must
            // stay matched around the work it measures.
            Profiler.StartProfiling("Update");

            base.Update(gameTime);

            // Elapsed game time in seconds; ParticleManager steps with this value after the base
            // update.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            ParticleManager.Update(dt);

            Profiler.StopProfiling("Update");
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

            Profiler.StartProfiling("Draw");
            
            base.Draw(gameTime);

            Profiler.StopProfiling("Draw");
        }

        public override void DrawAlpha()
        {
            Profiler.StartProfiling("DrawAlpha");

            base.DrawAlpha();
            // Particles draw after the base alpha pass, so they are submitted after the game's own
            // alpha content.
            ParticleManager.Draw();

            Profiler.StopProfiling("DrawAlpha");
        }

        public override void DrawAdditive()
        {
            Profiler.StartProfiling("DrawAdditive");

            base.DrawAdditive();
            // The additive pass uses the same order: base content first, then the particle
            // manager's additive draw.
            ParticleManager.DrawAdditive();

            Profiler.StopProfiling("DrawAdditive");
        }


        #endregion
    }
}
