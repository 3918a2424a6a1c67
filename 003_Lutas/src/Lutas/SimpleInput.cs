/*
 * Maps each abstract GUI action to one keyboard key and two gamepad buttons. Once per frame,
 * Update turns InputManager's keyboard and gamepad states into per-action "down now" and "was up
 * last frame" flags. ButtonPressed reports an action only on the frame it goes from up to down.
 * Initialize builds the map, so it must run before Update or ButtonPressed. The player index
 * chooses which pad is polled, and -1 polls every pad. Only index 0 or below reads the keyboard.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas
{
    public class SimpleInput : GameComponent
    {

        public enum KeyAction
        {
            Continue,
            Back,
            Next,
            Previous,
            Up,
            Down,
            Left,
            Right,
            A,
            B,
            X,
            Y,
            Pause,
        }

        private int controllerNumber;
        /// <summary>
        /// Default keyboard state with no keys down, substituted for players other than the first
        /// so keys never register for them.
        /// </summary>
        public static KeyboardState EmptyState;

        /// <summary>
        /// One press record per action, filled by Initialize and refreshed by Update.
        /// </summary>
        private Dictionary<KeyAction, KeyPress> dictKeyPresses;

        /// <summary>
        /// Detects a fresh press: for a key held across frames 1 and 2, frame 1 gives
        /// wasKeyReleased true and isKeyDown true (true), while frame 2 gives wasKeyReleased false
        /// (false). An action with no entry, or a call made before Initialize has filled the map,
        /// yields false.
        /// </summary>
        public bool ButtonPressed(KeyAction action)
        {
            KeyPress keyPress;
            if (!dictKeyPresses.TryGetValue(action, out keyPress))
            {
                return false;
            }
            return keyPress.wasKeyReleased && keyPress.isKeyDown;
        }
        /// <summary>
        /// Same edge test; controllerID stays -1 unless the press fires, then holds the pad index,
        /// or 0 for the keyboard.
        /// </summary>
        public bool ButtonPressed(KeyAction action, out int controllerID)
        {
            controllerID = -1;
            KeyPress keyPress;
            if (!dictKeyPresses.TryGetValue(action, out keyPress))
            {
                return false;
            }
            if (keyPress.wasKeyReleased && keyPress.isKeyDown)
            {
                controllerID = keyPress.lastInteractedControllerID;
                return true;
            }
            return false;
        }

        public SimpleInput(Game game, PlayerIndex index)
            : base(game)
        {
            // PlayerIndex.One casts to 0, which is the only standard index that also reads the
            // keyboard.
            controllerNumber = (int)index;
        }

        public override void Initialize()
        {
            dictKeyPresses = new Dictionary<KeyAction, KeyPress>();
            dictKeyPresses.Add(KeyAction.Continue, new KeyPress());
            dictKeyPresses.Add(KeyAction.Back, new KeyPress());
            dictKeyPresses.Add(KeyAction.Next, new KeyPress());
            dictKeyPresses.Add(KeyAction.Previous, new KeyPress());
            dictKeyPresses.Add(KeyAction.Up, new KeyPress());
            dictKeyPresses.Add(KeyAction.Down, new KeyPress());
            dictKeyPresses.Add(KeyAction.Left, new KeyPress());
            dictKeyPresses.Add(KeyAction.Right, new KeyPress());
            dictKeyPresses.Add(KeyAction.A, new KeyPress());
            dictKeyPresses.Add(KeyAction.B, new KeyPress());
            dictKeyPresses.Add(KeyAction.X, new KeyPress());
            dictKeyPresses.Add(KeyAction.Y, new KeyPress());
            dictKeyPresses.Add(KeyAction.Pause, new KeyPress());

            //Button definitions for all actions in the GUI system
            dictKeyPresses[KeyAction.Continue].button1 = Buttons.A;
            dictKeyPresses[KeyAction.Continue].button2 = Buttons.Start;
            dictKeyPresses[KeyAction.Back].button1 = Buttons.Back;
            dictKeyPresses[KeyAction.Back].button2 = Buttons.B;
            // Where both button fields hold the same value, the action effectively has a single
            // gamepad button.
            dictKeyPresses[KeyAction.Next].button1 = Buttons.RightTrigger;
            dictKeyPresses[KeyAction.Next].button2 = Buttons.RightTrigger;
            dictKeyPresses[KeyAction.Previous].button1 = Buttons.LeftTrigger;
            dictKeyPresses[KeyAction.Previous].button2 = Buttons.LeftTrigger;
            dictKeyPresses[KeyAction.Up].button1 = Buttons.DPadUp;
            dictKeyPresses[KeyAction.Up].button2 = Buttons.LeftThumbstickUp;
            dictKeyPresses[KeyAction.Down].button1 = Buttons.DPadDown;
            dictKeyPresses[KeyAction.Down].button2 = Buttons.LeftThumbstickDown;
            dictKeyPresses[KeyAction.Left].button1 = Buttons.DPadLeft;
            dictKeyPresses[KeyAction.Left].button2 = Buttons.LeftThumbstickLeft;
            dictKeyPresses[KeyAction.Right].button1 = Buttons.DPadRight;
            dictKeyPresses[KeyAction.Right].button2 = Buttons.LeftThumbstickRight;
            dictKeyPresses[KeyAction.A].button1 = Buttons.A;
            dictKeyPresses[KeyAction.A].button2 = Buttons.A;
            dictKeyPresses[KeyAction.B].button1 = Buttons.B;
            dictKeyPresses[KeyAction.B].button2 = Buttons.B;
            dictKeyPresses[KeyAction.X].button1 = Buttons.X;
            dictKeyPresses[KeyAction.X].button2 = Buttons.X;
            dictKeyPresses[KeyAction.Y].button1 = Buttons.Y;
            dictKeyPresses[KeyAction.Y].button2 = Buttons.Y;
            dictKeyPresses[KeyAction.Pause].button1 = Buttons.Start;
            dictKeyPresses[KeyAction.Pause].button2 = Buttons.Start;

            //Keys definitions for all actions in the GUI system
            dictKeyPresses[KeyAction.Continue].key = Keys.Space;
            dictKeyPresses[KeyAction.Back].key = Keys.Escape;
            dictKeyPresses[KeyAction.Next].key = Keys.OemPeriod;
            dictKeyPresses[KeyAction.Previous].key = Keys.OemComma;
            dictKeyPresses[KeyAction.Up].key = Keys.Up;
            dictKeyPresses[KeyAction.Down].key = Keys.Down;
            dictKeyPresses[KeyAction.Left].key = Keys.Left;
            dictKeyPresses[KeyAction.Right].key = Keys.Right;
            dictKeyPresses[KeyAction.A].key = Keys.K;
            dictKeyPresses[KeyAction.B].key = Keys.L;
            dictKeyPresses[KeyAction.X].key = Keys.J;
            dictKeyPresses[KeyAction.Y].key = Keys.I;
            dictKeyPresses[KeyAction.Pause].key = Keys.P;

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Keyboard input counts only for controller number 0 or below; other players get the
            // empty state.
            var kb = (controllerNumber <= 0) ? InputManager.Input.KB : EmptyState;


            foreach (KeyPress keyPress in dictKeyPresses.Values)
            {
                // Must run before isKeyDown is cleared: the previous frame's value becomes this
                // frame's "was up" flag.
                keyPress.wasKeyReleased = !keyPress.isKeyDown;
                keyPress.isKeyDown = false;


                if (controllerNumber == -1)
                {
                    GamePadState gamePadState;
                    // Stops at the first pad holding either button, so the lowest pad index is
                    // recorded when several pads press together.
                    for (int i = 0; i < InputManager.Input.GP.Length; i++) {
                        gamePadState = InputManager.Input.GP[i];
                        if (gamePadState.IsButtonDown(keyPress.button1) || gamePadState.IsButtonDown(keyPress.button2)) {
                            keyPress.isKeyDown = true;
                            keyPress.lastInteractedControllerID = i;
                            break;
                        }
                    }
                } else {
                    // Indexes the pad array directly, so controllerNumber must be within its
                    // length.
                    if (InputManager.Input.GP[controllerNumber].IsButtonDown(keyPress.button1) || InputManager.Input.GP[controllerNumber].IsButtonDown(keyPress.button2)) {
                        keyPress.isKeyDown = true;
                        keyPress.lastInteractedControllerID = controllerNumber;
                    }
                }

                // The keyboard is checked last, so a held key overwrites any pad index with 0, the
                // same ID as the first pad.
                if (kb.IsKeyDown(keyPress.key))
                {
                    keyPress.isKeyDown = true;
                    keyPress.lastInteractedControllerID = 0;
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Holds the bindings and the per-frame state for one action.
        /// </summary>
        private class KeyPress
        {
            public bool wasKeyReleased;
            public bool isKeyDown;

            public Keys key;

            public Buttons button1;
            public Buttons button2;

            public bool atLeastOneControllerPressed;
            /// <summary>
            /// -1 until the action is first seen down; after that it keeps the last source even
            /// when released.
            /// </summary>
            public int lastInteractedControllerID;

            public KeyPress()
            {
                wasKeyReleased = true;
                isKeyDown = false;
                atLeastOneControllerPressed = false;
                lastInteractedControllerID = -1;
            }
        }
    }
}
