/*
 * Reads the tag table of the ICC profile in bs and rewrites, in place, the text of each tag whose
 * signature is "dmdd", using the dmdd property. The tag count is a big-endian 32-bit number at
 * byte 128. Table entries are 12 bytes each starting at byte 132: a 4-byte signature, a 4-byte
 * offset from the start of bs, and a 4-byte size. cs_dmdd_updated combines TagSignature, TagOffset
 * and TagSize, each of which reads TagCount again. Exceptions are swallowed everywhere, so
 * failures show up as null, 0 or partly written data.
 */
using System;
using System.Runtime.CompilerServices;

namespace DalreNo.AICC_Install.Helper
{
    public class ICCDataToBinary
    {
        public byte[] bs { get; set; }
        public string dmdd { get; set; }

        /// <summary>
        /// Returns the same array as bs, patched in place, or null when bs is null, so callers see
        /// their input changed.
        /// </summary>
        public byte[] cs_dmdd_updated()
        {
            byte[] x = null;
            try
            {
                if (bs != null)
                {
                    x = bs;
                    string[] TagSig = TagSignature();
                    uint tagCount = TagCount();
                    uint[] tagOff = TagOffset();
                    uint[] tagSize = TagSize();
                    if (TagSig != null && tagCount != 0 && tagOff != null && tagSize != null)
                    {
                        for (int i = 0; i < (int)tagCount; i++)
                        {
                            if (TagSig[i] == "dmdd" && dmdd != null)
                            {
                                // Inside the tag, byte 11 holds the text length and the characters
                                // start at byte 12.
                                int len = bs[(int)tagOff[i] + 11];
                                
                               /*Write the length of the new string value if it is less than 60 bytes or shorter than the old one*/
                                if (dmdd.Length < 60 || dmdd.Length < len)
                                {
                                    // Strings of 60 characters or more that are longer than the
                                    // old text keep the old length byte. Only that many characters
                                    // are copied, so the written text is cut to the old length.
                                    len = dmdd.Length;
                                    x[(int)tagOff[i] + 11] = (byte)len;
                                }
                                int Offset = 12;
                                for (int j = 0; j < len; j++)
                                {
                                    // Each char is cast to byte, keeping only its low 8 bits.
                                    x[(int)tagOff[i] + j + Offset] = (byte)dmdd[j];
                                }

                                // This clears tagSize minus dmdd.Length minus 13 bytes after the
                                // text. For example, with a tag size of 40 and "ABC", bytes 15 to
                                // 38 are cleared and 3 goes in byte 39. If the count is zero or
                                // negative, nothing is cleared.
                                for (int j = 0; j < (int)tagSize[i] - (int)dmdd.Length - 13; j++)
                                {
                                    x[(int)tagOff[i] + len + Offset + j] = 0;
                                }
                                // Writes 3 in the byte right after the cleared run, the tag's last
                                // byte when len equals dmdd.Length.
                                x[(int)tagOff[i] + len + Offset + (int)tagSize[i] - (int)dmdd.Length - 13] = 03;
                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
            }
            return x;
        }
        /// <summary>
        /// Big-endian read: bytes 00 00 00 09 give 9. Returns 0 when bs is null or shorter than 132
        /// bytes, because the IndexOutOfRangeException is caught.
        /// </summary>
        public uint TagCount()
        {
            uint x = 0;
            try
            {
                if (this.bs != null)
                {
                    x = this.bs[128] * 16777216u + this.bs[129] * 65536u + this.bs[130] * 256u + this.bs[131];
                }
            }
            catch (Exception ex)
            {
            }
            return x;
        }
        
        /// <summary>
        /// Each signature byte is cast straight to a char. The array is allocated before the loop,
        /// so if the table runs past the end of bs, a partly filled array with null entries is
        /// returned.
        /// </summary>
        public string[] TagSignature()
        {
            string[] strarr = null;
            uint tagCount = 0;
            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && this.bs != null)
                {
                    int Indx = 132;
                    strarr = new string[tagCount];
                    for (int i = 0; i < (int)tagCount; i++)
                    {
                        strarr[i] = (char)this.bs[(Indx + 12 * i) + 0] + "" +
                            (char)this.bs[(Indx + 12 * i) + 1] + "" +
                            (char)this.bs[(Indx + 12 * i) + 2] + "" +
                            (char)this.bs[(Indx + 12 * i) + 3] + "";
                    }

                }
            }
            catch (Exception ex)
            {
            }
            return strarr;
        }


        /// <summary>
        /// Reads the offset field at 136 + 12*i as big-endian; it is measured from the start of bs.
        /// </summary>
        public uint[] TagOffset()
        {
            uint[] uiArr = null;
            uint tagCount = 0;
            try
            {
                tagCount = this.TagCount();
                if (tagCount != 0 && this.bs != null)
                {
                    int Indx = 136;
                    uiArr = new uint[tagCount];
                    for (int i = 0; i < (int)tagCount; i++)
                    {
                        uiArr[i] = this.bs[Indx + 12 * i] * 16777216u +
                             this.bs[Indx + 12 * i + 1] * 65536u +
                             this.bs[Indx + 12 * i + 2] * 256u +
                             this.bs[Indx + 12 * i + 3];
                    }

                }
            }
            catch (Exception ex)
            {
            }
            return uiArr;
        }
        
        /// <summary>
        /// Reads the size field at 140 + 12*i as big-endian; this is the tag's full byte length.
        /// </summary>
        public uint[] TagSize()
        {
            uint[] uiArr = null;
            uint tagCount = 0;
            try
            {
                tagCount = this.TagCount();
                if (tagCount != 0 && this.bs != null)
                {
                    int Indx = 140;
                    uiArr = new uint[tagCount];
                    for (int i = 0; i < (int)tagCount; i++)
                    {
                        uiArr[i] = this.bs[Indx + 12 * i] * 16777216u +
                             this.bs[Indx + 12 * i + 1] * 65536u +
                             this.bs[Indx + 12 * i + 2] * 256u +
                             this.bs[Indx + 12 * i + 3];
                    }

                }
            }
            catch (Exception ex)
            {
            }
            return uiArr;
        }
    }
}
