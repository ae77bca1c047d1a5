/*
 * Builds an SDR display profile from an existing ICC profile byte array. It inserts a 12-byte MHC2
 * tag entry after the tag table, shifts the following data down, and rewrites the existing tag
 * offsets, the header length and the tag count. It then appends a 132-byte MHC2 element with
 * default luminances, an identity matrix and two-point curves. The element writers share one byte
 * array and must run in a fixed order, because the matrix and curve writers read back offsets
 * written before them. CreateAsync then replaces the colorimetry and tone curves from EDID data
 * and writes per-channel gains, keeping the result in Data.
 */
using System;
using System.Threading.Tasks;

namespace DalreNo
{
#pragma warning disable CS8602
    /// <summary>
    /// Instances are obtained through CreateAsync. The static helpers all write big-endian values
    /// into the same buffer held by an ICC_Binary2String.
    /// </summary>
    public class AICCP_SDR
    {
        /// <summary>
        /// Starts the MHC2 element from fixed defaults: minimum luminance 0.5, maximum 400, an
        /// identity 3x4 matrix and a gain of 0x100 per channel. Returns null for null input, or if
        /// building the tag throws.
        /// </summary>
        private static byte[]? Add_MHC2(byte[] rawData)
        {
            if (rawData == null)
            {
                return null;
            }
            try
            {
                MHC2 MHC2data = new MHC2();
                MHC2data.MinLuminance = 0.5;
                MHC2data.MaxLuminance = 400.0;
                MHC2data.CSmatrix = new double[,] { { 1.0, 0.0, 0.0, 0.0 }, { 0.0, 1.0, 0.0, 0.0 }, { 0.0, 0.0, 1.0, 0.0 } };
                // A gain of 0x100 = 256 becomes a curve end point of 1.0: AddRegamma1DLUT writes
                // 256 / 256 = 1 into byte 13 and 256 % 256 = 0 into byte 14.
                MHC2data.Gain = new double[] { 0x100, 0x100, 0x100 };

                return ProduceMHC2tag(rawData, MHC2data);
            }
            catch (Exception)
            {
                return null;
            }
        }
        // assuming each tag size as MHC2tagSize
        // and tag data size as MHC2dataSize
        // TABLE 20 ICC v4.3 
        private static readonly Byte[] MHC2Signature = [0x4D, 0x48, 0x43, 0x32]; //4-byte MHC2 tag signature; set to *MHC2*i(0 x 4d 48 43 32)

        /// <summary>
        /// Element layout: bytes 0-3 signature, 4-7 reserved, 8-11 curve entry count, 12-19 the two
        /// luminances, 20-35 the matrix offset and three curve offsets, 36-83 the 3x4 matrix, then
        /// three 16-byte curves at 84, 100 and 116, ending at 132.
        /// </summary>
        private static readonly int MHC2dataSize = 132; //4-byte MHC2 tag data element size: set to 132 bytes(0 x 00 00 00 84)
        private static readonly int MHC2tagSize = 12;//12 byte data, each tag size includes 4 sig, 4-offset, 4 size 

        // 0-127: ICC profile header
        // 128-131: TAG count
        private static readonly int MHC2TagStartOffset = 132;//the starting location of the first tag entry

