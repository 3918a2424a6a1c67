/*
 * Extends Random to produce a colour with each channel drawn uniformly from 0 to 255.
 */
using System;
using Microsoft.Xna.Framework;

namespace Lutas
{
    public static class XNAExtensions
    {
        public static Color RandomColour(this Random rnd)
        {
            return new Color(rnd.Next(0, 256), rnd.Next(0, 256), rnd.Next(0, 256));
        }
    }
}
