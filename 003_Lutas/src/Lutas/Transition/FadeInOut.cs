/*
 * A full-screen black overlay whose alpha moves by 5 each update. It fades to black, then either
 * fades back by itself or waits at black until StartFadeUp is called, and once clear it removes
 * and disposes itself. It can also draw a centred controls image and a "Loading..." caption, both
 * with the same alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas.Transition
{
    public class FadeInOut : DrawableGameComponent, IDisposable
    {
        /// <summary>
        /// The explicit IDisposable route, which also unloads the content manager before the base
        /// disposal.
        /// </summary>
        void IDisposable.Dispose()
        {
            content.Unload();
            base.Dispose();
        }

        public enum State
        {
            FadeUp,
            FadeDown
        }


        /// <summary>
        /// Going from 0 to 255 in steps of 5 takes 51 updates, so the fade's speed follows the
        /// frame rate rather than the clock.
        /// </summary>
        private const byte fadeRate = 5;

        private SpriteBatch spriteBatch;
        private Texture2D overlay;
        private Texture2D background;
        private Rectangle overlayRect;
		private ContentManager content;

        private SpriteFont font;
        private byte alpha = 0;

        private State state;

        private bool autoFadeUp;
        private bool displayLoading = false;

        private Texture2D controls;
        private Vector2 controlsCentralLocation;

        public FadeInOut(Game game, bool autoFadeUp)
            : base(game)
        {
            DrawOrder = ZOrder.Transition;
            this.autoFadeUp = autoFadeUp;
        }
        public FadeInOut(Game game, bool autoFadeUp, SpriteFont loadingFont)
            : base(game)
        {
            DrawOrder = ZOrder.Transition;
            this.autoFadeUp = autoFadeUp;
            font = loadingFont;
        }
        public FadeInOut(Game game, bool autoFadeUp, SpriteFont loadingFont, Texture2D controls)
            : base(game)
        {
            DrawOrder = ZOrder.Transition;
            this.autoFadeUp = autoFadeUp;
            font = loadingFont;
            this.controls = controls;
        }


        public void StartFadeUp()
        {
            state = State.FadeUp;
        }



        /// <summary>
        /// True only once FadeDown has reached full opacity and before FadeUp starts lowering it.
        /// </summary>
        public bool IsBlack
        {
            get
            {
                return alpha == 255;
            }
        }

        public override void Initialize()
        {
            // Every instance starts by darkening, whichever constructor built it.
            state = State.FadeDown;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            content = new ContentManager(Game.Content.ServiceProvider, Game.Content.RootDirectory);
            overlay = new Texture2D(Game.GraphicsDevice, 4, 4);
            Color[] data = new Color[16];
            for (int i = 0; i < 16; i++)
                data[i] = Color.Black;
            overlay.SetData(data);

            overlayRect = new Rectangle(0, 0,
                Game.GraphicsDevice.PresentationParameters.BackBufferWidth,
                Game.GraphicsDevice.PresentationParameters.BackBufferHeight);

            if (controls != null)
            {
                // Top-left corner that centres the controls image on the back buffer; e.g. a
                // 400×200 image on 1280×720 sits at (440, 260).
                controlsCentralLocation = new Vector2((overlayRect.Width / 2) - controls.Width / 2, overlayRect.Height / 2 - controls.Height / 2);
            }

            base.LoadContent();
        }

        protected override void Dispose(bool disposing)
        {
            if (overlay != null)
            {
                overlay.Dispose();
                spriteBatch.Dispose();
                content.Unload();
            }

            base.Dispose(disposing);
        }

        public override void Update(GameTime gameTime)
        {
            switch (state)
            {
                case State.FadeDown:
                    // Alpha moves in steps of 5 from 0, so in practice this branch is reached at
                    // 255. It holds alpha there and, with autoFadeUp, turns the fade around on
                    // this update.
                    if (alpha > 255 - fadeRate)
                    {
                        if (autoFadeUp)
                            state = State.FadeUp;

                        alpha = 255;
                    }
                    else
                    {
                        alpha += fadeRate;
                    }
                    break;
                case State.FadeUp:
                    // Below 5 the overlay is nearly clear, so the component leaves the game's
                    // component list and disposes itself.
                    if (alpha < fadeRate)
                    {
                        Game.Components.Remove(this);
                        base.Dispose();
                    }

                    alpha -= fadeRate;
                    break;
            }

            base.Update(gameTime);
        }


        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            if (autoFadeUp && state == State.FadeDown && background != null)
            {
                spriteBatch.Draw(background, overlayRect, Color.White);
            }

            // The 4×4 black texture is stretched over the whole back buffer and tinted only in
            // alpha.
            spriteBatch.Draw(overlay, overlayRect, new Color(255, 255, 255, (int)alpha));

            if (controls != null)
            {
                spriteBatch.Draw(controls, controlsCentralLocation, new Color(255, 255, 255, (int)alpha));
            }

            // The caption shows while darkening and while holding at black, and hides as soon as
            // fading back starts.
            if (font != null && state == State.FadeDown)
            {
                spriteBatch.DrawString(font, "Loading...", new Vector2(800, 530), new Color(255, 255, 255, (int)alpha));
            }



            spriteBatch.End();

            base.Draw(gameTime);
        }


    }
}
