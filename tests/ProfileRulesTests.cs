/*
 * Checks, in this process, how EDID_TRAN decodes an EDID, how it checks that EDID against a
 * ColorValidator, and which bytes AICCP_SDR adds to a base profile. The EDID cases edit
 * chromaticity bytes of the panel's EDID at their standard offsets and check again. The profile
 * case compares the tag table and the MHC2 tag of the output with the input profile.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalreNo.AICC_Install.Helper;
using Xunit;

namespace DalreNo.Tests
{
    /// <summary>
    /// The rules the profile jobs rest on: EDID decoding, the validation ranges and the bytes of
    /// the adaptive SDR profile.
    /// </summary>
    public class ProfileRulesTests
    {
        [Fact]
        public void EDIDDecodesTenBitPrimariesRoundedToThreeDecimalsAndTheProductCode()
        {
            using (new Machine())
            {
                EDID_TRAN edid = new EDID_TRAN { raw = Panel.EDID };
                Assert.Equal("9B0A", edid.ID_Product_Code());
                Assert.Equal(2.2, edid.Display_Gamma(), 6);
                Assert.Equal(new[] { 0.640, 0.330, 0.300, 0.600, 0.150, 0.060, 0.313, 0.329 },
                    new[] { edid.Red_x(), edid.Red_y(), edid.Green_x(), edid.Green_y(), edid.Blue_x(), edid.Blue_y(), edid.White_x(), edid.White_y() });
                // Without a validator, check() is false even for the panel whose colors pass in
                // the next test.
                Assert.False(edid.check());

                // An EDID_TRAN with no raw data gives an empty product code and 0 for a
                // coordinate.
                EDID_TRAN empty = new EDID_TRAN();
                Assert.Equal(string.Empty, empty.ID_Product_Code());
                Assert.Equal(0, empty.Red_x());
            }
        }

        [Fact]
        public async Task ColorValidatorAcceptsOnlyPanelsInsideEveryRangeBoundsIncluded()
        {
            using (new Machine())
            {
                ColorValidator validator = await ColorValidator.CreateAsync();
                byte[] raw = Panel.EDID;
                Assert.True(new EDID_TRAN(validator) { raw = raw }.check());

                // Red x at the range's upper bound 0.700 (717/1024) is in; one step more is out.
                raw[0x1B] = 717 >> 2;
                // Red x is 10 bits: the high 8 bits at 0x1B (717 >> 2 = 179) and the low 2 in bits
                // 7–6 of 0x19 (717 & 3 = 1).
                raw[0x19] = (byte)((raw[0x19] & 0x3F) | ((717 & 3) << 6));
                Assert.True(new EDID_TRAN(validator) { raw = raw }.check());
                // Low bits of 3 give 179*4 + 3 = 719, and 719/1024 = 0.7021 rounds to 0.702, above
                // 0.700.
                raw[0x19] = (byte)((raw[0x19] & 0x3F) | (3 << 6));
                Assert.False(new EDID_TRAN(validator) { raw = raw }.check());

                byte[] whiteOut = Panel.EDID;
                // Byte 0x22 holds the high byte of white y; 0x60 moves it to about 96*4/1024 =
                // 0.375.
                whiteOut[0x22] = 0x60;
                Assert.False(new EDID_TRAN(validator) { raw = whiteOut }.check());
            }
        }

        [Fact]
        public async Task SdrProfileGainsAnMHC2TagAndThePanelsColorimetry()
        {
            using (new Machine())
            {
                byte[] baseProfile = File.ReadAllBytes(Machine.ColorDirectory + Panel.SdrBase);
                // The copy keeps the comparisons below independent of whether CreateAsync changes
                // the array it is given.
                ICC_Binary2String original = new ICC_Binary2String(baseProfile.ToArray());
                // Five XYZ rows; the output's values at [0,0] and [3,2] must come back as 0.5 and
                // 1.09.
                double[,] xyz = { { 0.5, 0.25, 0.02 }, { 0.35, 0.7, 0.1 }, { 0.13, 0.05, 0.69 }, { 0.95, 1, 1.09 }, { 0, 0, 0 } };
                EDID_TRAN edid = new EDID_TRAN { raw = Panel.EDID };

                byte[] data = (await AICCP_SDR.CreateAsync(baseProfile, xyz, edid)).Data;

                ICC_Binary2String profile = new ICC_Binary2String(data);
                uint count = original.TagCount();
                // One 12-byte tag-table entry and a 132-byte MHC2 tag are added. The header's size
                // field and the tag count follow, and every old tag offset moves by 12 because the
                // table grew.
                Assert.Equal(baseProfile.Length + 132 + 12, data.Length);
                Assert.Equal((uint)data.Length, BigEndian(data, 0));
                Assert.Equal(count + 1, profile.TagCount());
                Assert.Equal(original.TagOffset().Select(offset => offset + 12), profile.TagOffset().Take((int)count));
                Assert.Equal("MHC2", profile.TagSignature()[count]);
                // The MHC2 tag is appended last, at data.Length - 132, and its table entry gives
                // size 132.
                uint mhc2 = profile.TagOffset()[count];
                Assert.Equal((uint)(data.Length - 132), mhc2);
                Assert.Equal(132u, BigEndian(data, (int)(132 + 12 * count + 8)));

                Assert.Equal("MHC2", System.Text.Encoding.ASCII.GetString(data, (int)mhc2, 4));
                // The seven words at tag offsets 8 to 0x20; the last four are the offsets 0x24,
                // 0x54, 0x64 and 0x74 within the tag.
                Assert.Equal(new uint[] { 2, 0x8000, 400u << 16, 0x24, 0x54, 0x64, 0x74 }, Enumerable.Range(2, 7).Select(field => BigEndian(data, (int)mhc2 + field * 4)));
                // 1 << 16 is 1.0 as an ICC s15Fixed16 number. The value 12 bytes into the "sf32"
                // block at 0x54 must fall between 0xF000 (0.9375) and 0x10000 (1.0).
                Assert.Equal(1u << 16, BigEndian(data, (int)mhc2 + 0x24));
                Assert.Equal("sf32", System.Text.Encoding.ASCII.GetString(data, (int)mhc2 + 0x54, 4));
                Assert.InRange(BigEndian(data, (int)mhc2 + 0x54 + 12), 0xF000u, 0x10000u);

                Assert.Equal(0.5f, profile.nCIEXYZ_XYZ()[0, 0], 3);
                Assert.Equal(1.09f, profile.nCIEXYZ_XYZ()[3, 2], 3);
            }
        }

        /// <summary>
        /// Reads the big-endian unsigned 32-bit word at offset, the byte order ICC profiles use.
        /// </summary>
        private static uint BigEndian(byte[] data, int offset) => (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
    }
}
