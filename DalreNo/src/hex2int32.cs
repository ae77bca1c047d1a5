/*
 * Decodes four big-endian bytes at offset in bs as a 32-bit integer; a null bs or an out-of-range
 * offset yields 0.
 */
using System;

namespace DalreNo
{
    public class hex2int32
    {
        public uint offset { get; set; }
        public byte[] bs { get; set; }

        public int output()
        {
            int result = 0;
            try
            {
                if (bs == null) return result;
                result = bs[offset] * 16777216 + bs[offset + 1] * 65536 + bs[offset + 2] * 256 + bs[offset + 3];
                return result;
            }
            catch (Exception)
            {
            }
            // Reached only after an exception, with result still 0.
            return result;
        }
    }
}
