/*
 * Base class for a drawable GUI element holding a texture, a rectangle and a draw order. New
 * elements start visible and enabled, Update does nothing by default, and Draw stretches the
 * texture over Bounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas.GUI
{
    public class UIElement
    {
        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        public Texture2D Texture;
        public Rectangle Bounds;
        public int DrawOrder;

        /// <summary>
        /// X and Y write through to Bounds directly; this works because Bounds is a field, not a
        /// property returning a copy of the Rectangle struct.
        /// </summary>
        int X
        {
            get { return Bounds.X; }
            set { Bounds.X = value; }
        }

        int Y
        {
            get { return Bounds.Y; }
            set { Bounds.Y = value; }
        }

        public UIElement(Rectangle bounds, Texture2D texture)
        {
            Visible = true;
            Enabled = true;
            Bounds = bounds;
            Texture = texture;
        }

        internal virtual void Update(GameTime gameTime, VirtualMouse mouse) { }
        internal virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Color.White draws the texture with its own colors unchanged.
            spriteBatch.Draw(Texture, Bounds, Color.White);
        }

    }
}
