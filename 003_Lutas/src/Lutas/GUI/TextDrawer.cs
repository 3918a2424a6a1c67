/*
 * Static helpers that lay out and draw SpriteFont text inside a rectangle. Text is split into
 * lines on '\n'. Each line's x comes from the horizontal alignment and its y from the vertical
 * alignment, all gathered in a TextToDraw array before anything is drawn. DrawShadowedText draws
 * that layout twice, and DrawScaledText reuses it and then scales the whole block about one pivot.
 * ChopWords can be run first to insert the line breaks that make text fit a width.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas.GUI
{
    public class TextDrawer
    {
        private struct TextToDraw
        {
            public string text;
            public int x;
            public int y;
            /// <summary>
            /// Half the measured line size. DrawScaledText uses it to find the block's bounds and
            /// then overwrites it with the offset to the shared pivot.
            /// </summary>
            public Vector2 offset;
            public Color color;
        }

        public static string[] TextToLines(string text)
        {
            return text.Split('\n');
        }

        public static string[] TextToWords(string text)
        {
            return text.Split(' ');
        }

        /// <summary>
        /// Greedy word wrap: a word is appended while the line plus that word measures strictly
        /// narrower than rect.Width; otherwise the line is closed with '\n' and the word starts a
        /// new one. Every word but the last is followed by a space, so wrapped lines keep a
        /// trailing space. Words are never split, so a word wider than the rectangle gets a line to
        /// itself, and if it is the first word an empty line comes before it.
        /// </summary>
        public static string ChopWords(SpriteFont font, Rectangle rect, string text)
        {
            string[] words = TextToWords(text);
            string final = "";
            string line = "";

            float spaceSize = font.MeasureString(" ").X;

            for (int i = 0; i < words.Length; ++i)
            {
                // The candidate includes the previous word's trailing space, so the spacing counts
                // toward the width.
                float curWordSize = font.MeasureString(line + words[i]).X;

                if (curWordSize < rect.Width)
                {
                    line += words[i];

                    if (i != words.Length - 1)
                    {
                        line += " ";
                    }
                }
                else
                {
                    final += line + "\n";
                    line = words[i];

                    if (i != words.Length - 1)
                    {
                        line += " ";
                    }
                }
            }

            final += line;

            return final;
        }

        public static void DrawShadowedText(SpriteBatch batch, SpriteFont font, string text, Rectangle dest,
           TextHorizontalAlignment horizontal, TextVerticalAlignment vertical, Color color, Vector2 shadowOffset, Color shadowColor)
        {
            // The shadow is drawn first, offset by the shadow vector truncated to whole pixels, so
            // when the batch keeps call order the main text lands on top of it.
            DrawText(batch, font, text, new Rectangle(dest.X + (int)shadowOffset.X, dest.Y + (int)shadowOffset.Y, dest.Width, dest.Height),
                horizontal, vertical, shadowColor);

            DrawText(batch, font, text, dest, horizontal, vertical, color);
        }

        public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Rectangle dest, 
            TextHorizontalAlignment horizontal, TextVerticalAlignment vertical, Color color)
        {
            if (text == "") return;
            if (font == null) return;

            string[] lines = TextToLines(text);
            TextToDraw[] textToDraw = new TextToDraw[lines.Length];

            // These two sections create an array of lines to draw and
            // work out what their relative positions & offsets should be

            if (horizontal == TextHorizontalAlignment.Left)
            {
                // Lines are left-aligned to the dest.X position
                for (int i = 0; i < lines.Length; ++i)
                {
                    textToDraw[i].x = dest.X;
                    // Each row sits font.LineSpacing below the previous one, starting at dest.Y.
                    // This stays the final y unless the vertical pass below replaces it.
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;
                    textToDraw[i].offset = font.MeasureString(lines[i]) / 2.0f;
                }
            }
            else if (horizontal == TextHorizontalAlignment.Center)
            {
                // Lines are centered using their middle offset
                for (int i = 0; i < lines.Length; ++i)
                {
                    Vector2 size = font.MeasureString(lines[i]);
                    textToDraw[i].x = dest.X + dest.Width / 2 - (int)(size.X / 2.0f);
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;
                    textToDraw[i].offset = size / 2.0f;
                }
            }
            else if (horizontal == TextHorizontalAlignment.Right)
            {
                // Lines are right-aligned to the dest.Right position
                for (int i = 0; i < lines.Length; ++i)
                {
                    Vector2 size = font.MeasureString(lines[i]);
                    // The measured width is truncated before subtracting, so the line ends at
                    // dest.Right to within a pixel.
                    textToDraw[i].x = dest.Right - (int)size.X;
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;
                    textToDraw[i].offset = size / 2.0f;
                }
            }

            // Adjust line position to fit vertical alignment rules

            if (vertical == TextVerticalAlignment.Center)
            {
                // Text is vertically centered within dest
                for (int i = 0; i < lines.Length; ++i)
                {
                    Vector2 size = font.MeasureString(lines[i]);
                    // The block height, lines × LineSpacing, is halved with integer division and
                    // subtracted from the rectangle's middle. Example: Y 0, height 100, three
                    // lines with spacing 20 give 50 - 30 = 20, so rows land at 20, 40 and 60 and
                    // the block spans 20 to 80.
                    textToDraw[i].y = (dest.Y + dest.Height / 2) - (lines.Length * font.LineSpacing / 2) + (i * font.LineSpacing);
                    textToDraw[i].offset.Y = size.Y / 2;
                }
            }
            else if (vertical == TextVerticalAlignment.Bottom)
            {
                // Text is bottom aligned to the dest.Bottom position
                for (int i = 0; i < lines.Length; ++i)
                {
                    Vector2 size = font.MeasureString(lines[i]);
                    // Rows are counted back from the bottom: three lines with spacing 20 against
                    // Bottom 100 give y 40, 60 and 80, so the last row ends at 100.
                    textToDraw[i].y = (dest.Bottom - (lines.Length - i) * font.LineSpacing);
                    textToDraw[i].offset.Y = size.Y / 2;
                }
            }

            // Draw text to SpriteBatch
            for (int i = 0; i < textToDraw.Length; ++i)
            {
                // Each row is drawn at its unscaled integer position with no origin, rotation or
                // scale.
                batch.DrawString(font, textToDraw[i].text, new Vector2(textToDraw[i].x, textToDraw[i].y), textToDraw[i].color);
            }
        }

        /// <summary>
        /// Lays out the lines exactly as DrawText does, then draws them all scaled by one factor
        /// about a shared pivot. The pivot is the middle of the block when drawFromOrigin is true
        /// and its top-left corner otherwise. The rows therefore grow or shrink together and keep
        /// their relative spacing and alignment.
        /// </summary>
        public static void DrawScaledText(SpriteBatch batch, SpriteFont font, string text, Rectangle dest, 
            TextHorizontalAlignment horizontal, TextVerticalAlignment vertical, Color color, float scale, bool drawFromOrigin)
        {
            if (text == "") return;
            if (font == null) return;

            string[] lines = TextToLines(text);
            TextToDraw[] textToDraw = new TextToDraw[lines.Length];

            // These two sections create an array of lines to draw and
            // work out what their relative positions & offsets should be

            if (horizontal == TextHorizontalAlignment.Left)
            {
                // Lines are left-aligned to the dest.X position
                for (int i = 0; i < lines.Length; ++i)
                {
                    textToDraw[i].x = dest.X;
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;
                    textToDraw[i].offset = font.MeasureString(lines[i]) / 2.0f;
                }
            }
            else if (horizontal == TextHorizontalAlignment.Center)
            {
                // Lines are centered using their middle offset
                for (int i = 0; i < lines.Length; ++i)
                {
                    Vector2 size = font.MeasureString(lines[i]);
                    textToDraw[i].x = dest.X + dest.Width / 2 - (int)(size.X / 2.0f);
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;
                    textToDraw[i].offset = size / 2.0f;
                }
            }
            else if (horizontal == TextHorizontalAlignment.Right)
            {
                // Lines are right-aligned to the dest.Right position
                for (int i = 0; i < lines.Length; ++i)
                {
                    Vector2 size = font.MeasureString(lines[i]);
                    textToDraw[i].x = dest.Right - (int)size.X;
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;
                    textToDraw[i].offset = size / 2.0f;
                }
            }

            // Adjust line position to fit vertical alignment rules

            if (vertical == TextVerticalAlignment.Center)
            {
                // Text is vertically centered within dest
                for (int i = 0; i < lines.Length; ++i)
                {
                    Vector2 size = font.MeasureString(lines[i]);
                    textToDraw[i].y = (dest.Y + dest.Height / 2) - (lines.Length * font.LineSpacing / 2) + (i * font.LineSpacing);
                    textToDraw[i].offset.Y = size.Y / 2;
                }
            }
            else if (vertical == TextVerticalAlignment.Bottom)
            {
                // Text is bottom aligned to the dest.Bottom position
                for (int i = 0; i < lines.Length; ++i)
                {
                    Vector2 size = font.MeasureString(lines[i]);
                    textToDraw[i].y = (dest.Bottom - (lines.Length - i) * font.LineSpacing);
                    textToDraw[i].offset.Y = size.Y / 2;
                }
            }

            // The lines are scaled together about the middle of the block they make (or its top left corner),
            // so that they keep their spacing and alignment
            Vector2 topLeft = new Vector2(textToDraw[0].x, textToDraw[0].y), bottomRight = topLeft;
            // Builds the block's bounding box from each row's position and its full size, which is
            // twice the stored half size. Split always yields at least one line, so the box can
            // safely start from row 0.
            for (int i = 0; i < textToDraw.Length; ++i)
            {
                Vector2 position = new Vector2(textToDraw[i].x, textToDraw[i].y);
                topLeft = Vector2.Min(topLeft, position);
                bottomRight = Vector2.Max(bottomRight, position + textToDraw[i].offset * 2);
            }
            Vector2 pivot = drawFromOrigin ? (topLeft + bottomRight) / 2 : topLeft;

            // Draw text to SpriteBatch
            for (int i = 0; i < textToDraw.Length; ++i)
            {
                // The origin is the pivot measured from the row's own top-left, and the row is
                // drawn at the pivot itself. Because SpriteBatch scales about the origin, the
                // row's top-left ends at pivot - origin × scale. Example: pivot (100, 50), a row
                // at (80, 40) and scale 2 put the top-left at (60, 30), twice as far from the
                // pivot as before.
                textToDraw[i].offset = pivot - new Vector2(textToDraw[i].x, textToDraw[i].y);

                batch.DrawString(font, textToDraw[i].text, new Vector2(textToDraw[i].x, textToDraw[i].y) + textToDraw[i].offset,
                     textToDraw[i].color, 0.0f, textToDraw[i].offset, scale, SpriteEffects.None, 1);
            }
        }
    }
}
