/*
 * Reads and patches ICC profile bytes held in a byte array, with small helpers for the color math
 * that produces the values to write. Each profile class reads the big-endian tag count at byte 128
 * and the 12-byte tag table entries after it (signature, offset, size). It then finds a tag by its
 * four-character signature and reads or overwrites fixed positions inside it. ICC_String2Binary
 * writes XYZ and single-gamma curve values, ICC_Binary2StringMHC2Gain decodes an MHC2 tag into
 * MHC2WGAIN through hex2float32 and hex2int32, and ICC_String2BinaryMHC2Gain writes three gains
 * back. The calculator classes read only properties set before their methods are called, and
 * parsing failures are caught and give 0, null or a partly written buffer.
 */
using System;

namespace DalreNo
{
    /// <summary>
    /// Patches XYZ and curve tags of bs in place; set bs, and XYZ and/or TRC, before calling cs().
    /// </summary>
    public class ICC_String2Binary //Only XYZ tag and TRC tag available.
    {
        public byte[] bs { get; set; }
        /// <summary>
        /// Rows follow the signature mapping in cs(): 0 rXYZ, 1 gXYZ, 2 bXYZ, 3 wtpt, 4 bkpt;
        /// columns are X, Y, Z, so it needs at least five rows and three columns whenever one of
        /// those tags is present.
        /// </summary>
        public float[,] XYZ { get; set; }
        /// <summary>
        /// Indexed by row minus 5 in cs(), so entry 0 is used for rTRC, 1 for gTRC and 2 for bTRC;
        /// each value is a gamma such as 2.2.
        /// </summary>
        public float[] TRC { get; set; }

