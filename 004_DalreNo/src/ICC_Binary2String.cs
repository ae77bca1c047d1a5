using System;

namespace DalreNo
{
    /// <summary>
    /// Reads the ICC tag table from raw profile bytes; every field is big-endian as ICC requires.
    /// </summary>
    public class ICC_Binary2String
    {
        public Byte[] bs { get; set; }
        
        public ICC_Binary2String(Byte[] RAW_Bytes)
        {
            bs = RAW_Bytes;
        }

        public UInt32 TagCount()
        {
            UInt32 TagCount = 0;

            try
            {
                if (bs != null)
                {
                    // The tag count is the 32-bit big-endian word right after the 128-byte header.
                    TagCount = (UInt32)((bs[128] << 24) + (bs[129] << 16) + (bs[130] << 8) + bs[131]);
                }
            }
            catch (Exception)
            {
                TagCount = 0;
            }
            return TagCount;

        }

        public UInt32[] TagOffset()
        {
            UInt32[] Offset = null;
            try
            {


                UInt32 tagcount = TagCount();
                if ((tagcount != 0) && (bs != null))
                {
                    Offset = new UInt32[tagcount];
                    // Tag entries start after the 4-byte count at 132, so beginning at 136 reads
                    // each entry's second field; each entry is 12 bytes of signature, offset and
                    // size.
                    int tagbegin = 136;
                    for (int i = 0; i < tagcount; i++)
                    {
                        // A count larger than the data raises an out-of-range exception, which is
                        // swallowed and returns null, as with a zero count.
                        Offset[i] = (UInt32)(
                        (bs[tagbegin + (i * 12) + 0] << 24) +
                        (bs[tagbegin + (i * 12) + 1] << 16) +
                        (bs[tagbegin + (i * 12) + 2] << 8) +
                        (bs[tagbegin + (i * 12) + 3])
                        );
                    }
                }
            }
            catch (Exception)
            {

            }

            return Offset;
        }
    }
}
