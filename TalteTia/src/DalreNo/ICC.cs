/*
 * Works with display colour data in three parts. RGB_xyY gamma-decodes an 8-bit RGB triple,
 * multiplies it by a 3×3 matrix to get CIE XYZ, and reduces that to 1931 xy chromaticity.
 * Color_space_info derives an RGB-to-XYZ matrix (RX11–RX33) and its inverse (XR11–XR33) from the
 * xy of three primaries and a white point, in the same layout as RGB_xyY's RX properties.
 * ICC_Binary2String reads an ICC profile byte array: big-endian header fields, the tag table at
 * byte 128, and the payloads of several tag types found by signature. Nothing is cached, so every
 * getter re-reads bs or recomputes from the current properties on each call.
 */
using System;
using System.Linq;

namespace DalreNo
{
    /// <summary>
    /// Convert an RGB value into CIE XYZ and 1931 xy chromaticity
    /// </summary>
    public class RGB_xyY
    {
        /// <summary>
        /// Channel values on a 0–255 scale; R, G and B divide them by 255 before applying gamma.
        /// </summary>
        public float iR { get; set; }
        public float iG { get; set; }
        public float iB { get; set; }

        /// <summary>
        /// Row-major RGB-to-XYZ matrix: row 1 builds X, row 2 builds Y and row 3 builds Z from the
        /// linear channels.
        /// </summary>
        public float RX11 { get; set; }
        public float RX12 { get; set; }
        public float RX13 { get; set; }
        public float RX21 { get; set; }
        public float RX22 { get; set; }
        public float RX23 { get; set; }
        public float RX31 { get; set; }
        public float RX32 { get; set; }
        public float RX33 { get; set; }

        /// <summary>
        /// Exponent that turns an encoded channel fraction into a linear one.
        /// </summary>
        public float gamma { get; set; }

        public float R()
        {
            // iR is a float, so the division is not integer division. With iR = 128 and gamma =
            // 2.2, (128/255)^2.2 ≈ 0.2195.
            return (float)Math.Pow(this.iR / 255, this.gamma);
        }

        public float G()
        {
            return (float)Math.Pow(this.iG / 255, this.gamma);
        }

        public float B()
        {
            return (float)Math.Pow(this.iB / 255, this.gamma);
        }

        public float X()
        {
            // X, Y and Z each re-evaluate R, G and B, so a change to any input property shows up
            // on the next call.
            return this.RX11 * this.R() + this.RX12 * this.G() + this.RX13 * this.B();
        }
        public float Y()
        {
            return this.RX21 * this.R() + this.RX22 * this.G() + this.RX23 * this.B();
        }
        public float Z()
        {
            return this.RX31 * this.R() + this.RX32 * this.G() + this.RX33 * this.B();
        }
        /// <summary>
        /// 1931 x value
        /// </summary>
        /// <returns>
        /// float
        /// </returns>
        public float sx()
        {
            // X, Y and Z are each computed twice here. For black (all channels 0 and gamma above
            // 0) every term is 0, 0/0 is NaN, and the check below turns it into 0.
            float output = this.X() / (this.X() + this.Y() + this.Z());
            if (float.IsNaN(output))
            {
                output = 0.00f;
            };
            return output;
        }
        /// <summary>
        /// 1931 y value
        /// </summary>
        /// <returns>
        /// float
        /// </returns>
        public float sy()
        {
            // Same as sx with Y as the numerator; the x and y of one colour share the denominator
            // X+Y+Z.
            float output = this.Y() / (this.X() + this.Y() + this.Z());
            if (float.IsNaN(output))
            {
                output = 0.00f;
            };
            return output;
        }
    }
    /// <summary>
    /// Calculate the parameter from color space info of EDID/ICC
    /// </summary>
    public class Color_space_info
    {
        /// <summary>
        /// Chromaticity inputs as CIE 1931 x and y: W is the white point, and R, G and B are the
        /// primaries.
        /// </summary>
        public float Wx { get; set; }
        public float Wy { get; set; }
        public float Rx { get; set; }
        public float Ry { get; set; }
        public float Gx { get; set; }
        public float Gy { get; set; }
        public float Bx { get; set; }
        public float By { get; set; }
        public float gamma { get; set; }

