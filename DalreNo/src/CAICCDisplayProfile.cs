using System;
using System.IO;
using AICCBusinessLogic;
using Microsoft.Win32;
using System.Threading.Tasks;
using DalreNo.Common;
using RenroZa;
using RenroZa.Interface;

namespace DalreNo
{
    /// <summary>
    /// A value holder class for AICC profile.
    /// </summary>
    class CAICCDisplayProfile : IAICCDisplayProfile, IDisplayColor
    {
        public CAICCDisplayProfile()
        {
            m_strAICCProfileName = string.Empty;
            m_bInitialized = false;
        }

        /// <summary>
        /// A function to identify whether the ICC file exists or not.
        /// </summary>
        public bool IsProfileFileExist()
        {
            // False when the path is still empty, that is, before InitializeAsync has built the
            // file name.
            return File.Exists(m_strAICCFilePath);
        }

        /// <summary>
        /// A function to identify whether the ICC file is default one or not.
        /// </summary>
        public async Task<bool> IsAICCPDefaultProfile()
        {
            bool boolStatus = false;
            try
            {
                AICCCoreComponent.AICCCore aiccCore = new AICCCoreComponent.AICCCore();
                if (aiccCore != null)
                {
                    boolStatus = await aiccCore.IsDefaultSysProfile(
                       (int)DeviceType.Display,
                        m_strAICCProfileName);
                }
            }
            catch (AggregateException ae)
            {
                boolStatus = false;
            }
            catch (Exception ex)
            {
                boolStatus = false;
            }
            return boolStatus;
        }

