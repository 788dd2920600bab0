/*
 * Parses three-number text into a Vector3, reading floats in invariant culture so a decimal point
 * works the same on every machine.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Torridex.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// "x,y,z" (commas and/or spaces between, invariant culture) to a Vector3.
        /// </summary>
        public static Vector3 ToVector3(this string text)
        {
            // Empty entries are dropped, so "1, 2, 3" yields three parts; parts past the third are
            // ignored.
            var parts = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
                float.Parse(parts[1], CultureInfo.InvariantCulture),
                float.Parse(parts[2], CultureInfo.InvariantCulture));
        }
    }
}