        private float Wz()
        {
            // z completes each chromaticity so that x + y + z = 1; for a white point at x 0.3127,
            // y 0.329, z is 0.3583.
            return 1 - Wx - Wy;
        }
        private float Rz()
        {
            return 1 - Rx - Ry;
        }
        private float Gz()
        {
            return 1 - Gx - Gy;
        }
        private float Bz()
        {
            return 1 - Bx - By;
        }
        private float detA()
        {
            // Determinant of the matrix whose columns are the x, y, z of red, green and blue. It
            // is 0 when the three primaries lie on one line, and the float divisions below then
            // yield infinities or NaN instead of throwing.
            return Rx * Gy * Bz() + Gx * By * Rz() + Bx * Ry * Gz() - Bx * Rz() * Gy - Gx * Bz() * Ry - Rx * Gz() * By;
        }

        private float M11()
        {
            // M11 to M33 form the inverse of that primaries matrix, as cofactors over the
            // determinant; each one recomputes detA.
            return (Gy * Bz() - By * Gz()) / this.detA();
        }
        private float M12()
        {
            return (Gz() * Bx - Bz() * Gx) / this.detA();
        }
        private float M13()
        {
            return (Gx * By - Bx * Gy) / this.detA();
        }
        private float M21()
        {
            return (By * Rz() - Ry * Bz()) / this.detA();
        }
        private float M22()
        {
            return (Bz() * Rx - Rz() * Bx) / this.detA();
        }
        private float M23()
        {
            return (Bx * Ry - Rx * By) / this.detA();
        }
        private float M31()
        {
            return (Ry * Gz() - Gy * Rz()) / this.detA();
        }
        private float M32()
        {
            return (Rz() * Gx - Gz() * Rx) / this.detA();
        }
        private float M33()
        {
            return (Rx * Gy - Gx * Ry) / this.detA();
        }
        private float N1()
        {
            // N is the white point's XYZ scaled so that its Y is 1. With x 0.3127 and y 0.329, N
            // is about (0.9505, 1, 1.0891).
            return Wx / Wy;
        }
        private float N2()
        {
            return 1;
        }
        private float N3()
        {
            return Wz() / Wy;
        }
        private float TR()
        {
            // T = M·N gives the strength of each primary such that red, green and blue at full
            // strength sum to the white point N.
            return M11() * N1() + M12() * N2() + M13() * N3();
        }
        private float TG()
        {
            return M21() * N1() + M22() * N2() + M23() * N3();
        }
        private float TB()
        {
            return M31() * N1() + M32() * N2() + M33() * N3();
        }

        public float RX11()
        {
            // RX is the primaries matrix with its columns scaled by TR, TG and TB. So
            // RX11+RX12+RX13 equals Wx/Wy and RX21+RX22+RX23 equals 1 up to rounding, which makes
            // a quick check of the results. Every call walks the whole chain down to detA again.
            return Rx * TR();
        }
        public float RX12()
        {
            return Gx * TG();
        }
        public float RX13()
        {
            return Bx * TB();
        }
        public float RX21()
        {
            return Ry * TR();
        }
        public float RX22()
        {
            return Gy * TG();
        }
        public float RX23()
        {
            return By * TB();
        }
        public float RX31()
        {
            return Rz() * TR();
        }
        public float RX32()
        {
            return Gz() * TG();
        }
        public float RX33()
        {
            return Bz() * TB();
        }
        private double detRX()
        {
            // Determinant of RX, computed in float arithmetic and only widened to double on
            // return.
            return RX11() * RX22() * RX33() + RX12() * RX23() * RX31() + RX13() * RX21() * RX32() - RX11() * RX32() * RX23() - RX12() * RX33() * RX21() - RX13() * RX31() * RX22();
        }

