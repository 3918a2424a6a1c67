/*
 * A power-bar component for taking a shot. The first press starts the bar rising with increasing
 * speed up to 125; from there it falls at a steady rate to 0 and rises again, and a press while
 * rising locks the value. Finished reports the locked state, and CalculateForce turns the locked
 * power into a force vector. CurrentInput must be set before Update runs, because every press
 * check reads it. Reset returns the bar to idle at zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PenaltyShootout
{
    public class Shooting : DrawableGameComponent
    {
        private enum PowerBarState
        {
            NotMoving,
            MovingUp,
            MovingDown,
            Finish,
        }

        /// <summary>
        /// Multiplies elapsed seconds in Update, so a larger value speeds both the rise and the
        /// fall.
        /// </summary>
        private const float Difficulty = 1.5f;

        private Texture2D texPowerBG;
        private Texture2D texCurrentPower;
        private Texture2D texLine;

        private SpriteBatch spriteBatch;

        private PowerBarState powerbarState;

        private double shotPower;

        /// <summary>
        /// Height in pixels of the filled part of the bar, 0 to 275, derived from shotPower.
        /// </summary>
        private int graphicOffset;

        public Lutas.SimpleInput CurrentInput;

        public bool Finished
        {
            get { return powerbarState == PowerBarState.Finish; }
        }

        public float ShotForce { get; private set; }

        // To affect which way the ball goes
        public Vector3 CalculateForce(Vector3 direction)
        {
            // Calculate the force based on direction and power
            if (shotPower <= 100)
            {
                return new Vector3(direction.X, direction.Y, direction.Z * (float)(shotPower / 33.3f));
            }
            else
            {
                float newpower = (float)shotPower - 100;
                newpower /= 25;
                newpower *= 5;
                direction = new Vector3(direction.X * newpower, direction.Y * newpower, direction.Z * (float)(shotPower / 33.3f));
                return direction;
            }
        }

        private Random rnd = new Random();

        public Shooting(Game game)
            : base(game)
        {

        }

        public override void Initialize()
        {
            Reset();
            base.Initialize();
        }

        public void Reset()
        {
            powerbarState = PowerBarState.NotMoving;
            shotPower = 0;

            CalcGraphicOffset();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            texPowerBG = Game.Content.Load<Texture2D>(@"Power\PowerBarBackground");
            texCurrentPower = Game.Content.Load<Texture2D>(@"Power\PowerBar");


            // A 44x2 solid white texture built in code rather than loaded, drawn as a fixed marker
            // line across the bar.
            texLine = new Texture2D(Game.GraphicsDevice, 44, 2);
            Color[] pixels = new Color[44 * 2];
            for (int i = 0; i < 44 * 2; i++)
            {
                pixels[i] = Color.White;
            }

            texLine.SetData<Color>(pixels);

            base.LoadContent();
        }

        private void CalcGraphicOffset()
        {
            // Maps 0–125 onto 0–275 pixels. For example, power 50 gives 50/125×275 = 110.
            graphicOffset = (int)(shotPower / 125 * 275);
        }

        private bool ButtonPressed()
        {
            return (CurrentInput.ButtonPressed(Lutas.SimpleInput.KeyAction.A) ||
                CurrentInput.ButtonPressed(Lutas.SimpleInput.KeyAction.Next) ||
                CurrentInput.ButtonPressed(Lutas.SimpleInput.KeyAction.Previous));
        }

        public override void Update(GameTime gameTime)
        {
            // At 60 frames per second this is about 0.0167 × 1.5 ≈ 0.025.
            double update = gameTime.ElapsedGameTime.TotalSeconds * Difficulty;

            switch (powerbarState)
            {
                case PowerBarState.NotMoving:
                {
                    if (ButtonPressed())
                    {
                        powerbarState = PowerBarState.MovingUp;
                    }
                    break;
                }
                case PowerBarState.MovingUp:
                {
                    // Presses are checked only here and when idle, so the power can be locked only
                    // while the bar is rising.
                    if (ButtonPressed())
                    {
                        powerbarState = PowerBarState.Finish;
                    }
                    else
                    {
                        // The step grows with power. The cast truncates, so while power × update
                        // is below 1 (under about 40 at 60 fps) the bar rises by just 1 per frame.
                        // At power 80 it rises by 1 + 2 = 3.
                        shotPower += 1 + (int)(shotPower * update);
                        if (shotPower >= 125)
                        {
                            shotPower = 125;
                            powerbarState = PowerBarState.MovingDown;
                        }

                        CalcGraphicOffset();
                    }
                    break;
                }
                case PowerBarState.MovingDown:
                {
                    // Falls at 150 × 1.5 = 225 units per second, so a full bar empties in about
                    // 0.56 s.
                    shotPower -= 150 * update;
                    if (shotPower <= 0)
                    {
                        shotPower = 0;
                        powerbarState = PowerBarState.MovingUp;
                    }

                    CalcGraphicOffset();
                    break;
                }
                case PowerBarState.Finish:
                {
                    break;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(texPowerBG, new Vector2(150, 350), Color.White);
            if (powerbarState != PowerBarState.MovingDown)
            {
                // The source rectangle takes the bottom graphicOffset rows of the texture and
                // draws them with their top at 650 − graphicOffset, so the fill grows upward from
                // y 650. At offset 0 the rectangle has zero height.
                spriteBatch.Draw(texCurrentPower, new Vector2(227, 650 - graphicOffset), 
                    new Rectangle(0, 275-graphicOffset, 30, graphicOffset),
                    Color.White);
            }
            else
            {
                // Same geometry as the rising bar, tinted dark blue while it falls.
                spriteBatch.Draw(texCurrentPower, new Vector2(227, 650 - graphicOffset),
                    new Rectangle(0, 275 - graphicOffset, 30, graphicOffset),
                    Color.DarkBlue);
            }

            spriteBatch.Draw(texLine, new Vector2(220, 439), Color.White);
            spriteBatch.End();

            // Reset rendering states
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
            base.Draw(gameTime);
        }
    }
}
