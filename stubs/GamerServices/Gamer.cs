// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices sign-in types: the console's sign-in
// service cannot be had here, so nobody is ever signed in and the events are never raised.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        public string Gamertag { get; protected set; }

        public static IEnumerable<SignedInGamer> SignedInGamers { get; } = new SignedInGamer[0];
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; protected set; }
        public bool IsSignedInToLive { get; protected set; }
        public bool IsGuest { get; protected set; }

#pragma warning disable CS0067
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;
#pragma warning restore CS0067
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
