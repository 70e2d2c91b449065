/*
 * Holds a colour as alpha plus three 0..1 components and converts between that form and 8-bit RGB.
 * ToHsv maps bytes to a hue, a saturation and the mean of the largest and smallest channel.
 * FromHsv maps such components back through a piecewise ramp per channel, so the two methods pair
 * up: the Color constructor uses the first and ToColor the second. ToHsl and FromHsl convert
 * component triples between two saturation/level forms, replacing any NaN from a zero divisor with
 * 0. The static constructor fills the shared fractions before any conversion runs.
 */
namespace WelneTro.Theme.Helper
{
    using System;
    using System.Windows.Media;

    public struct HsvColor
    {
        private static readonly float ColorChannelConversionFactor;
        private static readonly float OneSixth;
        private static readonly float OneThird;
        private static readonly float TwoThirds;
        /// <summary>
        /// Each component is a fraction; hue 0 is red, and a full turn of the colour wheel spans
        /// 0..1.
        /// </summary>
        private float _alpha;
        private float _hue;
        private float _saturation;
        private float _value;

        /// <summary>
        /// Worked example: s 1 and v 0.5 double v to 1, leave s at 1, and give hsll 1 and hsls 2/2
        /// = 1.
        /// </summary>
        public static void ToHsl(float h, float s, float v, out float hslh, out float hsls, out float hsll)
        {
            hslh = (float)MathHelper.Clamp(h);
            hsls = (float)MathHelper.Clamp(s);
            hsll = (float)MathHelper.Clamp(v);
            hslh = h;
            v *= 2f;
            s *= v <= 1.0 ? v : (2f - v);
            hsll = (v + s) / 2f;
            hsls = (2f * s) / (v + s);
            // float.CompareTo treats NaN as equal to NaN, so this is a NaN test; v 0 gives 0/0 for
            // hsls, which becomes 0.
            hslh = (hslh.CompareTo(float.NaN) == 0) ? 0f : hslh;
            hsls = (hsls.CompareTo(float.NaN) == 0) ? 0f : hsls;
            hsll = (hsll.CompareTo(float.NaN) == 0) ? 0f : hsll;
        }

        /// <summary>
        /// Reverses the arithmetic of ToHsl: hsls 1 and hsll 1 give v 1, s 1/1 = 1, then v halved
        /// to 0.5.
        /// </summary>
        public static void FromHsl(float hslh, float hsls, float hsll, out float h, out float s, out float v)
        {
            hslh = (float)MathHelper.Clamp(hslh);
            hsls = (float)MathHelper.Clamp(hsls);
            hsll = (float)MathHelper.Clamp(hsll);
            h = hslh;
            v = (2f - hsls) * hsll;
            s = hsls * hsll;
            // The divisor is 0 when v is 0 or 2, for example hsls 0 and hsll 1 give v 2; the
            // resulting 0/0 is turned into 0 below.
            s = s / ((v <= 1.0) ? v : (2f - v));
            v = v / 2f;
            h = (h.CompareTo(float.NaN) == 0) ? 0f : h;
            s = (s.CompareTo(float.NaN) == 0) ? 0f : s;
            v = (v.CompareTo(float.NaN) == 0) ? 0f : v;
        }

        public static void FromHsv(float h, float s, float v, out byte r, out byte g, out byte b)
        {
            h = (float)MathHelper.Clamp(h);
            s = (float)MathHelper.Clamp(s);
            v = (float)MathHelper.Clamp(v);
            // high is the high channel level and low the low one. Both stay within 0..1 for inputs
            // in that range. Example: s 1 and v 0.5 give 1 and 0.
            float high = (v < 0.5f) ? (v * (s + 1f)) : (v + s - (v * s));
            float low = v + v - high;
            // Red reads the hue one third ahead and blue one third behind, each wrapped back into
            // 0..1.
            float red = h + OneThird;
            if (red > 1f)
            {
                red -= 1f;
            }
            float green = h;
            float blue = h - OneThird;
            if (blue < 0f)
            {
                blue += 1f;
            }
            // Each channel ramps from low up to high over the first sixth of its shifted hue,
            // holds high until one half, ramps down until two thirds, then stays at low; h 0, s 1
            // and v 0.5 put red at 1/3, so it gets high (1), while green sits at 0 and gets low
            // (0).
            if (red < OneSixth)
            {
                red = (((high - low) * red) * 6f) + low;
            }
            else if (red < 0.5f)
            {
                red = high;
            }
            else if (red < TwoThirds)
            {
                red = (((high - low) * (TwoThirds - red)) * 6f) + low;
            }
            else
            {
                red = low;
            }
            if (green < OneSixth)
            {
                green = (((high - low) * green) * 6f) + low;
            }
            else if (green < 0.5f)
            {
                green = high;
            }
            else if (green < TwoThirds)
            {
                green = (((high - low) * (TwoThirds - green)) * 6f) + low;
            }
            else
            {
                green = low;
            }
            if (blue < OneSixth)
            {
                blue = (((high - low) * blue) * 6f) + low;
            }
            else if (blue < 0.5f)
            {
                blue = high;
            }
            else if (blue < TwoThirds)
            {
                blue = (((high - low) * (TwoThirds - blue)) * 6f) + low;
            }
            else
            {
                blue = low;
            }
            // Convert.ToByte rounds to the nearest byte with ties to even, so 0.5 gives 127.5 and
            // then 128.
            r = Convert.ToByte(red * 255f);
            g = Convert.ToByte(green * 255f);
            b = Convert.ToByte(blue * 255f);
        }

