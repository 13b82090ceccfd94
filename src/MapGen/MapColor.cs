/*
 * Holds an RGBA colour as four bytes and converts it to and from System.Drawing.Color and to
 * UnityEngine.Color. It can also blend in place toward another colour.
 */
#region Using Statements

using CoreUtil.ShardEngineMath;

#endregion

namespace CoreUtil.MapGen
{
    public class MapColor
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public MapColor(System.Drawing.Color color)
        {
            r = color.R;
            g = color.G;
            b = color.B;
            a = color.A;
        }

        public MapColor(byte _r, byte _g, byte _b, byte _a = 255)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public MapColor(byte _greyScale, byte _a = 255)
        {
            r = _greyScale;
            g = _greyScale;
            b = _greyScale;
            a = _a;
        }

        public MapColor Clone()
        {
            return new MapColor(r, g, b, a);
        }

        public System.Drawing.Color GetSystemColor()
        {
            // FromArgb takes alpha first, then red, green and blue.
            return System.Drawing.Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Moves red, green and blue toward the target and leaves alpha unchanged. With r 100,
        /// target 200 and delta 0.5, r becomes 150; with delta 2, the value 300 is clamped to 255.
        /// The byte cast truncates fractions.
        /// </summary>
        public void Lerp(MapColor target, float delta)
        {
            r = (byte) Utilities.Clamp(0, 255, r + (target.r - r)*delta);
            g = (byte) Utilities.Clamp(0, 255, g + (target.g - g)*delta);
            b = (byte) Utilities.Clamp(0, 255, b + (target.b - b)*delta);
        }

        public UnityEngine.Color GetUnityColor()
        {
            // Unity's channels run from 0 to 1.
            return new UnityEngine.Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }
    }
}
