/*
 * Holds minimum and maximum luminance and a two-dimensional float matrix.
 */
namespace DalreNo.AICC_Install.Helper
{
    public class MHC2
    {
        public float MinLuminance { get; set; }
        public float MaxLuminance { get; set; }
        public float[,] CSmatrix { get; set; }
    }
}
