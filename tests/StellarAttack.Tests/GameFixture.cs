/*
 * Starts the game for the tests and drives it frame by frame by calling its Update through
 * reflection. Input comes from SDL virtual joysticks that MonoGame reads as ordinary gamepads. The
 * constructor runs the first frame, records what loading left, then attaches, opens and registers
 * the pads. Press, Axis and ReleaseAll change pad state and call SDL_JoystickUpdate, and Frame or
 * Frames then lets the game read it. Get and Set reach fields by name, and Reset returns the game
 * to attract mode at the start of each test in the Game collection.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reactor.Content;
using Reactor.Framework.ClassicGame;
using Reactor.Managers;
using Xunit;

namespace StellarAttack.Tests
{
    /// <summary>
    /// One Game1 for the whole test run (MonoGame allows one per process), started the way Program
    /// starts it, with three SDL virtual gamepads handed to MonoGame as PlayerIndex One to Three.
    /// </summary>
    public class GameFixture
    {
        public Game1 Game;
        /// <summary>
        /// Handles from SDL_JoystickOpen for pad numbers 0 to 2, used by Press, Axis and
        /// ReleaseAll.
        /// </summary>
        public IntPtr[] Pads = new IntPtr[3];
        /// <summary>
        /// These two values are taken right after the first frame, before any test changes the
        /// state or the song, so the logo test can check them.
        /// </summary>
        public GameState StateAfterLoad;
        public string SongAfterLoad;

        public GameFixture()
        {
            // The settings test checks the first start, which writes engine.ini.
            if (ReactorIO.FileExists("engine.ini"))
                ReactorIO.DeleteFile("engine.ini");
            Game = new Game1();
            // RunOneFrame runs startup and a single frame, so the state and song read next are
            // what loading left behind.
            Game.RunOneFrame();
            StateAfterLoad = classicGame.CurrentState;
            SongAfterLoad = Stellar.CurrentSongAsset;

            string guid = null;
            for (int i = 0; i < Pads.Length; i++)
            {
                int index = Attach(i);
                // Only for the first pad: its GUID string keeps characters 0 to 3 and 8 onward,
                // with 0000 written in between, and the result becomes the key of the controller
                // mapping added below.
                if (guid == null)
                {
                    StringBuilder text = new StringBuilder(64);
                    SDL_JoystickGetGUIDString(SDL_JoystickGetDeviceGUID(index), text, text.Capacity);
                    guid = text.ToString(0, 4) + "0000" + text.ToString(8, text.Length - 8);
                    // The pad is detached before the mapping is added and attached again
                    // afterward, so the pad that gets opened was attached with the mapping already
                    // in place.
                    SDL_JoystickDetachVirtual(index);
                    // The mapping names buttons b0 to b14 and axes a0 to a5, which are the 15
                    // buttons and 6 axes each virtual pad has. The button and axis constants below
                    // follow it.
                    SDL_GameControllerAddMapping(guid + ",Virtual,a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6,leftstick:b7,rightstick:b8,leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12,dpleft:b13,dpright:b14,leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,");
                    index = Attach(i);
                }
                Pads[i] = SDL_JoystickOpen(index);
                // AddDevice is a non-public static method of MonoGame's GamePad, so it is invoked
                // through reflection with SDL's device index.
                typeof(GamePad).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { index });
            }
            // All three pads start with every button up and every axis at rest.
            ReleaseAll();
        }

        /// <summary>
        /// Attaches a virtual game controller with 6 axes and 15 buttons whose rumble is recorded
        /// in Rumble[pad] (low-frequency motor, 0 to 65535).
        /// </summary>
        int Attach(int pad)
        {
            // userdata carries the pad number, which SDL passes back as the first argument of the
            // rumble callback, so each pad writes to its own Rumble slot.
            VirtualJoystickDesc desc = new VirtualJoystickDesc
            {
                version = 1, type = 2, naxes = 6, nbuttons = 15,
                userdata = (IntPtr)pad, Rumble = Marshal.GetFunctionPointerForDelegate(recordRumble),
            };
            // Returns the device index SDL gives the new pad; the constructor opens that index and
            // hands it to MonoGame.
            return SDL_JoystickAttachVirtualEx(ref desc);
        }

        public static ushort[] Rumble = new ushort[3];
        delegate int RumbleCallback(IntPtr userdata, ushort low, ushort high);
        /// <summary>
        /// The delegate is kept in a static readonly field so it stays alive while SDL holds the
        /// function pointer made from it, because GetFunctionPointerForDelegate does not keep the
        /// delegate alive. The callback keeps only the low-frequency value and returns 0.
        /// </summary>
        static readonly RumbleCallback recordRumble = (pad, low, high) => { Rumble[(int)pad] = low; return 0; };

        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            /// <summary>
            /// Field order and sizes follow SDL's virtual joystick description, which SDL reads by
            /// layout. The pointers left at zero mean those callbacks are not set.
            /// </summary>
            public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
        }

        // SDL game controller buttons as mapped above.
        public const int A = 0, B = 1, Start = 6, DpadUp = 11, DpadDown = 12, DpadLeft = 13, DpadRight = 14;
        /// <summary>
        /// LeftY matches lefty:a1 in the mapping; axis 0, which tests pass as a bare 0, is leftx.
        /// </summary>
        public const int LeftY = 1;

        public void Press(int pad, int button, bool down = true)
        {
            // SDL_JoystickUpdate runs after every change so that SDL takes in the new state before
            // the game next reads the pad.
            SDL_JoystickSetVirtualButton(Pads[pad], button, (byte)(down ? 1 : 0));
            SDL_JoystickUpdate();
        }

        public void Release(int pad, int button) { Press(pad, button, false); }

        /// <summary>Sets a stick axis, -1..1 (SDL's Y grows downward).</summary>
        public void Axis(int pad, int axis, float value)
        {
            // value * 32767 maps 1 to 32767, −1 to −32767 and 0 to 0.
            SDL_JoystickSetVirtualAxis(Pads[pad], axis, (short)(value * 32767));
            SDL_JoystickUpdate();
        }

        public void ReleaseAll()
        {
            for (int pad = 0; pad < Pads.Length; pad++)
            {
                for (int button = 0; button < 15; button++)
                    SDL_JoystickSetVirtualButton(Pads[pad], button, 0);
                // Sticks rest at 0; triggers (axes 4 and 5) rest at the bottom of their range.
                for (int axis = 0; axis < 6; axis++)
                    SDL_JoystickSetVirtualAxis(Pads[pad], axis, axis < 4 ? (short)0 : short.MinValue);
            }
            // A single SDL_JoystickUpdate covers all three pads once every button and axis is set.
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Runs the game's whole per-frame update, as its loop does, for dt seconds rounded to whole
        /// ticks (1/60 s gives the game's own fixed step of 166667 ticks).
        /// </summary>
        public void Frame(float dt)
        {
            // Update is called through reflection, with non-public lookup on Game1. The total game
            // time is always zero and only the elapsed time carries dt; for dt = 1/60, 10,000,000
            // / 60 ≈ 166666.67 ticks, which rounds to 166667.
            typeof(Game1).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Game, new object[] { new GameTime(TimeSpan.Zero, TimeSpan.FromTicks((long)Math.Round(dt * TimeSpan.TicksPerSecond))) });
        }

        public void Frames(int count, float dt = 1 / 60f)
        {
            for (int i = 0; i < count; i++)
                Frame(dt);
        }

        public StellarGame Stellar { get { return (StellarGame)classicGame.mainGame; } }

        public Actors.Player Seat(int i) { return (Actors.Player)ClassicMainGame.players[i]; }

        public static object Get(object target, string field)
        {
            // Passing a Type means a static field: the search starts at that type and the value is
            // read with a null instance. Any other target is searched from its own runtime type.
            Type type = target as Type ?? target.GetType();
            FieldInfo info = null;
            // The loop walks up BaseType because GetField does not return private fields declared
            // on a base class.
            for (; info == null && type != null; type = type.BaseType)
                info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            return info.GetValue(target is Type ? null : target);
        }

        public static void Set(object target, string field, object value)
        {
            // Uses the same lookup as Get, for writing a field instead of reading it.
            Type type = target as Type ?? target.GetType();
            FieldInfo info = null;
            for (; info == null && type != null; type = type.BaseType)
                info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            info.SetValue(target is Type ? null : target, value);
        }

        /// <summary>
        /// Puts the game back where attract mode starts: nobody seated, the board reset, state Game,
        /// sound effects off (simulated time plays more sounds than OpenAL has voices).
        /// </summary>
        public void Reset()
        {
            // Trial mode is turned back on and both menus' sign-in warnings are cleared, because
            // tests change them. The wave timer is zeroed before ResetGame, and
            // UpdateAndCleanupFloaters then runs with zero time.
            ReleaseAll();
            SettingsManager.EngineSettings.bDisableSFX = true;
            Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = true;
            classicGame.CurrentState = GameState.Game;
            classicGame.bAttractMode = true;
            Game.pauseMenu.ShowSigninWarning = false;
            Game.buyMenu.ShowSigninWarning = false;
            Set(Stellar, "timeUntilNextWave", 0f);
            Stellar.ResetGame();
            Stellar.UpdateAndCleanupFloaters(0);
        }

        /// <summary>
        /// The SDL2 library name shared by all the imports below, the same one the Guide stub
        /// imports.
        /// </summary>
        const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);
        [DllImport(SDL)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(SDL)] static extern Guid SDL_JoystickGetDeviceGUID(int deviceIndex);
        [DllImport(SDL)] static extern void SDL_JoystickGetGUIDString(Guid guid, StringBuilder text, int size);
        [DllImport(SDL)] static extern int SDL_GameControllerAddMapping(string mapping);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)] static extern void SDL_JoystickUpdate();
    }

    /// <summary>
    /// xUnit creates one GameFixture for every test class marked Collection("Game") and passes that
    /// same instance to each of their constructors. Tests in the collection never run at the same
    /// time.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
