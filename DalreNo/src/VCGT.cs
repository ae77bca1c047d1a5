using System;

namespace DalreNo
{
    /// <summary>
    /// A value holder class for calibration(VCGT) tags.
    /// </summary>
    public class VCGT
    {
        /// <summary>
        /// Defines red values for SDR monitors.
        /// </summary>
        public float CR { get; set; }

        /// <summary>
        /// Defines green values for SDR monitors.
        /// </summary>
        public float CG { get; set; }

        /// <summary>
        /// Defines blue values for SDR monitors.
        /// </summary>
        public float CB { get; set; }

        /// <summary>
        /// Gamma value for SDR monitors.
        /// E.g.1.2
        /// </summary>
        public float gamma { get; set; }


        /// <summary>
        /// Returns the maximum of all RGB calibrated values.
        /// </summary>
        public double CRGB_max()
        {
            // The largest channel becomes the reference, so that channel's gain comes out as 1
            // plus the small offset and the other two are at most that.
            double max = Math.Max(this.CR, this.CG);

            max = Math.Max(this.CB, max);

            return max;
        }

        public float R_gain()
        {
            // Channel ratio raised to 1/gamma, plus 0.0001. Example: CR 0.8, max 1.0, gamma 2.0
            // gives sqrt(0.8) = 0.8944, so 0.8945. All channels zero gives NaN, and gamma zero
            // gives an exponent of infinity.
            return (float)(Math.Pow((float)(this.CR / this.CRGB_max()), (1f / this.gamma)) + 0.0001);
        }

        public float G_gain()
        {
            return (float)(Math.Pow((float)(this.CG / this.CRGB_max()), (1f / this.gamma)) + 0.0001);
        }

        public float B_gain()
        {
            return (float)(Math.Pow((float)(this.CB / this.CRGB_max()), (1f / this.gamma)) + 0.0001);
        }

        ///<summary>
        /// Returns the hexadecimal value for r_gain.
        ///</summary>
        public int R_gain_hex()
        {
            // Scales by 256 and truncates toward zero. Example: gain 0.8945 gives 228.99, which
            // becomes 228; a gain of 1.0001 gives 256.
            return (int)(this.R_gain() * 256);
        }

        /// <summary>
        /// Returns the hexadecimal value for g_gain.
        /// </summary>
        public int G_gain_hex()
        {
            return (int)(this.G_gain() * 256);
        }

        /// <summary>
        /// Returns the hexadecimal value for b_gain.
        /// </summary>
        public int B_gain_hex()
        {
            return (int)(this.B_gain() * 256);
        }
    }
}