        public double XR11()
        {
            // XR11 to XR33 invert RX by the same cofactor rule, giving the XYZ-to-RGB matrix; a
            // zero detRX gives infinities or NaN rather than an exception.
            return (RX22() * RX33() - RX23() * RX32()) / this.detRX();
        }
        public double XR12()
        {
            return (RX13() * RX32() - RX12() * RX33()) / this.detRX();
        }
        public double XR13()
        {
            return (RX12() * RX23() - RX13() * RX22()) / this.detRX();
        }
        public double XR21()
        {
            return (RX23() * RX31() - RX21() * RX33()) / this.detRX();
        }
        public double XR22()
        {
            return (RX11() * RX33() - RX13() * RX31()) / this.detRX();
        }
        public double XR23()
        {
            return (RX13() * RX21() - RX23() * RX11()) / this.detRX();
        }
        public double XR31()
        {
            return (RX21() * RX32() - RX22() * RX31()) / this.detRX();
        }
        public double XR32()
        {
            return (RX12() * RX31() - RX32() * RX11()) / this.detRX();
        }
        public double XR33()
        {
            return (RX11() * RX22() - RX12() * RX21()) / this.detRX();
        }
    }
    /// <summary>
    /// Convert binary to string
    /// </summary>
    public class ICC_Binary2String
    {
        /// <summary>
        /// Whole profile bytes; every reader below indexes into it at fixed or table-derived
        /// offsets.
        /// </summary>
        public byte[] bs { get; set; }

        /// <summary>
        /// Length of the array itself, not the size declared in the header; compare with
        /// Profile_header_size.
        /// </summary>
        public uint Profile_size()
        {
            uint size = 0;
            if (bs != null)
            {
                size = (uint)bs.Length;
            }
            return size;
        }
        public uint Profile_header_size()
        {
            uint size = 0;
            try
            {
                if (bs != null)
                {
                    // Big-endian 32-bit read of bytes 0–3: 00 00 0C 48 gives 12·256 + 72 = 3144. A
                    // null bs returns 0, and an array shorter than 4 bytes throws inside the try,
                    // which also returns 0.
                    size = (uint)bs[0 + 0b00] * 0x1000000 + (uint)bs[0 + 0b01] * 0x10000 + (uint)bs[0 + 0b10] * 0x100 + (uint)bs[0 + 0b11];
                }
            }

            catch (Exception ex)
            {

            }
            return size;
        }


