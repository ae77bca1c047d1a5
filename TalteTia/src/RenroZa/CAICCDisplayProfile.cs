/*
 * Finds the adaptive ICC profile file for a display product and derives the CIE xy chromaticities
 * of its red, green and blue primaries from the XYZ values in that profile. InitializeAsync runs
 * three steps in order: it takes the version string from the registry or a constant fallback,
 * builds the profile name and path from that version and the product ID, then reads and parses the
 * file into six coordinates rounded to three decimals. IsProfileFileExist and
 * IsAICCPDefaultProfile use the name and path set there, so before initialization they work on
 * empty strings. Each step catches its failures and reports them as a false result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenroZa.Interface;
using DalreNo.Common;
using DalreNo;
using Microsoft.Win32;
using AICCCoreComponent;

namespace RenroZa
{
    class CAICCDisplayProfile : IAICCDisplayProfile, IDisplayColor
    {
        #region private variables
        /// <summary>
        /// Chromaticity coordinates, each rounded to three decimals by InitializeColorValues; 0
        /// until then.
        /// </summary>
        private float m_Red_x;
        private float m_Red_y;
        private float m_Green_x;
        private float m_Green_y;
        private float m_Blue_x;
        private float m_Blue_y;
        /// <summary>
        /// Set from InitializeColorValues' result inside InitializeAsync, and stays false if an
        /// earlier step fails.
        /// </summary>
        private bool m_bInitialized = false;
        private string m_strAICCProfileName = string.Empty;
        private string m_CurrentAICCVersion = string.Empty;
        private string m_strAICCFilePath = string.Empty;
        #endregion

        #region public functions
        public CAICCDisplayProfile()
        {
            m_strAICCProfileName = string.Empty;
            m_bInitialized = false;
        }
        public bool IsProfileFileExist()
        {
            return System.IO.File.Exists(m_strAICCFilePath);
        }
        /// <summary>
        /// Asks AICCCore whether m_strAICCProfileName is a default system profile, passing 1 as the
        /// first argument; any exception gives false.
        /// </summary>
        public async Task<bool> IsAICCPDefaultProfile()
        {
            try
            {
                AICCCoreComponent.AICCCore core = new AICCCoreComponent.AICCCore();
                if (core != null)
                {
                    return await core.IsDefaultSysProfile(1, m_strAICCProfileName);
                }
            }
            catch (AggregateException) { return false; }
            catch (Exception) { return false; }
            return false;
        }
        private async Task<byte[,]> EDID_byte_bios()
        {
            EDID_READ2 edid2 = await EDID_READ2.Instance();
            return edid2.EdidBlock();
        }
        private DalreNo.EDID_TRAN EDIDtransform(byte[,] dd)
        {
            DalreNo.EDID_TRAN e2t = null;
            try
            {
                e2t = new DalreNo.EDID_TRAN();
                // Cast<byte>() enumerates a 2-D array in row-major order, so the flattened raw
                // bytes start with all of row 0.
                e2t.raw = dd.Cast<byte>().ToArray();
                return e2t;
            }
            catch (Exception e) { }
            return e2t;
        }
        /// <summary>
        /// Returns false only when one of the four caught exceptions occurs; a missing key or value
        /// still returns true with strVersion empty. A value that is not a string, such as a DWORD,
        /// becomes null through the as cast and is treated as absent.
        /// </summary>
        public bool GetCurrentVersion(string strVersionKey, out string strVersion)
        {
            bool Status = true;
            string strRegVersion = string.Empty;
            strVersion = string.Empty;
            try
            {
                using (RegistryKey CurrentVersionSubKey = Registry.LocalMachine.OpenSubKey(Constants.RegCurrentVersion))
                {
                    if (CurrentVersionSubKey != null)
                    {
                        var value = CurrentVersionSubKey.GetValue(strVersionKey, string.Empty) as string;
                        if (value != null)
                        {
                            strRegVersion = Convert.ToString(value);
                            if (!string.IsNullOrEmpty(strRegVersion))
                            {
                                strVersion = strRegVersion;
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException) { Status = false; }
            catch (ObjectDisposedException) { Status = false; }
            catch (System.IO.IOException) { Status = false; }
            catch (ArgumentException) { Status = false; }
            return Status;
        }
        public async Task<bool> InitializeSDRVersion()
        {
            bool Status = true;
            try
            {
                // The registry read runs inside a task from Task.Factory.StartNew; a failed read
                // or an empty version falls back to the constant.
                await Task.Factory.StartNew(() =>
                {
                    string strTempAICCVersion = string.Empty;
                    if (GetCurrentVersion(Constants.RegKeySDRVersion, out strTempAICCVersion) && !string.IsNullOrEmpty(strTempAICCVersion))
                    {
                        m_CurrentAICCVersion = strTempAICCVersion;
                    }
                    else
                    {
                        m_CurrentAICCVersion = Constants.SDRAICCProfileCurrentVersion;
                    }
                });
            }
            catch (AggregateException) { Status = false; }
            catch (Exception) { Status = false; }
            return Status;
        }
        private async Task<bool> InitializeICCFileDetails(string strProductID)
        {
            bool status = true;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    // Plain string concatenation, so WinColorDirPath must supply the separators
                    // around the folder; the path is the system folder, then WinColorDirPath, then
                    // the profile name.
                    string strDriverPath = Environment.GetFolderPath(Environment.SpecialFolder.System) + Constants.WinColorDirPath;
                    // Uses m_CurrentAICCVersion, so InitializeSDRVersion must have run first.
                    m_strAICCProfileName = Constants.AdaptiveICCProfilePrefix +
                                                           "_" +
                                                           Constants.AICCProfileVersionPrefix +
                                                           m_CurrentAICCVersion +
                                                           "_" +
                                                           Constants.ICCFilePrefix +
                                                           strProductID +
                                                           Constants.SDR_ICCFileSuffix +
                                                           Constants.ICCFileExtn;
                    m_strAICCFilePath = strDriverPath + m_strAICCProfileName;
                });
            }
            catch (Exception) { status = false; }
            return status;
        }
        private async Task<bool> InitializeColorValues()
        {
            bool status = true;
            ICC_Binary2String x2y;
            try
            {
                byte[] byteAICCFileData = await ReadBi(m_strAICCFilePath);
                if (byteAICCFileData != null)
                {
                    x2y = new ICC_Binary2String();
                    x2y.bs = byteAICCFileData;
                    float x;
                    float y;
                    float z;
                    // nCIEXYZ_XYZ() is called again for each element; row 0 feeds the red
                    // coordinates, row 1 green and row 2 blue, with columns X, Y, Z.
                    x = x2y.nCIEXYZ_XYZ()[0, 0];
                    y = x2y.nCIEXYZ_XYZ()[0, 1];
                    z = x2y.nCIEXYZ_XYZ()[0, 2];

                    float x1;
                    float y1;
                    float z1;
                    x1 = x2y.nCIEXYZ_XYZ()[1, 0];
                    y1 = x2y.nCIEXYZ_XYZ()[1, 1];
                    z1 = x2y.nCIEXYZ_XYZ()[1, 2];

                    float x2;
                    float y2;
                    float z2;
                    x2 = x2y.nCIEXYZ_XYZ()[2, 0];
                    y2 = x2y.nCIEXYZ_XYZ()[2, 1];
                    z2 = x2y.nCIEXYZ_XYZ()[2, 2];

                    // x = X / (X + Y + Z) and y = Y / (X + Y + Z). For example, X 0.4361, Y 0.2225
                    // and Z 0.0139 sum to 0.6725, giving x ≈ 0.6485, rounded to 0.648, and y ≈
                    // 0.3309, rounded to 0.331. An all-zero row gives NaN.
                    m_Red_x = x / (x + y + z);
                    m_Red_x = (float)Math.Round(m_Red_x, 3);
                    m_Red_y = y / (x + y + z);
                    m_Red_y = (float)Math.Round(m_Red_y, 3);
                    m_Green_x = x1 / (x1 + y1 + z1);
                    m_Green_x = (float)Math.Round(m_Green_x, 3);
                    m_Green_y = y1 / (x1 + y1 + z1);
                    m_Green_y = (float)Math.Round(m_Green_y, 3);
                    m_Blue_x = x2 / (x2 + y2 + z2);
                    m_Blue_x = (float)Math.Round(m_Blue_x, 3);
                    m_Blue_y = y2 / (x2 + y2 + z2);
                    m_Blue_y = (float)Math.Round(m_Blue_y, 3);
                }
            }
            catch (Exception) { status = false; }
            return status;
        }
        /// <summary>
        /// Reads the whole file into one array with a single ReadAsync call; any exception, such as
        /// a missing file, gives null.
        /// </summary>
        private static async Task<byte[]> ReadBi(string strFilePath)
        {
            byte[] readerbytes = null;
            try
            {
                using System.IO.FileStream fs = new System.IO.FileStream(strFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                if (fs != null)
                {
                    readerbytes = new byte[fs.Length];
                    await fs.ReadAsync(readerbytes, 0, readerbytes.Length);
                    fs.Close();
                }
            }
            catch (AggregateException) { readerbytes = null; }
            catch (Exception) { readerbytes = null; }
            return readerbytes;
        }
        /// <summary>
        /// Returns false for an empty product ID without touching any state; otherwise each step
        /// runs only if the one before it returned true.
        /// </summary>
        public async Task<bool> InitializeAsync(string strProductId)
        {
            bool Status = true;
            if (string.IsNullOrEmpty(strProductId))
                return false;
            try
            {
                Status = await InitializeSDRVersion();
                if (Status)
                {
                    Status = await InitializeICCFileDetails(strProductId);
                    if (Status)
                    {
                        Status = await InitializeColorValues();
                        m_bInitialized = Status;
                    }
                }
            }
            catch (Exception) { Status = false; }
            return Status;
        }

        /// <summary>
        /// These return the stored coordinates, which hold parsed values only after InitializeAsync
        /// has returned true.
        /// </summary>
        public float Red_x() { return m_Red_x; }
        public float Red_y() { return m_Red_y; }
        public float Green_x() { return m_Green_x; }
        public float Green_y() { return m_Green_y; }
        public float Blue_x() { return m_Blue_x; }
        public float Blue_y() { return m_Blue_y; }
        public bool IsInitialized() { return m_bInitialized; }
        #endregion
    }
}
