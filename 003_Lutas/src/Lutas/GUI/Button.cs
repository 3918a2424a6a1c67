/*
 * Implements a clickable textured rectangle that also draws optional aligned text. Update latches
 * a left-button release over the bounds. The latch holds until the Clicked property is read.
 * Sampling pauses while a click is unread, so a click seen in one frame survives until game code
 * reads it in a later frame.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Lutas.GUI
{
    public class Button : UIElement
    {
        private bool clicked;
        /// <summary>
        /// Starts true so the first Update samples the mouse; Update sets it false once a click is
        /// latched.
        /// </summary>
        private bool clickRead = true;
        /// <summary>
        /// Returns true when the button has been clicked by the player. When called the click is marked as read.
        /// </summary>
        public bool Clicked {
            get {
                // Reading marks the click consumed even when the button is hidden, so a hidden
                // button's pending click is discarded.
                clickRead = true;
                return Visible && clicked;
            }
        }
        public string Text { get; set; }
        public SpriteFont Font { get; set; }

        public Color TextColour { get; set; }

        public TextHorizontalAlignment TextHorizontalAlignment { get; set; }
        public TextVerticalAlignment TextVerticalAlignment { get; set; }

        public Button(Rectangle bounds, Texture2D texture) : base(bounds, texture)
        {
            TextColour = Color.Gray;
            TextHorizontalAlignment = TextHorizontalAlignment.Center;
            TextVerticalAlignment = TextVerticalAlignment.Center;
        }

        internal override void Update(GameTime gameTime, VirtualMouse mouse)
        {
            // While a latched click is unread, later frames leave it unchanged instead of
            // overwriting it with false.
            if (clickRead)
            {
                clicked = mouse.LeftMouseReleased && mouse.IsMouseOver(this);
                if (clicked) {
                    clickRead = false;
                }
            }
        }

        internal override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Texture, Bounds, Color.White);
            if (!string.IsNullOrEmpty(Text))
            {
                TextDrawer.DrawText(spriteBatch, Font, Text, Bounds, TextHorizontalAlignment, TextVerticalAlignment, TextColour);
            }
        }
    }
}