        /// <summary>
        /// Rewrites the offset field of each existing tag entry in the new buffer, adding 12
        /// because every tag's data moves down by the inserted entry. The source offsets come from
        /// ICCinfo and are written at 136 + 12 * index, the field just after each entry's 4-byte
        /// signature. Example: a tag at 300 becomes 312. If ICCinfo returns fewer offsets than
        /// TagCount, indexing throws and the method returns false.
        /// </summary>
        private static bool InitMHC2Tags(uint TagCount, ICC_Binary2String ICCinfo, ref ICC_Binary2String Data)
        {
            bool result = true;
            try
            {
                uint[]? CurTagOffset = ICCinfo.TagOffset();
                if ((CurTagOffset != null) && (Data.bs != null))
                {
                    for (int index = 0; index < TagCount; index++)
                    {
                        int CurTagLoc = (int)CurTagOffset[index] + MHC2tagSize;

                        int MHC2dataLoc = 136;//Start Tag Offset

                        // Each byte cast keeps only the low 8 bits of its quotient, so these four
                        // lines store CurTagLoc most significant byte first.
                        Data.bs[MHC2dataLoc + index * MHC2tagSize] = (byte)(CurTagLoc / 0x1000000);
                        Data.bs[MHC2dataLoc + index * MHC2tagSize + 1] = (byte)((CurTagLoc / 0x10000) % 0x100);
                        Data.bs[MHC2dataLoc + index * MHC2tagSize + 2] = (byte)((CurTagLoc / 0x100) % 0x10000);
                        Data.bs[MHC2dataLoc + index * MHC2tagSize + 3] = (byte)(CurTagLoc % 0x1000000);
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Writes the new total file length into header bytes 0-3 and the tag count into bytes
        /// 128-131, both big-endian like the tag offsets. A null or too-short buffer throws inside
        /// the try, and the method returns false.
        /// </summary>
        private static bool InitMHC2TagLengthAndCount(uint TagCount, int FileLength, ref ICC_Binary2String Data)
        {
            bool result = true;
            try
            {
                // ICC profile file length ( 0 - 3 )
                Data.bs[0] = (byte)(FileLength / 0x1000000);
                Data.bs[1] = (byte)((FileLength / 0x10000) % 0x100);
                Data.bs[2] = (byte)((FileLength / 0x100) % 0x10000);
                Data.bs[3] = (byte)(FileLength % 0x1000000);

                // MHC2 tag count ( 128-131 )
                Data.bs[128] = (byte)(TagCount / 0x1000000);
                Data.bs[129] = (byte)((TagCount / 0x10000) % 0x100);
                Data.bs[130] = (byte)((TagCount / 0x100) % 0x10000);
                Data.bs[131] = (byte)(TagCount % 0x1000000);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Reads the big-endian tag count from bytes 128-131. A null array gives 0, and an array
        /// shorter than 132 bytes throws.
        /// </summary>
        private static uint GetTagCount(byte[] Data)
        {
            if (Data == null)
            {
                return 0;
            }
            return (uint)(Data[128] * 0x1000000 + Data[129] * 0x10000 + Data[130] * 0x100 + Data[131]);

        }
        /// <summary>
        /// Appends an MHC2 tag entry to the tag table and an MHC2 tag data element to the end of the profile.
        /// </summary>        
        /// <param name="rawData"></param>
        /// <param name="MHC2data"></param>
        /// <returns>The new profile data, or null on failure</returns>
        private static byte[] ProduceMHC2tag(byte[] rawData, MHC2 MHC2data)
        {
            byte[] newProfile = null;
            if ((rawData == null) || (rawData.Length == 0))
            {
                return newProfile;
            }
            try
            {
                // The padding brings the base profile's length up to the next multiple of 4.
                int adjustBytes = (4 - rawData.Length % 4) % 4;// for length has to be multiple of 4 bytes, otherwise windows will fail to load the profile
                // Example: a 1001-byte profile with 10 tags gets 3 padding bytes, so the new
                // length is 1001 + 132 + 12 + 3 = 1148.
                int MHC2tagDataLength = rawData.Length + MHC2dataSize + MHC2tagSize + adjustBytes;//adjust
                newProfile = new byte[MHC2tagDataLength];

                ICC_Binary2String _Data = new ICC_Binary2String(newProfile);
                ICC_Binary2String _Info = new ICC_Binary2String(rawData);

                uint CurProfileTagCount = GetTagCount(rawData);

                // This is the position just after the existing tag table, where the new entry
                // goes; with 10 tags it is 132 + 120 = 252.
                uint TagOffset = (uint)(MHC2TagStartOffset + MHC2tagSize * CurProfileTagCount);

                if (_Data.bs != null)
                {
                    // The full copy supplies the header and the original tag table. The data after
                    // the table is then copied again 12 bytes further on. AddAllMHC2TagValues
                    // later overwrites the stale bytes left in the new entry's slot.
                    Array.Copy(rawData, 0, _Data.bs, 0, rawData.Length);
                    // Called before the count is incremented, so only the original entries get
                    // their offsets shifted.
                    InitMHC2Tags(CurProfileTagCount, _Info, ref _Data);
                    // increase total tag count
                    CurProfileTagCount += 1;
                    InitMHC2TagLengthAndCount(CurProfileTagCount, MHC2tagDataLength, ref _Data);

                    // Copies everything after the original tag table, rawData.Length - 132 - 12 *
                    // originalCount bytes, so that it starts 12 bytes later. In the example, raw
                    // bytes 252-1000 land at 264-1012, leaving 1013-1015 as padding.
                    Array.Copy(rawData, TagOffset, _Data.bs, TagOffset + MHC2tagSize, rawData.Length - MHC2TagStartOffset - (CurProfileTagCount - 1) * MHC2tagSize);

                    // The MHC2 element starts after the shifted data and padding, at
                    // rawData.Length + 12 + adjustBytes. In the example that is 1016, and the
                    // element ends exactly at the new length of 1148.
                    if (AddAllMHC2TagValues(TagOffset, (uint)(rawData.Length + MHC2tagSize + adjustBytes), MHC2data, ref _Data))
                    {
                        newProfile = _Data.bs;
                    }
                }
            }
            catch (Exception)
            {
                newProfile = null;
            }
            return newProfile;
        }
        /// <summary>
        /// Fills the 12-byte tag entry at TagOffset, then the element at TagDataOffset, stopping at
        /// the first writer that returns false. The matrix and curve writers read their offsets
        /// back from element bytes 20-35, so those offsets must be written before them.
        /// </summary>
        private static bool AddAllMHC2TagValues(uint TagOffset, uint TagDataOffset, MHC2 MHC2data, ref ICC_Binary2String Data)
        {
            bool bstatus = false;
            try
            {
                bstatus = AddMHC2Signature(TagOffset, ref Data);
                if (bstatus)
                    bstatus = AddOffSetOfMHC2TagDataElement(TagOffset, TagDataOffset, ref Data);
                if (bstatus)
                    bstatus = AddSizeOfMHC2TagDataElement(TagOffset, ref Data);
                // The same four signature bytes also open the element itself.
                if (bstatus)
                    bstatus = AddMHC2Signature(TagDataOffset, ref Data);
                if (bstatus)
                    bstatus = InitReserverdTagValues(TagDataOffset, ref Data);
                if (bstatus)
                    bstatus = AddNumberOf1DLUTEntries(TagDataOffset, ref Data);
                if (bstatus)
                    bstatus = AddLuminanceValues(MHC2data, TagDataOffset, ref Data);
                if (bstatus)
                    bstatus = AddOffsetOfXYZToXYZMatrix(TagDataOffset, ref Data);
                if (bstatus)
                    bstatus = AddOffsetOfRegamma1DLUT(TagDataOffset, ref Data);
                if (bstatus)
                    bstatus = AddXYZToXYZAdjustmentMatrix(MHC2data, TagDataOffset, ref Data);
                if (bstatus)
                    bstatus = AddRegamma1DLUT(MHC2data, TagDataOffset, ref Data);
            }
            catch (Exception)
            {
                bstatus = true;
            }
            return bstatus;
        }
        /// <summary>
        /// Writes the four signature bytes at the given position; it is used for both the tag entry
        /// and the element start. Returns false if the position runs past the buffer.
        /// </summary>
        private static bool AddMHC2Signature(uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {
                Data.bs[TagOffset] = MHC2Signature[0];
                Data.bs[TagOffset + 1] = MHC2Signature[1];
                Data.bs[TagOffset + 2] = MHC2Signature[2];
                Data.bs[TagOffset + 3] = MHC2Signature[3];
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        //Bytes from TagOffset+4, The offset to the MHC2 tag data element from the beginning of the profile
        private static bool AddOffSetOfMHC2TagDataElement(uint TagOffset, uint TagDataOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }

            try
            {
                // In the example, the entry at 252 gets 1016, stored as bytes 00 00 03 F8.
                Data.bs[TagOffset + 4] = (byte)(TagDataOffset / 0x1000000);
                Data.bs[TagOffset + 5] = (byte)((TagDataOffset / 0x10000) % 0x100);
                Data.bs[TagOffset + 6] = (byte)((TagDataOffset / 0x100) % 0x10000);
                Data.bs[TagOffset + 7] = (byte)(TagDataOffset % 0x1000000);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        //Bytes from TagOffset+8, The size in bytes of the MHC2 tag data element
        private static bool AddSizeOfMHC2TagDataElement(uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {
                // The recorded size is always the fixed MHC2dataSize, whatever values the element
                // holds.
                Data.bs[TagOffset + 8] = (byte)(MHC2dataSize / 0x1000000);
                Data.bs[TagOffset + 9] = (byte)((MHC2dataSize / 0x10000) % 0x100);
                Data.bs[TagOffset + 10] = (byte)((MHC2dataSize / 0x100) % 0x10000);
                Data.bs[TagOffset + 11] = (byte)(MHC2dataSize % 0x1000000);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        // Reserved to be zero
        private static bool InitReserverdTagValues(uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {
                Data.bs[TagOffset + 4] = 0x00;
                Data.bs[TagOffset + 5] = 0x00;
                Data.bs[TagOffset + 6] = 0x00;
                Data.bs[TagOffset + 7] = 0x00;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Writes 2 into element bytes 8-11, because each curve written by AddRegamma1DLUT holds
        /// two values: a start of 0.0 and an end of Gain / 256.
        /// </summary>
        private static bool AddNumberOf1DLUTEntries(uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {
                Data.bs[TagOffset + 8] = 0x00;
                Data.bs[TagOffset + 9] = 0x00;
                Data.bs[TagOffset + 10] = 0x00;
                Data.bs[TagOffset + 11] = 0x02;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Stores 0x24 = 36 in element bytes 20-23. This is the matrix offset measured from the
        /// element start, where the 36 fixed header bytes end; AddXYZToXYZAdjustmentMatrix reads it
        /// back.
        /// </summary>
        private static bool AddOffsetOfXYZToXYZMatrix(uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {
                Data.bs[TagOffset + 20] = 0x00;
                Data.bs[TagOffset + 21] = 0x00;
                Data.bs[TagOffset + 22] = 0x00;
                Data.bs[TagOffset + 23] = 0x24;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Stores three curve offsets relative to the element start: 0x54 = 84, 0x64 = 100 and 0x74
        /// = 116. They follow the 48-byte matrix at 36 and are spaced by the 16 bytes that each
        /// two-entry curve takes, so the last curve ends at 132.
        /// </summary>
        private static bool AddOffsetOfRegamma1DLUT(uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {
                Data.bs[TagOffset + 24] = 0x00;
                Data.bs[TagOffset + 25] = 0x00;
                Data.bs[TagOffset + 26] = 0x00;
                Data.bs[TagOffset + 27] = 0x54;
                Data.bs[TagOffset + 28] = 0x00;
                Data.bs[TagOffset + 29] = 0x00;
                Data.bs[TagOffset + 30] = 0x00;
                Data.bs[TagOffset + 31] = 0x64;
                Data.bs[TagOffset + 32] = 0x00;
                Data.bs[TagOffset + 33] = 0x00;
                Data.bs[TagOffset + 34] = 0x00;
                Data.bs[TagOffset + 35] = 0x74;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Writes MinLuminance into element bytes 12-15 and MaxLuminance into bytes 16-19. Example
        /// for the default minimum of 0.5: 0.5 / 256 and 0.5 % 256 truncate to 0, 0.5 * 256 % 256 =
        /// 128 gives 0x80, and the last byte is 0, giving 00 00 80 00.
        /// </summary>
        private static bool AddLuminanceValues(MHC2 MHC2data, uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {

                // This is a 15.16 fixed-point encoding: the integer part goes in the top bytes and
                // the fraction in the bottom bytes, each taken modulo 0x100 before its byte cast.
                // Example: 400.0 gives 01 90 00 00.
                Data.bs[TagOffset + 12] = (byte)(MHC2data.MinLuminance / 256);
                Data.bs[TagOffset + 13] = (byte)((MHC2data.MinLuminance) % 0x100);
                Data.bs[TagOffset + 14] = (byte)((MHC2data.MinLuminance * 0x100) % 0x100);
                Data.bs[TagOffset + 15] = (byte)((MHC2data.MinLuminance * 0x10000) % 0x100);

                Data.bs[TagOffset + 16] = (byte)(MHC2data.MaxLuminance / 256);
                Data.bs[TagOffset + 17] = (byte)((MHC2data.MaxLuminance) % 0x100);
                Data.bs[TagOffset + 18] = (byte)((MHC2data.MaxLuminance * 0x100) % 0x100);
                Data.bs[TagOffset + 19] = (byte)((MHC2data.MaxLuminance * 0x10000) % 0x100);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Writes CSmatrix row by row, in the same 15.16 form as the luminances, starting at the
        /// offset read back from element bytes 20-23, so AddOffsetOfXYZToXYZMatrix must run first.
        /// Entry [i, j] lands at element offset 36 + (i * 4 + j) * 4; for example, [1, 2] goes to
        /// 36 + 24 = 60. An identity value of 1.0 is stored as 00 01 00 00.
        /// </summary>
        private static bool AddXYZToXYZAdjustmentMatrix(MHC2 MHC2data, uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {
                for (int j = 0; j < 4; j++)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        int offset = Data.bs[TagOffset + 20] * 0x1000000 + Data.bs[TagOffset + 21] * 0x10000 + Data.bs[TagOffset + 22] * 0x100 + Data.bs[TagOffset + 23];// data offset from its MHC2 tag

                        int curM = (int)(TagOffset + offset + (i * 4 + j) * 4);
                        Data.bs[curM] = (byte)(MHC2data.CSmatrix[i, j] / 256);
                        Data.bs[curM + 1] = (byte)((MHC2data.CSmatrix[i, j]) % 0x100);
                        Data.bs[curM + 2] = (byte)((MHC2data.CSmatrix[i, j] * 0x100) % 0x100);
                        Data.bs[curM + 3] = (byte)((MHC2data.CSmatrix[i, j] * 0x10000) % 0x100);
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// For each channel, reads that curve's offset from element bytes 24 + 4i and writes an
        /// sf32 block there. The block holds the signature, four zero reserved bytes, a first value
        /// of 0.0, and a second value of Gain[i] / 256 in 15.16 form. Example: a gain of 0x100
        /// gives bytes 12-15 of 00 01 00 00, which is 1.0. AddOffsetOfRegamma1DLUT must run first.
        /// </summary>
        private static bool AddRegamma1DLUT(MHC2 MHC2data, uint TagOffset, ref ICC_Binary2String Data)
        {
            bool result = true;
            if (Data.bs == null)
            {
                return false;
            }
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    int disp_tagOffset = Data.bs[TagOffset + 24 + (uint)i * 4] * 0x1000000 + Data.bs[TagOffset + 25 + (uint)i * 4] * 0x10000 + Data.bs[TagOffset + 26 + (uint)i * 4] * 0x100 + Data.bs[TagOffset + 27 + (uint)i * 4];

                    int offSet = (int)(TagOffset + disp_tagOffset);
                    Data.bs[offSet] = 0x73;
                    Data.bs[offSet + 1] = 0x66;
                    Data.bs[offSet + 2] = 0x33;
                    Data.bs[offSet + 3] = 0x32;// 's' 'f' '3' '2'
                    Data.bs[offSet + 4] = 0x00;
                    Data.bs[offSet + 5] = 0x00;
                    Data.bs[offSet + 6] = 0x00;
                    Data.bs[offSet + 7] = 0x00;
                    Data.bs[offSet + 8] = 0x00;
                    Data.bs[offSet + 9] = 0x00;
                    Data.bs[offSet + 10] = 0x00;
                    Data.bs[offSet + 11] = 0x00;
                    Data.bs[offSet + 12] = 0x00;
                    Data.bs[offSet + 13] = (byte)(MHC2data.Gain[i] / 256);
                    Data.bs[offSet + 14] = (byte)((MHC2data.Gain[i]) % 0x100);
                    Data.bs[offSet + 15] = 0x00;

                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        public AICCP_SDR()
        {
        }
        /// <summary>
        /// Always returns an instance, because exceptions from InitializeAsync are swallowed.
        /// Callers must check Data for null to learn whether the build worked.
        /// </summary>
        public static async Task<AICCP_SDR> CreateAsync(byte[] rawData, double[,] nXYZ, EDID_TRAN EDID_e1)
        {
            AICCP_SDR aicc_Sdr = new AICCP_SDR();
            try
            {
                await aicc_Sdr.InitializeAsync(rawData, nXYZ, EDID_e1);
            }
            catch (Exception)
            {

            }
            return aicc_Sdr;
        }

        /// <summary>
        /// Null when Add_MHC2 or ApplyEDIDColorValues returns null, or when the build throws.
        /// </summary>
        public byte[] Data => m_bytesApplied;
        private byte[] m_bytesApplied;

        /// <summary>
        /// Runs three stages inside a task started with Task.Factory.StartNew: insert the MHC2 tag,
        /// replace the colorimetry and tone curves, then write gains computed from the EDID. Each
        /// stage overwrites m_bytesApplied, and a null result skips the stages after it. An
        /// exception in the delegate surfaces at the await, and the catch then sets the field to
        /// null.
        /// </summary>
        private async Task<bool> InitializeAsync(byte[] rawData, double[,] nXYZ, EDID_TRAN EDID_e1)
        {
            bool bstatus = true;
            try
            {

                await Task.Factory.StartNew(() =>
                {

                    m_bytesApplied = Add_MHC2(rawData);
                    if (m_bytesApplied != null)
                    {
                        m_bytesApplied = ApplyEDIDColorValues(m_bytesApplied, nXYZ, EDID_e1.Display_Gamma());
                        if (m_bytesApplied != null)
                        {
                            double[] gainvalue = CalcGain2MHC2tagSDR(EDID_e1);
                            m_bytesApplied = ApplyMHC2Gain(m_bytesApplied, gainvalue);
                        }
                    }
                });

            }
            catch (Exception)
            {
                m_bytesApplied = null;
                bstatus = false;
            }

            return bstatus;
        }
        /// <summary>
        /// Replaces the profile's XYZ values with nXYZ and sets all three tone curves to the same
        /// display gamma through ICC_String2Binary. Returns the bytes from cs(), or null if any
        /// step throws.
        /// </summary>
        private static byte[]? ApplyEDIDColorValues(byte[] rawdata, double[,] nXYZ, double display_gamma)
        {
            byte[]? rawdata_out = null;
            try
            {
                ICC_String2Binary ICCString = new ICC_String2Binary(rawdata);
                ICCString.XYZ = nXYZ;//Update with new colorimetry

                double[] v = [display_gamma, display_gamma, display_gamma];
                ICCString.TRC = v;
                rawdata_out = ICCString.cs();
            }
            catch (Exception)
            {
                rawdata_out = null;
            }
            return rawdata_out;
        }
        /// <summary>
        /// Derives per-channel gains from the EDID primaries and gamma. The primaries give the XR
        /// matrix terms, which go with the reference white's XYZ into XYZ_RGB. Its CR, CG and CB
        /// values then feed MHC2GAINSDR for the R, G and B gains. If a step throws, the method
        /// returns whatever mHC2WGAIN.Gain already held.
        /// </summary>
        private static double[] CalcGain2MHC2tagSDR(EDID_TRAN EDID_e1)
        {
            MHC2WGAIN mHC2WGAIN = new MHC2WGAIN();
            try
            {
                Color_space_info COLORSPACE = new Color_space_info();

                COLORSPACE.Rx = EDID_e1.Red_x();
                COLORSPACE.Ry = EDID_e1.Red_y();
                COLORSPACE.Gx = EDID_e1.Green_x();
                COLORSPACE.Gy = EDID_e1.Green_y();
                COLORSPACE.Bx = EDID_e1.Blue_x();
                COLORSPACE.By = EDID_e1.Blue_y();
                COLORSPACE.Wx = EDID_e1.White_x();
                COLORSPACE.Wy = EDID_e1.White_y();
                COLORSPACE.gamma = EDID_e1.Display_Gamma();

                // The white used for the gains is this fixed chromaticity, not the EDID white read
                // above.
                xy_XYZ WXY = new xy_XYZ();
                WXY.x = 0.313f;
                WXY.y = 0.329f;
                WXY.Y = 1;

                //  Convert into XYZtoRGB matrix 
                XYZ_RGB XYZ2RGB = new XYZ_RGB();

                XYZ2RGB.XR11 = COLORSPACE.XR11();
                XYZ2RGB.XR12 = COLORSPACE.XR12();
                XYZ2RGB.XR13 = COLORSPACE.XR13();
                XYZ2RGB.XR21 = COLORSPACE.XR21();
                XYZ2RGB.XR22 = COLORSPACE.XR22();
                XYZ2RGB.XR23 = COLORSPACE.XR23();
                XYZ2RGB.XR31 = COLORSPACE.XR31();
                XYZ2RGB.XR32 = COLORSPACE.XR32();
                XYZ2RGB.XR33 = COLORSPACE.XR33();
                XYZ2RGB.gamma = COLORSPACE.gamma;
                XYZ2RGB.X = WXY.X();
                XYZ2RGB.Y = WXY.Y;
                XYZ2RGB.Z = WXY.Z();

                // Gain
                MHC2GAINSDR Mhc2GainSDR = new MHC2GAINSDR();
                Mhc2GainSDR.CR = XYZ2RGB.CR();
                Mhc2GainSDR.CG = XYZ2RGB.CG();
                Mhc2GainSDR.CB = XYZ2RGB.CB();
                Mhc2GainSDR.gamma = COLORSPACE.gamma;

                double[] v = [Mhc2GainSDR.R_gain(), Mhc2GainSDR.G_gain(), Mhc2GainSDR.B_gain()];
                mHC2WGAIN.Gain = v;
            }
            catch (Exception)
            {
            }
            return mHC2WGAIN.Gain;
        }
        /// <summary>
        /// Hands the bytes and gains to ICC_String2BinaryMHC2Gain and returns what its cs()
        /// produces. Because the assignments are in their own try block, cs() still runs even if
        /// setting a property throws.
        /// </summary>
        private static byte[] ApplyMHC2Gain(byte[] rawdata, double[] Gain)
        {
            ICC_String2BinaryMHC2Gain ICCString = new ICC_String2BinaryMHC2Gain();
            try
            {
                ICCString.bs = rawdata;
                ICCString.Gain = Gain;
            }
            catch (Exception)
            {
            }
            return ICCString.cs();
        }
    }
#pragma warning restore CS8602
}
