using System;

namespace DalreNo
{
    public class hex2int32
    {
        public uint num1 { get; set; }
        public byte[] bs { get; set; }

        public int output()
        {
            int result = 0;
            try
            {
                if (bs == null) return result;
                // Big-endian read; no bounds check, so a short array ends in the catch and returns
                // 0.
                result = bs[num1] * 16777216 + bs[num1 + 1] * 65536 + bs[num1 + 2] * 256 + bs[num1 + 3];
                return result;
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
