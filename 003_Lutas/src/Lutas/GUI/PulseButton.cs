/*
 * Shows a controller button image that plays a scripted list of actions. Each action lasts a fixed
 * time: 300 ms for a pulse, 200 or 2000 ms for the waits, zero for Loop. Update grows or shrinks
 * the scale during pulses and moves to the next action when its time runs out, and Draw renders
 * the image centred on its position. A list ending in Loop repeats; one without it removes and
 * disposes the component after its last action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas.GUI
{
	public class PulseButton : DrawableGameComponent
	{

		public enum Button { A, B, X, Y, SmallA, SmallB, Start }
		public enum Actions { PulseUp, PulseDown, WaitShort, WaitLong, Loop }

		const double WaitShort = 200;
		const double WaitLong = 2000;
		const double WaitPulse = 300;

		/// <summary>
		/// Shared by all instances; it is replaced when the game's services differ from the ones it
		/// was made with.
		/// </summary>
		static ContentManager content;
		SpriteBatch spriteBatch;
		Texture2D texButton;
		/// <summary>
		/// curAction indexes actions; nextWaitTime is the total game time in ms at which that
		/// action ends, with 0 meaning not yet scheduled.
		/// </summary>
		int curAction = 0;
		double nextWaitTime;
		Button button;
		Actions[] actions;
		Vector2 position;
		Vector2 centreOrigin;
		public static Actions[] StandardActions = new Actions[]
		{
			Actions.PulseUp,
			Actions.PulseDown,
			Actions.WaitShort,
			Actions.PulseUp,
			Actions.PulseDown,
			Actions.WaitLong,
			Actions.Loop
		};




		float scale = 1.0f;
		/// <summary>
		/// Scale change per millisecond: a 300 ms pulse adds 0.24, so a PulseUp then PulseDown goes
		/// from about 1.0 to 1.24 and back.
		/// </summary>
		float scaleFactor = 0.0008f;

		public PulseButton(Game game, Button buttonToShow, Actions[] actionsToPerform, Vector2 pos) : base(game)
		{
			button = buttonToShow;
			actions = actionsToPerform;
			position = pos;
			DrawOrder = ZOrder.PulseButton;
		}

		public override void Initialize()
		{

			if (content == null || content.ServiceProvider != Game.Services) content = new ContentManager(Game.Content.ServiceProvider, Game.Content.RootDirectory);

			spriteBatch = new SpriteBatch(Game.GraphicsDevice);

			switch (button)
			{
				case Button.A:
					texButton = content.Load<Texture2D>("XboxController\\ButtonA");
					break;
				case Button.B:
					texButton = content.Load<Texture2D>("XboxController\\ButtonB");
					break;
				case Button.X:
					texButton = content.Load<Texture2D>("XboxController\\ButtonX");
					break;
				case Button.Y:
					texButton = content.Load<Texture2D>("XboxController\\ButtonY");
					break;
				case Button.SmallA:
					texButton = content.Load<Texture2D>("XboxController\\SmallButtonA");
					break;
				case Button.SmallB:
					texButton = content.Load<Texture2D>("XboxController\\SmallButtonB");
					break;
				case Button.Start:
					texButton = content.Load<Texture2D>("XboxController\\ButtonStart");
					break;
			}

			// Drawing around the texture's centre makes the pulse grow evenly outward from
			// position.
			centreOrigin = new Vector2(texButton.Width / 2, texButton.Height / 2);

			base.Initialize();
		}

		protected override void Dispose(bool disposing)
		{
			spriteBatch.Dispose();
			base.Dispose(disposing);
		}

		private double GetWaitTime(Actions action)
		{
			switch (action)
			{
				case Actions.PulseUp:
				case Actions.PulseDown:
					return WaitPulse;
				case Actions.WaitShort:
					return WaitShort;
				case Actions.WaitLong:
					return WaitLong;
				default:
					return 0;
			}
		}

		public override void Update(GameTime gameTime)
		{
			switch (actions[curAction])
			{
				case Actions.PulseUp:
					scale += (float)gameTime.ElapsedGameTime.TotalMilliseconds * scaleFactor;
					break;
				case Actions.PulseDown:
					scale -= (float)gameTime.ElapsedGameTime.TotalMilliseconds * scaleFactor;
					break;
				// Loop has no duration, so the update after it starts lands here; it jumps back to
				// the first action and schedules that action's end.
				case Actions.Loop:
					curAction = 0;
					nextWaitTime = gameTime.TotalGameTime.TotalMilliseconds + GetWaitTime(actions[curAction]);
					break;
				default:
					break;
			}


			// Keeps the scale between 1 and 3 however long the frames are.
			scale = MathHelper.Clamp(scale, 1, 3.0f);



			if (nextWaitTime == 0)
				nextWaitTime = gameTime.TotalGameTime.TotalMilliseconds + GetWaitTime(actions[curAction]);

			if (nextWaitTime < gameTime.TotalGameTime.TotalMilliseconds)
			{
				curAction++;

				// Past the end of the list, the component takes itself out of the game and stops.
				if (curAction >= actions.Length)
				{
					Game.Components.Remove(this);
					base.Dispose();
					return;
				}

				nextWaitTime = (gameTime.TotalGameTime.TotalMilliseconds) + GetWaitTime(actions[curAction]);
			}

			base.Update(gameTime);
		}


		public override void Draw(GameTime gameTime)
		{



			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

			if (Enabled)
			{
				spriteBatch.Draw(texButton, position, null, Color.White, 0.0f, centreOrigin, scale, SpriteEffects.None, 0.0f);
			}
			else
			{
				// A disabled button is drawn dimmed at normal size.
				spriteBatch.Draw(texButton, position, null, new Color(0.2f, 0.2f, 0.2f, 0.8f), 0.0f, centreOrigin, 1, SpriteEffects.None, 0.0f);
			}
			spriteBatch.End();

			base.Draw(gameTime);
		}
	}
}
