namespace PastRoller.Game
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Globalization;

    /// <summary>
    /// Microsoft.Xna.Framework.Color extension methods.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// Converts a color to a hex string usable in HTML and CSS.
        /// </summary>
        /// <param name="color">The color to convert.</param>
        /// <param name="includeHash">if set to <c>true</c> include the # sign in the string.</param>
        /// <returns>The hex formatted color value.</returns>
        public static string ToHex(this Color color, bool includeHash)
        {
            // Output order is ARGB, so opaque red with a hash gives "#FFFF0000", not CSS's RGB
            // form.
            var values = new string[]
                                 {
                                     color.A.ToString("X2"),
                                     color.R.ToString("X2"),
                                     color.G.ToString("X2"),
                                     color.B.ToString("X2")
                                 };
            return (includeHash ? "#" : string.Empty) + string.Join(string.Empty, values);
        }

        /// <summary>
        /// Converts a web-safe hex color value to a XNA-compatible Color.
        /// </summary>
        /// <param name="hexString">The hex string.</param>
        /// <returns>The converted Color value</returns>
        public static Color ToColor(this string hexString)
        {
            // remove the hash!
            if (hexString.StartsWith("#"))
            {
                // Only one leading hash is removed.
                hexString = hexString.Substring(1);
            }

            // get a number...
            uint value = uint.Parse(hexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            // Starting from White keeps alpha at 255 for six-digit input.
            var color = Color.White;

            // Length is checked after parsing, so non-hex text throws a FormatException from the
            // parse before this check; valid hex of other lengths throws here.
            if (hexString.Length == 8)
            {
                // includes alpha
                color.A = (byte)(value >> 24);
                // Casting to byte keeps the low 8 bits, so "80FF0000" gives A 128, R 255, G 0, B
                // 0.
                color.R = (byte)(value >> 16);
                color.G = (byte)(value >> 8);
                color.B = (byte)value;
            } 
            else if (hexString.Length == 6)
            {
                // doesn't have alpha
                color.R = (byte)(value >> 16);
                color.G = (byte)(value >> 8);
                color.B = (byte)value;
            }
            else
            {
                throw new InvalidOperationException("Invald hex representation of an ARGB or RGB color value.");
            }
            return color;
        }
    }
}
