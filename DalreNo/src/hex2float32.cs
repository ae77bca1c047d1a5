using System;

namespace DalreNo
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
                // Bytes FF FF 80 00 give 65535.5, which the sign step turns into -0.5.
                num2 = bs[num1] * 256 + bs[num1 + 1] + (bs[num1 + 2] / 256f) + (bs[num1 + 3] / 65536f);
                if (num2 >= 32768f)
                    num2 -= 65536;
                return num2;
            }
            catch (Exception)
            {
            }
            // An out-of-range offset leaves num2 at 0 and returns that.
            return num2;
        }
    }
}
