/*
 * Reads the keyboard and four gamepads each frame as a game component, keeping the latest states
 * in public fields. The constructor stores which devices to poll and publishes itself through a
 * static field; Update refreshes only enabled devices, so disabled ones keep their prior state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Lutas
{
    public class InputManager : GameComponent
    {
        public KeyboardState KB = new KeyboardState();
        public GamePadState[] GP = new GamePadState[NumControllers];

        public const int NumControllers = 4;

        /// <summary>
        /// Set by the most recent constructor call, so a second InputManager replaces the first.
        /// </summary>
        public static InputManager Input;

        [Flags]
        public enum EnabledInput
        {
            Keyboard = 1,
            Controller = 2
        }

        EnabledInput enabledInput;

        public InputManager(Game game, EnabledInput inputToUse)
            : base(game)
        {
            Input = this;
            enabledInput = inputToUse;
        }

        public override void Initialize()
        {
            for (int i = 0; i < NumControllers; i++)
                GP[i] = new GamePadState();

            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            #region Get Keystates

            if ((enabledInput & EnabledInput.Keyboard) == EnabledInput.Keyboard)
            {
                KB = Keyboard.GetState();
            }

            if ((enabledInput & EnabledInput.Controller) == EnabledInput.Controller)
            {
                // Slots 0 to 3 map to PlayerIndex One to Four in order.
                GP[0] = GamePad.GetState(PlayerIndex.One);
                GP[1] = GamePad.GetState(PlayerIndex.Two);
                GP[2] = GamePad.GetState(PlayerIndex.Three);
                GP[3] = GamePad.GetState(PlayerIndex.Four);
            }

            #endregion

            base.Update(gameTime);
        }
    }
}
