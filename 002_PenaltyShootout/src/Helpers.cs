/*
 * Game-wide helpers: the controller that presses A to start becomes Game1.PrimaryController, the
 * marketplace opens only in trial mode while the Guide is hidden, and a presence mode is set on
 * each signed-in gamer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Lutas;

namespace PenaltyShootout
{
    public static class Helpers
    {
        /// <summary>
        /// True when a controller presses A; that controller becomes the primary one.
        /// </summary>
        public static bool CheckButtonStarted()
        {
            // Checked from 0 up, so the lowest index pressing A wins.
            for (int i = 0; i < InputManager.NumControllers; i++)
            {
                if (Game1.Input[i].ButtonPressed(SimpleInput.KeyAction.A))
                {
                    Game1.PrimaryController = i;
                    return true;
                }
            }

            return false;
        }

        public static void ShowBuyMenu(Game game, PlayerIndex player, SimpleInput input = null)
        {
            if (Guide.IsTrialMode && !Guide.IsVisible)
                Guide.ShowMarketplace(player);
        }

        public static void SetPresenceMode(GamerPresenceMode mode)
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                gamer.Presence.PresenceMode = mode;
        }
    }
}
