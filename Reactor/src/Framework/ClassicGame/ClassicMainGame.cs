/*
 * Runs a four-seat game screen. A static array holds four ClassicPlayer objects, all start under
 * AI, and pressing Start on a gamepad takes over the next free seat. Update advances a blink
 * timer, polls the controllers for joins whenever the game state is not Gameplay, and then updates
 * every player. Draw shows each seat's name and score, or a blinking join prompt for an empty
 * seat, unless the game is paused. The first human join calls ResetGame, which replaces all four
 * player objects. LoadContent has to run before Draw, because DrawHUD measures text with the
 * static fonts it loads.
 */
#region Using Directives


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using Reactor;
using Reactor.Objects;
using Reactor.Rendering;
using Reactor.Managers;
using Reactor.Content;

#endregion

namespace Reactor.Framework.ClassicGame
{
    public class ClassicMainGame : BaseObject
    {
        #region Vars

        // Reference to our players
        public static ClassicPlayer[] players = new ClassicPlayer[4];
		/// <summary>
		/// Static, so DrawHUD and any other code share the fonts loaded once in LoadContent.
		/// </summary>
		public static SpriteFont ScoreFont;
		public static SpriteFont ScoreFontSmall;
		/// <summary>
		/// Counts up to 1.5 seconds and then wraps to zero. DrawHUD shows the join prompt only
		/// above 0.5, so the prompt is visible for one second and hidden for half a second in each
		/// cycle.
		/// </summary>
		float pressStartBlinkTime = 0f;

        #endregion

        public ClassicMainGame()
        {
            // Start a game
            ResetGame();
        }

        public override void LoadContent()
        {
			ScoreFont = ReactorContent.LoadFont("ReactorContent/Fonts/ScoreFont");
			ScoreFontSmall = ReactorContent.LoadFont("ReactorContent/Fonts/ScoreFontSmall");

            base.LoadContent();
        }

        /// <summary>
        /// Builds new player objects instead of resetting the old ones, so any controller binding,
        /// name or score held before is dropped. Seats sit at 20%, 40%, 60% and 80% of the virtual
        /// width and 95% of the height. For example, i = 2 gives x = 1600 × 3 × 0.2 = 960 and y =
        /// 960 × 0.95 = 912.
        /// </summary>
        public virtual void ResetGame()
        {
            for (int i = 0; i < 4; i++)
            {
                // Init player
                players[i] = new ClassicPlayer((PlayerIndex)i);
                // Start all players in AI
				players[i].AIMode = PlayerAIMode.Best;
                // Reset the player
                players[i].Reset();

				players[i].TimeAlive = 0f;

                // Load content
                players[i].LoadContent();
                // Set position
				players[i].SetPosition(new Vector2((Render.VirtualWidth) * (i + 1) * 0.2f, Render.VirtualHeight * 0.95f));
            }
        }

        public override void Update(float dt)
        {
			pressStartBlinkTime += dt;
			if (pressStartBlinkTime > 1.5f) pressStartBlinkTime = 0f;

			if (classicGame.CurrentState != GameState.Gameplay) CheckForPlayers(dt);

            // Update our player
            for (int i = 0; i < 4; i++)
            {
                players[i].Update(dt);
            }

            base.Update(dt);
        }

        /// <summary>
        /// The check for any assigned seat has to come before the assignment. ResetGame rebuilds
        /// every player, so running it afterwards would wipe the seat just claimed. PlayerName is
        /// replaced by the gamertag only when that controller has a signed-in gamer; otherwise it
        /// is left as it is.
        /// </summary>
        public void AssignController(int controllerIndex, int playerIndex)
        {  
            bool bFirstPlayer = true;
          
            // Check if all players are ready to reset
            for (int i = 0; i < 4; i++)
            {
                if (players[i].PlayerAssigned) bFirstPlayer = false;
            }

            // Reset game when first player joins
            if (bFirstPlayer) ResetGame();

            // Set Controller index
            players[playerIndex].ControllerIndex = (PlayerIndex)controllerIndex;
            // Mark player as assigned
            players[playerIndex].PlayerAssigned = true;
			players[playerIndex].TimeAlive = 0f;
            // Reset player
            players[playerIndex].Reset();

            // Set player name
            if (baseGame.SignedInGamers.ContainsKey(players[playerIndex].ControllerIndex))
                players[playerIndex].PlayerName = baseGame.SignedInGamers[players[playerIndex].ControllerIndex].Gamertag;
        }

