/*
 * Carries one array of gain values as a plain settable property.
 */
namespace DalreNo
{
    public class MHC2WGAIN
    {
        public double[] Gain { get; set; }
    }
}
