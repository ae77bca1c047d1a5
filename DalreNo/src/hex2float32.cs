/*
 * Decodes four big-endian bytes at offset in bs as a signed 16.16 fixed-point number; a null bs
 * yields 0.
 */
using System;

namespace DalreNo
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
                value = bs[offset] * 256 + bs[offset + 1] + (bs[offset + 2] / 256f) + (bs[offset + 3] / 65536f);
                // Sums of 32768 or more mean the sign bit was set; bytes FF FF 80 00 sum to
                // 65535.5, then become -0.5.
                if (value >= 32768f)
                    value -= 65536;
                return value;
            }
            catch (Exception)
            {
            }
            // An out-of-range offset leaves value at 0 and returns that.
            return value;
        }
    }
}
