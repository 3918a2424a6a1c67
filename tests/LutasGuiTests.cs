/*
 * Exercises the Lutas GUI pieces inside a LutasTestGame: screen switching and shared data in
 * GUIManager, the release of transition resources, wrapping and alignment in TextDrawer, Pulse
 * timing, and the self-removing PulseButton and FadeInOut components. Each test builds its own
 * game and drives it frame by frame with Step, setting the keyboard state directly on
 * InputManager.Input. Private graphics fields are read by reflection to check that they were
 * disposed. Drawing checks render through DrawnBounds and compare the box of lit pixels, which
 * MakeFont's 8x10 blocks make exact.
 */
using Lutas;
using Lutas.GUI;
using Lutas.Transition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    public class LutasGuiTests
    {
        /// <summary>
        /// Opts out of the default back button, so Escape must leave this screen current.
        /// </summary>
        class KeptScreen : Screen
        {
            public KeptScreen() : base("Kept") { }
            public override bool AcceptDefaultBackButton { get { return false; } }
        }

        [Fact]
        public void GUIManagerMovesBetweenScreensAndKeepsData()
        {
            var game = new LutasTestGame();
            // The -1 player index answers the keyboard and every pad, as LutasInputTests shows.
            var input = new SimpleInput(game, (PlayerIndex)(-1));
            var gui = new GUIManager(game, input);
            // Input is added before the GUI so that, at equal update order, the key state is read
            // before the GUI reacts to it in the same Step.
            game.Components.Add(input);
            game.Components.Add(gui);
            var title = new Screen("Title");
            var menu = new Screen("Menu");
            gui.Add(title);
            gui.Add(menu);
            gui.Add(new KeptScreen());
            // The first screen added becomes current.
            Assert.Same(title, gui.Current);

            Assert.True(gui.MoveTo("Menu"));
            // An unknown name returns false and leaves the current screen as it was, which the
            // next assert checks.
            Assert.False(gui.MoveTo("Nowhere"));
            Assert.Same(menu, gui.Current);
            // Escape is the default back action and returns from Menu to Title.
            InputManager.Input.KB = new KeyboardState(Keys.Escape);
            game.Step();
            Assert.Same(title, gui.Current);

            // Escape is released for a frame because an action fires once per press, so it must be
            // pressed again to count.
            InputManager.Input.KB = new KeyboardState();
            game.Step();
            gui.MoveTo("Kept");
            InputManager.Input.KB = new KeyboardState(Keys.Escape);
            game.Step();
            // KeptScreen refuses the back button, so the same Escape press leaves it current.
            Assert.Equal("Kept", gui.Current.Name);

            gui.AddData("Match", "Final");
            Assert.Equal("Final", gui.GetData<string>("Match"));
            // A key that was never added gives null rather than throwing.
            Assert.Null(gui.GetData<string>("Cup"));

            gui.Dispose();
            // Disposing the manager must release the SpriteBatch it owns.
            Assert.True(LutasTestGame.Field<SpriteBatch>(gui, "spriteBatch").IsDisposed);
        }

        [Fact]
        public void TransitionsReleaseThePreviousMovesTarget()
        {
            var game = new LutasTestGame();
            var gui = new GUIManager(game, new SimpleInput(game, (PlayerIndex)(-1)));
            game.Components.Add(gui);
            gui.Add(new Screen("Title"));
            gui.Add(new Screen("Menu"));

            // Both transition types run through the same two moves.
            foreach (ScreenTransition transition in new ScreenTransition[] { new FadeTransition(game, Color.Black), new SlideTransition(game) })
            {
                gui.SetTransition(transition);
                gui.MoveTo("Menu");
                // Read after the first move, so these are the resources that move created.
                var target = LutasTestGame.Field<RenderTarget2D>(transition, "rt");
                var spriteBatch = LutasTestGame.Field<SpriteBatch>(transition, "spriteBatch");
                gui.MoveTo("Title");
                // Starting the second move must dispose the first move's render target and
                // SpriteBatch, so repeated moves do not keep piling up GPU resources.
                Assert.True(target.IsDisposed);
                Assert.True(spriteBatch.IsDisposed);
            }
        }

        [Fact]
        public void ChopWordsWrapsAtTheWidth()
        {
            var game = new LutasTestGame();
            // Every glyph is 8 wide, so "aaa bbb" is 56 and fits in 60, while "ccc dddd" would be
            // 64 and does not; each break comes after the space, which stays on its line.
            Assert.Equal("aaa bbb \nccc \ndddd", TextDrawer.ChopWords(game.MakeFont(), new Rectangle(0, 0, 60, 0), "aaa bbb ccc dddd"));
        }

        /// <summary>
        /// "ab" is 16x10 in the rectangle (10, 10, 100, 50): right gives x = 110 - 16 = 94, bottom
        /// gives y = 60 - 10 = 50, and centring gives x = 10 + 84/2 = 52 and y = 10 + 40/2 = 30.
        /// </summary>
        [Theory]
        [InlineData(TextHorizontalAlignment.Left, TextVerticalAlignment.Top, 10, 10)]
        [InlineData(TextHorizontalAlignment.Right, TextVerticalAlignment.Bottom, 94, 50)]
        [InlineData(TextHorizontalAlignment.Center, TextVerticalAlignment.Center, 52, 30)]
        public void DrawTextAlignsInTheRectangle(TextHorizontalAlignment horizontal, TextVerticalAlignment vertical, int x, int y)
        {
            var game = new LutasTestGame();
            var font = game.MakeFont();
            var spriteBatch = new SpriteBatch(game.GraphicsDevice);

            var drawn = game.DrawnBounds(() =>
            {
                spriteBatch.Begin();
                TextDrawer.DrawText(spriteBatch, font, "ab", new Rectangle(10, 10, 100, 50), horizontal, vertical, Color.White);
                spriteBatch.End();
            });
            Assert.Equal(new Rectangle(x, y, 16, 10), drawn);
        }

        [Fact]
        public void DrawScaledTextScalesTheLinesTogether()
        {
            var game = new LutasTestGame();
            var font = game.MakeFont();
            var spriteBatch = new SpriteBatch(game.GraphicsDevice);

            var drawn = game.DrawnBounds(() =>
            {
                spriteBatch.Begin();
                // The middle of the full-size box is (102, 50), so the doubled box spans 102 ± 16
                // and 50 ± 20, reaching x 118, past the rectangle's right edge at 110.
                TextDrawer.DrawScaledText(spriteBatch, font, "ab\na", new Rectangle(10, 10, 100, 50),
                    TextHorizontalAlignment.Right, TextVerticalAlignment.Bottom, Color.White, 2, true);
                spriteBatch.End();
            });
            // laid out at full size in (94, 40, 16, 20), then doubled about its middle
            Assert.Equal(new Rectangle(86, 30, 32, 40), drawn);
        }

        [Fact]
        public void PulseWaitsThenSmoothStepsToCompletion()
        {
            var pulse = new Pulse(0);
            pulse.AddAction(Pulse.ActionType.Wait, 100, 0);
            pulse.AddAction(Pulse.ActionType.SmoothStep, 100, 1);

            // 50 ms is still inside the 100 ms wait, so the value stays at its start.
            pulse.Update(50);
            Assert.Equal(0, pulse.Current);
            // 150 ms in all is 50 ms into the 100 ms smooth step, and SmoothStep at 0.5 is 0.5.
            pulse.Update(100);
            Assert.Equal(0.5f, pulse.Current, 3);
            Assert.False(pulse.Completed);
            // 250 ms in all is past the end of both actions.
            pulse.Update(100);
            Assert.True(pulse.Completed);

            // after a reset it steps from its start again
            pulse.Reset();
            pulse.Update(150);
            Assert.Equal(0.5f, pulse.Current, 3);
        }

        [Fact]
        public void PulseLoopsBackToItsLabel()
        {
            var pulse = new Pulse(0);
            pulse.AddAction(Pulse.ActionType.LoopLabel, 0, 0);
            pulse.AddAction(Pulse.ActionType.SmoothStep, 100, 1);
            pulse.AddAction(Pulse.ActionType.SmoothStep, 100, 0);
            // Loop jumps back to LoopLabel; both take no time, which is why their duration is 0.
            pulse.AddAction(Pulse.ActionType.Loop, 0, 0);

            pulse.Update(25);
            Assert.Equal(MathHelper.SmoothStep(0, 1, 0.25f), pulse.Current, 3);
            // 125 ms in all is 25 ms into the step from 1 back to 0.
            pulse.Update(100);
            Assert.Equal(MathHelper.SmoothStep(1, 0, 0.25f), pulse.Current, 3);
            // 225 ms in all passes the Loop, wraps to the label and lands 25 ms into the first
            // step again.
            pulse.Update(100);
            Assert.Equal(MathHelper.SmoothStep(0, 1, 0.25f), pulse.Current, 3);
            // A looping pulse does not report completion.
            Assert.False(pulse.Completed);
        }

        [Fact]
        public void PulseButtonRunsItsActionsThenRemovesItself()
        {
            // Writes the texture asset the button loads, with Color format, 4x4 size, one mip
            // level and 64 = 4 * 4 * 4 bytes of pixel data; the test checks only the component
            // list, not the pixels.
            LutasTestGame.WriteContent("XboxController/ButtonA", "Texture2DReader", writer =>
            {
                writer.Write((int)SurfaceFormat.Color);
                writer.Write(4);
                writer.Write(4);
                writer.Write(1);
                writer.Write(64);
                writer.Write(new byte[64]);
            });
            var game = new LutasTestGame();
            var button = new PulseButton(game, PulseButton.Button.A,
                new[] { PulseButton.Actions.PulseUp, PulseButton.Actions.PulseDown }, new Vector2(50, 50));
            game.Components.Add(button);

            // Thirty 16 ms steps (480 ms) are not enough for both pulses.
            for (int i = 0; i < 30; i++)
                game.Step();
            Assert.Contains(button, game.Components);
            // Fifteen more (720 ms in all) are enough, and the button removes itself.
            for (int i = 0; i < 15; i++)
                game.Step();
            Assert.DoesNotContain(button, game.Components);
            // Removing itself must also release its SpriteBatch.
            Assert.True(LutasTestGame.Field<SpriteBatch>(button, "spriteBatch").IsDisposed);
        }

        [Fact]
        public void FadeInOutFadesToBlackAndBackThenRemovesItself()
        {
            var game = new LutasTestGame();
            var fade = new FadeInOut(game, true);
            game.Components.Add(fade);

            // Capped at 100 steps so the test ends even if IsBlack never turns true.
            for (int i = 0; i < 100 && !fade.IsBlack; i++)
                game.Step();
            Assert.True(fade.IsBlack);
            // DrawnBounds counts pixels with any red, so a full black cover over the white clear
            // leaves nothing lit.
            Assert.Equal(Rectangle.Empty, game.DrawnBounds(() =>
            {
                game.GraphicsDevice.Clear(Color.White);
                fade.Draw(new GameTime());
            }));

            // The same cap applies while it fades back in and removes itself.
            for (int i = 0; i < 100 && game.Components.Contains(fade); i++)
                game.Step();
            Assert.DoesNotContain(fade, game.Components);
            Assert.True(LutasTestGame.Field<SpriteBatch>(fade, "spriteBatch").IsDisposed);
        }
    }
}
