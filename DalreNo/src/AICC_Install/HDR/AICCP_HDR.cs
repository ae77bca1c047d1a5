/*
 * Builds an adjusted ICC profile byte array from a raw profile, a 3x3 XYZ matrix and EDID data.
 * CreateAsync makes an instance and runs InitializeAsync, which does three steps on a background
 * task. ApplyEDIDColorValues writes the matrix and the EDID gamma into the profile.
 * CalcGain2MHC2tag derives red, green and blue gains from the EDID primaries and a fixed white
 * point, and ApplyMHC2Gain writes those gains into the result of the first step. The finished
 * bytes are exposed through Data, which is null whenever initialization threw.
 */
using DalreNo.AICC_Install.Helper;
using System;
using System.Threading.Tasks;

namespace DalreNo.AICC_Install.HDR
{
    public class AICCP_HDR
    {
        /// <summary>
        /// Written only from InitializeAsync's background task; null before initialization and
        /// after a failed one.
        /// </summary>
        private byte[] m_bytesApplied;

        /// <summary>
        /// An object is returned even when initialization fails, so callers must check Data for
        /// null rather than rely on a thrown exception.
        /// </summary>
        public static async Task<AICCP_HDR> CreateAsync(byte[] rawData, double[,] nXYZ, EDID_TRAN EDID_e1)
        {
            AICCP_HDR obj = new AICCP_HDR();
            try
            {
                await obj.InitializeAsync(rawData, nXYZ, EDID_e1);
            }
            catch (Exception)
            {
            }            
            return obj;
        }

        public byte[] Data
        {
            get
            {
                return m_bytesApplied;
            }
        }

        /// <summary>
        /// Any exception from the three steps reaches the catch through the await, clears Data and
        /// returns false. Calling it again on the same object replaces Data.
        /// </summary>
        public async Task<bool> InitializeAsync(byte[] rawData, double[,] nXYZ, EDID_TRAN EDID_e1)
        {
            bool bStatus = true;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    // The steps are chained: the gains are written into the output of the colour
                    // step, not into rawData.
                    m_bytesApplied = ApplyEDIDColorValues(rawData, nXYZ, EDID_e1.Display_Gamma());
                    double[] MHC2gain = CalcGain2MHC2tag(m_bytesApplied, EDID_e1);
                    m_bytesApplied = ApplyMHC2Gain(m_bytesApplied, MHC2gain);
                });
            }
            catch (Exception ex)
            {
                m_bytesApplied = null;
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Returns null when reading or rebuilding the profile throws, so the caller gets null
        /// instead of an exception.
        /// </summary>
        private static byte[] ApplyEDIDColorValues(byte[] bytes, double[,] nXYZ, double gamma)
        {
            byte[] bytesApplied = null;
            try
            {
                ICC_String2Binary sB = new ICC_String2Binary(bytes);

                sB.XYZ = nXYZ;

                // The same gamma is used for all three channels.
                double[] TRC = new double[] { gamma, gamma, gamma };
                sB.TRC = TRC;
                bytesApplied = sB.cs();
            }
            catch (Exception ex)
            {
                bytesApplied = null;
            }
            return bytesApplied;
        }

        /// <summary>
        /// The 3x3 matrix computed by Color_space_info from the EDID primaries, together with the
        /// white XYZ, feeds toPQ. Its IGR, IGG and IGB results become the channel gains. On an
        /// exception, whatever mg.Gain holds at that point is returned.
        /// </summary>
        private static double[] CalcGain2MHC2tag(byte[] raw, EDID_TRAN EDID_e1)
        {

            MHC2WGAIN mg = new MHC2WGAIN();
            try
            {
                Color_space_info cs = new Color_space_info();
                cs.Rx = EDID_e1.Red_x();
                cs.Ry = EDID_e1.Red_y();
                cs.Gx = EDID_e1.Green_x();
                cs.Gy = EDID_e1.Green_y();
                cs.Bx = EDID_e1.Blue_x();
                cs.By = EDID_e1.Blue_y();
                cs.Wx = EDID_e1.White_x();
                cs.Wy = EDID_e1.White_y();
                cs.gamma = EDID_e1.Display_Gamma();
                /*
                 * Start calculating gain matrix
                 */
                xy_XYZ white = new xy_XYZ();
                XYZ_RGB_EOTF2084 toPQ = new XYZ_RGB_EOTF2084();

                MHC2GAIN gain = new MHC2GAIN();
                toPQ.XR11 = cs.XR11();
                toPQ.XR12 = cs.XR12();
                toPQ.XR13 = cs.XR13();
                toPQ.XR21 = cs.XR21();
                toPQ.XR22 = cs.XR22();
                toPQ.XR23 = cs.XR23();
                toPQ.XR31 = cs.XR31();
                toPQ.XR32 = cs.XR32();
                toPQ.XR33 = cs.XR33();
                // The white chromaticity is fixed here. EDID White_x and White_y only go into cs
                // and do not set this point.
                white.x = 0.31270000338554382;
                white.y = 0.32899999618530273;
                white.Y = 1.0;
                toPQ.X = white.X();
                toPQ.Y = white.Y;
                toPQ.Z = white.Z();

                // The gain values are narrowed to float here, then widened back to double in the
                // Gains array.
                gain.CR = (float)toPQ.IGR();
                gain.CG = (float)toPQ.IGG();
                gain.CB = (float)toPQ.IGB();
                double[] Gains = new double[] { gain.R_gain(), gain.G_gain(), gain.B_gain() };
                mg.Gain = Gains;
            }
            catch (Exception ex)
            {
            }
            return mg.Gain;
        }

        /// <summary>
        /// There is no try block, so exceptions pass up to InitializeAsync's catch.
        /// </summary>
        private static byte[] ApplyMHC2Gain(byte[] bytes, double[] gains)
        {
            ICC_String2BinaryMHC2Gain bG = new ICC_String2BinaryMHC2Gain();
            bG.bs = bytes;
            bG.Gain = gains;
            return bG.cs();
        }
    }
}
