/*
 * Animates a screen change: each frame it renders the outgoing screen into a render target through
 * a sliding, rotating transform, then overlays that snapshot on the incoming screen until the
 * slide ends. Start resets the state, Update advances the offset, PreDraw renders the snapshot and
 * Draw composites it.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Lutas.GUI
{
    public class SlideTransition : ScreenTransition
    {

        enum Transition { Begin, FadeDown, FadeUp, End};

        RenderTarget2D rt;
        Game game;
        SpriteBatch spriteBatch;
        Transition state;
        Matrix transform = Matrix.Identity;

        /// <summary>
        /// Progress value that grows with elapsed time, drives both the translation and the
        /// rotation, and ends the transition once it passes 100.
        /// </summary>
        float x = 0;

        public SlideTransition(Game game)
        {
            this.game = game;
        }

        public override bool DrawNextScreen
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each start recreates the render target at the current back-buffer size, disposing the
        /// previous target and batch first.
        /// </summary>
        public override void Start()
        {
            if (rt != null)
            {
                rt.Dispose();
                spriteBatch.Dispose();
            }
            rt = new RenderTarget2D(game.GraphicsDevice, game.GraphicsDevice.PresentationParameters.BackBufferWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            state = Transition.FadeDown;
            x = 0;

            base.Start();
        }

        public override void Update(GameTime gameTime)
        {
            // Grows by 0.2 per millisecond, so at 16.67 ms per frame x rises by about 3.33 and
            // passes 100 after roughly 500 ms.
            x = x + 0.2f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // XNA multiplies row vectors, so the translation applies first and the rotation then
            // swings the shifted screen about the origin. At x = 100 this is 150 pixels down and a
            // 1 radian turn.
            transform = Matrix.CreateTranslation(new Vector3(0,50 + x,0)) * Matrix.CreateRotationZ(x/100);

            if (x > 100)
            {
                state = Transition.End;
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Completion is read only from state; the setter forwards to the base and does not change
        /// this getter.
        /// </summary>
        public override bool Completed
        {
            get
            {
                return state == Transition.End;
            }
            protected set
            {
                base.Completed = value;
            }
        }

        public override void PreDraw()
        {

            if (PreviousScreen != null)
            {
                game.GraphicsDevice.SetRenderTarget(rt);

                // The int Color constructor takes channels from 0 to 255, so this clears to black
                // with an alpha of 1 out of 255.
                game.GraphicsDevice.Clear(new Color(0, 0, 0, 1));

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transform);
                
                PreviousScreen.Draw(spriteBatch);
                
                spriteBatch.End();

                game.GraphicsDevice.SetRenderTarget(null);
            }
            base.PreDraw();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Before the first Start, state is Begin, so nothing is drawn.
            if (state == Transition.FadeDown || state == Transition.FadeUp)
            {
                // A white tint draws the snapshot with its colours unchanged.
                spriteBatch.Draw(rt, Vector2.Zero, new Color(1f, 1f, 1f, 1f));
            }

            base.Draw(spriteBatch);
        }
    }
}
