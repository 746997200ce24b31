/*
 * Runs the pause menu overlay: a vertical list of options and a controller diagram with a label
 * beside each gamepad button. The game object sets IsVisible each frame, then calls Update and
 * Draw. Update eases the background and diagram opacity toward 0.5, stops rumble, and polls
 * gamepads through RunInput and CheckInput. Those move SelectedIndex or act on the chosen option
 * by calling back into the game. ShowMarketplace can raise a sign-in message box and set
 * ShowSigninWarning, which blocks menu input and drawing until the box closes. LoadContent must
 * run before Update or Draw, since it creates the sprites and the option list.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reactor.Objects;
using Reactor.Audio;
using Reactor.Rendering;
#endregion
namespace Reactor.Framework.ClassicGame
{
    #region Reactor
    /// <summary>
    /// Holds only a label; CheckInput picks the action for every option except the first by
    /// comparing this text, so the label decides what the option does.
    /// </summary>
    public class MenuOption
    {
        public string name;

        public MenuOption(string _name)
        {
            name = _name;
        }
    }
    /// <summary>
    /// One label on the controller diagram; Draw measures the function text and uses alignment to
    /// choose which part of the text sits on Position.
    /// </summary>
    public class ControllerItem
    {
        public string function;
        public Vector2 Position;
        public ControllerItemAlign alignment;

        public ControllerItem(string functionStr, Vector2 position, ControllerItemAlign align)
        {
            alignment = align;
            function = functionStr;
            Position = position;
        }
    }
    public class PauseMenu
    {
        /// <summary>
        /// Static, so it is shared by every instance; PauseGame resets it to 0 on each pause, and
        /// CheckInput clamps it to the option range.
        /// </summary>
        public static int SelectedIndex = 0;
        /// <summary>
        /// -1 lets all four pads drive the menu; any other value limits input to that pad.
        /// PauseGame writes it, and passes -1 when the Guide forced the pause.
        /// </summary>
        public static int iControllerIndex = -1;

        private List<MenuOption> menuItems = new List<MenuOption>();

        /// <summary>
        /// Holds one entry per button after the constructor runs; later SetButton calls change
        /// entries in place instead of adding new ones.
        /// </summary>
        Dictionary<ReactorGamePadButton, ControllerItem> ControllerMapping = new Dictionary<ReactorGamePadButton, ControllerItem>();

        Color fullColor;
        Color destColor;
        Color currentColor;

        /// <summary>
        /// Opacity shared by the background and diagram, clamped to 0..0.5 in Update. Starting at 1
        /// means the first Update always clamps it, so the sprite colours are written on that first
        /// frame.
        /// </summary>
        float visibility = 1f;

        Sprite background;
        Sprite controllerImage;

        /// <summary>
        /// While true, Update skips menu input and Draw skips the diagram and options;
        /// OnSigninDialogClose clears it.
        /// </summary>
        public bool ShowSigninWarning;
        public PlayerIndex SigninIndex;

        public bool IsVisible;

        /// <summary>
        /// Debounce timer in seconds: input is ignored until 0.2 s have passed since the last
        /// accepted press.
        /// </summary>
        float timeSinceButton;

        /// <summary>
        /// Created on the first sign-in warning and reused afterwards; it holds the single "Ok"
        /// button.
        /// </summary>
        List<string> signinButtons;

        public PauseMenu()
        {
            // Every button starts labelled "N/A", so the diagram shows all buttons even before any
            // SetButton call from the game.
            LoadDefaultControllerMapping();
        }

        private void LoadDefaultControllerMapping()
        {
            // Treats Count as the number of real buttons and casts each integer below it back to a
            // button value.
            for (int i = 0; i < (int)ReactorGamePadButton.Count; i++)
            {
                SetButton((ReactorGamePadButton)i, "N/A");
            }
        }

        /// <summary>
        /// Positions and alignments are fixed per button, so callers choose only the text. A button
        /// with no case keeps position zero and centre alignment. Calling it twice for one button
        /// keeps a single entry holding the latest text.
        /// </summary>
        public void SetButton(ReactorGamePadButton button, string function)
        {

            // In Draw, Left puts the start of the text on the position and Right puts the end of
            // the text there; buttons on the left half of the diagram use Right so their labels
            // extend away from the image.
            ControllerItemAlign alignment = ControllerItemAlign.Center;
            Vector2 position = Vector2.Zero;

            switch (button)
            {
                case ReactorGamePadButton.X:
                    position = new Vector2(1305.0f, 395.0f);
                    alignment = ControllerItemAlign.Left;
                    break;
                case ReactorGamePadButton.Y:
                    position = new Vector2(1315.0f, 440.0f);
                    alignment = ControllerItemAlign.Left;
                    break;
                case ReactorGamePadButton.B:
                    position = new Vector2(1327.0f, 482.0f);
                    alignment = ControllerItemAlign.Left;
                    break;

                case ReactorGamePadButton.A:
                    position = new Vector2(1336.0f, 525.0f);
                    alignment = ControllerItemAlign.Left;
                    break;
                case ReactorGamePadButton.LeftBumper:
                    position = new Vector2(794.0f, 310.0f);
                    alignment = ControllerItemAlign.Right;
                    break;
                case ReactorGamePadButton.RightBumper:
                    position = new Vector2(1266.0f, 300.0f);
                    alignment = ControllerItemAlign.Left;
                    break;
                case ReactorGamePadButton.Start:
                    position = new Vector2(748.0f, 395.0f);
                    alignment = ControllerItemAlign.Right;
                    break;
                case ReactorGamePadButton.Back:
                    position = new Vector2(715.0f, 442.0f);
                    alignment = ControllerItemAlign.Right;
                    break;
                case ReactorGamePadButton.LeftStick:
                    position = new Vector2(690.0f, 505.0f);
                    alignment = ControllerItemAlign.Right;
                    break;
                case ReactorGamePadButton.RightStick:
                    position = new Vector2(1336.0f, 596.0f);
                    alignment = ControllerItemAlign.Left;
                    break;
                case ReactorGamePadButton.RightTrigger:
                    position = new Vector2(1155.0f, 257.0f);
                    alignment = ControllerItemAlign.Center;
                    break;
                case ReactorGamePadButton.LeftTrigger:
                    position = new Vector2(860.0f, 257.0f);
                    alignment = ControllerItemAlign.Center;
                    break;
                case ReactorGamePadButton.Dpad:
                    position = new Vector2(930.0f, 685.0f);
                    alignment = ControllerItemAlign.Center;
                    break;
                default:
                    break;
            }

            // Adds on first use (the constructor's pass) and updates the existing item after that.
            if (!ControllerMapping.ContainsKey(button))
            {
                ControllerMapping.Add(button, new ControllerItem(function, position, alignment));
            }
            else
            {
                ControllerMapping[button].Position = position;
                ControllerMapping[button].function = function;
                ControllerMapping[button].alignment = alignment;
            }
        }

        /// <summary>
        /// Loads the navigation sound used by CheckInput, creates and centres both sprites, and
        /// appends the options. The list is built only here, so its order fixes the indices
        /// CheckInput and Update rely on.
        /// </summary>
        public void LoadContent()
        {
            AudioManager.LoadSoundEffect("ReactorContent/Sounds/MenuNavigation");

            background = new Sprite("ReactorContent/Images/PauseBackground");
            background.LoadContent();
            background.CenterToScreen();

            controllerImage = new Sprite("ReactorContent/Images/ControllerImage");
            controllerImage.LoadContent();
            controllerImage.CenterToScreen();

            fullColor = new Color(new Vector4(0.9f, 0.9f, 0.9f, 0.9f));
            destColor = fullColor;

            menuItems.Add(new MenuOption("Play Game"));
            menuItems.Add(new MenuOption("Reset Board"));
            menuItems.Add(new MenuOption("Adjust Screen"));
            // In trial mode the list is Play Game, Reset Board, Adjust Screen, Buy Game, Exit, so
            // Buy Game sits at index 3; otherwise there are four items.
            if (Guide.IsTrialMode)
            {
                menuItems.Add(new MenuOption("Buy Game"));
            }
            menuItems.Add(new MenuOption("Exit"));
        }
        /// <summary>
        /// Has no effect; the menu is shown and hidden by setting IsVisible, which Update fades
        /// toward.
        /// </summary>
        public void Show()
        {

        }
        public void Hide()
        {

        }
        /// <summary>
        /// Per frame: relabels and trims options, advances the fade, and only while visible stops
        /// rumble and reads input.
        /// </summary>
        public void Update(float dt)
        {
            // Only the text changes; CheckInput handles index 0 by position, so this rename keeps
            // the option working.
            if (!classicGame.bAttractMode)
                menuItems[0].name = "Resume Game";
            bool trialmode = false;
            trialmode = Guide.IsTrialMode;
            // Trace: a trial list of 5 items loses index 3 (Buy Game) once the game is no longer
            // in trial mode, leaving 4 items ending with Exit. On later frames Count is 4, so
            // nothing more is removed.
            if (!trialmode && menuItems.Count != 4)
            {
                menuItems.RemoveAt(3);
            }
            
            // Kept so the sprite colours are rebuilt only on frames where the fade actually moved.
            float prevVis = visibility;
            // Rate of 5 per second: going from 0 to 0.5 takes 0.1 s, about 7 frames at dt 0.016
            // (+0.08 each).
            if (IsVisible && visibility < 0.5f)
            {
                visibility += 5.0f * dt;
            }
            else if (!IsVisible && visibility > 0f)
            {
                visibility -= 5.0f * dt;
            }
            if (visibility > 0.5f)
                visibility = 0.5f;
            else if (visibility < 0f)
                visibility = 0f;
            if (visibility != prevVis)
            {
                // The background gets visibility in all four channels, so it darkens as it turns
                // transparent. The diagram stays white with only its alpha faded. Draw reuses the
                // diagram colour for the button labels, so they fade with it.
                background.drawColor = new Color(new Vector4(visibility));
                controllerImage.drawColor = new Color(new Vector4(1f, 1f, 1f, visibility));
            }
            
            // Rumble is cleared for all four players on every visible frame, not only on the frame
            // the menu opens.
            if (IsVisible)
            {
                for (int i = 0; i < 4; i++)
                {
                    ClassicMainGame.players[i].SetRumble(0.0f);
                }
                // While the sign-in box is up, the fade still runs but no menu input is read.
                if (ShowSigninWarning)
                    return;

                RunInput(dt);
            }
        }
        /// <summary>
        /// Uses the same 0.2 s debounce as RunInput. It clears the warning once the gamer at
        /// SigninIndex is signed into LIVE and not a guest. B also dismisses the warning, and A
        /// asks the Guide for sign-in.
        /// </summary>
        public void RunSigninWarning(float dt)
        {
            timeSinceButton += dt;
            if (timeSinceButton < 0.2f)
                return;

            foreach (SignedInGamer signin in SignedInGamer.SignedInGamers)
            {
                // The loop does not return, so B and A are still read on the same frame.
                if (signin.PlayerIndex == SigninIndex && signin.IsSignedInToLive && !signin.IsGuest)
                {
                    ShowSigninWarning = false;
                    timeSinceButton = 0f;
                }
            }

            // Reads only the pad of the player who tried to buy.
            GamePadState state = GamePad.GetState(SigninIndex);
            if (state.Buttons.B == ButtonState.Pressed)
            {
                ShowSigninWarning = false;
                timeSinceButton = 0f;
                return;
            }
            if (state.Buttons.A == ButtonState.Pressed)
            {
                Guide.ShowSignIn(2, true);
            }
        }
        /// <summary>
        /// A acts on the selected option; otherwise the left stick or D-pad moves the selection one
        /// step. A disconnected pad is skipped entirely.
        /// </summary>
        public void CheckInput(int _ControllerIndex)
        {
            GamePadState gamePadState = GamePad.GetState(((PlayerIndex)_ControllerIndex));
            if (!gamePadState.IsConnected)
                return;

            if (gamePadState.Buttons.A == ButtonState.Pressed)
            {
                // Restarts the debounce so a held A does not fire again within 0.2 s.
                timeSinceButton = 0f;
                if (SelectedIndex == 0)
                {
                    // In attract mode, choosing the first option assigns this pad through
                    // AssignController before unpausing.
                    if (classicGame.bAttractMode)
                        classicGame.mainGame.AssignController(_ControllerIndex, 0);
                    ((classicGame)baseGame.self).PauseGame(false, _ControllerIndex);
                }
                else
                {
                    // These strings must match the labels added in LoadContent exactly, or the
                    // option does nothing.
                    if (menuItems[SelectedIndex].name == "Reset Board")
                    {
                        classicGame.mainGame.ResetGame();
                        ((classicGame)baseGame.self).PauseGame(false, _ControllerIndex);
                    }
                    else if (menuItems[SelectedIndex].name == "Adjust Screen")
                    {
                        ((classicGame)baseGame.self).OpenTitleSafeAdjuster(_ControllerIndex);
                    }
                    else if (menuItems[SelectedIndex].name == "Buy Game")
                    {
                        // Only reachable in trial mode, because Update removes the Buy Game option
                        // otherwise.
                        ShowMarketplace(_ControllerIndex);
                    }
                    else if (menuItems[SelectedIndex].name == "Exit")
                    {
                        baseGame.self.QuitGame();
                    }
                }
            }
            else
            {
                int oldIndex = SelectedIndex;
                // Stick threshold is 0.2. Up lowers the index because index 0 is the top option,
                // and up is tested first, so it wins if both directions register.
                if (gamePadState.ThumbSticks.Left.Y > 0.2f || gamePadState.DPad.Up == ButtonState.Pressed)
                {
                    SelectedIndex--;
                    timeSinceButton = 0f;
                }
                else if (gamePadState.ThumbSticks.Left.Y < -0.2f || gamePadState.DPad.Down == ButtonState.Pressed)
                {
                    SelectedIndex++;
                    timeSinceButton = 0f;
                }
                // Clamps rather than wraps: pressing up at index 0 stays at 0, so no sound plays.
                if (SelectedIndex < 0)
                    SelectedIndex = 0;
                if (SelectedIndex > menuItems.Count - 1)
                    SelectedIndex = menuItems.Count - 1;

                if (oldIndex != SelectedIndex)
                {
                    // The sound plays only when the selection really changed.
                    AudioManager.PlaySoundEffect("ReactorContent/Sounds/MenuNavigation");
                }
            }
        }

        /// <summary>
        /// The debounce gates all pads at once. When no single pad owns the menu, pads 0 to 3 are
        /// checked in order within the same frame.
        /// </summary>
        public void RunInput(float dt)
        {
            timeSinceButton += dt;
            if (timeSinceButton < 0.2f)
                return;

            if (iControllerIndex >= 0)
            {
                CheckInput(iControllerIndex);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                    CheckInput(i);
            }

        }
        /// <summary>
        /// Opens the marketplace only for a gamer at that index who is in baseGame.SignedInGamers,
        /// signed into LIVE and not a guest. Otherwise it shows an error box, unless one is already
        /// showing.
        /// </summary>
        public void ShowMarketplace(int playerindex)
        {
            bool signedIn = false;
            if (baseGame.SignedInGamers.ContainsKey((PlayerIndex)playerindex) && baseGame.SignedInGamers[(PlayerIndex)playerindex].IsSignedInToLive && !baseGame.SignedInGamers[(PlayerIndex)playerindex].IsGuest)
            {
                Guide.ShowMarketplace((PlayerIndex)playerindex);
                signedIn = true;
            }
            if (!signedIn && !ShowSigninWarning)
            {
                // Created only once and reused for later boxes.
                if (signinButtons == null)
                {
                    signinButtons = new List<string>();
                    signinButtons.Add("Ok");
                }
                // The box is asynchronous; ShowSigninWarning stays true until OnSigninDialogClose
                // runs on close, which blocks a second box and menu input.
                Guide.BeginShowMessageBox("Buy Game", "You must be signed into an Xbox LIVE Account to purchase this game.", signinButtons, 0, MessageBoxIcon.Error, new AsyncCallback(OnSigninDialogClose), null);
                ShowSigninWarning = true;
                SigninIndex = (PlayerIndex)playerindex;
            }
        }
        /// <summary>
        /// Completes the asynchronous box call and lifts the input block set by ShowMarketplace.
        /// </summary>
        public void OnSigninDialogClose(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
            ShowSigninWarning = false;
        }
        /// <summary>
        /// The background is drawn on every call, so its colour carries the fade-out after the menu
        /// is hidden. The diagram and options appear only while visible and not warning.
        /// </summary>
        public void Draw()
        {
            background.Draw();
            if (IsVisible)
            {
                // The first option sits this far above the bottom of the virtual screen: 600 with
                // four or more items, and 560 (40 lower) with three or fewer.
                int optionsYStart = 600;
                if (menuItems.Count < 4)
                    optionsYStart = 560;
                //draw controller
                if (!ShowSigninWarning)
                {
                    controllerImage.Draw();

                    foreach (ControllerItem item in ControllerMapping.Values)
                    {
                        // Origin Y is half the text height, so the label is centred vertically on
                        // Position. Origin X becomes 0 for Left and half the width for Center, and
                        // stays at the full width for Right. A 100-wide Right label therefore ends
                        // at Position.X.
                        Vector2 size = ClassicMainGame.ScoreFontSmall.MeasureString(item.function);
                        Vector2 origin = size;
                        origin.Y *= 0.5f;
                        if (item.alignment == ControllerItemAlign.Left)
                            origin.X = 0;
                        else if (item.alignment == ControllerItemAlign.Center)
                            origin.X *= 0.5f;

                        // The border is black with the diagram's alpha, so it fades together with
                        // the label.
                        Render.g_Render.DrawStringBorder(item.function, ClassicMainGame.ScoreFontSmall, item.Position, controllerImage.drawColor, 0f, origin, 1f, 1f, new Color(0, 0, 0, (int)controllerImage.drawColor.A));
                    }

                    Vector2 position = new Vector2(Render.VirtualWidth / 2, Render.VirtualHeight - optionsYStart);

                    for (int i = 0; i < menuItems.Count; i++)
                    {
                        // Every option is left-aligned at X 60, whatever X the start position had.
                        position.X = 60f;
                        //measure string to center text
                        Vector2 size = ClassicMainGame.ScoreFont.MeasureString(menuItems[i].name);
                        // Origin X of 0 anchors the left edge; origin Y of half the height centres
                        // the text on the row's Y.
                        Vector2 origin = size * 0.5f;
                        origin.X = 0;
                        // Unselected options are grey, and the selected one is white.
                        Color color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
                        if (i == SelectedIndex)
                            color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

                        Render.g_Render.DrawStringBorder(menuItems[i].name, ClassicMainGame.ScoreFont, position, color, 0f, origin, 1f, 1f, new Color(0, 0, 0, (int)color.A));

                        // Row step is 1.6 times the text height; for example, a height of 40 gives
                        // a 64-unit step.
                        position.Y += size.Y * 1.6f;
                    }
                }               
            }
        }
    }
    #endregion
}
