/*
 * Declares the enumerations the classic game framework uses for gamepad buttons, menu item
 * alignment, game states and player AI levels.
 */
#region Using Statements
#endregion

namespace Reactor.Framework.ClassicGame
{
    /// <summary>
    /// Gamepad buttons enumeration.
    /// </summary>
    public enum ReactorGamePadButton
    {
        A,
        B,
        X,
        Y,
        Start,
        Back,
        RightTrigger,
        LeftTrigger,
        RightBumper,
        LeftBumper,
        LeftStick,
        RightStick,
        Dpad,
        /// <summary>
        /// Count comes after the thirteen buttons, so its value, 13, equals the number of buttons
        /// before it and can size per-button arrays.
        /// </summary>
        Count
    }

    /// <summary>
    /// Controller menu option alignment
    /// </summary>
    public enum ControllerItemAlign
    {
        Left,
        Center,
        Right
    }

    public enum GameState
    {
        Logo,
        MainMenu,
        Game,
        Pause,
        BuyMenu,
        AdjustTitleSafe,
        Gameplay,
        Suspend
    }

    public enum PlayerAIMode
    {
        Perfect,
        Best,
        Medium,
        Poor,
        None,
        Auto
    }
}
