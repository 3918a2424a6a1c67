/*
 * Plays a looping 26-frame animation under a static image for the menu background. LoadContent
 * must run first because Draw reads the frame array it fills. Update counts time down to advance
 * the frame index, and Draw renders that frame, then the image over it.
 */
using Lutas.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PenaltyShootout.Menu
{
    public class BackgroundScreen : Screen
    {
        const double FramesPerSecond = 26.0;
        /// <summary>
        /// About 38.46 ms per frame.
        /// </summary>
        const double AnimTimeMillis = (1.0 / FramesPerSecond) * 1000.0;
        private const int NumCubeAnims = 26;
        private Texture2D background, texSun;
        private float sunRotation = 0;
        private int curAnim;
        private Texture2D[] cubesAnim = new Texture2D[NumCubeAnims];
        double timeToNextAnim = AnimTimeMillis;
        private const double MillisPerFrame = 1000.0 / FramesPerSecond;

        public BackgroundScreen()
            : base("Background")
        {
        }

        public override void LoadContent(ContentManager content)
        {
            background = content.Load<Texture2D>("Menu\\Background");
            texSun = content.Load<Texture2D>("Menu\\sun");
            for (int i = 0; i < NumCubeAnims; i++)
            {
                // Asset names count from 1, so index 0 loads BackgroundAnim1 and index 25 loads
                // BackgroundAnim26.
                cubesAnim[i] = content.Load<Texture2D>(string.Format("Menu\\Background\\BackgroundAnim{0}", (i + 1)));
            }
        }

        public override void Update(GameTime gameTime)
        {
            sunRotation += 0.0001f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            timeToNextAnim -= gameTime.ElapsedGameTime.TotalMilliseconds;
            if (timeToNextAnim <= 0)
            {
                curAnim++;
                if (curAnim > NumCubeAnims - 1)
                {
                    curAnim = 0;
                }
                // Carrying the overshoot avoids drift: with -5 ms left, the next frame comes after
                // about 33.46 ms. At most one frame advances per Update.
                timeToNextAnim = MillisPerFrame + timeToNextAnim;
            }
            // Keeps the angle between -π and π.
            sunRotation = MathHelper.WrapAngle(sunRotation);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(cubesAnim[curAnim], Vector2.Zero, Color.White);
            spriteBatch.Draw(background, Vector2.Zero, Color.White);
            base.Draw(spriteBatch);
        }
    }
}
