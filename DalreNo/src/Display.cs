using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace DalreNo
{
    /// <summary>
    /// Reads the panel's red, green and blue chromaticity from EDID, keeps it rounded to three
    /// decimals, and compares it with the copy saved in the registry to tell whether the panel was
    /// replaced.
    /// </summary>
    internal class Display
    {

        #region Private Members

        //Red/x
        private double m_Red_x;
        //Red/y
        private double m_Red_y;
        //Green/x
        private double m_Green_x;
        //Green/y
        private double m_Green_y;
        //Blue/x
        private double m_Blue_x;
        //Blue/y
        private double m_Blue_y;
        //Is object initilized
        private bool m_bInitilaized;
        //Panel product ID
        private string m_productID = string.Empty;
        //AICC profile name
        private string m_AICCPProfileName = string.Empty;
        //AICC profile full path
        private string m_strAICCFilePath = string.Empty;
        
        #endregion

        #region Ctor

        public Display()
        {
            m_productID = string.Empty;
        }

        /// <summary>
        /// Any failure during initialisation is swallowed, so the returned object may be
        /// uninitialised, with zero coordinates and an empty file path; callers get no error
        /// signal.
        /// </summary>
        public static async Task<Display> CreateAsync()
        {
            Display newObject = new Display(); 
            try
            {
                await newObject.InitializeAsync();

            }
            catch (Exception)
            {
                //Nothing to do here

            }
            return newObject;
        }

        #endregion

        #region Public Methods

        //This method checks whether the panel is replaced or no
        public async Task<bool> IsPanelReplaced()
        {
            bool bPanelReplaced = false;
            try
            {
                ColorStatus colorStatus;

                //First check if AICCP file not exists, then return true
                if (!System.IO.File.Exists(m_strAICCFilePath))
                {
                    return true;
                }

                //Compare the saved color values with the current panel's color values
                colorStatus = await CheckDiffOfColorValues();
                // Only NotMatching counts as replaced; None, returned when the registry values
                // cannot be read or compared, is treated as not replaced.
                bPanelReplaced = colorStatus == ColorStatus.NotMatching;
            }
            catch (Exception)
            {
                // Exceptions report "not replaced", the opposite of the missing-file case above.
                bPanelReplaced = false;
            }
            return bPanelReplaced;
        }

        /// <summary>
        /// Returns EDID_TRAN built from the raw EDID block
        /// </summary>
        /// <param name="x"> raw EDID block </param>
        /// <returns></returns>
        private EDID_TRAN EDIDtransform(byte[,] x)
        {
            EDID_TRAN ret = null;
            try
            {
                ret = new EDID_TRAN();
                // Cast<byte> flattens the two-dimensional block in row-major order, so EDID_TRAN's
                // byte offsets are indices into that flattened array.
                ret.raw = x.Cast<byte>().ToArray();
            }
            catch (Exception)
            {
                //Nothing to do here.
            }
            return ret;
        }

        /// <summary>
        /// Initilization of panel color details & AICCP file name to be produced
        /// </summary>
        /// <returns>bool</returns>
        private async Task<bool> InitializeAsync()
        {
            bool bStatus = true;
            try
            {
                //getting edid block.
                byte[,] edidRaw = (await EDID_READ2.Instance()).EdidBlock();

                //Getting color profiles
                EDID_TRAN edidTran = EDIDtransform(edidRaw);

                //Allowing 3rd decimal precision
                m_Red_x = Math.Round(edidTran.Red_x(), 3);
                m_Red_y = Math.Round(edidTran.Red_y(), 3);
                m_Green_x = Math.Round(edidTran.Green_x(), 3);
                m_Green_y = Math.Round(edidTran.Green_y(), 3);
                m_Blue_x = Math.Round(edidTran.Blue_x(), 3);
                m_Blue_y = Math.Round(edidTran.Blue_y(), 3);

                // The product ID becomes part of the profile file name, so a panel with a
                // different ID maps to a different file and IsPanelReplaced sees it as missing.
                m_productID = edidTran.ID_Product_Code();

                //Initialize AICCP name and file name
                InitAICCPFileDetails();
                m_bInitilaized = true;
            }
            catch (AggregateException)
            {
                bStatus = false;
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        //Initialize file names and AICCP versions
        private bool InitAICCPFileDetails()
        {
            bool bStatus = true;
            try
            {
                string strVersion = string.Empty;
                if (Common.CGenericUtility.GetCurrentVersion(Common.Constants.RegKeySDRVersion, out strVersion))
                {
                    StringBuilder systemPath = new StringBuilder(NativeMethods.MAX_PATH);

                    //Gets AICCP file name
                    if (systemPath != null)
                    {
                        bStatus = NativeMethods.GetSystemDirectory(systemPath, (uint)systemPath.Capacity) != 0;
                        if (bStatus)
                        {
                            string strICCFilePath = systemPath + Common.Constants.WinColorDirectoryPathSuffix;

                            // For example, with version "3" and product ID "1234" this yields
                            // prefix_<version prefix>3_<ICC prefix>1234_SDR plus the extension,
                            // placed under the system colour directory.
                            m_AICCPProfileName = Common.Constants.AdaptiveICCProfilePrefix + "_" + Common.Constants.AICCProfileVersionPrefix + strVersion + "_" + Common.Constants.ICCFilePrefix + m_productID + Common.Constants.SDR_ICCFileSuffix + Common.Constants.ICCFileExtn;
                            m_strAICCFilePath = strICCFilePath + m_AICCPProfileName;
                        }
                    }
                }

            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        //Check if the Reg key exists or not
        private async Task<bool> IsColorRegKeyExist(string regKey)
        {
            bool bStatus = false;
            try
            {
                await Task.Factory.StartNew(() => 
                {
                using (RegistryKey rKey = Registry.LocalMachine.OpenSubKey(regKey))
                    {

                        bStatus = rKey != null;

                    }
                });
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        //delete key
        private async Task<bool> DeleteColorRegKey(string strKey, string strSubKey)
        {
            bool bStatus = false;
            try
            {
                await Task.Factory.StartNew(() => {
                using (RegistryKey rKey = Registry.LocalMachine.OpenSubKey(strKey, true))
                    {
                        if (rKey != null)
                        {
                            // DeleteSubKey throws if the subkey has subkeys of its own; that
                            // exception is caught below.
                            rKey.DeleteSubKey(strSubKey);
                        }
                    }
                });
            }
            catch (Exception)
            {
                bStatus = false;
            }

            // This always returns false, even after a successful delete, so the result carries no
            // meaning.
            return bStatus;
        }

        /// <summary>
        /// This method will copy the current system's color values in registry for idetify if there is any change made in it with aiccp color values on subsequest run
        /// </summary>
        /// <returns>true/false</returns>
        public async Task<bool> SaveColorValuesAsync()
        {
            bool bStatus = true;
            try
            {
                // StartNew with an async lambda returns Task<Task>; the inner task is awaited too,
                // so the registry writes are done, and their exceptions caught, before this returns.
                await await Task.Factory.StartNew(async () => {
                    UTF8Encoding objUtf8 = new UTF8Encoding();
                    //Delete existing EDID key
                    if (await IsColorRegKeyExist(Common.Constants.RegAICCEDID))
                    {
                        // The old key is removed first so that no values from an earlier panel are
                        // left beside the new ones.
                        await DeleteColorRegKey(Common.Constants.RegAICC, Common.Constants.RegSubKeyEDID);
                    }
                    using (RegistryKey rKey = Registry.LocalMachine.CreateSubKey(Common.Constants.RegAICCEDID))
                    {
                        if (rKey != null)
                        {
                            //Saves red color x,y value in reg value
                            byte[] bytRed = objUtf8.GetBytes(m_Red_x.ToString() + ":" + m_Red_y.ToString());
                            if (bytRed != null)
                            {
                                rKey.SetValue(Common.Constants.RegKeyRedXY, bytRed, RegistryValueKind.Binary);
                            }

                            //Saves green color x,y value in reg value
                            byte[] bytGreen = objUtf8.GetBytes(m_Green_x.ToString() + ":" + m_Green_y.ToString());
                            if (bytGreen != null)
                            {
                                rKey.SetValue(Common.Constants.RegKeyGreenXY, bytGreen, RegistryValueKind.Binary);
                            }

                            //Saves blue color x,y value in reg value
                            byte[] bytBlue = objUtf8.GetBytes(m_Blue_x.ToString() + ":" + m_Blue_y.ToString());
                            if (bytBlue != null)
                            {
                                rKey.SetValue(Common.Constants.RegKeyBlueXY, bytBlue, RegistryValueKind.Binary);
                            }
                        }
                    }

                });
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// This method will check the difference of current AICCP supporing display vs previous AICCP color range:
        /// </summary>
        /// <returns>NotMatching - If the AICCP color range mismatches
        /// Matching - If the AICCP color range matches
        ///</returns>
        public async Task<ColorStatus> CheckDiffOfColorValues()
        {
            ColorStatus status = ColorStatus.None;
            bool bStatus;
            try
            {
                bStatus = true;

                await Task.Factory.StartNew(() => 
                {
                    ColorValue objCurrentColor = null;

                    //current color values will be fetched
                    bStatus = GetCurrentColorValues(out objCurrentColor);
                    if (bStatus == true && objCurrentColor != null)
                    {
                        // Exact double equality works only because both sides went through the
                        // same three-decimal rounding and the same text round-trip.
                        status = ColorStatus.NotMatching;  // We are under the presumption that the color values are not matching

                        if (objCurrentColor.R_X == m_Red_x && objCurrentColor.R_Y == m_Red_y && objCurrentColor.G_X == m_Green_x && objCurrentColor.G_Y == m_Green_y && objCurrentColor.B_X == m_Blue_x && objCurrentColor.B_Y == m_Blue_y)
                        {
                            status = ColorStatus.Matching;
                        }
                    }
                });
            }
            catch (Exception)
            {
                status = ColorStatus.None;
            }
            return status;
        }

        /// <summary>
        /// Returns true even when the value is not binary or is unparsable; the outputs then stay
        /// 0, which forces a mismatch unless the panel coordinate is also 0.
        /// </summary>
        private bool GetColorXYValuesFromRegKey(ref RegistryKey rKey, String strKeyValue, out Double Xvalue, out Double Yvalue)
        {
            bool bStatus = true;
            Xvalue = 0;
            Yvalue = 0;
            try
            {
                byte[] bytData = null;
                // GetValueKind throws when the value is missing; that is caught and reported as
                // false.
                if (rKey.GetValueKind(strKeyValue) == RegistryValueKind.Binary)
                {
                    bytData = rKey.GetValue(strKeyValue) as byte[];
                    if (bytData != null)
                    {
                        string strData = System.Text.Encoding.UTF8.GetString(bytData);

                        if (!string.IsNullOrEmpty(strData))
                        {
                            //Split the values with delimeter.
                            string[] splitData = strData.Split(new[] { ':' });
                            // With extra ':' separators only the first and last parts are used;
                            // with no separator both refer to the same text.
                            string strXVal = splitData.FirstOrDefault();
                            string strYVal = splitData.LastOrDefault();

                            //Data validation.
                            if (!string.IsNullOrEmpty(strXVal) && !string.IsNullOrEmpty(strYVal))
                            {
                                double dvalue;
                                if (double.TryParse(strXVal, out dvalue))
                                {
                                    Xvalue = dvalue;
                                }
                                if (double.TryParse(strYVal, out dvalue))
                                {
                                    Yvalue = dvalue;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        private bool GetCurrentColorValues(out ColorValue objColorVal)
        {
            bool bStatus = true;
            // On any failure the caller receives a ColorValue with default fields, but it must
            // check the returned bool first.
            objColorVal = new ColorValue();
            RegistryKey regKey = null;

            try
            {
                regKey = Registry.LocalMachine.OpenSubKey(Common.Constants.RegAICCEDID);
                // A missing key leaves bStatus true with a default ColorValue, so the comparison
                // yields NotMatching rather than None.
                if (regKey != null)
                {
                    double Xvalue, Yvalue;
                    ColorValue colVal = new ColorValue();

                    //Current Red - X and Y
                    bStatus = GetColorXYValuesFromRegKey(ref regKey, Common.Constants.RegKeyRedXY, out Xvalue, out Yvalue);
                    if (bStatus)
                    {
                        colVal.R_X = Xvalue;
                        colVal.R_Y = Yvalue;

                        //Current Green - X and Y
                        bStatus = GetColorXYValuesFromRegKey(ref regKey, Common.Constants.RegKeyGreenXY, out Xvalue, out Yvalue);
                        if (bStatus)
                        {
                            colVal.G_X = Xvalue;
                            colVal.G_Y = Yvalue;

                            //Current Blue - X and Y
                            bStatus = GetColorXYValuesFromRegKey(ref regKey, Common.Constants.RegKeyBlueXY, out Xvalue, out Yvalue);
                            if (bStatus)
                            {
                                colVal.B_X = Xvalue;
                                colVal.B_Y = Yvalue;
                                objColorVal = colVal;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                bStatus = false;
            }
            finally
            {
                if (regKey != null)
                {
                    regKey.Close();
                }
            }
            return bStatus;
        }
        #endregion
    }
}
