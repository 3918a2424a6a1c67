/*
 * Holds move, pause and buy-game timers plus flags for release-waiting and rotation presses as
 * public mutable fields of a value type, so each copy keeps its own state.
 */
using Microsoft.Xna.Framework;


namespace PenaltyShootout
{
    public struct MoveTimers
    {
        public const double MoveTimeWait = 300.0;
        public double MoveLeft;
        public double MoveRight;
        public double MoveUp;
        public double MoveDown;
        public double Paused;
        public double BuyGame;

        public bool WaitOnReleaseAdvance;
        public bool WaitOnReleaseBack;

        // for rotation
        public bool RotateLeftPressed;
        public bool RotateRightPressed;

        /// <summary>
        /// Sets the timers it assigns back to zero and the flags to false.
        /// </summary>
        private void Reset()
        {
            MoveLeft = 0.0;
            MoveRight = 0.0;
            MoveDown = 0.0;
            Paused = 0.0;
            WaitOnReleaseAdvance = false;
            WaitOnReleaseBack = false;
            RotateLeftPressed = false;
            RotateRightPressed = false;
        }
    }
}
