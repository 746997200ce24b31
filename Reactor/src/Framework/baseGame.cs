using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Reactor.Rendering;
using Reactor.Managers;
using Reactor.Maths;
using Reactor.Content;

namespace Reactor.Framework
{
    /// <summary>
    /// The base game class; this sets up all the variables for the game.
    /// </summary>
    public class baseGame : Game                         // The main game class
    {
        /// <summary>
        /// The last constructed instance; other classes reach the game through it.
        /// </summary>
        public static baseGame self;

        protected GraphicsDeviceManager graphics;
        protected SpriteBatch spriteBatch;

        public static Render g_Render;

        public static string GameName = "";
        public static string Version = "N/A";

        public static Dictionary<PlayerIndex, SignedInGamer> SignedInGamers = new Dictionary<PlayerIndex, SignedInGamer>();

        public static TargetPlatform g_TargetPlatform = TargetPlatform.Xbox;  // Default for Xbox

        string[] quitOptions = { "Yes", "No" };

        /// <summary>
        /// Constructor: This sets up the XNA variables.
        /// </summary>
        public baseGame()
        {
            self = this;
            try
            {
                // Init BaseGame
                Log.Info("Loading BaseGame");

                graphics = new GraphicsDeviceManager(this);
                graphics.PreferMultiSampling = true;

                Content.RootDirectory = "Content";
            }
            catch (Exception e)
            {
                Log.Error("baseGame", e);
            }
        }

        /// <summary>
        /// All good sections need an init; this one initializes variables.
        /// </summary>
        protected override void Initialize()
        {
            Log.Info("Initializing BaseGame");

            // Handlers are attached before GamerServicesComponent is added, so early sign-in
            // events land in SignedInGamers.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            Components.Add(new GamerServicesComponent(this));

            QuickRandom.Init();

            // An empty GameName throws here; an empty Version cannot trigger it, because Version
            // defaults to "N/A".
            if (GameName == "" || Version == "")
            {
                throw new Exception("Error, game not identified correctly: GameName: " + GameName + " Version: " + Version);
            }
            else
            {
                Reactor.Managers.ARMMetrics.RegisterSession("developer@studio.example", GameName, Version);
            }

            // Setup Content
            Reactor.Content.ReactorContent.Initialize(Content);

            // Setup Render
            g_Render = new Render(ref graphics, GraphicsDevice, g_TargetPlatform);

            // Setup Cameras

            Managers.CameraManager.Initialize();

            // Resolution and fullscreen are applied only after base.Initialize.
            base.Initialize();

            g_Render.SetCustomResolution(SettingsManager.EngineSettings.ScreenWidth, SettingsManager.EngineSettings.ScreenHeight);
            g_Render.SetFullscreen(SettingsManager.EngineSettings.bIsFullScreen);
        }

        /// <summary>
        /// Keyed by controller index; a new sign-in on the same index replaces the old entry.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            if (SignedInGamers.ContainsKey(e.Gamer.PlayerIndex))
            {
                SignedInGamers[e.Gamer.PlayerIndex] = e.Gamer;
            }
            else
            {
                SignedInGamers.Add(e.Gamer.PlayerIndex, e.Gamer);
            }
        }

        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            if (SignedInGamers.ContainsKey(e.Gamer.PlayerIndex))
            {
                SignedInGamers.Remove(e.Gamer.PlayerIndex);
            }
        }

        /// <summary>
        /// Game-specific content loading
        /// </summary>
        protected override void LoadContent()
        {
            Log.Info("Loading BaseGame Content");

            spriteBatch = new SpriteBatch(GraphicsDevice);

            // load Render content
            g_Render.LoadContent();
        }

		/// <summary>
		/// All games can use this to clear the content loaded by LoadGraphicsContent.
		/// </summary>
		protected override void UnloadContent()
        {
            base.UnloadContent();
		}

		/// <summary>
		/// All games can use this to close the game.
		/// </summary>
		protected override void OnExiting(Object sender, ExitingEventArgs args)
        {
            Reactor.Managers.ARMMetrics.Close();
            Reactor.Audio.AudioManager.OnClose();
            base.OnExiting(sender, args);
        }
        
        /// <summary>
        /// This method opens the Quit Game message box.
        /// </summary>
        public void QuitGame()
        {
            // Defaults to "No" (index 1). The answer comes back asynchronously in FinalQuit.
            Guide.BeginShowMessageBox("Are you sure?", "Are you sure you want to return to the Game Library?", quitOptions, 1, MessageBoxIcon.Warning, FinalQuit, null);
        }
        
        /// <summary>
        /// This function is hooked on to the Quit Game message box.
        /// </summary>
        /// <param name="result">The player's choice.</param>
        public void FinalQuit(IAsyncResult result)
        {
            int? choice = Guide.EndShowMessageBox(result);
            // A null choice means the box was dismissed, which counts as no.
            if (choice == 0 && choice.HasValue)
            {
                // Quit
                Exit();
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // dt is in seconds, the unit every engine Update takes.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            g_Render.Update(dt);
            Reactor.Managers.CameraManager.Update(dt);
            base.Update(gameTime);

        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            g_Render.DrawFinal();

            base.Draw(gameTime);
        }

    }

}
