/*
 * Shows an overlay that fades its background in and out and, while visible, polls all four
 * gamepads: A or Start opens the marketplace for a player signed in online who is not a guest,
 * otherwise switches to a sign-in warning for that player, and B closes the menu through the game.
 * LoadContent must run before Update or Draw, since it creates both sprites, and
 * BuyScreenImageAsset must be set before it. One timer debounces input for both the menu and the
 * warning.
 */
using Microsoft.Xna.Framework.Graphics;
using Reactor.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Reactor.Objects;
using Reactor.Rendering;

namespace Reactor.Framework.ClassicGame {
    public class BuyMenu {
        private Color fullColor;
        private Color destColor;
        private Color currentColor;

        public static int SelectedIndex = 0;

        public bool IsVisible;
        public bool ShowSigninWarning;
        public PlayerIndex SigninIndex;

        private float timeSinceButton = 0.0f;

        /// <summary>
        /// Starts at 1 and is clamped to 0.5 on the first Update, so a new menu begins at the fully
        /// faded-in level and fades out over later frames unless shown.
        /// </summary>
        private float visibility = 1;

        private Sprite background;
        private Sprite buyScreenImage;
        public string BuyScreenImageAsset = "";

        public void LoadContent()
        {
            Audio.AudioManager.LoadSoundEffect("ReactorContent/Sounds/MenuNavigation");
            background = new Sprite("ReactorContent/Images/PauseBackground");
            background.LoadContent();
            background.CenterToScreen();

            fullColor = destColor = new Color(new Vector4(0.5f, 0.5f, 0.5f, 0.5f));
            buyScreenImage = new Sprite(BuyScreenImageAsset);
            buyScreenImage.LoadContent();
            buyScreenImage.CenterToScreen();
         }

        public void Show()
        {
            IsVisible = true;
        }

        public void Hide()
        {
            IsVisible = false;
        }

        public void Update(float dt)
        {
            float prevVisibility = visibility;
            // Visibility moves at 5 units per second, so 0 to the 0.5 cap takes 0.1 s; at 60 fps
            // each step is about 0.083 and the cap is reached in six frames.
            if (IsVisible && visibility < 0.5f)
            {
                visibility += (5.0f * dt);
            }
            else if (!IsVisible && visibility > 0.0f)
            {
                visibility -= (5.0f * dt);
            }
            if (visibility > 0.5f)
            {
                visibility = 0.5f;
            }
            else if (visibility < 0.0f)
            {
                visibility = 0.0f;
            }

            if (visibility != prevVisibility)
            {
                // All four channels equal visibility, giving a grey tint with matching alpha, and
                // the Color is rebuilt only when the value changed.
                background.drawColor = new Color(new Vector4(visibility, visibility, visibility, visibility));
            }

            if (IsVisible)
            {
                // Rumble is set to zero for every present player on each frame the menu is
                // visible.
                for (int i = 0; i < 4; i++)
                {
                    if (ClassicMainGame.players[i] != null)
                    {
                        ClassicMainGame.players[i].SetRumble(0.0f);
                    }
                }
                if (ShowSigninWarning)
                {
                    RunSigninWarning(dt);
                }
                else
                {
                    RunInput(dt);
                }
            }
        }

        public void RunSigninWarning(float dt)
        {
            // Waiting 0.2 s since the last handled press keeps one held button from firing on
            // consecutive frames.
            timeSinceButton += dt;
            if (timeSinceButton < 0.2f)
            {
                return;
            }

            // First, update whether the player is signed in.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                // Once the chosen player is signed in online and not a guest, the warning is
                // dropped; the pad is still read below in this same call.
                if (gamer.PlayerIndex == SigninIndex)
                {
                    if (gamer.IsSignedInToLive && !gamer.IsGuest)
                    {
                        ShowSigninWarning = false;
                        timeSinceButton = 0;
                        break;
                    }
                }
            }

            GamePadState gamePadState = GamePad.GetState(SigninIndex);
            if (gamePadState.Buttons.B == ButtonState.Pressed)
            {
                ShowSigninWarning = false;
                timeSinceButton = 0;
                return;
            }
            else if (gamePadState.Buttons.A == ButtonState.Pressed)
            {
                timeSinceButton = 0;
                // A asks the guide for the sign-in screen and leaves the warning up until the
                // check above sees an online, non-guest profile or B is pressed.
                Guide.ShowSignIn(4, true);
            }
        }