        public string CMM_type()
        {
            string cmm = String.Empty;
            try
            {
                if (bs != null)
                {
                    // Four header bytes are cast one by one to chars to form a four-character
                    // signature; the other string getters below read their own offsets the same
                    // way.
                    cmm = ((char)bs[4 + 0b00]).ToString() + ((char)bs[4 + 0b01]).ToString() + ((char)bs[4 + 0b10]).ToString() + ((char)bs[4 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {

            }
            return cmm;
        }
        public uint Profile_version()
        {
            uint ver = 0;
            try
            {
                if (bs != null)
                {
                    // Returned as the raw 32-bit big-endian value, not split into major and minor
                    // parts.
                    ver = (uint)bs[8 + 0b00] * 0x1000000 + (uint)bs[8 + 0b01] * 0x10000 + (uint)bs[8 + 0b10] * 0x100 + (uint)bs[8 + 0b11];
                }
            }
            catch (Exception ex)
            {
            }
            return ver;
        }

        public string Profile_Device_class()
        {
            string devclass = String.Empty;
            try
            {
                if (bs != null)
                {
                    devclass = ((char)bs[12 + 0b00]).ToString() + ((char)bs[12 + 0b01]).ToString() + ((char)bs[12 + 0b10]).ToString() + ((char)bs[12 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {

            }
            return devclass;
        }
        public string Data_colour_space()
        {
            string colorspace = String.Empty;
            try
            {
                if (bs != null)
                {
                    colorspace = ((char)bs[16 + 0b00]).ToString() + ((char)bs[16 + 0b01]).ToString() + ((char)bs[16 + 0b10]).ToString() + ((char)bs[16 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {

            }
            return colorspace;
        }
        public string PCS()
        {
            string pcs = String.Empty;
            try
            {
                if (bs != null)
                {
                    pcs = ((char)bs[20 + 0b00]).ToString() + ((char)bs[20 + 0b01]).ToString() + ((char)bs[20 + 0b10]).ToString() + ((char)bs[20 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {

            }
            return pcs;
        }
        public int Data_Time_YY()
        {
            int time = 0;
            try
            {
                if (bs != null)
                {
                    // Each date-time part is a 16-bit big-endian number in its own pair of bytes
                    // from offset 24; on failure the result stays 0.
                    time = bs[24 + 0b00] * 256 + bs[24 + 0b01];
                }
            }
            catch (Exception ex)
            {
                time = 0;
            }
            return time;
        }
        public int Data_Time_MM()
        {
            int time = 0;
            try
            {
                if (bs != null)
                {
                    time = bs[26 + 0b00] * 256 + bs[26 + 0b01];
                }
            }
            catch (Exception ex)
            {
                time = 0;
            }
            return time;
        }
        public int Data_Time_DD()
        {
            int time = 0;
            try
            {
                if (bs != null)
                {
                    time = bs[28 + 0b00] * 256 + bs[28 + 0b01];
                }
            }
            catch (Exception ex)
            {
                time = 0;
            }
            return time;
        }
        public int Data_Time_hh()
        {
            int time = 0;
            try
            {
                if (bs != null)
                {
                    time = bs[30 + 0b00] * 256 + bs[30 + 0b01];
                }
            }
            catch (Exception ex)
            {

            }
            return time;
        }
        public int Data_Time_mm()
        {
            int time = 0;
            try
            {
                if (bs != null)
                {
                    time = bs[32 + 0b00] * 256 + bs[32 + 0b01];
                }
            }
            catch (Exception ex)
            {
                time = 0;
            }
            return time;
        }
        public int Data_Time_ss()
        {
            int time = 0;
            try
            {
                if (bs != null)
                {
                    time = bs[34 + 0b00] * 256 + bs[34 + 0b01];
                }
            }
            catch (Exception ex)
            {

            }
            return time;
        }
        public string Profile_file_signature()
        {
            string signature = String.Empty;
            try
            {
                if (bs != null)
                {
                    signature = ((char)bs[36 + 0b00]).ToString() + ((char)bs[36 + 0b01]).ToString() + ((char)bs[36 + 0b10]).ToString() + ((char)bs[36 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return signature;
        }

        public string Primary_Platform()
        {
            string platform = String.Empty;
            try
            {
                if (bs != null)
                {
                    platform = ((char)bs[40 + 0b00]).ToString() + ((char)bs[40 + 0b01]).ToString() + ((char)bs[40 + 0b10]).ToString() + ((char)bs[40 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return platform;
        }

        public uint Profile_flags()
        {
            uint ver = 0;
            try
            {
                if (bs != null)
                {
                    ver = (uint)bs[44 + 0b00] * 0x1000000 + (uint)bs[44 + 0b01] * 0x10000 + (uint)bs[44 + 0b10] * 0x100 + (uint)bs[44 + 0b11];
                }
            }
            catch (Exception ex)
            {
            }
            return ver;
        }
        public string Device_manufacture()
        {
            string manufacture = String.Empty;
            try
            {
                if (bs != null)
                {
                    manufacture = ((char)bs[48 + 0b00]).ToString() + ((char)bs[48 + 0b01]).ToString() + ((char)bs[48 + 0b10]).ToString() + ((char)bs[48 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return manufacture;
        }
        public string Device_model()
        {
            string model = String.Empty;
            try
            {
                if (bs != null)
                {
                    model = ((char)bs[52 + 0b00]).ToString() + ((char)bs[52 + 0b01]).ToString() + ((char)bs[52 + 0b10]).ToString() + ((char)bs[52 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {
            }

            return model;
        }
        public byte Device_attribute_1()
        {
            byte attr = 0;
            try
            {
                if (bs != null)
                {
                    // Only the first byte of the device attributes field is returned.
                    attr = bs[56 + 0b00];
                }
            }
            catch (Exception ex)
            {
            }
            return attr;
        }

        public uint Rendering_intent()
        {
            uint ver = 0;
            try
            {
                if (bs != null)
                {
                    // Returned as the plain number, with no mapping to named intents.
                    ver = (uint)bs[64 + 0b00] * 0x1000000 + (uint)bs[64 + 0b01] * 0x10000 + (uint)bs[64 + 0b10] * 0x100 + (uint)bs[64 + 0b11];
                }
            }
            catch (Exception ex)
            {
            }
            return ver;
        }
        public float PCS_illuminant_X()
        {
            float ver = 0;
            try
            {
                if (bs != null)
                {
                    // An s15Fixed16 value read as unsigned: the first two bytes are the integer
                    // part and the next two the fraction. So 00 00 F6 D6 gives 246/256 + 214/65536
                    // ≈ 0.9642.
                    ver = (float)((UInt32)bs[68 + 0b00] * 256 + (UInt32)bs[68 + 0b01] + (UInt32)bs[68 + 0b10] / 256.0F + (UInt32)bs[68 + 0b11] / 65536.0F);
                }
            }
            catch (Exception ex)
            {
            }
            return ver;
        }
        public float PCS_illuminant_Y()
        {
            float ver = 0;
            try
            {
                if (bs != null)
                {
                    ver = (float)((UInt32)bs[72 + 0b00] * 256 + (UInt32)bs[72 + 0b01] + (UInt32)bs[72 + 0b10] / 256.0F + (UInt32)bs[72 + 0b11] / 65536.0F);
                }
            }
            catch (Exception ex)
            {
            }
            return ver;
        }
        public float PCS_illuminant_Z()
        {
            float ver = 0;
            try
            {
                if (bs != null)
                {
                    ver = (float)((UInt32)bs[76 + 0b00] * 256 + (UInt32)bs[76 + 0b01] + (UInt32)bs[76 + 0b10] / 256.0F + (UInt32)bs[76 + 0b11] / 65536.0F);
                }
            }
            catch (Exception ex)
            {
            }
            return ver;
        }
        public string Profile_creator()
        {
            string manufacture = String.Empty;
            try
            {
                if (bs != null)
                {
                    manufacture = ((char)bs[80 + 0b00]).ToString() + ((char)bs[80 + 0b01]).ToString() + ((char)bs[80 + 0b10]).ToString() + ((char)bs[80 + 0b11]).ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return manufacture;
        }
        public uint Profile_ID1()
        {
            uint id = 0;
            try
            {
                if (bs != null)
                {
                    // Bytes 84–99 are split into four big-endian words, and Profile_ID1 to
                    // Profile_ID4 each return one of them.
                    id = (uint)bs[84 + 0b00] * 0x1000000 + (uint)bs[84 + 0b01] * 0x10000 + (uint)bs[84 + 0b10] * 0x100 + (uint)bs[84 + 0b11];
                }
            }
            catch (Exception ex)
            {
                id = 0;
            }
            return id;
        }
        public uint Profile_ID2()
        {
            uint id = 0;
            try
            {
                if (bs != null)
                {
                    id = (uint)bs[88 + 0b00] * 0x1000000 + (uint)bs[88 + 0b01] * 0x10000 + (uint)bs[88 + 0b10] * 0x100 + (uint)bs[88 + 0b11];
                }
            }
            catch (Exception ex)
            {
                id = 0;
            }
            return id;
        }
        public uint Profile_ID3()
        {
            uint id = 0;
            try
            {
                if (bs != null)
                {
                    id = (uint)bs[92 + 0b00] * 0x1000000 + (uint)bs[92 + 0b01] * 0x10000 + (uint)bs[92 + 0b10] * 0x100 + (uint)bs[92 + 0b11];
                }
            }
            catch (Exception ex)
            {
                id = 0;
            }
            return id;
        }
        public uint Profile_ID4()
        {
            uint id = 0;
            try
            {
                if (bs != null)
                {
                    id = (uint)bs[96 + 0b00] * 0x1000000 + (uint)bs[96 + 0b01] * 0x10000 + (uint)bs[96 + 0b10] * 0x100 + (uint)bs[96 + 0b11];
                }
            }
            catch (Exception ex)
            {
                id = 0;
            }
            return id;
        }
        public uint TagCount()
        {
            uint count = 0;
            try
            {
                if (bs != null)
                {
                    // The tag count is the first big-endian word of the tag table at byte 128;
                    // each entry after it takes 12 bytes.
                    count = (uint)bs[128 + 0b00] * 0x1000000 + (uint)bs[128 + 0b01] * 0x10000 + (uint)bs[128 + 0b10] * 0x100 + (uint)bs[128 + 0b11];
                }
            }
            catch (Exception ex)
            {
                count = 0;
            }
            return count;
        }
        public string[] TagSignature()
        {
            // A count of 0 or a null bs returns null, not an empty array.
            string[] signature = null;
            try
            {
                uint count = this.TagCount();
                if ((count != 0) && (bs != null))
                {
                    // A corrupt count can ask for a huge array. Any exception is caught and
                    // whatever was assigned is returned: null if the allocation failed, or an
                    // array whose later entries are null if reading ran past the end.
                    signature = new string[count];
                    int offset = 128 + 4;
                    for (int a = 0; a < count; a++)
                    {
                        // Entry a starts at 132 + 12·a, and its first 4 bytes are the signature;
                        // the third entry, for example, starts at 156.
                        signature[a] = ((char)bs[offset + a * 12]).ToString() + ((char)bs[offset + a * 12 + 1]).ToString() + ((char)bs[offset + a * 12 + 2]).ToString() + ((char)bs[offset + a * 12 + 3]).ToString();
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return signature;
        }
        public uint[] TagOffset()
        {
            uint[] offset = null;
            try
            {
                uint count = this.TagCount();
                if ((count != 0) && (bs != null))
                {
                    offset = new uint[count];
                    // The offset word is 4 bytes into each entry, at 136 + 12·a, and is measured
                    // from the start of the profile.
                    int os = 128 + 8;
                    for (int a = 0; a < count; a++)
                    {
                        offset[a] = (uint)bs[os + a * 12 + 0b00] * 0x1000000 + (uint)bs[os + a * 12 + 0b01] * 0x10000 + (uint)bs[os + a * 12 + 0b10] * 0x100 + (uint)bs[os + a * 12 + 0b11];
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return offset;
        }

        public uint[] TagSize()
        {
            uint[] size = null;
            try
            {
                uint count = this.TagCount();
                if ((count != 0) && (bs != null))
                {
                    size = new uint[count];
                    // The size word is the last 4 bytes of each entry, at 140 + 12·a.
                    int ss = 128 + 12;
                    for (int a = 0; a < count; a++)
                    {
                        size[a] = (uint)bs[ss + a * 12 + 0b00] * 0x1000000 + (uint)bs[ss + a * 12 + 0b01] * 0x10000 + (uint)bs[ss + a * 12 + 0b10] * 0x100 + (uint)bs[ss + a * 12 + 0b11];
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return size;
        }

        public string[] TagStr()
        {
            string[] s_tag = null;
            try
            {
                uint count = this.TagCount();
                if ((count != 0) && (bs != null))
                {
                    s_tag = new string[count];
                    for (int a = 0; a < count; a++)
                    {
                        // TagSize and TagOffset reparse the whole table for every byte, so the
                        // cost grows with tag count times tag size. Each entry starts null and +=
                        // treats null as empty, so a tag of size 0 stays null.
                        for (int b = 0; b < this.TagSize()[a]; b++)
                        {
                            s_tag[a] += bs[this.TagOffset()[a] + b].ToString("X2");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return s_tag;
        }
        public string[] TagChar()
        {
            string[] s_tag = null;
            try
            {
                uint count = this.TagCount();
                if ((count != 0) && (bs != null))
                {
                    s_tag = new string[count];
                    for (int a = 0; a < count; a++)
                    {
                        // The first four bytes of the tag payload name its type and are compared
                        // here as eight hex digits.
                        string tag_type = bs[this.TagOffset()[a]].ToString("X2") + bs[this.TagOffset()[a] + 1].ToString("X2") + bs[this.TagOffset()[a] + 2].ToString("X2") + bs[this.TagOffset()[a] + 3].ToString("X2");
                        int offset = 0;
                        // For every type except desc, the whole tag including its header bytes is
                        // turned into characters.
                        int tag_size = (int)this.TagSize()[a];
                        // "64657363" is the hex of "desc". For that type the text starts at byte
                        // 12, after its 32-bit big-endian length in bytes 8 to 11.
                        if (tag_type == "64657363")
                        {
                            offset = 12;
                            tag_size = (bs[this.TagOffset()[a] + 8] << 24) + (bs[this.TagOffset()[a] + 9] << 16) + (bs[this.TagOffset()[a] + 10] << 8) + bs[this.TagOffset()[a] + 11];
                        }
                        for (int b = 0; b < tag_size; b++)
                        {
                            // Each byte becomes one char with no text encoding applied. An offset
                            // or length past the array ends the whole method, and earlier entries
                            // are kept.
                            s_tag[a] += ((char)bs[this.TagOffset()[a] + b + offset]).ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            { }

            return s_tag;
        }

        public float[,] nCIEXYZ_XYZ()
        {
            // Rows 0–4 hold red, green, blue, white point and black point, with columns X, Y and
            // Z. An absent tag leaves its row at 0, and a repeated tag overwrites the earlier one.
            float[,] pixel = new float[5, 3];
            try
            {
                for (int a = 0; a < this.TagCount(); a++)
                {
                    // 5 marks a signature that is not one of the five, so the tag is skipped.
                    int select = 5;
                    if (this.TagSignature()[a] == "rXYZ")
                    { select = 0; }
                    if (this.TagSignature()[a] == "gXYZ")
                    { select = 1; }
                    if (this.TagSignature()[a] == "bXYZ")
                    { select = 2; }
                    if (this.TagSignature()[a] == "wtpt")
                    { select = 3; }
                    if (this.TagSignature()[a] == "bkpt")
                    { select = 4; }
                    if (select < 5)
                    {
                        if (this.bs != null)
                        {
                            // The three values start 8, 12 and 16 bytes into the tag, after the
                            // type signature and four reserved bytes. Each one is first read as an
                            // unsigned s15Fixed16 number.
                            pixel[select, 0] = ((UInt32)this.bs[this.TagOffset()[a] + 0b01000] * 256 + (UInt32)this.bs[this.TagOffset()[a] + 0b01001] + (UInt32)this.bs[this.TagOffset()[a] + 0b01010] / 256.0F + (UInt32)this.bs[this.TagOffset()[a] + 0b01011] / 65536.0F);
                            // An integer part of 32768 or more means the sign bit is set, so
                            // subtracting 65536 gives the two's-complement value: FF FF 80 00
                            // reads as 65535.5 and becomes -0.5.
                            if (pixel[select, 0] >= 32768)
                            {
                                pixel[select, 0] = pixel[select, 0] - 65536.0F;
                            }
                            pixel[select, 1] = ((UInt32)this.bs[this.TagOffset()[a] + 0b01100] * 256 + (UInt32)this.bs[this.TagOffset()[a] + 0b01101] + (UInt32)this.bs[this.TagOffset()[a] + 0b01110] / 256.0F + (UInt32)this.bs[this.TagOffset()[a] + 0b01111] / 65536.0F);
                            if (pixel[select, 1] >= 32768)
                            {
                                pixel[select, 1] = pixel[select, 1] - 65536.0F;
                            }
                            pixel[select, 2] = ((UInt32)this.bs[this.TagOffset()[a] + 0b10000] * 256 + (UInt32)this.bs[this.TagOffset()[a] + 0b10001] + (UInt32)this.bs[this.TagOffset()[a] + 0b10010] / 256.0F + (UInt32)this.bs[this.TagOffset()[a] + 0b10011] / 65536.0F);
                            if (pixel[select, 2] >= 32768)
                            {
                                pixel[select, 2] = pixel[select, 2] - 65536.0F;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }
            return pixel;
        }
        /// <summary>
        /// Gamma values of the red, green and blue tone reproduction curves
        /// </summary>
        /// <returns></returns>
        public float[] nCIEXYZ_TRC()
        {
            float[] TRC_gamma = new float[3];
            try
            {
                for (int a = 0; a < this.TagCount(); a++)
                {
                    // 3 marks a tag that is not one of the three curves.
                    int select = 3;
                    if (this.TagSignature()[a] == "rTRC")
                    { select = 0; }
                    if (this.TagSignature()[a] == "gTRC")
                    { select = 1; }
                    if (this.TagSignature()[a] == "bTRC")
                    { select = 2; }
                    if (this.bs != null)
                    {
                        // Byte 11 is the low byte of the curve's entry count at bytes 8–11, and a
                        // count of 1 means a single u8Fixed8 gamma follows at bytes 12–13. Curves
                        // stored as tables keep 0 in their slot, and the && skips the byte read
                        // when select is 3.
                        if ((select < 3) && (this.bs[this.TagOffset()[a] + 0b01011] == 1))
                        {
                            // An integer byte plus a fraction byte: 02 33 gives 2 + 51/256 ≈
                            // 2.199.
                            TRC_gamma[select] = ((UInt32)this.bs[this.TagOffset()[a] + 0b01100] + (UInt32)this.bs[this.TagOffset()[a] + 0b01101] / 256.0F);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }
            return TRC_gamma;
        }

        /// <summary>
        /// Get the luminance value of the display profile, 
        /// the integer part of the luminance of white expressed in candelas per square meter (cd/m2)
        /// </summary>
        /// <returns></returns>
        public int Lumi()
        {
            int luminance = 0;
            try
            {
                if (this.bs != null)
                {
                    for (int a = 0; a < this.TagCount(); a++)
                    {
                        if (this.TagSignature()[a] == "lumi")
                        {
                            // Bytes 12–13 are the integer part of the second of the tag's three
                            // fixed-point values, so 01 2C gives 300. With several lumi tags, the
                            // last one wins.
                            luminance = this.bs[this.TagOffset()[a] + 0b01100] * 256 + this.bs[this.TagOffset()[a] + 0b01101];
                        }
                    }
                }
            }
            catch (Exception ex)
            { }
            return luminance;
        }
        public string dmdd()
        {
            string outstr = "";
            try
            {
                if (bs != null)
                {
                    for (int a = 0; a < this.TagCount(); a++)
                    {
                        if (this.TagSignature()[a] == "dmdd")
                        {
                            int offset = 12;
                            int tag_size = 0;
                            // The length comes from the single byte at 11, so at most 255
                            // characters are read, starting at byte 12. Every matching tag appends
                            // to the same string.
                            tag_size = bs[this.TagOffset()[a] + 11];
                            for (int b = 0; b < tag_size; b++)
                            {
                                outstr += ((char)bs[this.TagOffset()[a] + b + offset]).ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { }

            return outstr;
        }

        public string cprt()
        {
            string outstr = "";
            try
            {
                if (bs != null)
                {
                    for (int a = 0; a < this.TagCount(); a++)
                    {
                        if (this.TagSignature()[a] == "cprt")
                        {
                            int offset = 8;
                            int tag_size = 0;
                            // The text runs from byte 8 to the end of the tag; a size under 8
                            // gives a negative count and nothing is appended.
                            tag_size = (int)this.TagSize()[a] - offset;
                            for (int b = 0; b < tag_size; b++)
                            {
                                outstr += ((char)bs[this.TagOffset()[a] + b + offset]).ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { }

            return outstr;
        }

        public MHC2 Mhc2tag()
        {
            // Returned with its default values when no MHC2 tag is present, and partly filled if
            // reading fails midway.
            MHC2 mhc2 = new MHC2();
            try
            {
                // Both helpers get the same byte array, and each value is read by setting offset
                // and then calling output().
                hex2float32 hex2float32 = new hex2float32();
                hex2int32 hex2int32 = new hex2int32();
                hex2float32.bs = this.bs;
                hex2int32.bs = this.bs;
                for (int a = 0; a < this.TagCount(); a++)
                {
                    if (this.TagSignature()[a] == "MHC2")
                    {
                        // Minimum and maximum luminance are read 12 and 16 bytes into the tag.
                        hex2float32.offset = this.TagOffset()[a] + 12;
                        mhc2.MinLuminance = hex2float32.output();
                        hex2float32.offset = this.TagOffset()[a] + 16;
                        mhc2.MaxLuminance = hex2float32.output();
                        float[,] CSmatrix = new float[4, 3];
                        for (int b = 0; b < 4; b++)
                        {
                            for (int c = 0; c < 3; c++)
                            {
                                hex2int32.offset = this.TagOffset()[a] + 20;
                                // The word at tag offset + 20 gives where the matrix starts,
                                // counted from the tag start; it is re-read for each element but
                                // stays the same.
                                uint first_offset = (uint)hex2int32.output();
                                // The stored matrix is three rows of four 4-byte values, addressed
                                // as row c and column b, so CSmatrix[b, c] holds it transposed.
                                // For example, b = 3 and c = 1 read 4·(1·4 + 3) = 28 bytes past
                                // the matrix start.
                                hex2float32.offset = (uint)(this.TagOffset()[a] + first_offset + ((c * 0b100 + b) * 0b100));
                                CSmatrix[b, c] = hex2float32.output();
                            }
                            // The same array is assigned on each pass, so the final object holds
                            // all twelve values once the loops end.
                            mhc2.CSmatrix = CSmatrix;
                        }
                    }
                }
            }
            catch (Exception ex)
            { }

            return mhc2;
        }

        public bool mhc2_status()
        {
            bool found = false;
            // Scans the tag table for the signature and reparses it on each step; any exception
            // from the lookup reaches the caller, as this method has no try/catch.
            for (int a = 0; a < this.TagCount(); a++)
            {
                if (this.TagSignature()[a] == "MHC2")
                {
                    found = true;
                }
            }
            return found;
        }

        public bool dvb1_status()
        {
            bool found = false;
            // Same scan for the DVB1 signature.
            for (int a = 0; a < this.TagCount(); a++)
            {
                if (this.TagSignature()[a] == "DVB1")
                {
                    found = true;
                }
            }
            return found;
        }

    }
}
