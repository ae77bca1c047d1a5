/*
 * Reads the ICC tag table in bs and returns the text stored in the "dmdd" tag. It uses the same
 * layout as ICCDataToBinary: a count at byte 128 and 12-byte entries from byte 132. Exceptions are
 * swallowed, so a failure gives an empty string or the text read up to that point.
 */
using System;

namespace DalreNo.AICC_Install.Helper
{
    public class ICCDataToString
    {
        public byte[] bs { get; set; }

        /// <summary>
        /// Returns 0 when bs is null or too short.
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
        
        public string[] TagSignature()
        {
            string[] strarr = null;
            uint tagCount = 0;
            try
            {
                tagCount = TagCount();
                if (tagCount!= 0 && this.bs != null)
                {
                    int Indx = 132;
                    strarr = new string[tagCount];
                    for (int i = 0; i < (int)tagCount; i++)
                    {
                        // Matching in dmdd is an exact, case-sensitive string comparison against
                        // these four characters.
                        strarr[i] = (char)this.bs[(Indx+ 12*i) + 0] + ""+
                            (char)this.bs[(Indx + 12*i) + 1] + ""+
                            (char)this.bs[(Indx + 12 * i) + 2] + "" +
                            (char)this.bs[(Indx + 12 * i) + 3] + "" ;
                    }

                }
            }
            catch (Exception ex)
            {
            }
            return strarr;
        }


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
                        uiArr[i] = this.bs[Indx + 12*i] * 16777216u +
                             this.bs[Indx + 12 * i + 1] * 65536u +
                             this.bs[Indx + 12 * i + 2] * 256u +
                             this.bs[Indx + 12 * i + 3] ;
                    }

                }
            }
            catch (Exception ex)
            {
            }
            return uiArr;
        }


        /// <summary>
        /// When several tags have the signature "dmdd", their texts are appended one after another.
        /// </summary>
        public string dmdd()
        {
            string strDmdd = "";
            uint tagCount = 0;
            try
            {
                tagCount = this.TagCount();
                if (tagCount != 0 && this.bs != null)
                {
                    string[] strArr = TagSignature();
                    if (strArr != null)
                    {
                        uint[] uiArr = TagOffset();
                        if (uiArr != null)
                        {
                            for (int i = 0; i < (int)tagCount; i++)
                            {
                                if (strArr[i] == "dmdd")
                                {
                                    int Offset = 12;
                                    int len = 0;
                                    // The length is a single byte, so at most 255 characters are
                                    // read. For example, an offset of 300 with byte 311 equal to 5
                                    // reads bytes 312 to 316.
                                    len = this.bs[(int)uiArr[i] + 11];
                                    for (int j = 0; j < len; j++)
                                    {
                                        strDmdd = strDmdd + (char)this.bs[(int)uiArr[i] + j + Offset];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return strDmdd;
        }
    }
}
