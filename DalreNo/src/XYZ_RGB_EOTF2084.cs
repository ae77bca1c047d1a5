/*
 * Multiplies XYZ by a 3×3 matrix, as XYZ_RGB does, then encodes each resulting channel with the
 * SMPTE ST 2084 (PQ) inverse EOTF and scales it by 1019. IGR, IGG and IGB each recompute their
 * channel from the current properties, so their results follow any change to X, Y, Z or the
 * matrix.
 */
using System;
namespace DalreNo
{
    public class XYZ_RGB_EOTF2084
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double XR11 { get; set; }
        public double XR12 { get; set; }
        public double XR13 { get; set; }
        public double XR21 { get; set; }
        public double XR22 { get; set; }
        public double XR23 { get; set; }
        public double XR31 { get; set; }
        public double XR32 { get; set; }
        public double XR33 { get; set; }



        public double CR() { return XR11 * X + XR12 * Y + XR13 * Z; }

        public double CG() { return XR21 * X + XR22 * Y + XR23 * Z; }

        public double CB() { return XR31 * X + XR32 * Y + XR33 * Z; }
        public double IGR()
        {
            // The exponents are m1 = 2610/16384 and m2 = 78.84375. c2 = 18.8515625 and c3 =
            // 18.6875. A negative channel value, outside the gamut, counts as 0.
            double intensitygainRS = Math.Pow(Math.Max(CR(), 0), 0.1593017578125);
            // 0.835938 is the curve's c1 constant rounded to six places.
            intensitygainRS = (0.835938 + 18.8515625 * intensitygainRS) / (1.0 + 18.6875 * intensitygainRS);
            intensitygainRS = Math.Pow(intensitygainRS, 78.84375);
            // A channel of 0 gives about 0.00075 and a channel of 1 about 1019, so inputs from 0
            // to 1 map to roughly 0 to 1019; larger inputs exceed 1019.
            intensitygainRS *= 1019.0;
            return intensitygainRS;
        }
        public double IGG()
        {
            double intensitygainRS = Math.Pow(Math.Max(CG(), 0), 0.1593017578125);
            intensitygainRS = (0.835938 + 18.8515625 * intensitygainRS) / (1.0 + 18.6875 * intensitygainRS);
            intensitygainRS = Math.Pow(intensitygainRS, 78.84375);
            intensitygainRS *= 1019.0;
            return intensitygainRS;
        }
        public double IGB()
        {
            double intensitygainRS = Math.Pow(Math.Max(CB(), 0), 0.1593017578125);
            intensitygainRS = (0.835938 + 18.8515625 * intensitygainRS) / (1.0 + 18.6875 * intensitygainRS);
            intensitygainRS = Math.Pow(intensitygainRS, 78.84375);
            intensitygainRS *= 1019.0;
            return intensitygainRS;
        }
    }
}
