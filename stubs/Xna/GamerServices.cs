// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.GamerServices): the Guide's storage selector completes at
// once with the one device; one gamer is signed in at PlayerIndex.One ($XNA_GAMERTAG, else the user name).
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static readonly StorageDevice device = new StorageDevice();

        sealed class Completed : IAsyncResult
        {
            public Completed(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        /// <summary>
        /// This is always false here; XNA reports true while the Guide is on screen.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult r = new Completed(state);
            // The callback runs before this method returns, on the caller's thread; XNA calls it
            // later, once the player has chosen.
            if (callback != null) callback(r);
            return r;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return BeginShowStorageDeviceSelector(callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) { return device; }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection(new SignedInGamer());
        public abstract string Gamertag { get; }
        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }
        public override string ToString() { return Gamertag; }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer() { }
        public PlayerIndex PlayerIndex { get { return PlayerIndex.One; } }
        public override string Gamertag
        {
            get
            {
                string tag = Environment.GetEnvironmentVariable("XNA_GAMERTAG");
                return string.IsNullOrEmpty(tag) ? Environment.UserName : tag;
            }
        }
    }

    public class SignedInGamerCollection : System.Collections.ObjectModel.ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(SignedInGamer gamer) : base(new[] { gamer }) { }
        public SignedInGamer this[PlayerIndex index]
        {
            get { foreach (SignedInGamer g in this) if (g.PlayerIndex == index) return g; return null; }
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        /// <summary>
        /// This adds nothing here; XNA's component starts gamer services and updates them every
        /// frame.
        /// </summary>
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
