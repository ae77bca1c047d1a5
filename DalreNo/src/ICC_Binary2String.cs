/*
 * Reads the tag table of an ICC profile held as bytes. The tag count is a big-endian number at
 * byte 128, followed by 12-byte entries from byte 132, each holding a 4-character signature and a
 * big-endian offset. nCIEXYZ_XYZ combines the two lists to pull the XYZ values of the colorant,
 * white point and black point tags into a 5×3 array.
 */
using System;

namespace DalreNo
{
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
                    // Bytes 128–131 form the count most significant byte first, so 00 00 00 0A
                    // gives 10.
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
                // A zero count or no data returns null. If the count exceeds the entries actually
                // present, the index error is caught and the unread entries keep 0.
                if ((tagcount != 0) && (bs != null))
                {
                    Offset = new UInt32[tagcount];
                    // 136 is 132 plus the 4-byte signature, so entry i's offset sits at 136 +
                    // 12·i; entry 2's offset starts at 160.
                    int tagbegin = 136;
                    for (int i = 0; i < tagcount; i++)
                    {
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

        public String[] TagSignature()
        {
            String[] Signature = null;
            try
            {
                UInt32 tagcount = TagCount();
                if ((tagcount != 0) && (bs != null))
                {
                    Signature = new String[tagcount];
                    // Each 12-byte tag entry begins at 132 with its 4-character signature.
                    int tagbegin = 132;
                    for (int i = 0; i < tagcount; i++)
                    {
                        Signature[i] = String.Concat((char)bs[tagbegin + (i * 12)], (char)bs[tagbegin + (i * 12) + 1], (char)bs[tagbegin + (i * 12) + 2], (char)bs[tagbegin + (i * 12) + 3]);
                    }
                }
            }
            catch (Exception)
            {

            }

            return Signature;
        }

        /// <summary>
        /// XYZ rows of the red, green and blue colorants, the white point and the black point, read
        /// as signed 15.16 numbers 8 bytes into each tag. Rows whose tag is absent stay 0.
        /// </summary>
        public float[,] nCIEXYZ_XYZ()
        {
            float[,] XYZ = new float[5, 3];
            try
            {
                String[] Signature = TagSignature();
                UInt32[] Offset = TagOffset();
                if ((Signature != null) && (Offset != null))
                {
                    for (int i = 0; i < Signature.Length; i++)
                    {
                        // Tags other than the five listed give -1 and are skipped. A repeated
                        // signature overwrites its row with the later tag's values.
                        int row = Array.IndexOf(new String[] { "rXYZ", "gXYZ", "bXYZ", "wtpt", "bkpt" }, Signature[i]);
                        for (int j = 0; (row >= 0) && (j < 3); j++)
                        {
                            // The 8 bytes skip the tag's 4-byte type signature and 4 reserved
                            // bytes, and each component then steps 4 bytes; a tag at offset 0x150
                            // has X at 0x158, Y at 0x15C and Z at 0x160.
                            hex2float32 value = new hex2float32() { bs = bs, offset = (UInt32)(Offset[i] + 8 + (j * 4)) };
                            XYZ[row, j] = value.output();
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return XYZ;
        }
    }
}
