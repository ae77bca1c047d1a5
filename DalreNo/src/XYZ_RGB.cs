/*
 * XYZ_RGB turns XYZ into three channel values by multiplying with a 3×3 matrix stored as nine
 * properties, one row per channel. xy_XYZ turns chromaticity x, y plus luminance Y into X and Z.
 */
namespace DalreNo
{
    public class XYZ_RGB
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
        private double gammaValue;
        public double gamma { set { gammaValue = value; } }

        public double CR() { return XR11 * X + XR12 * Y + XR13 * Z; }
        public double CG() { return XR21 * X + XR22 * Y + XR23 * Z; }
        public double CB() { return XR31 * X + XR32 * Y + XR33 * Z; }
    }
    public class xy_XYZ
    {
        public double x { get; set; }
        public double y { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// Example: x 0.3127, y 0.329 and Y 1 give X ≈ 0.9505 and Z ≈ 1.0891. A y of 0 gives an
        /// infinite or NaN result.
        /// </summary>
        public double X() { return Y / y * x; }
        public double Z() { return (Y / y * (1 - x - y)); }
    }
}
