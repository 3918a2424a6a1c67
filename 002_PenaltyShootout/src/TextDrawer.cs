/*
 * Declares horizontal and vertical alignment choices for text, three options each.
 */
#region Using Statements
using JigLibX.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Matrix = Microsoft.Xna.Framework.Matrix;
#endregion

namespace TextDrawer
{
    public enum TextHorizontalAlignment
    {
        Left,
        Right,
        /// <summary>
        /// Center has value 2, after Right, so the numeric order does not follow left-to-right
        /// screen order.
        /// </summary>
        Center
    }

    public enum TextVerticalAlignment
    {
        Top,
        Bottom,
        /// <summary>
        /// Likewise, Center is 2, after Bottom.
        /// </summary>
        Center
    }
}