        //check for new players
        public void CheckForPlayers(float dt)
        {
            //attract mode is on while no player is assigned
            bool bAllPlayersAreInAI = true;
			bool bFourPlayersInGame = true;

			for (int i = 0; i < 4; i++)
			{
				if (players[i].PlayerAssigned == false)
				{
					bFourPlayersInGame = false;
				}
				else
				{
					bAllPlayersAreInAI = false;
				}
			}
			// Attract mode stays on only while every seat is still under AI.
			classicGame.bAttractMode = bAllPlayersAreInAI;

            //Check all Gamepads for Start button presses
            PlayerIndex p;
            GamePadState gp_state;

			// When all four seats are taken there is nothing to join, so the gamepads are not
			// polled.
			if (bFourPlayersInGame) return;

            // Every path inside a Start press ends in break, so at most one seat is filled per
            // call, and seats fill in order from 0 to 3. A press from a controller already bound
            // to an earlier seat also breaks the loop, so higher-numbered controllers are not
            // checked that frame.
            for (int i = 0; i <= 3; i++)
            {
                p = (PlayerIndex)i;
                gp_state = GamePad.GetState(p);
				
				if (gp_state.Buttons.Start == ButtonState.Pressed)
					{
					if (players[0].PlayerAssigned == false) {
						AssignController(i, 0);
						classicGame.bAttractMode = false;
                        break;
                    }
					else if (players[1].PlayerAssigned == false)
					{
						//ignore if controller is attached to first player
						if (players[0].ControllerIndex == (PlayerIndex)i) break;

						AssignController(i, 1);
						classicGame.bAttractMode = false;
                        break;
                    }
					else if (players[2].PlayerAssigned == false)
					{
						// ignore if attached to previous players
						if (players[0].ControllerIndex == (PlayerIndex)i ||
                            players[1].ControllerIndex == (PlayerIndex)i) break;

						// In trial mode only the first two seats can be joined. A Start press for
						// the third or fourth seat opens the buy menu instead.
						if (Guide.IsTrialMode)
						{
							(baseGame.self as classicGame).BuyMenu(true);
							break;
						}

						AssignController(i, 2);
						classicGame.bAttractMode = false;
                        break;
                    }
					else if (players[3].PlayerAssigned == false)
					{
						// ignore if attached to previous players
						if (players[0].ControllerIndex == (PlayerIndex)i ||
							players[1].ControllerIndex == (PlayerIndex)i ||
                            players[2].ControllerIndex == (PlayerIndex)i) break;
						
						if (Guide.IsTrialMode)
						{
							(baseGame.self as classicGame).BuyMenu(true);
							break;
						}

						AssignController(i, 3);
						classicGame.bAttractMode = false;
                        break;
                    }
                    // all players already assigned, else skip this
                }
            }
        }

		/// <summary>
		/// The origin is half the measured text size, so each string is centred on its seat's X at
		/// y = 60 in virtual coordinates. DrawStringBorder then scales both position and size to
		/// the real target. The score string is measured even for empty seats and is replaced by
		/// the prompt there.
		/// </summary>
		public virtual void DrawHUD()
		{
			for (int i=0; i<4; i++)
			{
				string strText = players[i].PlayerName + ": " + players[i].GetScore();
				Vector2 origin = ScoreFont.MeasureString(strText);
				origin *= 0.5f;
				
				float yPos = 60f;

				if (players[i].PlayerAssigned == false)
				{
					if (pressStartBlinkTime > 0.5f)
					{
						strText = "(Press Start)";
						origin = ScoreFontSmall.MeasureString(strText);
						origin *= 0.5f;
						Reactor.Rendering.Render.g_Render.DrawStringBorder(
							strText,
							ScoreFontSmall,
							new Vector2(players[i].Position.X, yPos),
							Color.White,
							0,
							origin,
							1.0f,
							1.25f, 
							players[i].PlayerDrawColor);
					}
				}
				else
				{
					Reactor.Rendering.Render.g_Render.DrawStringBorder(strText,
												   ScoreFont,
												   new Vector2(players[i].Position.X,
															   yPos),
												   Color.White,
												   0,
												   origin,
												   1.0f,
												   1.25f, 
												   players[i].PlayerDrawColor);

					yPos += origin.Y;
				}
			}
		}

        public override void Draw()
        {
			Profiler.StartProfiling("DrawHUD");
			// The HUD is hidden while paused; the profiler still brackets the check.
			if (classicGame.CurrentState != GameState.Pause)
				DrawHUD();
			Profiler.StopProfiling("DrawHUD");

            base.Draw();
        }
    }
}
