/*
 * Computes the same max-normalised channel ratios as MHC2GAIN, then raises each to the power
 * 1/gamma.
 */
using System;
using System.Linq;
namespace DalreNo
{
    public class MHC2GAINSDR
    {
        public double CR { get; set; }
        public double CG { get; set; }
        public double CB { get; set; }
        public double gamma { get; set; }

        public double CRGB_max()
        {
            double max_t = Math.Max(CR, CG);
            max_t = Math.Max(CB, max_t);
            return max_t;
        }

        /// <summary>
        /// Example: a ratio of 0.8 with gamma 2.2 gives about 0.904. The largest channel stays at 1
        /// for any gamma.
        /// </summary>
        public double R_gain() { return Math.Pow(CR / CRGB_max(),1/gamma); }
        public double G_gain() { return Math.Pow(CG / CRGB_max(), 1 / gamma); }
        public double B_gain() { return Math.Pow(CB / CRGB_max(), 1 / gamma); }
    }
}
