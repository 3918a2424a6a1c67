/*
 * Static helpers that lay out and draw multi-line text inside a rectangle with a SpriteBatch.
 * ChopWords wraps text to a rectangle's width by inserting newlines. DrawText and DrawScaledText
 * split text on newlines and fill one TextToDraw entry per line in a horizontal-alignment pass,
 * which sets x and a top-aligned y. A vertical-alignment pass may then rewrite y, and a final loop
 * draws every entry. Most measuring failures are caught and treated as a zero size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TextDrawer
{
    public class TextDrawer
    {
        /// <summary>
        /// Split returns at least one element, so even text with no newline gives a one-line array.
        /// </summary>
        static public string[] TextToLines(string text)
        {
            return text.Split('\n');
        }

        /// <summary>
        /// Consecutive spaces produce empty words, which ChopWords still appends with a trailing
        /// space.
        /// </summary>
        static public string[] TextToWords(string text)
        {
            return text.Split(' ');
        }

        /// <summary>
        /// Greedy wrapping: each word joins the current line while the line plus the word measures
        /// narrower than rect.Width; otherwise the line is closed with "\n" and the word starts the
        /// next one. For example, if "one two" measures 80 in a width of 100 and "one two three"
        /// measures 130, the result is "one two\nthree".
        /// </summary>
        static public string ChopWords(SpriteFont font, Rectangle rect, string text)
        {
            string[] words = TextToWords(text);

            string s = "";
            string l = "";

            float spaceWidth = font.MeasureString(" ").X;
            float tempWidth;
            float prevWidth = 0;

            foreach (string word in words)
            {
                tempWidth = 0;
                // MeasureString throws ArgumentException on characters the font lacks; the width
                // is then estimated as the previous width plus one space.
                try
                {
                    tempWidth = font.MeasureString(l + word).X;
                }
                catch (ArgumentException e)
                {
                    tempWidth = prevWidth + spaceWidth;
                }

                if (tempWidth < rect.Width)
                {
                    l = l + word + " ";
                    prevWidth = tempWidth;
                }
                else
                {
                    // A word wider than the rectangle is never split, and if it is the first word,
                    // an empty line is emitted before it.
                    if (l.Length > 0)
                    {
                        l = l.Remove(l.Length - 1, 1);
                    }
                    s = s + l + "\n";
                    l = word + " ";
                    prevWidth = 0;
                }
            }

            // Strips the trailing space from the last line before appending it.
            l = l.Remove(l.Length - 1, 1);

            s += l;

            return s;
        }

        /// <summary>
        /// One laid-out line: x and y are its top-left in pixels, and offset holds half of its
        /// measured size.
        /// </summary>
        struct TextToDraw
        {
            public string text;
            public int x;
            public int y;
            public Vector2 offset;
            public Color color;
        }

        static public void DrawText(SpriteBatch batch, SpriteFont font, string text, Rectangle dest, TextHorizontalAlignment horizontal, TextVerticalAlignment vertical, Color color)
        {
            // Empty text or a missing font draws nothing, which also guarantees the line array has
            // at least one entry.
            if (text == "")
                return;

            if (font == null)
                return;

            string[] lines = TextToLines(text);
            
            TextToDraw[] textToDraw = new TextToDraw[lines.Length];

            if (horizontal == TextHorizontalAlignment.Left)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    textToDraw[i] = new TextToDraw();
                    textToDraw[i].x = dest.X;
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;

                    textToDraw[i].offset = font.MeasureString(lines[i]) / 2f;
                }
            }
            else if (horizontal == TextHorizontalAlignment.Center)
            {
                // Centres each line in the rectangle: with the menu's dest (690, 260, 540, 40), a
                // 200-wide line gets x = 690 + 270 - 100 = 860. A failed measure leaves the size
                // zero, so the line starts at the midpoint.
                for (int i = 0; i < lines.Length; i++)
                {
                    Vector2 s = Vector2.Zero;
                    try
                    {
                        s = font.MeasureString(lines[i]);
                    }
                    catch
                    {
                    }

                    textToDraw[i] = new TextToDraw();
                    textToDraw[i].x = dest.X + dest.Width / 2 - (int)(s.X / 2f);
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;

                    textToDraw[i].offset = s / 2f;
                }
            }
            else if (horizontal == TextHorizontalAlignment.Right)
            {
                // Right alignment ends each line at dest.Right, so its x is dest.Right minus the
                // measured width.
                for (int i = 0; i < lines.Length; i++)
                {
                    Vector2 s = Vector2.Zero;
                    try
                    {
                        s = font.MeasureString(lines[i]);
                    }
                    catch
                    {
                    }

                    textToDraw[i] = new TextToDraw();
                    textToDraw[i].x = dest.Right - (int)(s.X);
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;

                    textToDraw[i].offset = s / 2f;
                }
            }

            // Centres the whole block vertically with integer division: for dest.Y 260, height 40,
            // two lines and LineSpacing 30, the first line's y is 260 + 20 - 30 = 250 and the
            // second's is 280.
            if (vertical == TextVerticalAlignment.Center)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Vector2 s = Vector2.Zero;
                    try
                    {
                        s = font.MeasureString(lines[i]);
                    }
                    catch
                    {
                    }

                    textToDraw[i].y = ((dest.Y + dest.Height / 2) - (lines.Length * font.LineSpacing / 2)) + (i * font.LineSpacing);

                    textToDraw[i].offset.Y = s.Y / 2f;
                }
            }
            else if (vertical == TextVerticalAlignment.Bottom)
            {
                // Bottom alignment puts the last line's top one LineSpacing above dest.Bottom,
                // with each earlier line one more LineSpacing higher.
                for (int i = 0; i < lines.Length; i++)
                {
                    Vector2 s = Vector2.Zero;
                    try
                    {
                        s = font.MeasureString(lines[i]);
                    }
                    catch
                    {
                    }

                    textToDraw[i].y = dest.Bottom - (lines.Length - i) * font.LineSpacing;

                    textToDraw[i].offset.Y = s.Y / 2f;
                }
            }
            
            // Lines are drawn unscaled at their integer positions; with Top alignment the y values
            // from the horizontal pass are used unchanged.
            for (int i = 0; i < textToDraw.Length; i++)
            {
                batch.DrawString(font, textToDraw[i].text, new Vector2((float)(textToDraw[i].x), (float)(textToDraw[i].y)), textToDraw[i].color);
            }
        }

        /// <summary>
        /// Lays lines out exactly as DrawText does, then draws them at the given scale, growing
        /// either from the block's centre (drawFromOrigin true) or from its top-left corner.
        /// </summary>
        static public void DrawScaledText(SpriteBatch batch, SpriteFont font, string text, Rectangle dest, TextHorizontalAlignment horizontal, TextVerticalAlignment vertical, Color color, float scale, bool drawFromOrigin)
        {
            if (text == "")
                return;

            if (font == null)
                return;

            string[] lines = TextToLines(text);

            TextToDraw[] textToDraw = new TextToDraw[lines.Length];

            if (horizontal == TextHorizontalAlignment.Left)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    textToDraw[i] = new TextToDraw();
                    textToDraw[i].x = dest.X;
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;

                    try
                    {
                        textToDraw[i].offset = font.MeasureString(lines[i]) / 2.0f;
                    }
                    catch
                    {
                    }
                }
            }
            else if (horizontal == TextHorizontalAlignment.Center)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Vector2 s = Vector2.Zero;
                    try
                    {
                        s = font.MeasureString(lines[i]);
                    }
                    catch
                    {
                    }

                    textToDraw[i] = new TextToDraw();
                    textToDraw[i].x = dest.X + dest.Width / 2 - (int)(s.X / 2f);
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;

                    textToDraw[i].offset = s / 2f;
                }
            }
            else if (horizontal == TextHorizontalAlignment.Right)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Vector2 s = Vector2.Zero;
                    try
                    {
                        s = font.MeasureString(lines[i]);
                    }
                    catch
                    {
                    }

                    textToDraw[i] = new TextToDraw();
                    textToDraw[i].x = dest.Right - (int)(s.X);
                    textToDraw[i].y = dest.Y + i * font.LineSpacing;
                    textToDraw[i].text = lines[i];
                    textToDraw[i].color = color;

                    textToDraw[i].offset = s / 2f;
                }
            }

            if (vertical == TextVerticalAlignment.Center)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Vector2 s = Vector2.Zero;
                    try
                    {
                        s = font.MeasureString(lines[i]);
                    }
                    catch
                    {
                    }

                    textToDraw[i].y = ((dest.Y + dest.Height / 2) - (lines.Length * font.LineSpacing / 2)) + (i * font.LineSpacing);

                    textToDraw[i].offset.Y = s.Y / 2f;
                }
            }
            else if (vertical == TextVerticalAlignment.Bottom)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Vector2 s = Vector2.Zero;
                    try
                    {
                        s = font.MeasureString(lines[i]);
                    }
                    catch
                    {
                    }

                    textToDraw[i].y = dest.Bottom - (lines.Length - i) * font.LineSpacing;

                    textToDraw[i].offset.Y = s.Y / 2f;
                }
            }

            // The lines are scaled together about the middle of the block they make (or its top left corner),
            // so that they keep their spacing and alignment
            Vector2 topLeft = new Vector2(textToDraw[0].x, textToDraw[0].y), bottomRight = topLeft;
            // Bounding box of the unscaled block: each line spans from its position to its
            // position plus its full measured size, which is twice offset. textToDraw[0] exists
            // because the split yields at least one line.
            for (int i = 0; i < textToDraw.Length; ++i)
            {
                Vector2 position = new Vector2(textToDraw[i].x, textToDraw[i].y);
                topLeft = Vector2.Min(topLeft, position);
                bottomRight = Vector2.Max(bottomRight, position + textToDraw[i].offset * 2);
            }
            Vector2 pivot = drawFromOrigin ? (topLeft + bottomRight) / 2 : topLeft;

            for (int i = 0; i < textToDraw.Length; i++)
            {
                // Each line's origin becomes the pivot minus its own position, and it is drawn at
                // position + origin, which is the pivot. For example, with pivot (100, 50) a line
                // at (80, 40) gets origin (20, 10); at scale 2 its top-left lands at (60, 30),
                // twice as far from the pivot.
                textToDraw[i].offset = pivot - new Vector2(textToDraw[i].x, textToDraw[i].y);
                batch.DrawString(font, textToDraw[i].text,
                    new Vector2((float)(textToDraw[i].x), (float)(textToDraw[i].y)) + textToDraw[i].offset,
                    textToDraw[i].color, 0, textToDraw[i].offset, scale, SpriteEffects.None, 1.0f);
            }
        }
    }
}
