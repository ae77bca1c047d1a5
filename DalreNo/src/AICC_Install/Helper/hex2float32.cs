using System;

namespace DalreNo.AICC_Install.Helper
{
    public class hex2float32
    {
        public uint num1 { get; set; }
        public byte[] bs { get; set; }

        public float output()
        {
            float num2 = 0;
            try
            {
                if (bs == null) return num2;
                // Big-endian signed 16.16 value at offset num1; bytes 00 01 80 00 give 1.5. An
                // index past the end falls to the catch and yields 0.
                num2 = bs[num1] * 256 + bs[num1 + 1] + (bs[num1 + 2] / 256f) + (bs[num1 + 3] / 65536f);
                // Values at or above 32768 have the sign bit set, so subtracting 65536 gives
                // two's-complement negatives.
                if (num2 >= 32768f)
                    num2 -= 65536;
                return num2;
            }
            catch (Exception)
            {
                num2 = 0;
            }
            return num2;
        }
    }
}
