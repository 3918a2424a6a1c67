/*
 * A screen transition that fades an overlay in over the previous screen, then fades it out over
 * the next one. Start builds the resources, Update moves the alpha through FadeDown, FadeUp and
 * End, PreDraw renders the effect's current frame off-screen, and Draw copies it to the screen.
 * The host reads DrawNextScreen and Completed to decide what else to draw and when to stop.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas.GUI
{
    public class FadeTransition : ScreenTransition
    {
		enum Transition
		{
			Begin,
			FadeDown,
			FadeUp,
			End
		}

		RenderTarget2D rt;
		Texture2D overlay;
		Game game;
		SpriteBatch spriteBatch;
		Transition state;
		Vector4 fadeColour;

		public FadeTransition(Game game, Color colour)
		{
			this.game = game;

			fadeColour = colour.ToVector4();
			state = Transition.Begin;
		}

		public override void Start()
		{
			// Start can run more than once, so the previous target, batch and texture are released
			// first.
			if (rt != null)
			{
				rt.Dispose();
				spriteBatch.Dispose();
				overlay.Dispose();
			}
			rt = new RenderTarget2D(game.GraphicsDevice, game.GraphicsDevice.PresentationParameters.BackBufferWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
			spriteBatch = new SpriteBatch(game.GraphicsDevice);
			overlay = new Texture2D(game.GraphicsDevice, 8, 8);
			Color[] data = new Color[64];
			for (int i = 0; i < 64; i++)
				data[i] = Color.Black;
			overlay.SetData(data);

			state = Transition.FadeDown;
			// Only the alpha channel animates.
			fadeColour.W = 0;

			base.Start();
		}

		public override void Update(GameTime gameTime)
		{




			switch (state)
			{
				case Transition.FadeDown:
					// 0.002 per millisecond takes 500 ms to go from 0 to 1; at about 16.7 ms a
					// frame, W rises by about 0.033 per update.
					fadeColour.W += 0.002f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
					if (fadeColour.W > 1)
					{
						fadeColour.W = 1;
						state = Transition.FadeUp;
					}
					break;
				case Transition.FadeUp:
					fadeColour.W -= 0.002f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
					if (fadeColour.W < 0)
					{
						fadeColour.W = 0;
						state = Transition.End;
					}
					break;
				case Transition.End:
					break;
				default:
					break;
			}

			base.Update(gameTime);
		}

		public override bool DrawNextScreen
		{
			get
			{
				// The next screen is drawn from FadeUp on, beneath this transition's overlay.
				return state != Transition.FadeDown;
			}
		}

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
				game.GraphicsDevice.Clear(new Color(0, 0, 0, 0));
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

				// During FadeDown the old screen is captured under the overlay; after that the
				// target holds only the overlay over a transparent clear, so it darkens whatever
				// is drawn beneath it.
				if (state == Transition.FadeDown)
				{
					PreviousScreen.Draw(spriteBatch);
				}
				if (state != Transition.End)
				{
					spriteBatch.Draw(overlay, new Rectangle(0, 0, rt.Width, rt.Height), new Color(fadeColour.X, fadeColour.Y, fadeColour.Z, fadeColour.W));
				}

				spriteBatch.End();
				game.GraphicsDevice.SetRenderTarget(null);


			}
			base.PreDraw();
		}


		public override void Draw(SpriteBatch spriteBatch)
		{

                if (state == Transition.FadeDown || state == Transition.FadeUp)
                {
                    spriteBatch.Draw(rt, Vector2.Zero, Color.White);
                }


            base.Draw(spriteBatch);
		}


	}
}
