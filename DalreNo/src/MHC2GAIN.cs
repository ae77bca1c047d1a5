/*
 * Normalises three channel values by their largest, so the strongest channel gets gain 1. Example:
 * CR 80, CG 100 and CB 90 give 0.8, 1 and 0.9.
 */
using System;
using System.Linq;
namespace DalreNo
{
    public class MHC2GAIN
    {
        public double CR { get; set; }
        public double CG { get; set; }
        public double CB { get; set; }

        public double CRGB_max()
        {
            double max_t = Math.Max(CR, CG);
            max_t = Math.Max(CB, max_t);
            return max_t;
        }

        public double R_gain() { return CR / CRGB_max(); }
        public double G_gain() { return CG / CRGB_max(); }
        public double B_gain() { return CB / CRGB_max(); }
    }
}
