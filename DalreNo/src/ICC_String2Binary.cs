/*
 * Patches XYZ and tone-curve values into an ICC profile held as a byte array. cs() first reads the
 * tag table through TagCount, TagSignature and TagOffset, which all parse bs directly. Then, for
 * each tag it recognises, it writes values taken from the XYZ and TRC properties at that tag's
 * offset. Tags it does not recognise are left as they are. XYZ and TRC must be set before cs() is
 * called, or the matching writes are skipped.
 */
using System;
namespace DalreNo
{
    public class ICC_String2Binary
    {
        public byte[] bs { get; set; }
        public double[,] XYZ { get; set; }
        public double[] TRC { get; set; }
        /// <summary>
        /// Keeps the array reference itself, so cs() edits the caller's buffer.
        /// </summary>
        public ICC_String2Binary(byte[] x)
        {
            bs = x;
        }
        /// <summary>
        /// Returns null when bs is null; otherwise returns bs after the writes. Any exception, such
        /// as an offset past the end of the array, is swallowed, and the writes made so far stay in
        /// place.
        /// </summary>
        public byte[] cs()
        {
            byte[] r = null;
            try
            {
                if (bs != null)
                {
                    // Every write below changes bs itself.
                    r = bs;
                    uint n = TagCount();
                    string[] s = TagSignature();
                    uint[] o = TagOffset();
                    if (s != null)
                    {

                        for (int i = 0; i < n; i++)
                        {
                            // Maps each signature to a row of XYZ (0 to 4) or an entry of TRC (5
                            // to 7); 8 marks a tag that neither branch below touches.
                            int k = 8;
                            if (s[i] == "rXYZ") { k = 0; }
                            if (s[i] == "gXYZ") { k = 1; }
                            if (s[i] == "bXYZ") { k = 2; }
                            if (s[i] == "wtpt") { k = 3; }
                            if (s[i] == "bkpt") { k = 4; }
                            if (s[i] == "rTRC") { k = 5; }
                            if (s[i] == "gTRC") { k = 6; }
                            if (s[i] == "bTRC") { k = 7; }
                            if (k < 5)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    if (XYZ != null)
                                    {
                                        // Negative values are shifted by 65536 so the bytes come
                                        // out in two's complement; this also changes the caller's
                                        // XYZ array. Example: -0.5 becomes 65535.5 and is written
                                        // as 255, 255, 128, 0.
                                        if (XYZ[k, j] < 0) { XYZ[k, j] += 65536; }
                                        // Each XYZ tag stores three 4-byte numbers, starting 8
                                        // bytes into the tag. Example: 0.9642 gives bytes 0, 0,
                                        // 246 and 213 (246.8 and 63189.8 taken modulo 256, then
                                        // truncated to a byte).
                                        r[o[i] + j * 4 + 8] = (byte)(XYZ[k, j] / 256);
                                        r[o[i] + j * 4 + 9] = (byte)(XYZ[k, j] % 256);
                                        r[o[i] + j * 4 + 10] = (byte)(XYZ[k, j] * 256 % 256);
                                        r[o[i] + j * 4 + 11] = (byte)(XYZ[k, j] * 65536 % 256);
                                    }

                                }
                            }
                            if ((k >= 5) && (k < 8))
                            {
                                // Byte 11 is the low byte of a curve's entry count; a count of 1
                                // means the curve holds one gamma in 8.8 fixed point at bytes 12
                                // and 13. Example: 2.2 is written as 2 and 51 (563.2 modulo 256).
                                // Curves with other counts keep their data.
                                if (r[o[i] + 11] == 1 && TRC != null)
                                {
                                    r[o[i] + 12] = (byte)(TRC[k - 5]);
                                    r[o[i] + 13] = (byte)(TRC[k - 5] * 256 % 256);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return r;
        }
        public uint TagCount()
        {
            uint n = 0;
            try
            {
                if (bs != null)
                {
                    // Reads a big-endian 32-bit count from bytes 128 to 131, just after the
                    // 128-byte header; a shorter array gives 0.
                    n = (uint)(bs[128] * 16777216 + bs[129] * 65536 + bs[130] * 256 + bs[131]);

                }
            }
            catch (Exception ex)
            {
                n = 0;
            }
            return n;
        }
        public string[] TagSignature()
        {
            string[] s = null;
            uint n = 0;
            try
            {
                n = TagCount();
                if (n != 0 && bs != null)
                {
                    s = new string[n];

                    int p = 132;
                    for (int i = 0; i < n; i++)
                    {
                        // Each tag-table entry is 12 bytes, signature first; its four bytes become
                        // four characters. If the array ends inside the table, the exception
                        // leaves the remaining entries null, and cs() then treats them as
                        // unrecognised.
                        s[i] = $"{(char)bs[p + i * 12]}{(char)bs[p + i * 12 + 1]}{(char)bs[p + i * 12 + 2]}{(char)bs[p + i * 12 + 3]}";
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return s;
        }
        public uint[] TagOffset()
        {
            uint[] o = null;
            uint n = 0;
            try
            {
                n = TagCount();
                if (n != 0 && bs != null)
                {
                    o = new uint[n];

                    int p = 136;
                    for (int i = 0; i < n; i++)
                    {
                        // The offset sits 4 bytes into each entry and is read big-endian like the
                        // count; cs() treats it as measured from the start of the profile.
                        o[i] = (uint)(bs[p + i * 12] * 16777216 + bs[p + i * 12 + 1] * 65536 + bs[p + i * 12 + 2] * 256 + bs[p + i * 12 + 3]);

                    }
                }
            }
            catch (Exception ex)
            {

            }
            return o;
        }
    }
}
