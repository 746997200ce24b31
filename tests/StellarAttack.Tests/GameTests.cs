/*
 * Plays the real game through GameFixture: the tests press pads, run frames, and then check state,
 * seats, scores, menus and settings. StartTests follows the logo into attract mode and waits for
 * the turrets to score. PlayTests covers joining, aiming and firing, the pause menu, the screen
 * adjuster, the buy menu and the settings file. The helpers hold buttons for whole 1/60 s frames,
 * so most timings here are counts of frames.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Reactor.Framework.ClassicGame;
using StellarAttack.Actors;
using Xunit;

namespace StellarAttack.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        GameFixture f;
        public StartTests(GameFixture fixture) { f = fixture; }

        [Fact]
        public void LogoRunsOutIntoAttractModeWithMusicAndScoringTurrets()
        {
            // The fixture's first frame ran Initialize and LoadContent: the logo was showing.
            Assert.Equal(GameState.Logo, f.StateAfterLoad);
            Assert.Equal("", f.SongAfterLoad);
            // Other tests may have run since; the logo's own timers are untouched until RunLogo.
            f.Stellar.StopMusic();
            f.Stellar.CurrentSongAsset = "";
            classicGame.CurrentState = GameState.Logo;

            // The logo gets at most 600 frames, 10 s at 1/60 s, to hand over to the Game state.
            for (int i = 0; i < 600 && classicGame.CurrentState == GameState.Logo; i++)
                f.Game.RunLogo(1 / 60f);
            Assert.Equal(GameState.Game, classicGame.CurrentState);
            // Leaving the logo starts this track. bMusicPlaying is read by name through
            // GameFixture.Get.
            Assert.Equal("Sound/StellarAttack_GameWav2", f.Stellar.CurrentSongAsset);
            Assert.True((bool)GameFixture.Get(f.Stellar, "bMusicPlaying"));

            f.Reset();
            bool spawned = false;
            // Runs up to 60 * 40 = 2400 frames of 1/30 s, which is 80 s of play, until any of the
            // four seats has a score. spawned records whether a floater was active at any point,
            // because one may be gone by the end.
            for (int i = 0; i < 60 * 40 && f.Seat(0).GetScore() + f.Seat(1).GetScore() + f.Seat(2).GetScore() + f.Seat(3).GetScore() == 0; i++)
            {
                f.Frame(1 / 30f);
                spawned |= f.Stellar.activeFloaters.Count > 0;
            }
            // No pad is pressed during the loop, and the scoring must not have ended attract mode.
            Assert.True(classicGame.bAttractMode);
            Assert.True(spawned);
            Assert.Contains(Enumerable.Range(0, 4), i => f.Seat(i).ShotsFired > 0);
            Assert.Contains(Enumerable.Range(0, 4), i => f.Seat(i).GetScore() > 0);
        }
    }
}

namespace StellarAttack.Tests
{
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using Reactor.Audio;
    using Reactor.Content;
    using Reactor.Managers;
    using Reactor.Rendering;
    using StellarAttack.Actors;

    [Collection("Game")]
    public class PlayTests
    {
        GameFixture f;
        /// <summary>
        /// xUnit builds a new PlayTests for each test, so every test starts from Reset.
        /// </summary>
        public PlayTests(GameFixture fixture) { f = fixture; f.Reset(); }

        void Join(int pad)
        {
            // Start is held for exactly one 1/60 s frame, so each Join is a single press.
            f.Press(pad, GameFixture.Start);
            f.Frame(1 / 60f);
            f.Release(pad, GameFixture.Start);
        }

        void Hold(int pad, int button, float seconds)
        {
            f.Press(pad, button);
            // Holds for seconds * 60 frames, truncated: 1/60 s is one frame, 0.2 s is 12 frames
            // and 0.3 s is 18.
            f.Frames((int)(seconds * 60));
            f.Release(pad, button);
        }

        void Pause(int pad)
        {
            f.Frames(40);
            Hold(pad, GameFixture.Start, 1 / 60f);
            Assert.Equal(GameState.Pause, classicGame.CurrentState);
        }

        void Select(int pad, int index)
        {
            // The direction is chosen once from the current selection: down for a higher index, up
            // otherwise. The button stays down until the selection reaches the index or 300 frames
            // pass.
            int button = PauseMenu.SelectedIndex < index ? GameFixture.DpadDown : GameFixture.DpadUp;
            f.Press(pad, button);
            for (int i = 0; i < 300 && PauseMenu.SelectedIndex != index; i++)
                f.Frame(1 / 60f);
            f.Release(pad, button);
            Assert.Equal(index, PauseMenu.SelectedIndex);
            f.Frames(15);
        }

        [Fact]
        public void StartSeatsPadsInOrderAndTrialOffersTheBuyMenuForAThird()
        {
            // Let attract mode play a wave so that the join has something to reset.
            for (int i = 0; i < 60 * 20 && f.Stellar.activeFloaters.Count == 0; i++)
                f.Frame(1 / 30f);
            // Seat 3 gets 7 points so that the join's reset shows as that score going back to 0.
            f.Seat(3).AddPoints(7);

            Join(0);
            Assert.True(f.Seat(0).PlayerAssigned);
            Assert.Equal(PlayerIndex.One, f.Seat(0).ControllerIndex);
            Assert.False(classicGame.bAttractMode);
            Assert.Equal(0, f.Seat(3).GetScore());
            Assert.All(f.Stellar.activeFloaters, floater => Assert.False(floater.bIsVisible));

            Join(1);
            Assert.True(f.Seat(1).PlayerAssigned);
            Assert.Equal(PlayerIndex.Two, f.Seat(1).ControllerIndex);

            Join(2);
            // Reset turned trial mode on, so the third join takes no seat and opens the buy menu
            // instead.
            Assert.False(f.Seat(2).PlayerAssigned);
            Assert.Equal(GameState.BuyMenu, classicGame.CurrentState);

            // Bought: the third pad now takes seat 3. Only RunGame is driven here, so the pause
            // menu keeps its trial layout for the other tests.
            f.Game.BuyMenu(false);
            Guide.IsTrialMode = false;
            f.Press(2, GameFixture.Start);
            f.Game.RunGame(1 / 60f);
            f.Release(2, GameFixture.Start);
            // Once trial mode is off, pad number 2 gets seat 2 and PlayerIndex.Three.
            Assert.True(f.Seat(2).PlayerAssigned);
            Assert.Equal(PlayerIndex.Three, f.Seat(2).ControllerIndex);
        }

        [Fact]
        public void StickAimsFireShootsMissilesThatKillAndOverheatBlocksFire()
        {
            Join(0);
            Player player = f.Seat(0);
            Vector3 aim = player.TargetIcon.Position;
            // Axis 0 is the left stick's x. Setting x to 1 and y to −1 pushes right and, because
            // SDL's y grows downward, up. After 20 frames the target must be more than 20 pixels
            // right and more than 20 pixels higher on screen, which is a smaller Y.
            f.Axis(0, 0, 1f);
            f.Axis(0, GameFixture.LeftY, -1f);
            f.Frames(20);
            f.Axis(0, 0, 0);
            f.Axis(0, GameFixture.LeftY, 0);
            Assert.True(player.TargetIcon.Position.X > aim.X + 20);
            Assert.True(player.TargetIcon.Position.Y < aim.Y - 20);

            // A missile fired at an enemy explodes there and the kill scores for the shooter.
            f.Frames(90);
            // The level is marked as started, and an enemy from the pool is loaded, spawned at
            // (800,400) and added to the active floaters by hand, so the shot has a target at the
            // point it is aimed.
            f.Stellar.levelStarted = true;
            Enemy enemy = BaseFloaterT<Enemy>.Get();
            enemy.LoadContent();
            enemy.Spawn(new Vector2(800, 400), 1, 1);
            f.Stellar.activeFloaters.Add(enemy);
            player.Fire(800, 400);
            Assert.Equal(1, player.ShotsFired);
            // The enemy is put back at (800,400) before every frame so it cannot drift out of the
            // missile's way, and the kill has up to 300 frames, 5 s.
            for (int i = 0; i < 300 && enemy.bIsVisible; i++)
            {
                enemy.SetPosition(new Vector2(800, 400));
                f.Frame(1 / 60f);
            }
            Assert.False(enemy.bIsVisible);
            Assert.Same(player, enemy.killedBy);
            Assert.Equal(1, player.GetScore());

            // Holding fire shoots at the fire rate until the gun overheats, then nothing for 3 s;
            // the pad rumbles at full strength and stops once its rumble time runs out.
            f.Frames(120);
            f.Press(0, GameFixture.A);
            float held = 0;
            // held counts the seconds A has been down, frame by frame, until OverheatRecoveryTime
            // turns positive or 8 s pass; the overheat must come after 4 to 5.5 s.
            for (; held < 8 && player.OverheatRecoveryTime <= 0; held += 1 / 60f)
                f.Frame(1 / 60f);
            Assert.InRange(held, 4f, 5.5f);
            // 65535 is the top of the range the fixture records for the low-frequency motor.
            Assert.Equal(65535, GameFixture.Rumble[0]);
            int shots = player.ShotsFired;
            Assert.True(shots >= 10);
            // 170 frames is about 2.83 s, inside the 3 s lockout, so no shot may be added while A
            // stays down. The 20 frames after release bring the total to about 3.17 s, and by then
            // the rumble must have stopped.
            f.Frames(170);
            Assert.Equal(shots, player.ShotsFired);
            f.Release(0, GameFixture.A);
            f.Frames(20);
            Assert.Equal(0, GameFixture.Rumble[0]);
            // A fresh 40-frame press fires again, which shows the lockout has ended.
            f.Press(0, GameFixture.A);
            f.Frames(40);
            f.Release(0, GameFixture.A);
            Assert.True(player.ShotsFired > shots);
        }

        [Fact]
        public void PauseMenuMovesResumesResetsAndAsksBeforeBuyingOrQuitting()
        {
            Join(0);
            Pause(0);
            // Opening the menu stops the music, and pad 0 is the pad in control of the menu.
            Assert.False((bool)GameFixture.Get(f.Stellar, "bMusicPlaying"));
            Assert.Equal(0, PauseMenu.iControllerIndex);

            // The selection moves one step per press window and stops at both ends.
            Hold(0, GameFixture.DpadDown, 2f);
            // Two seconds of down end on index 4, the last of five entries, 0 to 4. Then 120
            // frames of the stick held up bring the selection back to 0 and no further.
            Assert.Equal(4, PauseMenu.SelectedIndex);
            f.Axis(0, GameFixture.LeftY, -1f);
            f.Frames(120);
            f.Axis(0, GameFixture.LeftY, 0);
            Assert.Equal(0, PauseMenu.SelectedIndex);

            // Resume Game.
            f.Frames(15);
            // A on index 0, Resume Game, goes back to play and restarts the music.
            Hold(0, GameFixture.A, 1 / 60f);
            Assert.Equal(GameState.Game, classicGame.CurrentState);
            Assert.True((bool)GameFixture.Get(f.Stellar, "bMusicPlaying"));

            // Start again closes the menu, though not within 0.3 s of opening it; so does B.
            Pause(0);
            // Start held for 12 frames right after opening leaves the menu open. After 10 idle
            // frames, a new one-frame press, about 23 frames after opening, closes it.
            Hold(0, GameFixture.Start, 0.2f);
            Assert.Equal(GameState.Pause, classicGame.CurrentState);
            f.Frames(10);
            Hold(0, GameFixture.Start, 1 / 60f);
            Assert.Equal(GameState.Game, classicGame.CurrentState);
            Pause(0);
            f.Frames(20);
            Hold(0, GameFixture.B, 1 / 60f);
            Assert.Equal(GameState.Game, classicGame.CurrentState);

            // Reset Board frees the seats and zeroes the scores.
            f.Seat(0).AddPoints(5);
            Pause(0);
            Select(0, 1);
            Hold(0, GameFixture.A, 1 / 60f);
            Assert.Equal(GameState.Game, classicGame.CurrentState);
            Assert.False(f.Seat(0).PlayerAssigned);
            Assert.Equal(0, f.Seat(0).GetScore());

            // Buy Game with nobody signed in opens the sign-in box and holds the menu until it closes.
            Join(0);
            Pause(0);
            // Index 3 is Buy Game. No gamer is signed in, so A shows the warning and opens the
            // Guide message box, which sets Guide.IsVisible.
            Select(0, 3);
            Hold(0, GameFixture.A, 1 / 60f);
            Assert.True(f.Game.pauseMenu.ShowSigninWarning);
            Assert.True(Guide.IsVisible);
            // Half a second of up leaves the selection on 3, because the menu takes no input while
            // the box is open.
            Hold(0, GameFixture.DpadUp, 0.5f);
            Assert.Equal(3, PauseMenu.SelectedIndex);
            // The close handler is called directly with a finished Task<int?> holding 0, passed as
            // the IAsyncResult. After that, up moves the selection off 3.
            f.Game.pauseMenu.OnSigninDialogClose(Task.FromResult<int?>(0));
            Assert.False(f.Game.pauseMenu.ShowSigninWarning);
            Hold(0, GameFixture.DpadUp, 0.3f);
            Assert.NotEqual(3, PauseMenu.SelectedIndex);

            // Exit asks first; "No" leaves the game running.
            Select(0, 4);
            Hold(0, GameFixture.A, 1 / 60f);
            // FinalQuit gets result 1, the second button, and _shouldExit must stay false.
            f.Game.FinalQuit(Task.FromResult<int?>(1));
            Assert.False((bool)GameFixture.Get(f.Game, "_shouldExit"));
            // The test closed both dialogs by calling their handlers itself, so Guide's static
            // isVisible flag is cleared by hand for the tests that follow.
            GameFixture.Set(typeof(Guide), "isVisible", false);
        }

        [Fact]
        public void ScreenAdjusterGrowsAndShrinksTheDrawAreaWithinItsLimits()
        {
            // The starting area is saved so the test can set it back at the end, because
            // Render.g_Render stays in use after this test.
            Rectangle start = Render.g_Render.GetDrawArea();
            Join(0);
            Pause(0);
            Select(0, 2);
            Hold(0, GameFixture.A, 1 / 60f);
            Assert.Equal(GameState.AdjustTitleSafe, classicGame.CurrentState);

            // A held direction steps once every 0.3 s.
            Hold(0, GameFixture.DpadDown, 1f);
            Rectangle shrunk = Render.g_Render.GetDrawArea();
            // One second of down moves the top edge in by 3 and shrinks the height by twice that,
            // so the area shrinks by the same amount at the top and the bottom.
            Assert.Equal(start.Y + 3, shrunk.Y);
            Assert.Equal(start.Height - 2 * (shrunk.Y - start.Y), shrunk.Height);
            // 40 s of down reaches the Y limit of 119 and 40 s of up returns to 0. On the
            // horizontal axis, 65 s each way reaches 199 and then 0.
            Hold(0, GameFixture.DpadDown, 40f);
            Assert.Equal(119, Render.g_Render.GetDrawArea().Y);
            Hold(0, GameFixture.DpadUp, 40f);
            Assert.Equal(0, Render.g_Render.GetDrawArea().Y);

            Hold(0, GameFixture.DpadRight, 65f);
            Assert.Equal(199, Render.g_Render.GetDrawArea().X);
            Hold(0, GameFixture.DpadLeft, 65f);
            Assert.Equal(0, Render.g_Render.GetDrawArea().X);

            f.Frames(20);
            // B leaves the adjuster, and one more frame runs before the state reads Pause again.
            Hold(0, GameFixture.B, 1 / 60f);
            f.Frame(1 / 60f);
            Assert.Equal(GameState.Pause, classicGame.CurrentState);
            Render.g_Render.SetDrawArea(start);
        }

        [Fact]
        public void BuyMenuWarnsWhenNobodyIsSignedInAndBBacksOut()
        {
            // The buy menu is opened through BuyMenu(true), and 15 frames pass before each press.
            f.Game.BuyMenu(true);
            f.Frames(15);
            // With nobody signed in, A shows the sign-in warning and the buy menu stays open. The
            // first B only clears the warning; the second returns to the game.
            Hold(0, GameFixture.A, 1 / 60f);
            Assert.True(f.Game.buyMenu.ShowSigninWarning);
            Assert.Equal(GameState.BuyMenu, classicGame.CurrentState);
            f.Frames(15);
            Hold(0, GameFixture.B, 1 / 60f);
            Assert.False(f.Game.buyMenu.ShowSigninWarning);
            Assert.Equal(GameState.BuyMenu, classicGame.CurrentState);
            f.Frames(15);
            Hold(0, GameFixture.B, 1 / 60f);
            Assert.Equal(GameState.Game, classicGame.CurrentState);
        }

        [Fact]
        public void FirstStartWritesSettingsAndAWrittenFileIsReadBack()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(EngineOptionData));
            // The fixture deleted engine.ini before the game started, so the file found here was
            // written by that first start.
            Assert.True(ReactorIO.FileExists("engine.ini"));
            EngineOptionData written;
            using (var file = ReactorIO.ReadFile("engine.ini"))
                written = (EngineOptionData)serializer.Deserialize(file);
            Assert.Equal(1280, written.ScreenWidth);
            Assert.Equal(720, written.ScreenHeight);
            Assert.Equal(1280, f.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(720, f.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);

            EngineOptionData other = new EngineOptionData { ScreenWidth = 1024, ScreenHeight = 600, bDisableSFX = true };
            // The shorter file replaces the first one whole.
            using (var file = ReactorIO.WriteFile("engine.ini"))
                serializer.Serialize(file, other);
            // Setting the static _engineSettings to null makes the next EngineSettings read come
            // from the file just written, as the three asserts show: 1024x600 with effects off.
            GameFixture.Set(typeof(SettingsManager), "_engineSettings", null);
            Assert.Equal(1024, SettingsManager.EngineSettings.ScreenWidth);
            Assert.Equal(600, SettingsManager.EngineSettings.ScreenHeight);
            Assert.True(SettingsManager.EngineSettings.bDisableSFX);

            var looping = (System.Collections.IDictionary)GameFixture.Get(typeof(AudioManager), "loopingEffects");
            // While bDisableSFX is set, PlayLoopingSound adds nothing to loopingEffects. Once the
            // flag is cleared, the same call adds the entry, and the sound is then stopped.
            AudioManager.PlayLoopingSound("Sound/Chain", 1f);
            Assert.False(looping.Contains("Sound/Chain"));
            SettingsManager.EngineSettings.bDisableSFX = false;
            AudioManager.PlayLoopingSound("Sound/Chain", 1f);
            Assert.True(looping.Contains("Sound/Chain"));
            AudioManager.StopLoopingSound("Sound/Chain");
        }
    }
}
