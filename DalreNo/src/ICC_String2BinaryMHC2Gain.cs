/*
 * Writes three gain values into the MHC2 tag of an ICC profile held as a byte array, editing that
 * array in place. cs() parses the tag table with the same layout as ICC_String2Binary and finds
 * every tag whose signature is MHC2. For each of the three gains, it follows a position stored
 * inside the tag to the place where that gain is written. It returns null when bs or Gain is null,
 * and swallows any exception, keeping the writes already made.
 */
using System;
namespace DalreNo
{
    public class ICC_String2BinaryMHC2Gain
    {
        public byte[] bs { get; set; }
        public double[] Gain { get; set; }
        public byte[] cs()
        {
            byte[] r = null;
            try
            {
                if (bs != null)
                {
                    if (Gain != null)
                    {

                        r = bs;
                        uint n = TagCount();
                        string[] s = TagSignature();
                        uint[] o = TagOffset();
                        if ((s != null) && (o != null))
                        {

                            for (int i = 0; i < n; i++)
                            {
                                if (s[i] == "MHC2")
                                {
                                    for (int j = 0; j < 3; j++)
                                    {
                                        // Reads a big-endian 32-bit value at tag bytes 24, 28 and
                                        // 32; it is taken as a position relative to the tag start,
                                        // not to the profile.
                                        int val = r[o[i] + 24 + j * 4] * 16777216 + r[o[i] + 25 + j * 4] * 65536 + r[o[i] + 26 + j * 4] * 256 + r[o[i] + 27 + j * 4];
                                        int pSub = (int)o[i] + val;
                                        // Gain[j] goes at bytes 12 to 15 past that position as
                                        // 16.16 fixed point, without the negative-value shift the
                                        // XYZ writer uses. Example: 1.0 becomes 0, 1, 0, 0, and
                                        // 0.75 becomes 0, 0, 192, 0. Gain needs at least three
                                        // entries.
                                        r[pSub + 12] = (byte)(Gain[j] / 256);
                                        r[pSub + 13] = (byte)(Gain[j] % 256);
                                        r[pSub + 14] = (byte)(Gain[j] * 256 % 256);
                                        r[pSub + 15] = (byte)(Gain[j] * 65536 % 256);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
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
                    // The tag count is big-endian at bytes 128 to 131; it is 0 if the array is too
                    // short.
                    n = (uint)(bs[128] * 16777216 + bs[129] * 65536 + bs[130] * 256 + bs[131]);

                }
            }
            catch (Exception)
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
                    s = new string[TagCount()];

                    int p = 132;
                    for (int i = 0; i < n; i++)
                    {
                        s[i] = $"{(char)bs[p + i * 12]}{(char)bs[p + i * 12 + 1]}{(char)bs[p + i * 12 + 2]}{(char)bs[p + i * 12 + 3]}";
                    }
                }
            }
            catch (Exception)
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
                        o[i] = (uint)(bs[p + i * 12] * 16777216 + bs[p + i * 12 + 1] * 65536 + bs[p + i * 12 + 2] * 256 + bs[p + i * 12 + 3]);

                    }
                }
            }
            catch (Exception)
            {

            }
            return o;
        }
    }
}