        /// <summary>
        /// Walks the tag table and overwrites the value bytes of each recognized tag; it returns
        /// the same array as bs, or null when bs is null. Any exception, such as an index past the
        /// buffer end, ends the walk, and the buffer is returned with the writes made so far.
        /// </summary>
        public byte[] cs()
        {
            byte[] s2b = null;
            try
            {
                if (bs != null)
                {
                    // The writes below go straight into the input buffer.
                    s2b = bs;
                    for (int i = 0; i < TagCount(); i++)
                    {
                        // 8 marks a signature this method does not handle; it fails both the row <
                        // 5 test and the 5 to 7 test below, so that tag is left untouched.
                        Int32 row = 8;
                        if (TagSignature()[i] == "rXYZ")
                        { row = 0; }
                        if (TagSignature()[i] == "gXYZ")
                        { row = 1; }
                        if (TagSignature()[i] == "bXYZ")
                        { row = 2; }
                        if (TagSignature()[i] == "wtpt")
                        { row = 3; }
                        if (TagSignature()[i] == "bkpt")
                        { row = 4; }
                        if (TagSignature()[i] == "rTRC")
                        { row = 5; }
                        if (TagSignature()[i] == "gTRC")
                        { row = 6; }
                        if (TagSignature()[i] == "bTRC")
                        { row = 7; }
                        // XYZType data starts 8 bytes into the tag, after the type signature and 4
                        // reserved bytes, so component j occupies bytes offset+8+4j through
                        // offset+11+4j.
                        if (row < 5)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                if (XYZ != null)
                                {
                                    // A negative value is wrapped by adding 65536 so the two
                                    // integer bytes carry its two's-complement s15Fixed16 form;
                                    // -0.5 becomes 65535.5 and is written as FF FF 80 00. The
                                    // wrapped value is stored back into the XYZ array.
                                    if (XYZ[row, j] < 0)
                                    {
                                        XYZ[row, j] += 0x10000;
                                    }
                                    // The four bytes are the integer high byte, the integer low
                                    // byte, then two fraction bytes, each taken modulo 256 so the
                                    // byte cast stays in range. For example, 0.9642 gives 00 00 F6
                                    // D5, because 0.9642 × 256 ≈ 246.8 and the byte cast truncates
                                    // the fractional part.
                                    s2b[TagOffset()[i] + j * 4 + 8] = (byte)(XYZ[row, j] / 0x100);
                                    s2b[TagOffset()[i] + j * 4 + 9] = (byte)(XYZ[row, j] % 256);
                                    s2b[TagOffset()[i] + j * 4 + 10] = (byte)((XYZ[row, j] * 256) % 0x100);
                                    s2b[TagOffset()[i] + j * 4 + 11] = (byte)((XYZ[row, j] * 0x10000) % 0x100);
                                }
                            }
                        }
                        // curveType data holds a 4-byte entry count at offset+8; only its lowest
                        // byte at offset+11 is tested, and a count of 1 means bytes offset+12 and
                        // offset+13 hold one gamma as u8Fixed8.
                        if (row >= 5 && row < 8)
                        {
                            if (s2b[TagOffset()[i] + 11] == 1 && TRC != null)
                            {
                                // Integer part first, then the fraction in 1/256 steps: a TRC of
                                // 2.2 gives 02 33, since 2.2 × 256 = 563.2 and 563.2 mod 256
                                // truncates to 51.
                                s2b[TagOffset()[i] + 12] = (byte)(TRC[row - 5]);
                                s2b[TagOffset()[i] + 13] = (byte)((TRC[row - 5] * 0x100) % 0x100);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { }

            return s2b;
        }

        /// <summary>
        /// Reads the big-endian 32-bit tag count that follows the 128-byte ICC header. A null bs
        /// gives 0, and so does a buffer shorter than 132 bytes, because the index exception is
        /// caught.
        /// </summary>
        public UInt32 TagCount()
        {
            UInt32 tagCount = 0;
            try
            {
                if (bs != null)
                {
                    tagCount = bs[128] * 0x1000000u + bs[129] * 0x10000u + bs[130] * 0x100u + bs[131];
                }
            }
            catch (Exception e)
            {
                tagCount = 0;
            }
            return tagCount;
        }


        /// <summary>
        /// Builds each signature from the first 4 bytes of a 12-byte tag table entry starting at
        /// byte 132, one char per byte. Returns null for a zero count or null bs; if the table runs
        /// past the buffer end, the array comes back with null entries from that point on.
        /// </summary>
        public string[] TagSignature()
        {
            string[] signatures = null;
            Int32 signatureStart = 132;
            UInt32 tagCount = 0;
            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && bs != null)
                {
                    signatures = new string[tagCount];
                    for (Int32 i = 0; i < (Int32)TagCount(); i++)
                    {
                        signatures[i] = ((char)bs[signatureStart + i * 12]).ToString() + ((char)bs[signatureStart + i * 12 + 1]).ToString() + ((char)bs[signatureStart + i * 12 + 2]).ToString() + ((char)bs[signatureStart + i * 12 + 3]).ToString();
                    }
                }
            }
            catch (Exception e) { }
            return signatures;
        }

        /// <summary>
        /// Same walk as TagSignature, reading bytes 4 to 7 of each entry as a big-endian offset
        /// counted from the start of the profile.
        /// </summary>
        public UInt32[] TagOffset()
        {
            UInt32[] offsets = null;
            Int32 offsetStart = 136;
            UInt32 tagCount = 0;
            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && bs != null)
                {
                    offsets = new UInt32[tagCount];

                    for (Int32 i = 0; i < (Int32)TagCount(); i++)
                    {
                        offsets[i] = bs[offsetStart + i * 12] * 0x1000000u + bs[offsetStart + i * 12 + 1] * 0x10000u + bs[offsetStart + i * 12 + 2] * 0x100u + bs[offsetStart + i * 12 + 3];
                    }
                }
            }
            catch (Exception e) { }
            return offsets;
        }

