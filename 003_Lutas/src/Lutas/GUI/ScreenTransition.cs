/*
 * Base class for a transition between screens. Start resets Completed to false, and subclasses can
 * later set it through the protected setter while their Update, PreDraw and Draw overrides run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas.GUI
{
    public class ScreenTransition
    {
        public Screen PreviousScreen;

        public virtual void Start()
        {
            Completed = false;
        }

        public virtual bool Completed { get; protected set; }

        /// <summary>
        /// False unless a subclass overrides it.
        /// </summary>
        public virtual bool DrawNextScreen
        {
            get { return false; }
        }

        public Matrix Transform { get; private set; }

        public virtual void Update(GameTime gameTime) { }
        public virtual void PreDraw() { }
        public virtual void Draw(SpriteBatch spriteBatch) { }
    }
}