        /// <summary>
        /// Function to retrieve the version details from registry.
        /// </summary>
        /// <param name="response"> 
        /// This parameter will be initialized with the version details.
        /// </param>
        /// <returns>
        /// True : If version details fetched succesfully from registry.
        /// False: Otherwise.
        /// </returns>
        /// 
        public bool GetCurrentVersion(string version, out string response)
        {
            bool bStatus = true;
            string retVersion = string.Empty;
            response = string.Empty;
            try
            {
                using (RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.RegCurrentVersion))
                {
                    if (regKey != null)
                    {
                        // A value of any other registry type comes back null through the cast and
                        // is treated as absent, so the response stays empty while the method still
                        // returns true.
                        string value = regKey.GetValue(version, string.Empty) as string;

                        if (value != null)
                        {
                            retVersion = Convert.ToString(value);
                            if (!string.IsNullOrEmpty(retVersion))
                            {
                                response = retVersion;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Function to initialize SDR version details.
        /// </summary>
        /// 
        public async Task<bool> InitializeSDRVersion()
        {
            bool Status = true;

            try
            {
                await Task.Factory.StartNew(() =>
                {
                    string version = string.Empty;
                    // Falls back to the built-in version when the registry read fails or yields an
                    // empty string.
                    if (this.GetCurrentVersion(Constants.RegKeySDRVersion, out version) &&
                        !string.IsNullOrEmpty(version))
                    {
                        m_CurrentAICCVersion = version;
                    }

                    //Currently set default values.
                    else
                    {
                        m_CurrentAICCVersion = Constants.SDRAICCProfileCurrentVersion;
                    }
                });
            }
            catch (AggregateException ae)
            {
                Status = false;
            }
            catch (Exception ex)
            {
                Status = false;
            }
            return Status;
        }

        /// <summary>
        /// Function to initiliaze ICC File related details
        /// </summary>
        /// <param name="strProductID"></param>
        /// <returns> boolean true/false </returns>
        /// 
        private async Task<bool> InitializeICCFileDetails(string strProductID)
        {
            bool Status = true;

            try
            {
                await Task.Factory.StartNew(() =>
                  {
                      string strWinColorDir = Environment.GetFolderPath(Environment.SpecialFolder.System)
                         + Constants.WinColorDirPath;

                      // Depends on the version set by InitializeSDRVersion, so that must run
                      // first. The name is
                      // prefix_versionprefix+version_fileprefix+productID+suffix+extension.
                      m_strAICCProfileName = Constants.AdaptiveICCProfilePrefix + "_" + Constants.AICCProfileVersionPrefix + m_CurrentAICCVersion
                         + "_" + Constants.ICCFilePrefix + strProductID
                         + Constants.SDR_ICCFileSuffix + Constants.ICCFileExtn;

                      // WinColorDirPath is appended straight after the system folder, so it must
                      // supply the separators that join the folder to the file name.
                      m_strAICCFilePath = strWinColorDir + m_strAICCProfileName;
                  });
            }
            catch (AggregateException ae)
            {
                Status = false;
            }
            catch (Exception ex)
            {
                Status = false;
            }
            return Status;
        }

        /// <summary>
        /// function to initialize display parameters from ICC file
        /// </summary>
        /// <returns> boolean true/false </returns>
        /// 
        private async Task<bool> InitializeColorValues()
        {
            bool status = true;
            try
            {
                // A missing or unreadable file gives null, which leaves the color values unchanged
                // and still returns true.
                byte[] byteAICCData = await ReadBi(m_strAICCFilePath);

                if (byteAICCData != null)
                {
                    ICC_Binary2String aiccFileInfo = new ICC_Binary2String(byteAICCData);

                    // Each row of the matrix is read as one primary, and x and y are taken from
                    // the first two entries of that row divided by the row's sum. A zero row sum
                    // gives NaN, or infinity when the dividend is not zero.
                    float redX = aiccFileInfo.nCIEXYZ_XYZ()[0, 0];
                    float redY = aiccFileInfo.nCIEXYZ_XYZ()[0, 1];
                    float redZ = aiccFileInfo.nCIEXYZ_XYZ()[0, 2];

                    float greenX = aiccFileInfo.nCIEXYZ_XYZ()[1, 0];
                    float greenY = aiccFileInfo.nCIEXYZ_XYZ()[1, 1];
                    float greenZ = aiccFileInfo.nCIEXYZ_XYZ()[1, 2];

                    float blueX = aiccFileInfo.nCIEXYZ_XYZ()[2, 0];
                    float blueY = aiccFileInfo.nCIEXYZ_XYZ()[2, 1];
                    float blueZ = aiccFileInfo.nCIEXYZ_XYZ()[2, 2];

                    // Example: row 0.4361, 0.2225, 0.0139 sums to 0.6725, giving x 0.648 and y
                    // 0.331.
                    m_Red_x = redX / (redX + redY + redZ);
                    m_Red_x = (float)(Math.Round(m_Red_x, 3));

                    m_Red_y = redY / (redX + redY + redZ);
                    m_Red_y = (float)(Math.Round(m_Red_y, 3));


                    m_Green_x = greenX / (greenX + greenY + greenZ);
                    m_Green_x = (float)(Math.Round(m_Green_x, 3));

                    m_Green_y = greenY / (greenX + greenY + greenZ);
                    m_Green_y = (float)(Math.Round(m_Green_y, 3));


                    m_Blue_x = blueX / (blueX + blueY + blueZ);
                    m_Blue_x = (float)(Math.Round(m_Blue_x, 3));

                    m_Blue_y = blueY / (blueX + blueY + blueZ);
                    m_Blue_y = (float)(Math.Round(m_Blue_y, 3));
                }
            }
            catch (Exception ex)
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Function to read the binary content of a file.
        /// </summary>
        /// <param name="strFilePath"> file path </param>
        /// <returns> byte[] array </returns>
        /// 

        private static async Task<byte[]> ReadBi(string strFilePath)
        {
            try
            {
                using (FileStream sourceStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read))
                {
                    if (sourceStream != null)
                    {
                        // Read the source file into a byte array.
                        byte[] byteBuffer = new byte[sourceStream.Length];
                        // A single ReadAsync call may return fewer bytes than requested; the count
                        // it returns is not checked, so any unread tail stays zero.
                        await sourceStream.ReadAsync(byteBuffer, 0, byteBuffer.Length);

                        return byteBuffer;
                    }
                }

            }
            catch (Exception ex)
            {
                //Ignore Error
            }
            return null;
        }

        /// <summary>
        /// Function to initialize version, ICC file details and color values.
        /// </summary>
        /// <param name="strProductId"></param>
        /// 

        public async Task<bool> InitializeAsync(string strProductId)
        {
            bool Status = true;

            // Without a product ID no file name can be built, so nothing is initialized.
            if (string.IsNullOrEmpty(strProductId))
            {
                return false;
            }

            try
            {
                // The order matters: the version feeds the file name, and the file name feeds the
                // color read.
                if ((await InitializeSDRVersion()) == true)
                {
                    if ((await InitializeICCFileDetails(strProductId)) == true)
                    {
                        if ((await InitializeColorValues()) == true)
                        {
                            // Status is always true here, so the initialized flag is set only when
                            // all three steps succeed; a failed step leaves the flag false while
                            // the method still returns true.
                            m_bInitialized = Status;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Status = false;
            }

            return Status;
        }

        /// <summary>
        /// A function to return red_x.
        /// </summary>
        /// 
        public float Red_x()
        {
            return m_Red_x;
        }

        /// <summary>
        /// A function to return red_y.
        /// </summary>
        /// 
        public float Red_y()
        {
            return m_Red_y;
        }

        /// <summary>
        /// A function to return green_x.
        /// </summary>
        /// 
        public float Green_x()
        {
            return m_Green_x;
        }

        /// <summary>
        /// A function to return green_y.
        /// </summary>
        /// 
        public float Green_y()
        {
            return m_Green_y;
        }

        /// <summary>
        /// A function to return blue_x.
        /// </summary>
        /// 
        public float Blue_x()
        {
            return m_Blue_x;
        }

        /// <summary>
        /// A function to return blue_y.
        /// </summary>
        /// 
        public float Blue_y()
        {
            return m_Blue_y;
        }

        /// <summary>
        /// A function to denote the initialization status of this class.
        /// </summary>
        /// 
        public bool IsInitialized()
        {
            return m_bInitialized;
        }


        private string m_strAICCProfileName = string.Empty;
        private string m_CurrentAICCVersion = string.Empty;
        private string m_strAICCFilePath = string.Empty;

        /*Color parameters*/
        private float m_Red_x;
        private float m_Red_y;
        private float m_Green_x;
        private float m_Green_y;
        private float m_Blue_x;
        private float m_Blue_y;
        private bool m_bInitialized;
    }
}
