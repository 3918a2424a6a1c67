// Stands in for XNA 4.0's Microsoft.Xna.Framework.GamerServices Guide and signed-in gamers (Xbox Live), which MonoGame
// does not have. Nobody is ever signed in, the Guide is never up, and the game stays a trial: the marketplace never
// completes a purchase, and only a test's own call sets IsTrialMode.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(new List<SignedInGamer>());

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        private SignedInGamer()
        {
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPresence Presence { get; private set; }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }

    public enum GamerPresenceMode
    {
        PlayingBallGame,
        AtMenu,
        ConfiguringSettings,
        WatchingCredits,
    }
}