        public void RunInput(float dt)
        {
            timeSinceButton += dt;
            if (timeSinceButton < 0.2f)
            {
                return;
            }

            // Every connected pad is checked in the same pass and resetting the timer does not
            // stop the loop, so two pads pressed together both act.
            for (int i = 0; i < 4; i++)
            {
                GamePadState gamePadState = GamePad.GetState((PlayerIndex)i);
                if (gamePadState.IsConnected)
                {
                    if (gamePadState.Buttons.A == ButtonState.Pressed || gamePadState.Buttons.Start == ButtonState.Pressed)
                    {
                        timeSinceButton = 0;
                        ShowMarketplace(i);
                    }
                    else if (gamePadState.Buttons.B == ButtonState.Pressed)
                    {
                        timeSinceButton = 0;
                        ((classicGame)baseGame.self).BuyMenu(false);
                    }
                }
            }
        }

        public void ShowMarketplace(int playerindex)
        {
            bool canShowMarketplace = false;
            // Reads baseGame.SignedInGamers, the dictionary kept current by the sign-in and
            // sign-out events, rather than the guide's list that RunSigninWarning reads.
            if (baseGame.SignedInGamers.ContainsKey((PlayerIndex)playerindex))
            {
                if (baseGame.SignedInGamers[(PlayerIndex)playerindex].IsSignedInToLive && !baseGame.SignedInGamers[(PlayerIndex)playerindex].IsGuest)
                {
                    Guide.ShowMarketplace((PlayerIndex)playerindex);
                    canShowMarketplace = true;
                }
            }

            if (!canShowMarketplace)
            {
                ShowSigninWarning = true;
                SigninIndex = (PlayerIndex)playerindex;
            }
        }

        public void Draw()
        {
            // The background is drawn even when hidden, so the fade-out stays on screen until
            // visibility reaches 0.
            background.Draw();
            if (IsVisible)
            {
                int yOffsetFromBottomOfScreen = 600;
                if (ShowSigninWarning)
                {
                    // Text lines are centred horizontally and start 600 virtual pixels above the
                    // bottom edge.
                    Vector2 origin = (new Vector2(Render.VirtualWidth / 2, Render.VirtualHeight - yOffsetFromBottomOfScreen));

                    Color tempColor = new Color(1f, 1f, 1f, 1f);

                    string t1 = "You must be signed into an Xbox LIVE Account";
                    string t2 = "to purchase this game.";

                    Vector2 strSize = ClassicMainGame.ScoreFont.MeasureString(t1);
                    // Half the measured size as origin centres each string on the anchor; the
                    // anchor then drops by the full line height, strPos.Y * 2, before the next
                    // line.
                    Vector2 strPos = strSize * .5f;

                    Render.g_Render.DrawStringBorder(t1, ClassicMainGame.ScoreFont, origin, tempColor,
                                                        0, strPos, 1.0f, 1.0f, new Color(0, 0, 0, (int)tempColor.A));
                    origin.Y += strPos.Y * 2;

                    strSize = ClassicMainGame.ScoreFont.MeasureString(t2);
                    strPos = strSize * .5f;

                    Render.g_Render.DrawStringBorder(t2, ClassicMainGame.ScoreFont, origin, tempColor,
                        0, strPos, 1.0f, 1.0f, new Color(0, 0, 0, (int)tempColor.A));

                    string bottomString = "(A) Sign-in   (B) Back";

                    origin.Y += strPos.Y * 2;
                    strSize = ClassicMainGame.ScoreFont.MeasureString(bottomString);
                    strPos = strSize * .5f;
                    Render.g_Render.DrawStringBorder(bottomString, ClassicMainGame.ScoreFont, origin, tempColor, 0, strPos, 1.0f, 1.0f, new Color(0, 0, 0, (int)tempColor.A));
                }
                else
                {
                    buyScreenImage.Draw();
                }
            }
        }
    }
}