        /// <summary>
        /// Channels are scaled by 1/255; the hue is the sector offset (0, 2 or 4 for the largest
        /// channel) plus the spread of the other two, divided by 6.
        /// </summary>
        public static void ToHsv(byte r, byte g, byte b, out float h, out float s, out float v)
        {
            float red = r * ColorChannelConversionFactor;
            float green = g * ColorChannelConversionFactor;
            float blue = b * ColorChannelConversionFactor;
            float min = (red < green) ? ((red < blue) ? red : blue) : ((green < blue) ? green : blue);
            float max = (red > green) ? ((red > blue) ? red : blue) : ((green > blue) ? green : blue);
            h = 0f;
            // Greys have max equal to min, so hue stays 0 rather than dividing by zero.
            if (max != min)
            {
                if (max == red)
                {
                    h = (green - blue) / (max - min);
                }
                else if (max == green)
                {
                    h = 2f + ((blue - red) / (max - min));
                }
                else if (max == blue)
                {
                    h = 4f + ((red - green) / (max - min));
                }
            }
            // A negative red-sector result wraps around: 255, 0, 128 gives about -0.502, then
            // 5.498, then 0.916 after dividing by 6.
            if (h < 0f)
            {
                h += 6f;
            }
            h /= 6f;
            // The level is the midpoint of the extremes, and saturation divides the spread by
            // whichever side of 0.5 the level lies on; pure red gives level 0.5 and saturation 1.
            v = (min + max) / 2f;
            if (max == min)
            {
                s = 0f;
            }
            else if (v <= 0.5f)
            {
                s = (max - min) / (max + min);
            }
            else
            {
                s = (max - min) / (2f - max - min);
            }
        }

        public HsvColor(Color color)
        {
            this._alpha = color.A * ColorChannelConversionFactor;
            // ToHsv writes straight into the fields through out parameters, which counts as
            // assigning them in the struct constructor.
            ToHsv(color.R, color.G, color.B, out this._hue, out this._saturation, out this._value);
        }

        public HsvColor(float alpha, float hue, float saturation, float value)
        {
            // NaN alpha falls back to 1 (opaque) and the other NaN components to 0 before
            // clamping.
            alpha = (alpha.CompareTo(float.NaN) == 0) ? 1f : alpha;
            hue = (hue.CompareTo(float.NaN) == 0) ? 0f : hue;
            saturation = (saturation.CompareTo(float.NaN) == 0) ? 0f : saturation;
            value = (value.CompareTo(float.NaN) == 0) ? 0f : value;
            this._alpha = (float)MathHelper.Clamp(alpha);
            this._hue = (float)MathHelper.Clamp(hue);
            this._saturation = (float)MathHelper.Clamp(saturation);
            this._value = (float)MathHelper.Clamp(value);
        }

        public float Alpha
        {
            get
            {
                return this._alpha;
            }
            set
            {
                // Out-of-range input is clamped, not rejected: 1.5 becomes 1 and -0.2 becomes 0.
                this._alpha = Math.Max(0f, Math.Min(1f, value));
            }
        }

        public float Hue
        {
            get
            {
                return this._hue;
            }
            set
            {
                this._hue = Math.Max(0f, Math.Min(1f, value));
            }
        }

        public float Saturation
        {
            get
            {
                return this._saturation;
            }
            set
            {
                this._saturation = Math.Max(0f, Math.Min(1f, value));
            }
        }

        public float Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = Math.Max(0f, Math.Min(1f, value));
            }
        }

        public Color ToColor()
        {
            byte r;
            byte g;
            byte b;
            FromHsv(this.Hue, this.Saturation, this.Value, out r, out g, out b);
            // Alpha goes through the same rounding as the channels, so 0.5 gives 128.
            return new Color { A = Convert.ToByte(this.Alpha * 255f), R = r, G = g, B = b };
        }

        static HsvColor()
        {
            // The first value is 1/255, mapping a byte to 0..1; the others are the sector
            // boundaries used by FromHsv.
            ColorChannelConversionFactor = 0.003921569f;
            OneSixth = 0.1666667f;
            OneThird = 0.3333333f;
            TwoThirds = 0.6666667f;
        }
    }
}
