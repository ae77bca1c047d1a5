using System;

namespace DalreNo.AICC_Install.Helper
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
                // Reads four bytes big-endian from offset; bytes 00 00 01 00 give 256. A first byte
                // of 128 or more overflows into a negative int.
                result = bs[offset] * 16777216 + bs[offset+1] * 65536 + bs[offset + 2] * 256 + bs[offset + 3];
                return result;
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }
    }
}
