/*
 * Checks how SimpleInput turns keyboard and game pad state into actions for each player index, how
 * the IsButtonDown extension treats sticks and triggers against a tolerance, and how a Button in a
 * UIElementManager reports clicks. Key and pad states are set on InputManager.Input between Steps.
 * The mouse test moves and presses the real pointer through LutasTestGame.Pointer.
 */
using Lutas;
using Lutas.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    public class LutasInputTests
    {
        [Fact]
        public void SimpleInputActionsComeFromKeysAndPadsOncePerPress()
        {
            var game = new LutasTestGame();
            var one = new SimpleInput(game, PlayerIndex.One);
            var three = new SimpleInput(game, PlayerIndex.Three);
            var all = new SimpleInput(game, (PlayerIndex)(-1));
            game.Components.Add(one);
            game.Components.Add(three);
            game.Components.Add(all);

            // Space maps to Continue; the keyboard answers for player One and for the -1 index but
            // not for player Three.
            InputManager.Input.KB = new KeyboardState(Keys.Space);
            game.Step();
            Assert.True(one.ButtonPressed(SimpleInput.KeyAction.Continue));
            Assert.True(all.ButtonPressed(SimpleInput.KeyAction.Continue));
            Assert.False(three.ButtonPressed(SimpleInput.KeyAction.Continue));
            // Space is still held on this frame, so the action does not fire again.
            game.Step();
            Assert.False(one.ButtonPressed(SimpleInput.KeyAction.Continue));

            InputManager.Input.KB = new KeyboardState();
            // Pad slot 2 is PlayerIndex.Three, and B maps to Back.
            InputManager.Input.GP[2] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.B);
            game.Step();
            int controller;
            // The -1 index reports which pad slot produced the action.
            Assert.True(all.ButtonPressed(SimpleInput.KeyAction.Back, out controller));
            Assert.Equal(2, controller);
            Assert.True(three.ButtonPressed(SimpleInput.KeyAction.Back));
            Assert.False(one.ButtonPressed(SimpleInput.KeyAction.Back));
        }

        [Fact]
        public void IsButtonDownTakesAStickPastTheTolerance()
        {
            // Left stick pushed halfway right, both triggers at 0, and A held.
            var pad = new GamePadState(new Vector2(0.5f, 0), Vector2.Zero, 0, 0, Buttons.A);

            // 0.5 is past a 0.3 tolerance but not past 0.7, and it never counts as the opposite
            // direction.
            Assert.True(pad.IsButtonDown(Buttons.LeftThumbstickRight, 0.3f));
            Assert.False(pad.IsButtonDown(Buttons.LeftThumbstickRight, 0.7f));
            Assert.False(pad.IsButtonDown(Buttons.LeftThumbstickLeft, 0.3f));
            // Combined flags need every part down: A is held, B is not.
            Assert.True(pad.IsButtonDown(Buttons.A | Buttons.LeftThumbstickRight, 0.3f));
            Assert.False(pad.IsButtonDown(Buttons.B | Buttons.LeftThumbstickRight, 0.3f));

            // every stick and trigger asked for must be past the tolerance
            Assert.False(pad.IsButtonDown(Buttons.LeftThumbstickRight | Buttons.RightTrigger, 0.3f));
            // Here the right trigger is 0.5, so both the stick and the trigger pass 0.3.
            Assert.True(new GamePadState(new Vector2(0.5f, 0), Vector2.Zero, 0, 0.5f, Buttons.A).IsButtonDown(Buttons.LeftThumbstickRight | Buttons.RightTrigger, 0.3f));
        }

        [Fact]
        public void ButtonIsClickedOnceWhenTheMouseIsReleasedOverIt()
        {
            var game = new LutasTestGame();
            var ui = new UIElementManager(game);
            game.Components.Add(ui);
            // Covers x 100 to 180 and y 100 to 140, so (120, 110) lies inside.
            var button = new Button(new Rectangle(100, 100, 80, 40), game.MakeTexture(4, 4));
            ui.Add(button);

            // The pointer is moved and stepped first so the press lands over the button.
            Mouse.SetPosition(120, 110);
            game.Step();
            LutasTestGame.Pointer("mousedown", 120, 110);
            game.Step();
            // A press alone is not a click.
            Assert.False(button.Clicked);
            LutasTestGame.Pointer("mouseup", 120, 110);
            game.Step();
            // Releasing over the button gives the click.
            Assert.True(button.Clicked);
            game.Step();
            // The click holds for one frame only.
            Assert.False(button.Clicked);

            // (20, 20) is outside the button, so press and release there give no click.
            LutasTestGame.Pointer("mousedown", 20, 20);
            game.Step();
            LutasTestGame.Pointer("mouseup", 20, 20);
            game.Step();
            Assert.False(button.Clicked);

            ui.Dispose();
            // Disposing the manager must release its SpriteBatch.
            Assert.True(LutasTestGame.Field<SpriteBatch>(ui, "spriteBatch").IsDisposed);
        }
    }
}
