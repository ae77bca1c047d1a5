using System;

namespace DalreNo.AICC_Install.Helper
{
    public class hex2float32
    {
        public uint offset { get; set; }
        public byte[] bs { get; set; }

        public float output()
        {
            float value = 0;
            try
            {
                if (bs == null) return value;
                // Big-endian signed 16.16 value at offset; bytes 00 01 80 00 give 1.5. An
                // index past the end falls to the catch and yields 0.
                value = bs[offset] * 256 + bs[offset + 1] + (bs[offset + 2] / 256f) + (bs[offset + 3] / 65536f);
                // Values at or above 32768 have the sign bit set, so subtracting 65536 gives
                // two's-complement negatives.
                if (value >= 32768f)
                    value -= 65536;
                return value;
            }
            catch (Exception)
            {
                value = 0;
            }
            return value;
        }
    }
}
