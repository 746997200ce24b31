/*
 * Drives the classic game through the state in CurrentState: logo, play, pause menu, buy menu and
 * title-safe adjustment. Update hides both menus, shows the one the state needs, advances the logo
 * or game, and always updates both menus so their fades keep running after they close. Draw
 * renders the game in alpha and additive batches into a render target, then overlays the logo,
 * menus and adjuster. The pause menu calls back into PauseGame, OpenTitleSafeAdjuster and
 * mainGame. mainGame must be assigned before LoadContent, which already advances the game once.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Reactor.Managers;
using Reactor.Audio;
using Reactor.Objects;
using Reactor.Rendering;
using Reactor.Framework;
#endregion

namespace Reactor.Framework.ClassicGame
{
    // This is the main type for your game
    public class classicGame : baseGame
    {
        #region Main Variables
        /// <summary>
        /// Static so the menus can read and change it; it starts in the logo state.
        /// </summary>
        public static GameState CurrentState = GameState.Logo;
        /// <summary>
        /// While true, the game keeps updating behind the pause and buy menus, and the pause menu's
        /// first option reads "Play Game".
        /// </summary>
        public static bool bAttractMode = true;
        public static ClassicMainGame mainGame;

        Sprite ReactorLogo;
        /// <summary>
        /// Logo timing in seconds: logoFadeIn counts down the fade-in, logoHoldBeforeFade the hold,
        /// and logoTime the length of the fade-out.
        /// </summary>
        float logoTime = 3.5f;
        float logoHoldBeforeFade = 1.5f;
        float logoFadeIn = 2.5f;
        float timeLogoShown;
        bool PlayLogoSound = true;
        Color logoDrawColor = Color.White;
        public AdjustTitleSafeArea safeArea;

        public PauseMenu pauseMenu;

        public BuyMenu buyMenu;
        /// <summary>
        /// Must be set before LoadContent, which copies it into the buy menu.
        /// </summary>
        public string BuyMenuImageAsset;
        #endregion

        #region Initialization

        public classicGame() : base()
        {

        }

        protected override void LoadContent()
        {
            base.LoadContent();

            ReactorLogo = new Sprite("ReactorContent/Images/Reactor5Logo");
            ReactorLogo.LoadContent();
            ReactorLogo.CenterToScreen();

            pauseMenu = new PauseMenu();
            pauseMenu.LoadContent();

            safeArea = new AdjustTitleSafeArea();
            safeArea.LoadContent();

            buyMenu = new BuyMenu();
            buyMenu.BuyScreenImageAsset = BuyMenuImageAsset;
            buyMenu.LoadContent();

            // Advances the game one 0.016 s step during loading, before the first Update.
            RunGame(0.016f);
        }
        #endregion

        #region input
        /// <summary>
        /// Debounce for pause toggling: presses within 0.3 s of the last toggle are ignored.
        /// </summary>
        float timeSincePause;
        /// <summary>
        /// Only a pad used by an assigned player can toggle pause. The pad is skipped while that
        /// player's TimeAlive is under 0.5 s. Start toggles; B only closes an open pause.
        /// </summary>
        public void CheckForPause(float dt)
        {
            timeSincePause += dt;
            if (timeSincePause < 0.3f)
                return;

            for (int i = 0; i < 4; i++)
            {
                GamePadState gamePadState = GamePad.GetState(((PlayerIndex)i));
                bool gamepadBusy = false;
                bool PlayerAssignedToController = false;
                // Stops at the first assigned player on this pad whose TimeAlive is under 0.5 s.
                for (int j = 0; j < 4; j++)
                {
                    if ((int)ClassicMainGame.players[j].ControllerIndex == i && ClassicMainGame.players[j].PlayerAssigned)
                    {
                        PlayerAssignedToController = true;
                        if (ClassicMainGame.players[j].TimeAlive < 0.5f)
                        {
                            gamepadBusy = true;
                            break;
                        }
                    }
                }

                if (PlayerAssignedToController && !gamepadBusy)
                {
                    bool PausePressed = false;
                    if (gamePadState.Buttons.Start == ButtonState.Pressed)
                        PausePressed = true;
                    if (gamePadState.Buttons.B == ButtonState.Pressed && CurrentState == GameState.Pause)
                        PausePressed = true;

                    if (PausePressed)
                    {
                        timeSincePause = 0f;
                        if (CurrentState != GameState.Pause)
                            PauseGame(true, i);
                        else
                            PauseGame(false, i);
                    }
                }
            }
            // An open Guide forces a pause with -1, so any pad can then drive the pause menu.
            if (Guide.IsVisible && CurrentState != GameState.Pause)
            {
                PauseGame(true, -1);
            }
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Profiler.StartProfiling("ClassicUpdate");

            
            // Cleared every frame and set again only by the matching branch, so a menu starts
            // fading out the frame its state ends.
            pauseMenu.IsVisible = false;
            buyMenu.IsVisible = false;

            // In the logo state, control also reaches the final else branch below, so the game
            // runs and can be paused while the logo fades.
            if (CurrentState == GameState.Logo)
            {
                RunLogo(dt);
            }
            else
            {
                ReactorLogo.drawColor = Color.Transparent;
            }

            // CheckForPause still runs here so Start or B can resume; the game advances only in
            // attract mode.
            if (CurrentState == GameState.Pause)
            {
                pauseMenu.IsVisible = true;
                CheckForPause(dt);

                if (bAttractMode)
                    RunGame(dt);
            }
            else if (CurrentState == GameState.BuyMenu)
            {
                buyMenu.IsVisible = true;
                if (bAttractMode)
                    RunGame(dt);
            }
            else if (CurrentState == GameState.AdjustTitleSafe)
            {
                safeArea.Update(dt);
                if (!safeArea.bIsActive)
                {
                    // When the adjuster deactivates, control returns to the pause menu, driven by
                    // the pad that opened the adjuster.
                    PauseGame(true, (int)safeArea.SigninIndex);
                }
            }
            else
            {
                // Reached for the play and logo states.
                Profiler.StartProfiling("CheckForPause");
                CheckForPause(dt);
                Profiler.StopProfiling("CheckForPause");
                
                    RunGame(dt);
                
            }
                Profiler.StartProfiling("pauseMenu");
            // Both menus update every frame, whatever the state, so their fades finish after they
            // are hidden.
            pauseMenu.Update(dt);
            buyMenu.Update(dt);
            Profiler.StopProfiling("pauseMenu");
            base.Update(gameTime);
            Profiler.StopProfiling("ClassicUpdate");
        }

        public void RunGame(float dt)
        {
            Profiler.StartProfiling("RunGame");
            mainGame.Update(dt);
            Profiler.StopProfiling("RunGame");
        }

        /// <summary>
        /// Showing the menu enters the buy-menu state and stops all rumble; hiding it always
        /// returns to play.
        /// </summary>
        public virtual void BuyMenu(bool bShowMe)
        {
            if (bShowMe)
            {
                CurrentState = GameState.BuyMenu;

                for (int i = 0; i < 4; i++)
                {
                    ClassicMainGame.players[i].SetRumble(0.0f);
                }
            }
            else
            {
                CurrentState = GameState.Game;
            }
        }
        /// <summary>
        /// Stops rumble and activates the adjuster with a fresh debounce. It records the pad so
        /// Update can reopen the pause menu for it afterwards.
        /// </summary>
        public void OpenTitleSafeAdjuster(int controllerIndex)
        {
            for (int i = 0; i < 4; i++)
            {
                ClassicMainGame.players[i].SetRumble(0.0f);
            }

            safeArea.bIsActive = true;
            safeArea.timeSinceButton = 0f;
            safeArea.SigninIndex = (PlayerIndex)controllerIndex;
            CurrentState = GameState.AdjustTitleSafe;
        }

        /// <summary>
        /// Pausing stops rumble, puts the selection back on the first option, and sets which pad
        /// drives the menu (-1 for any). Unpausing always goes to play.
        /// </summary>
        public virtual void PauseGame(bool pause, int ControllerIndex)
        {
            if (pause)
            {
                CurrentState = GameState.Pause;

                for (int i = 0; i < 4; i++)
                {
                    ClassicMainGame.players[i].SetRumble(0.0f);
                }

                PauseMenu.SelectedIndex = 0;
                PauseMenu.iControllerIndex = ControllerIndex;
            }
            else
            {
                CurrentState = GameState.Game;
            }
        }

        /// <summary>
        /// Plays the logo sound once, fades in, holds for 1.5 s, then fades out over logoTime, for
        /// about 7.5 s in total.
        /// </summary>
        public void RunLogo(float dt)
        {
            if (PlayLogoSound)
            {
                PlayLogoSound = false;
                AudioManager.PlaySoundEffect("ReactorContent/Sounds/R5LogoSound");
            }
            if (logoFadeIn > 0.0f)
            {
                logoFadeIn -= dt;
                // The divisor is 2.0 while the counter starts at 2.5, so fade stays below zero for
                // the first 0.5 s. After that it rises to 1; for example, a counter of 1.0 gives
                // 0.5.
                float fade = 1.0f - (logoFadeIn / 2.0f);

                logoDrawColor = new Color(fade, fade, fade, 1.0f);

                ReactorLogo.drawColor = logoDrawColor;
            }
            else
            {
                logoHoldBeforeFade -= dt;
                if (logoHoldBeforeFade < 0.0f)
                    logoHoldBeforeFade = 0.0f;
                if (logoHoldBeforeFade <= 0.0f)
                {
                    timeLogoShown += dt;
                    // Alpha falls with brightness; for example, 1.75 s into the fade-out gives 1 -
                    // 1.75 / 3.5 = 0.5.
                    float fade = 1.0f - (timeLogoShown / logoTime);
                    logoDrawColor = new Color(fade, fade, fade, fade);
                    ReactorLogo.drawColor = logoDrawColor;
                    logoDrawColor = new Color(fade, fade, fade, fade);
                    if (timeLogoShown > logoTime)
                    {
                        // Runs once: the state change stops further RunLogo calls.
                        CurrentState = GameState.Game;
                        OnLogoFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Hook that subclasses can override; it runs once, when the logo finishes.
        /// </summary>
        public virtual void OnLogoFinished() { }
        /// <summary>
        /// Overridable; it is drawn inside the alpha batch set up by Draw.
        /// </summary>
        public virtual void DrawAlpha()
        {
            mainGame.Draw();
        }
        /// <summary>
        /// Overridable; it is drawn inside the additive batch set up by Draw.
        /// </summary>
        public virtual void DrawAdditive()
        {
            mainGame.DrawAdditive();
        }
        /// <summary>
        /// The game is drawn in an alpha batch and then an additive batch, all into a 2D render
        /// target. The logo, menus and adjuster go in a final alpha batch on top.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            g_Render.Start2DRenderTarget();

            g_Render.StartBatch(RenderMode.Alpha);
            DrawAlpha();
            g_Render.EndBatch();

            g_Render.StartBatch(RenderMode.Additive);
            DrawAdditive();
            g_Render.EndBatch();

            g_Render.StartBatch(RenderMode.Alpha);
            #region draw
            ReactorLogo.Draw();

            // Called every frame regardless of state, so the pause menu background keeps fading
            // after unpausing.
            pauseMenu.Draw();
            buyMenu.Draw();

            if (CurrentState == GameState.AdjustTitleSafe)
                safeArea.Draw();
            #endregion
            g_Render.EndBatch();
            g_Render.StopRenderTarget();

            base.Draw(gameTime);
        }

        #endregion
    }
}
