/*
 * Groups a luminance range, a color matrix and gain values as plain settable data.
 */
namespace DalreNo
{
    public class MHC2
    {
        public double MinLuminance { get; set; }
        public double MaxLuminance { get; set; }
        public double[,] CSmatrix { get; set; }
        public double[] Gain { get; set; }
    }
}