        /// <summary>
        /// Reads bytes 8 to 11 of each entry as the big-endian tag size in bytes.
        /// </summary>
        public UInt32[] TagSize()
        {
            UInt32[] sizes = null;
            Int32 sizeStart = 140;
            UInt32 tagCount = 0;

            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && bs != null)
                {
                    sizes = new UInt32[tagCount];
                    for (Int32 i = 0; i < TagCount(); i++)
                    {
                        sizes[i] = bs[sizeStart + i * 12] * 0x1000000u + bs[sizeStart + i * 12 + 1] * 0x10000u + bs[sizeStart + i * 12 + 2] * 0x100u + bs[sizeStart + i * 12 + 3];
                    }
                }
            }
            catch (Exception e) { }

            return sizes;
        }
    }
    /// <summary>
    /// Decodes a big-endian s15Fixed16 value at bs[offset]. For example, 00 01 80 00 gives 1.5, and
    /// FF FF 80 00 gives -0.5 after the wrap below. It returns 0 on null or out-of-range input.
    /// </summary>
    public class hex2float32
    {
        /// <summary>
        /// Byte index of the first of the four bytes; set it before each output() call, since
        /// Mhc2tag reuses one instance for several fields.
        /// </summary>
        public UInt32 offset { get; set; }
        public byte[] bs { get; set; }

        public float output()
        {

            float value = 0;
            try
            {
                if (bs != null)
                {
                    // The first two bytes are read as an unsigned 0 to 65535 integer part, which
                    // is why the sign has to be restored by the wrap below.
                    value = (float)((bs[offset] << 8) + bs[offset + 1] + ((float)bs[offset + 2] / 256) + (float)((float)bs[offset + 3] / 0x10000));
                    if (value >= 32768)
                    {
                        value -= 65536;
                    }
                }
            }
            catch (Exception e) { }

            return value;
        }
    }
    /// <summary>
    /// Reads a big-endian 32-bit integer at bs[offset]. It returns 0 on null or out-of-range input.
    /// </summary>
    public class hex2int32
    {
        public UInt32 offset { get; set; }
        public byte[] bs { get; set; }

        public Int32 output()
        {
            Int32 value = 0;
            try
            {
                if (bs != null)
                {
                    // A top byte of 0x80 or more shifts into the sign bit and the result is
                    // negative; 00 00 00 24 gives 36. Mhc2tag casts the result to UInt32 to use it
                    // as an offset.
                    value = (bs[offset] << 24) + (bs[offset + 1] << 16) + (bs[offset + 2] << 8) + bs[offset + 3];
                }
            }
            catch (Exception e) { }

            return value;
        }
    }
    /// <summary>
    /// Plain holder for luminance limits and a matrix; MHC2WGAIN has the same fields plus Gain.
    /// </summary>
    public class MHC2
    {
        public float MinLuminance { get; set; }
        public float MaxLuminance { get; set; }
        public float[,] CSmatrix { get; set; }

    }
    /// <summary>
    /// Converts XYZ to RGB through the 3×3 matrix XR11 to XR33 (row, column) and gamma-encodes each
    /// channel to a 0 to 255 level; every property must be set before the methods are called.
    /// </summary>
    public class XYZ_RGB
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double XR11 { get; set; }
        public double XR12 { get; set; }
        public double XR13 { get; set; }
        public double XR21 { get; set; }
        public double XR22 { get; set; }
        public double XR23 { get; set; }
        public double XR31 { get; set; }
        public double XR32 { get; set; }
        public double XR33 { get; set; }
        public double gamma { get; set; }
        /// <summary>
        /// Matrix row 1 dotted with (X, Y, Z); CG and CB use rows 2 and 3.
        /// </summary>
        public double CR()
        {
            return XR11 * X + XR12 * Y + XR13 * Z;
        }
        public double CG()
        {
            return XR21 * X + XR22 * Y + XR23 * Z;
        }
        public double CB()
        {
            return XR31 * X + XR32 * Y + XR33 * Z;
        }
        /// <summary>
        /// Raises the linear value to 1/gamma, scales it to 255 and clamps it to 0 to 255; a
        /// negative linear value makes Math.Pow return NaN, which the second test turns into 0. For
        /// example, CR() = 0.5 with gamma 2.2 gives 0.5^0.4545 ≈ 0.730, so about 186.1.
        /// </summary>
        public double IGR()
        {
            double value = Math.Pow(CR(), 1 / gamma) * 255;
            if (value > 255)
            { value = 255; }
            if (value < 0 || double.IsNaN(value))
            { value = 0; }
            return value;
        }
        public double IGG()
        {
            double value = Math.Pow(CG(), 1 / gamma) * 255;
            if (value > 255)
            { value = 255; }
            if (value < 0 || double.IsNaN(value))
            { value = 0; }
            return value;
        }
        public double IGB()
        {
            double value = Math.Pow(CB(), 1 / gamma) * 254 + 1;
            if (value > 255)
            { value = 255; }
            if (value < 0 || double.IsNaN(value))
            { value = 0; }
            return value;
        }
    }
    /// <summary>
    /// Converts chromaticity (x, y) plus luminance Y to XYZ. For D65, x = 0.3127, y = 0.3290 and Y
    /// = 1 give X ≈ 0.9505 and Z ≈ 1.0891; because the math is in double, y = 0 yields infinity or
    /// NaN, not an exception.
    /// </summary>
    public class xy_XYZ
    {
        public double x { get; set; }
        public double y { get; set; }
        public double Y { get; set; }
        public double X()
        {
            return (Y / y) * x;
        }
        public double Z()
        {
            return (Y / y) * (1 - x - y);
        }
    }
    /// <summary>
    /// Turns the channel values CR, CG and CB into gains relative to the largest one, gamma-encoded
    /// and also given in 1/256 steps.
    /// </summary>
    public class VCGT
    {
        public float CR { get; set; }
        public float CG { get; set; }
        public float CB { get; set; }
        public float gamma { get; set; }
        /// <summary>
        /// Largest of the three channels; each gain divides by it, so the strongest channel's ratio
        /// is 1. If all three are 0, the ratios are NaN.
        /// </summary>
        public double CRGB_max()
        {
            double crgb_max = Math.Max(CR, CG);
            crgb_max = Math.Max(CB, crgb_max);
            return crgb_max;
        }
        public float R_gain()
        {
            // Example: CR = 0.8, maximum 1.0 and gamma 2.2 give 0.8^0.4545 ≈ 0.9035, so 0.9036.
            return (float)(Math.Pow((float)(CR / CRGB_max()), 1 / gamma) + 0.0001); //add +0.0001 bcoz some AICC gains were found same before and after optimization because of precision loss.
        }
        public float G_gain()
        {
            return (float)(Math.Pow((float)(CG / CRGB_max()), 1 / gamma) + 0.0001); //add +0.0001 bcoz some AICC gains were found same before and after optimization because of precision loss.
        }
        public float B_gain()
        {
            return (float)(Math.Pow((float)(CB / CRGB_max()), 1 / gamma) + 0.0001); //add +0.0001 bcoz some AICC gains were found same before and after optimization because of precision loss.
        }
        /// <summary>
        /// Truncates gain × 256 to an integer: the strongest channel gives 1.0001 × 256 ≈ 256.03,
        /// so 256, and the 0.9036 example gives 231.
        /// </summary>
        public Int32 R_gain_hex()
        {
            return (Int32)(R_gain() * 0x100);
        }
        public Int32 G_gain_hex()
        {
            return (Int32)(G_gain() * 0x100);
        }
        public Int32 B_gain_hex()
        {
            return (Int32)(B_gain() * 0x100);
        }
    }
    /// <summary>
    /// Reads the tag table of an ICC byte array, dumps tags as hex text and decodes the MHC2 tag
    /// into luminance, matrix and gain values.
    /// </summary>
    public class ICC_Binary2StringMHC2Gain
    {
        public byte[] bs { get; set; }

        /// <summary>
        /// Same header read as in ICC_String2Binary: the big-endian count at bytes 128 to 131, or 0
        /// when bs is null or too short.
        /// </summary>
        public UInt32 TagCount()
        {
            UInt32 tagCount = 0;
            try
            {
                if (bs != null)
                {
                    tagCount = bs[128] * 0x1000000u + bs[129] * 0x10000u + bs[130] * 0x100u + bs[131];
                }
            }
            catch (Exception e)
            {
                tagCount = 0;
            }
            return tagCount;
        }
        public string[] TagSignature()
        {
            string[] signatures = null;
            Int32 signatureStart = 132;
            try
            {
                if (TagCount() != 0)
                {
                    signatures = new string[(Int32)TagCount()];
                    for (Int32 i = 0; i < (Int32)TagCount(); i++)
                    {
                        if (bs != null)
                        {
                            signatures[i] = ((char)bs[signatureStart + i * 12]).ToString() + ((char)bs[signatureStart + i * 12 + 1]).ToString() + ((char)bs[signatureStart + i * 12 + 2]).ToString() + ((char)bs[signatureStart + i * 12 + 3]).ToString();
                        }
                    }
                }
            }
            catch (Exception e) { }
            return signatures;
        }
        public UInt32[] TagOffset()
        {
            UInt32[] offsets = null;
            Int32 offsetStart = 136;
            UInt32 tagCount = 0;
            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && bs != null)
                {
                    offsets = new UInt32[tagCount];

                    for (Int32 i = 0; i < (Int32)TagCount(); i++)
                    {
                        offsets[i] = bs[offsetStart + i * 12] * 0x1000000u + bs[offsetStart + i * 12 + 1] * 0x10000u + bs[offsetStart + i * 12 + 2] * 0x100u + bs[offsetStart + i * 12 + 3];
                    }
                }
            }
            catch (Exception e) { }
            return offsets;
        }
        public UInt32[] TagSize()
        {
            UInt32[] sizes = null;
            Int32 sizeStart = 140;
            UInt32 tagCount = 0;

            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && bs != null)
                {
                    sizes = new UInt32[tagCount];
                    for (Int32 i = 0; i < TagCount(); i++)
                    {
                        sizes[i] = bs[sizeStart + i * 12] * 0x1000000u + bs[sizeStart + i * 12 + 1] * 0x10000u + bs[sizeStart + i * 12 + 2] * 0x100u + bs[sizeStart + i * 12 + 3];
                    }
                }
            }
            catch (Exception e) { }

            return sizes;
        }
        /// <summary>
        /// Returns each tag's bytes as uppercase hex with two digits per byte, so bytes 0x12 0xAB
        /// give "12AB". A tag of size 0 leaves its entry null, and a tag that runs past the buffer
        /// end stops the whole loop through the caught exception.
        /// </summary>
        public string[] TagStr()
        {
            string[] tagHex = null;
            UInt32 tagCount = 0;
            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && bs != null)
                {
                    tagHex = new string[tagCount];
                    for (Int32 i = 0; i < tagCount; i++)
                    {
                        for (Int32 j = 0; j < TagSize()[i]; j++)
                        {
                            tagHex[i] += bs[TagOffset()[i] + j].ToString("X2");
                        }
                    }
                }
            }
            catch (Exception e) { }
            return tagHex;
        }
        /// <summary>
        /// Decodes every tag signed MHC2 into one MHC2WGAIN, so with several such tags the last one
        /// wins; with none, the luminances stay 0 and CSmatrix and Gain stay null. All positions
        /// inside the tag are counted from the tag's own offset.
        /// </summary>
        public MHC2WGAIN Mhc2tag()
        {
            MHC2WGAIN mhc2tags = new MHC2WGAIN();

            hex2float32 hex2f32 = new hex2float32();
            hex2int32 hex2i32 = new hex2int32();

            hex2f32.bs = bs;
            hex2i32.bs = bs;

            for (Int32 i = 0; i < TagCount(); i++)
            {
                if (TagSignature()[i] == "MHC2")
                {

                    // Tag bytes 12 to 15 and 16 to 19 hold the minimum and maximum luminance as
                    // s15Fixed16.
                    hex2f32.offset = (TagOffset()[i] + 12);
                    mhc2tags.MinLuminance = hex2f32.output();

                    hex2f32.offset = (TagOffset()[i] + 16);
                    mhc2tags.MaxLuminance = hex2f32.output();

                    float[,] cs = new float[4, 3];
                    for (Int32 ii = 0; ii < 4; ii++)
                    {
                        for (Int32 jj = 0; jj < 3; jj++)
                        {
                            // The big-endian value at tag byte 20 is the offset, from the tag
                            // start, of a 3×4 s15Fixed16 matrix stored row by row.
                            hex2i32.offset = (TagOffset()[i] + 20);
                            UInt32 dOffset = (UInt32)hex2i32.output();
                            // Element (row jj, column ii) sits (jj × 4 + ii) × 4 bytes into the
                            // matrix, so cs is filled transposed: cs[ii, jj] holds row jj, column
                            // ii, and cs[3, 0] reads the value 12 bytes in.
                            hex2f32.offset = (UInt32)(TagOffset()[i] + dOffset + (jj * 4 + ii) * 4);
                            cs[ii, jj] = hex2f32.output();
                        }
                    }
                    mhc2tags.CSmatrix = cs;

                    double[] mhc2Gain = new double[3];
                    for (Int32 k = 0; k < 3; k++)
                    {
                        // Tag bytes 24, 28 and 32 hold the offsets of three per-channel blocks,
                        // and each gain is read 12 bytes into its block.
                        hex2i32.offset = (UInt32)(TagOffset()[i] + 24 + k * 4);
                        UInt32 GainOffset = (UInt32)hex2i32.output();
                        hex2f32.offset = TagOffset()[i] + GainOffset + 12;
                        mhc2Gain[k] = hex2f32.output();
                    }
                    mhc2tags.Gain = mhc2Gain;
                }
            }
            return mhc2tags;
        }
    }
    /// <summary>
    /// Writes three gains into the MHC2 tags of bs in place, at the same positions Mhc2tag reads
    /// them from; set bs and Gain first.
    /// </summary>
    public class ICC_String2BinaryMHC2Gain
    {
        public byte[] bs { get; set; }
        /// <summary>
        /// Indexed 0 to 2 in the order of the offsets at tag bytes 24, 28 and 32; with fewer than
        /// three entries, the index exception stops the writes.
        /// </summary>
        public double[] Gain { get; set; }
        /// <summary>
        /// Returns bs itself, or null when bs or Gain is null; a caught exception leaves the writes
        /// made so far in place.
        /// </summary>
        public byte[] cs()
        {
            byte[] s2b = null;
            try
            {
                if (bs != null && Gain != null)
                {
                    s2b = bs;
                    for (Int32 i = 0; i < TagCount(); i++)
                    {
                        if (TagSignature()[i] == "MHC2")
                        {
                            for (Int32 j = 0; j < 3; j++)
                            {
                                // Big-endian offset of channel j's block, counted from the tag
                                // start.
                                Int32 MHC2gain = s2b[TagOffset()[i] + 24 + j * 4] * 0x1000000 + s2b[TagOffset()[i] + 25 + j * 4] * 0x10000 + s2b[TagOffset()[i] + 26 + j * 4] * 0x100 + s2b[TagOffset()[i] + 27 + j * 4];
                                Int32 cs = (Int32)TagOffset()[i] + MHC2gain;
                                // Same s15Fixed16 byte split as the XYZ writes, but without a
                                // negative wrap; a gain of 0.5 is written as 00 00 80 00.
                                s2b[cs + 12] = (byte)((Gain[j]) / 0x100);
                                s2b[cs + 13] = (byte)((Gain[j]) % 0x100);
                                s2b[cs + 14] = (byte)(((Gain[j]) * 0x100) % 0x100);
                                s2b[cs + 15] = (byte)(((Gain[j]) * 0x10000) % 0x100);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { }

            return s2b;
        }
        public UInt32 TagCount()
        {
            UInt32 tagCount = 0;
            try
            {
                if (bs != null)
                {
                    tagCount = bs[128] * 0x1000000u + bs[129] * 0x10000u + bs[130] * 0x100u + bs[131];
                }
            }
            catch (Exception e) { }
            return tagCount;
        }
        public string[] TagSignature()
        {
            string[] signatures = null;
            Int32 signatureStart = 132;
            try
            {
                if (TagCount() != 0 && bs != null)
                {
                    signatures = new string[(Int32)TagCount()];
                    for (Int32 i = 0; i < (Int32)TagCount(); i++)
                    {
                        signatures[i] = ((char)bs[signatureStart + i * 12]).ToString() + ((char)bs[signatureStart + i * 12 + 1]).ToString() + ((char)bs[signatureStart + i * 12 + 2]).ToString() + ((char)bs[signatureStart + i * 12 + 3]).ToString();
                    }
                }
            }
            catch (Exception e) { }
            return signatures;
        }
        public UInt32[] TagOffset()
        {
            UInt32[] offsets = null;
            Int32 offsetStart = 136;
            UInt32 tagCount = 0;
            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && bs != null)
                {
                    offsets = new UInt32[tagCount];
                    for (Int32 i = 0; i < tagCount; i++)
                    {
                        offsets[i] = bs[offsetStart + i * 12] * 0x1000000u + bs[offsetStart + i * 12 + 1] * 0x10000u + bs[offsetStart + i * 12 + 2] * 0x100u + bs[offsetStart + i * 12 + 3];
                    }
                }
            }
            catch (Exception e) { }
            return offsets;
        }
        public UInt32[] TagSize()
        {
            UInt32[] sizes = null;
            Int32 sizeStart = 140;
            UInt32 tagCount = 0;
            try
            {
                tagCount = TagCount();
                if (tagCount != 0 && bs != null)
                {
                    sizes = new UInt32[tagCount];
                    for (Int32 i = 0; i < tagCount; i++)
                    {
                        sizes[i] = bs[sizeStart + i * 12] * 0x1000000u + bs[sizeStart + i * 12 + 1] * 0x10000u + bs[sizeStart + i * 12 + 2] * 0x100u + bs[sizeStart + i * 12 + 3];
                    }
                }
            }
            catch (Exception e) { }
            return sizes;
        }
    }
    /// <summary>
    /// Result of Mhc2tag: CSmatrix is 4×3 and Gain holds three values.
    /// </summary>
    public class MHC2WGAIN
    {
        public float MinLuminance { get; set; }
        public float MaxLuminance { get; set; }
        public float[,] CSmatrix { get; set; }
        public Double[] Gain { get; set; }
    }
    /// <summary>
    /// Converts XYZ to RGB with the XR matrix and encodes each channel with the SMPTE ST 2084 (PQ)
    /// inverse EOTF, scaled to about 0 to 1019.
    /// </summary>
    public class XYZ_RGB_EOTF2084
    {
        public const double m1 = 2610.0 / 4096.0 / 4.0;        //0.1593017578125
        public const double m2 = 2523.0 / 4096.0 * 128.0;      //78.84375
        public const double c1 = 0.835938;
        public const double c2 = 2413.0 / 4096.0 * 32.0;       //18.8515625
        public const double c3 = 2392.0 / 4096.0 * 32.0;       //18.6875
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double XR11 { get; set; }
        public double XR12 { get; set; }
        public double XR13 { get; set; }
        public double XR21 { get; set; }
        public double XR22 { get; set; }
        public double XR23 { get; set; }
        public double XR31 { get; set; }
        public double XR32 { get; set; }
        public double XR33 { get; set; }

        public double CR()
        {
            return XR11 * X + XR12 * Y + XR13 * Z;
        }
        public double CG()
        {
            return XR21 * X + XR22 * Y + XR23 * Z;
        }
        public double CB()
        {
            return XR31 * X + XR32 * Y + XR33 * Z;
        }
        /// <summary>
        /// Computes ((c1 + c2·L^m1) / (1 + c3·L^m1))^m2 × 1019 for L = CR(). L = 1 gives a ratio of
        /// about 19.6875 / 19.6875 = 1, so about 1019, while L = 0 leaves c1^m2 ≈ 7e-7, so about 0.
        /// No clamping is applied, and a negative L makes Math.Pow return NaN.
        /// </summary>
        public double IGR()
        {
            double value = Math.Pow(CR(), m1);
            value = (c1 + (c2 * value)) / (1 + c3 * value);
            value = Math.Pow(value, m2);
            value *= 1019;
            return value;
        }
        public double IGG()
        {
            double value = Math.Pow(CG(), m1);
            value = (c1 + (c2 * value)) / (1 + c3 * value);
            value = Math.Pow(value, m2);
            value *= 1019;
            return value;
        }
        public double IGB()
        {
            double value = Math.Pow(CB(), m1);
            value = (c1 + (c2 * value)) / (1 + c3 * value);
            value = Math.Pow(value, m2);
            value *= 1019;
            return value;
        }
    }
    /// <summary>
    /// Gains as plain ratios to the largest channel, with no gamma, plus an integer form in 1/65536
    /// steps.
    /// </summary>
    public class MHC2GAIN
    {
        public Double CR { get; set; }
        public Double CG { get; set; }
        public Double CB { get; set; }
        public Double CRGB_max()
        {
            Double crgb_max = Math.Max(CR, CG);
            crgb_max = Math.Max(CB, crgb_max);
            return crgb_max;
        }
        public Double R_gain()
        {
            return CR / CRGB_max();
        }
        public Double G_gain()
        {
            return CG / CRGB_max();
        }
        public Double B_gain()
        {
            return CB / CRGB_max();
        }
        public Int32 R_gain_hex()
        {
            // Scaled by 65536: the strongest channel gives 65536 and a ratio of 0.5 gives 32768.
            return (Int32)(R_gain() * 0x10000);
        }
        public Int32 G_gain_hex()
        {
            return (Int32)(G_gain() * 0x10000);
        }
        public Int32 B_gain_hex()
        {
            return (Int32)(B_gain() * 0x10000);
        }
    }
}
