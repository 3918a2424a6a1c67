/*
 * Small extension helpers: hit-testing the virtual mouse against a UI element's bounds, random
 * points inside a box, point-in-rectangle for float vectors, checking that a font can render a
 * string, and a gamepad test that treats thumbstick directions and triggers as pressed once they
 * pass an analogue threshold.
 */
using Lutas.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace Lutas
{
    public static class ExtensionMethods
    {
        public static bool IsMouseOver(this VirtualMouse mouse, UIElement element)
        {
            return element.Bounds.Contains(mouse.X, mouse.Y);
        }

        /// <summary>
        /// Each axis is min plus a fraction in [0,1) of the span; e.g. minX 10, maxX 30 and
        /// NextDouble 0.25 give x = 15.
        /// </summary>
        public static Vector2 NextVector2(this Random rnd, float minX, float minY, float maxX, float maxY)
		{
			float x = minX + (float)(rnd.NextDouble () * (maxX - minX));
			float y = minY + (float)(rnd.NextDouble () * (maxY - minY));
			return new Vector2(x, y);
		}
        public static bool Contains(this Rectangle rect, Vector2 vec)
        {
            // The cast truncates toward zero, so (3.9, -0.5) tests the point (3, 0).
            return rect.Contains(new Point((int)vec.X, (int)vec.Y));
        }

        public static bool Contains(this SpriteFont font, string text)
        {
            // True only if every character is in the font's character list; an empty string yields
            // true.
            return text.All(c => font.Characters.Contains(c));
        }

        public static bool IsButtonDown(this GamePadState gamePadState, Buttons button, float perTolerance)
        {
			
			// Keeps only the digital flags so they can go to the ordinary IsButtonDown; the
			// analogue flags are tested one by one below.
			Buttons secondaryButtons = button & (Buttons.DPadUp | Buttons.DPadDown | Buttons.DPadLeft | Buttons.DPadRight | Buttons.Start | Buttons.Back | Buttons.LeftStick | Buttons.RightStick | Buttons.LeftShoulder | Buttons.RightShoulder | Buttons.BigButton | Buttons.A | Buttons.B | Buttons.X | Buttons.Y);

			// If no digital flag was asked for, this part passes on its own.
			bool returnVal = secondaryButtons == 0 || gamePadState.IsButtonDown(secondaryButtons);
			int countAll = 0;
			int countCorrect = 0;

			// Each analogue flag present adds one to countAll, and one to countCorrect if its axis
			// has passed perTolerance that way; left and down need a value at or below
			// -perTolerance.
			if ((button & Buttons.LeftThumbstickLeft) == Buttons.LeftThumbstickLeft)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.ThumbSticks.Left.X <= -perTolerance);
			}
			if ((button & Buttons.LeftThumbstickRight) == Buttons.LeftThumbstickRight)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.ThumbSticks.Left.X >= perTolerance);
			}
			if ((button & Buttons.LeftThumbstickDown) == Buttons.LeftThumbstickDown)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.ThumbSticks.Left.Y <= -perTolerance);
			}
			if ((button & Buttons.LeftThumbstickUp) == Buttons.LeftThumbstickUp)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.ThumbSticks.Left.Y >= perTolerance);
			}
			if ((button & Buttons.RightThumbstickLeft) == Buttons.RightThumbstickLeft)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.ThumbSticks.Right.X <= -perTolerance);
			}
			if ((button & Buttons.RightThumbstickRight) == Buttons.RightThumbstickRight)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.ThumbSticks.Right.X >= perTolerance);
			}
			if ((button & Buttons.RightThumbstickDown) == Buttons.RightThumbstickDown)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.ThumbSticks.Right.Y <= -perTolerance);
			}
			if ((button & Buttons.RightThumbstickUp) == Buttons.RightThumbstickUp)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.ThumbSticks.Right.Y >= perTolerance);
			}
			if ((button & Buttons.LeftTrigger) == Buttons.LeftTrigger)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.Triggers.Left >= perTolerance);
			}
			if ((button & Buttons.RightTrigger) == Buttons.RightTrigger)
			{
				countAll++;
				countCorrect += Convert.ToInt32(gamePadState.Triggers.Right >= perTolerance);
			}

			// Every requested flag must hold; e.g. A | LeftTrigger with tolerance 0.5 is true only
			// while A is held and the left trigger reads at least 0.5.
			return returnVal && (countAll == countCorrect);
        }

    }
}
