using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Threading.Tasks;

using DalreNo.AICC_Install.Helper;
using DalreNo.Common;

namespace DalreNo
{
    /// <summary>
    /// Base for the adaptive profile types. Each operation reads the panel's EDID, builds file
    /// names from the product code, and then works on the files, the registry or the profile
    /// manager. Failures come back as false or Fail and are never thrown.
    /// </summary>
    abstract class AbstractAdaptiveICCProfile
    {
        /// <summary>
        /// Local variables
        /// </summary>
        protected byte[] ICCdata_original;
        /// <summary>
        /// After LoadICCFile this refers to the same array as ICCdata_original. A change made in
        /// place to one shows in the other. Only UpdateProfileDesc gives it a new array.
        /// </summary>
        protected byte[] ICCdata_updated;

        /// <summary>
        /// SHA-256 of the base profile bytes. SaveSystemProfileStatus writes it under the base file
        /// name. It stays null until LoadICCFile has run, so save only after loading.
        /// </summary>
        protected byte[] m_baseICCsha256HashBytes;
        /// <summary>
        /// Derived types set the suffix. It goes into both file names, and it is the substring used
        /// to find the base profile value among the registry value names.
        /// </summary>
        protected string m_ICCFileSuffix = string.Empty;
        protected string m_CurrentAICCVersion = string.Empty;
        /// <summary>
        /// Stored in the registry as a DWord and passed to the profile manager as an int.
        /// InitInstalledICCFileDetails looks up installed profiles by comparing against this value.
        /// </summary>
        protected ICCProfileType m_ICCProfileType;

        protected EDID_TRAN EDID_e1 = new EDID_TRAN();
        protected string def_FileName = string.Empty;
        protected string m_strBaseICCProfileName = string.Empty;
        protected string m_strAICCFilePath = string.Empty;
        protected string m_strAdaptiveICCFileName = string.Empty;

        /// <summary>
        /// Five rows of XYZ: red, green, blue, white and black, in that order, as xy2XYZ fills
        /// them. Columns are X, Y, Z.
        /// </summary>
        protected double[,] nCIEXYZ = new double[5, 3];
        protected string m_productIdEDID = string.Empty;
        protected double[] Gain = new double[3];
       
        /// <summary>
        /// To get the display target color values using EDID info 
        /// And prepares the adaptive color profile data
        /// </summary>
        public abstract Task<bool> Apply();

        /// <summary>
        /// Update AICC profile algorithm differs based on AICC profile type. So derived class should implement this
        /// </summary>
        public abstract Task<ICCProfileUpdateStatus> UpdateAsync();

        /// <summary>
        /// Set base profile as display Profile to associate to color panel.
        /// This can be used while unintalling AICC profiles
        /// </summary>
        /// <returns>true on success</returns>
        public async Task<bool> SetDefaultColorProfile()
        {
            // Starts as false, so an exception gives false.
            bool returnValue = false;
            try
            {
                AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                if (profileMgrComponent != null)
                {
                   // Passes both the adaptive and the base name. If neither initializer has run,
                   // both are still empty strings.
                   returnValue = await profileMgrComponent.SetAllProfilesAndAssocBase(m_strAdaptiveICCFileName, m_strBaseICCProfileName, (int)m_ICCProfileType);
                }
            }
            catch (Exception)
            {
                //continue to cleanup and exit if any error occurs.
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Disassociate profile from color system
        /// </summary>
        /// <returns>true on success</returns>
        public async Task<bool> DisassociateProfile()
        {
            // Starts as true. If the manager call never happens, the method reports success.
            bool returnValue = true;
            try
            {
                //load ICC file
                ICCProfileUpdateStatus ret = await Load();
                if (ret != ICCProfileUpdateStatus.Success)
                {
                    return false;
                }

                // Must run after Load. The file names are built from m_productIdEDID, which Load
                // sets.
                if (!InitICCFileDetails())
                {
                    return false;
                }

                //Disassociate user profile which was associated in next login or next user login with this command
                //Once we disassociate this adaptive profile from user level display then when logoff and login back our profile will be disassociated and base profile will be associated again!!!
                AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                if (profileMgrComponent != null)
                {
                    returnValue = await profileMgrComponent.DisAssociateProfile(m_strAdaptiveICCFileName, (int)m_ICCProfileType);
                }
            }
            catch (Exception)
            {
                //continue to cleanup and exit if any error occurs.
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Remove profile from the temp AICC subfolder
        /// </summary>
        /// <returns>true on success</returns>
        public async Task<bool> RemoveProfile()
        {
            bool bStatus = true;
            try
            {
                // The delete runs on a worker thread. Awaiting it brings any exception back here,
                // where it becomes false.
                await Task.Factory.StartNew(() =>
                 {
                     //Delete the System Profile
                     if (File.Exists(m_strAICCFilePath))
                     {
                         // A missing file counts as success. Only an exception reports false.
                         File.Delete(m_strAICCFilePath);
                     }
                 });
            }
            catch (Exception)
            {
                //continue to return status whether the file has removed or not. This API doesn't guarantee whether file has removed or not.
                bStatus = false;
            }

            return bStatus;
        }

        /// <summary>
        /// Reset to Default profile
        /// </summary>
        /// <returns>true on success</returns>
        public async Task<bool> ResetDefaultProfile(WinProfileType type)
        {
            // Stays false when the type is neither User nor System.
            bool returnValue = false;
            try
            {
                AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                if (profileMgrComponent != null)
                {
                    if (type == WinProfileType.User)
                    {
                        returnValue = await profileMgrComponent.SetUserProfile(m_strBaseICCProfileName, (int)m_ICCProfileType);
                    }
                    else if (type == WinProfileType.System)
                    {
                        returnValue = await profileMgrComponent.SetSystemProfile(m_strBaseICCProfileName, (int)m_ICCProfileType);
                    }
                }
            }
            catch (Exception)
            {
                //continue to cleanup and exit if any error occurs.
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Is current ICC profile in the System Registry in reset state
        /// </summary>
        /// <returns>true if profile reset else false</returns>
        public async Task<bool> IsSystemProfileResetOrDisassociate()
        {
            bool bRet = false;
            try
            {
                int state = (int)ProfileStatus.InvalidRegStateValue;
                // The names come from the registry record of an installed profile, not from the
                // current EDID. This works even after the adaptive file has been deleted.
                if (InitInstalledICCFileDetails(m_ICCProfileType))
                {
                    AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                    if (profileMgrComponent != null)
                    {
                        //AICC profile will be deleted once its associated as device profile so base profile will be the filename [without ext] for finding the state
                        string adaptiveICC = m_strAdaptiveICCFileName + Constants.ICCFileExtn;
                        string baseICC = m_strBaseICCProfileName + Constants.ICCFileExtn;
                        state = await profileMgrComponent.GetSystemProfileState(adaptiveICC, baseICC, (int)m_ICCProfileType);
                        // Any other state, or the invalid starting value, gives false.
                        bRet = ((ProfileStatus)state == ProfileStatus.ProfileReset || (ProfileStatus)state == ProfileStatus.ProfileDisassociated);
                    }
                }
            }
            catch (Exception)
            {
                //continue to cleanup and exit if any error occurs.
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Restores the user level profile when it is in reset or disassociated state.
        /// </summary>
        /// <returns>ICCProfileUpdateStatus</returns>
        public async Task<ICCProfileUpdateStatus> VerifyAndUpdateUserProfile()
        {
            // Returns Success even when the manager results are ignored or the state needs no
            // action. Only a missing registry record or an exception gives Fail.
            ICCProfileUpdateStatus ret = ICCProfileUpdateStatus.Success;
            try
            {
                // Both the adaptive and the base name must be found in the registry, or nothing is
                // restored.
                if (!InitInstalledICCFileDetails(m_ICCProfileType))
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                if (profileMgrComponent != null)
                {
                    //AICC profile will be deleted once its associated as device profile so base profile will be the filename [without ext] for finding the state
                    string adaptiveICC = m_strAdaptiveICCFileName + Constants.ICCFileExtn;
                    string baseICC = m_strBaseICCProfileName + Constants.ICCFileExtn;
                    ProfileStatus state = (ProfileStatus)await profileMgrComponent.GetUserProfileState(adaptiveICC, baseICC, (int)m_ICCProfileType);
                    // Reset means set the adaptive profile again. Disassociated means associate it
                    // again. Any other state is left alone.
                    if (state == ProfileStatus.ProfileReset)
                    {
                        await profileMgrComponent.SetUserProfile(adaptiveICC, (int)m_ICCProfileType);
                    }
                    else if (state == ProfileStatus.ProfileDisassociated)
                    {
                        await profileMgrComponent.AssociateUserProfile(adaptiveICC, (int)m_ICCProfileType);
                    }
                }
            }
            catch (Exception)
            {
                ret = ICCProfileUpdateStatus.Fail;
            }

            return ret;
        }

        /// <summary>
        /// Restores the system level profile when it is in reset or disassociated state.
        /// </summary>
        /// <returns>ICCProfileUpdateStatus</returns>
        public async Task<ICCProfileUpdateStatus> VerifyAndUpdateSystemProfile()
        {
            // Same rules as VerifyAndUpdateUserProfile, applied at system level.
            ICCProfileUpdateStatus ret = ICCProfileUpdateStatus.Success;
            try
            {
                if (!InitInstalledICCFileDetails(m_ICCProfileType))
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                if (profileMgrComponent != null)
                {
                    //AICC profile will be deleted once its associated as device profile so base profile will be the filename [without ext] for finding the state
                    string adaptiveICC = m_strAdaptiveICCFileName + Constants.ICCFileExtn;
                    string baseICC = m_strBaseICCProfileName + Constants.ICCFileExtn;
                    ProfileStatus state = (ProfileStatus)await profileMgrComponent.GetSystemProfileState(adaptiveICC, baseICC, (int)m_ICCProfileType);
                    // Reset leads to SetSystemProfile. Disassociated leads to
                    // AssociateSystemProfile.
                    if (state == ProfileStatus.ProfileReset)
                    {
                        await profileMgrComponent.SetSystemProfile(adaptiveICC, (int)m_ICCProfileType);
                    }
                    else if (state == ProfileStatus.ProfileDisassociated)
                    {
                        await profileMgrComponent.AssociateSystemProfile(adaptiveICC, (int)m_ICCProfileType);
                    }
                }
            }
            catch (System.Exception)
            {
                ret = ICCProfileUpdateStatus.Fail;
            }

            return ret;
        }

        /// <summary>
        /// Force reset as ICM display profile and install it for associating devicwide
        /// </summary>
        /// <param name="type">user/system</param>
        /// <returns>ICCProfileUpdateStatus</returns>
        public async Task<ICCProfileUpdateStatus> ForceResetDefaultProfile(WinProfileType type)
        {
            ICCProfileUpdateStatus ret = ICCProfileUpdateStatus.Success;
            try
            {
                //load ICC file
                ret = await Load();
                if (ret != ICCProfileUpdateStatus.Success)
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                if (!InitICCFileDetails())
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                // Sets the base profile back, not the adaptive one.
                bool status = await ResetDefaultProfile(type);
                ret = status ? ICCProfileUpdateStatus.Success : ICCProfileUpdateStatus.Fail;
            }
            catch (Exception)
            {
                ret = ICCProfileUpdateStatus.Fail;
            }

            return ret;
        }

        /// <summary>
        /// Force set as ICM display profile and associates device wide.
        /// </summary>
        /// <param name="type">user/system</param>
        /// <returns>ICCProfileUpdateStatus</returns>
        public async Task<ICCProfileUpdateStatus> ForceSetDefaultProfile(WinProfileType type)
        {
            ICCProfileUpdateStatus ret = ICCProfileUpdateStatus.Success;
            try
            {
                //load ICC file
                ret = await Load();
                if (ret != ICCProfileUpdateStatus.Success)
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                if (!InitICCFileDetails())
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                // An unknown type leaves this false, so the method returns Fail.
                bool status = false;
                AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                if (profileMgrComponent != null)
                {
                    if (type == WinProfileType.User)
                    {
                        status = await profileMgrComponent.SetUserProfile(m_strAdaptiveICCFileName, (int)m_ICCProfileType);
                    }
                    else if (type == WinProfileType.System)
                    {
                        status = await profileMgrComponent.SetSystemProfile(m_strAdaptiveICCFileName, (int)m_ICCProfileType);
                    }
                }
                ret = status ? ICCProfileUpdateStatus.Success : ICCProfileUpdateStatus.Fail;
                // The registry record is written only after the profile has been set. Its result
                // is not checked, so a failed save still returns Success.
                if (ret == ICCProfileUpdateStatus.Success)
                {
                    //Save the installed Profile Status in the registry
                    await SaveInstallProfileStatus();
                }
            }
            catch (Exception)
            {
                ret = ICCProfileUpdateStatus.Fail;
            }

            return ret;
        }

        /// <summary>
        /// Makes the adaptive profile the default where it is not.
        /// </summary>
        /// <returns>ICCProfileUpdateStatus</returns>
        public async Task<ICCProfileUpdateStatus> VerifyDefaultProfileAndSetDefault()
        {
            ICCProfileUpdateStatus ret = ICCProfileUpdateStatus.Success;
            try
            {
                //load ICC file
                ret = await Load();
                if (ret != ICCProfileUpdateStatus.Success)
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                if (!InitICCFileDetails())
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                bool status = false;
                AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                if (profileMgrComponent != null)
                {
                    status = await profileMgrComponent.VerifyDefaultAndSetProfile(m_strAdaptiveICCFileName, m_strBaseICCProfileName, (int)m_ICCProfileType);
                }
                ret = status ? ICCProfileUpdateStatus.Success : ICCProfileUpdateStatus.Fail;
            }
            catch (Exception)
            {
                ret = ICCProfileUpdateStatus.Fail;
            }

            return ret;
        }

        /// <summary>
        /// Associates ICM display profile.
        /// </summary>
        /// <param name="profileType">user/system</param>
        /// <returns>ICCProfileUpdateStatus</returns>
        public async Task<ICCProfileUpdateStatus> AssociateProfile(WinProfileType profileType)
        {
            // Load overwrites this. After that only the association result decides the outcome.
            ICCProfileUpdateStatus ret = ICCProfileUpdateStatus.Success;
            try
            {
                //load ICC file
                ret = await Load();
                if (ret != ICCProfileUpdateStatus.Success)
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                if (!InitICCFileDetails())
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                bool status = false;
                AICCCoreComponent.AICCProfileManager profileMgrComponent = new AICCCoreComponent.AICCProfileManager();
                if (profileMgrComponent != null)
                {
                    if (profileType == WinProfileType.User)
                    {
                        status = await profileMgrComponent.AssociateUserProfile(m_strAdaptiveICCFileName, (int)m_ICCProfileType);
                    }
                    else if (profileType == WinProfileType.System)
                    {
                        status = await profileMgrComponent.AssociateSystemProfile(m_strAdaptiveICCFileName, (int)m_ICCProfileType);
                    }
                    ret = status ? ICCProfileUpdateStatus.Success : ICCProfileUpdateStatus.Fail;
                }
            }
            catch (Exception)
            {
                ret = ICCProfileUpdateStatus.Fail;
            }
            return ret;
        }

        /// <summary>
        /// Load native EDID and creates respective adaptive AICC profile
        /// </summary>
        /// <returns></returns>
        public async Task<ICCProfileUpdateStatus> Load()
        {
            // Order matters here. The EDID is read first, checked against limits, and then turned
            // into XYZ. The product code is taken last.
            ICCProfileUpdateStatus status = ICCProfileUpdateStatus.Success;
            try
            {
                // Read the EDID
                EDID_READ2 EdidRead2 = await EDID_READ2.Instance();
                // A null block means the EDID could not be read. Nothing else is computed.
                byte[,] EDID_d1 = EdidRead2.EdidBlock();
                if (EDID_d1 == null)
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                // Create the type constructor for valid EDID
                ColorValidator checker = await ColorValidator.CreateAsync();
                if (checker == null)
                {
                    return ICCProfileUpdateStatus.Fail;
                }

                // Read the EDID
                byte[,] EDID_d2 = EdidRead2.EdidBlock();

                // Each transform creates its own validator.
                EDID_e1 = await EDIDtransform(EDID_d1);
                EDID_TRAN EDID_R = await EDIDtransform(EDID_d2);

                //Check EDID_e1 against YUZU limits
                if (!EDID_e1.check())
                {
                    return ICCProfileUpdateStatus.IncorrectColorValues;
                }

                // Calculate the RGB color space CIEXYZ data of EDID
                Color_space_info Color_Space_info = Color_matrix(EDID_e1);
                // The white row comes from the EDID white point, not from Wx and Wy.
                nCIEXYZ = xy2XYZ(Color_Space_info, EDID_e1);

                // Read EDID for PRODUCT CODE comparison
                m_productIdEDID = EDID_R.ID_Product_Code();
            }
            catch (Exception)
            {
                status = ICCProfileUpdateStatus.Fail;
            }
            return status;
        }

        /// <summary>
        /// Returns the first value name that contains the suffix. An empty suffix matches the first
        /// name. If there is no match, or the list is null or empty, it returns an empty string.
        /// </summary>
        public string GetBaseProfileFromInstalledRegValues(string[] values)
        {
            string activeProfile = string.Empty;
            try
            {
                if (null != values && values.Length > 0)
                {
                    foreach (string strVal in values)
                    {
                        //Base profile value name contains the ICC file suffix
                        if (strVal.Contains(m_ICCFileSuffix))
                        {
                            activeProfile = strVal;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                activeProfile = string.Empty;
            }

            return activeProfile;
        }

        public bool InitInstalledICCFileDetails(ICCProfileType type)
        {
            bool ret = true;
            try
            {
                // Looks through every profile subkey under the system key. The first one whose
                // type matches supplies both names.
                using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(Constants.RegAICCSystemProfiles))
                {
                    if (subKey != null)
                    {
                        string[] aiccProfileName = subKey.GetSubKeyNames();
                        if (null != aiccProfileName && aiccProfileName.Length > 0)
                        {
                            foreach (string strKeyName in aiccProfileName)
                            {
                                using (RegistryKey keyAICCProfile = subKey.OpenSubKey(strKeyName))
                                {
                                    // Skips subkeys whose type value is missing or not a DWord.
                                    // GetValueKind throws on a missing value, and the catch turns
                                    // that into false.
                                    if (null != keyAICCProfile && keyAICCProfile.GetValueKind(Constants.RegKeyProfieType) == RegistryValueKind.DWord)
                                    {
                                        uint iProfileType = Convert.ToUInt32(keyAICCProfile.GetValue(Constants.RegKeyProfieType));
                                        if (iProfileType == (uint)type)
                                        {
                                            m_strAdaptiveICCFileName = strKeyName;
                                            m_strBaseICCProfileName = GetBaseProfileFromInstalledRegValues(keyAICCProfile.GetValueNames());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The fields are not cleared first. If no match is found, names left over from an
                // earlier call can still make this true.
                ret = (!string.IsNullOrEmpty(m_strAdaptiveICCFileName) && !string.IsNullOrEmpty(m_strBaseICCProfileName));
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Initialize the ICC file details user for loading and saving ICC files.
        /// </summary>
        /// <returns>true on success</returns>
        public bool InitICCFileDetails()
        {
            bool ret = true;
            try
            {
                // A zero return from GetSystemDirectory means failure.
                StringBuilder sb = new StringBuilder(NativeMethods.MAX_PATH);
                if (sb != null)
                {
                    // A return larger than the capacity means the buffer was too small. That case
                    // is not checked here and still counts as success.
                    ret = (0u != NativeMethods.GetSystemDirectory(sb, (uint)sb.Capacity));
                    if (ret == true)
                    {
                        string strSystemFolderWithColorSubDIR = sb + Constants.WinColorDirectoryPathSuffix;

                        //Base ICC File path
                        m_strBaseICCProfileName = Constants.ICCFilePrefix + m_productIdEDID + m_ICCFileSuffix + Constants.ICCFileExtn;
                        def_FileName = strSystemFolderWithColorSubDIR + m_strBaseICCProfileName;

                        //Adaptive ICC file path in the system color directory
                        m_strAdaptiveICCFileName = Constants.AdaptiveICCProfilePrefix + "_" + Constants.AICCProfileVersionPrefix + m_CurrentAICCVersion + "_" +
                                                               Constants.ICCFilePrefix + m_productIdEDID + m_ICCFileSuffix + Constants.ICCFileExtn;
                        m_strAICCFilePath = strSystemFolderWithColorSubDIR + m_strAdaptiveICCFileName;
                    }
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        // LoadICCFile loaded and calculates hash data
        public async Task<ICCProfileUpdateStatus> LoadICCFile()
        {
            ICCProfileUpdateStatus status = ICCProfileUpdateStatus.Success;

            // The product code comes from Load, so Load must succeed first.
            if (string.IsNullOrEmpty(this.m_productIdEDID))
            {
                return ICCProfileUpdateStatus.Fail;
            }

            try
            {
                // The result is ignored. If it fails, def_FileName keeps its previous value.
                InitICCFileDetails();

                if (!File.Exists(def_FileName))
                {
                    return ICCProfileUpdateStatus.ICC_FileNotFound;
                }

                await Task.Factory.StartNew(() =>
                {
                    // Load the Windows ICC file and hash data
                    ICCdata_original = LoadFromFile(def_FileName);

                    using SHA256 sha256Hash = SHA256.Create();
                    m_baseICCsha256HashBytes = sha256Hash.ComputeHash(ICCdata_original);

                    // ICCdata_updated is where we will change the profile.
                    ICCdata_updated = ICCdata_original;
                });
            }
            catch (Exception)
            {
                return ICCProfileUpdateStatus.Fail;
            }

            return status;
        }

        public byte[] LoadFromFile(string plugfilename_)
        {
            byte[] rtfilearray = null;
            try
            {
                using (FileStream fileStream = new FileStream(plugfilename_, FileMode.Open, FileAccess.Read))
                {
                    if (fileStream != null)
                    {
                        byte[] b = new byte[fileStream.Length];
                        // A single Read can return fewer bytes than requested, and the count is
                        // not checked.
                        fileStream.Read(b, 0, b.Length);
                        rtfilearray = b;
                    }
                }
            }
            catch (Exception)
            {
                rtfilearray = null;
            }

            return rtfilearray;
        }

        /// <summary>
        /// Prefixes the profile's dmdd description with the adaptive prefix, so the adaptive
        /// profile is told apart in the colour settings. An empty or missing description leaves the
        /// data unchanged and still returns true.
        /// </summary>
        public bool UpdateProfileDesc()
        {
            bool retVal = true;
            try
            {
                ICCDataToString iccDataToString = new ICCDataToString();
                iccDataToString.bs = ICCdata_updated;

                //Read the old profile description so its as customized profile it will be reflected in the profile description on the color settings
                string strProfileDescDMDD = iccDataToString.dmdd();
                if (!string.IsNullOrEmpty(strProfileDescDMDD))
                {
                    //Prepare profile desc as adaptive profile prefix with original profile desc string
                    string profileDesc = Constants.AdaptiveICCProfilePrefix + " " + strProfileDescDMDD;
                    ICCDataToBinary iccDataToBinary = new ICCDataToBinary();
                    iccDataToBinary.bs = ICCdata_updated;
                    iccDataToBinary.dmdd = profileDesc;
                    ICCdata_updated = iccDataToBinary.cs_dmdd_updated();
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// SaveFile catches its own errors and returns false. This catch is only a second guard.
        /// </summary>
        public async Task<bool> SaveICC()
        {
            //The status cannot be treated as FAIL, especially in scenarios when AICC installtion gets initiated while existing adaptive profile resets are happening.
            bool ret = true;
            try
            {
                ret = await SaveFile(ICCdata_updated, m_strAICCFilePath);
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Save the AICC installed profile in the registry with the hash value
        /// So that the adaptive profile will be validated before reset the profiles
        /// </summary>
        public async Task<bool> SaveInstallProfileStatus()
        {
            bool bRet = false;
            bool bSaveSystemProfileStatus = false;
            try
            {
                // Both names are stored without the extension. The base name is taken from
                // def_FileName, so InitICCFileDetails must have run.
                string basefileName = Path.GetFileNameWithoutExtension(def_FileName);
                string strFileName = Path.GetFileNameWithoutExtension(m_strAdaptiveICCFileName);
                if (!string.IsNullOrEmpty(basefileName) && !string.IsNullOrEmpty(strFileName))
                {
                    // The system record is written before the user record. Both must succeed for
                    // the method to return true.
                    bSaveSystemProfileStatus = SaveSystemProfileStatus(basefileName, strFileName);
                    bRet = await SaveUserProfileStatus(basefileName, strFileName);
                }
            }
            catch (Exception)
            {
                bRet = false;
                bRet = false;
            }

            // If either name is empty, nothing is written and the method returns false.
            return bRet && bSaveSystemProfileStatus;
        }

        /// <summary>
        /// Save file
        /// </summary>
        /// <param name="IccData">ICC binary</param>
        /// <param name="SaveFileName">to save</param>
        /// <returns>true on success</returns>
        public async Task<bool> SaveFile(byte[] IccData, String SaveFileName)
        {
            bool bStatus = true;
            try
            {
                // FileMode.Create replaces any existing adaptive file.
                using (FileStream fs = new FileStream(SaveFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    await fs.WriteAsync(IccData, 0, IccData.Length);
                }
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Save user level profile status.
        /// </summary>
        /// <param name="strBaseICCProfile">Base profile file name without extention</param>
        /// <param name="strAICCProfile">Adaptive profile file name without extention</param>
        /// <returns></returns>
        private async Task<bool> SaveUserProfileStatus(string strBaseICCProfile, string strAICCProfile)
        {
            bool returnValue = true;
            try
            {
                AICCCoreComponent.AICCCore gatherAicc = new AICCCoreComponent.AICCCore();
                if (gatherAicc != null)
                {
                    // Only the adaptive name is passed on. The base name parameter is not used
                    // here.
                    await gatherAicc.SaveUserProfile(strAICCProfile);
                }
            }
            catch (Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Save system level profile status
        /// </summary>
        /// <param name="strBaseICCProfile">Base profile file name without extention</param>
        /// <param name="strAICCProfile">Adaptive profile file name without extention</param>
        private bool SaveSystemProfileStatus(string strBaseICCProfile, string strAICCProfile)
        {
            bool bRet = true;
            try
            {
                // Writes to HKLM, which usually needs administrator rights. A denied write becomes
                // false.
                using (RegistryKey subKey = Registry.LocalMachine.CreateSubKey(Constants.RegAICCSystemProfiles + "\\" + strAICCProfile))
                {
                    if (subKey != null)
                    {
                        // The value name is the base file name and the data is its hash, stored as
                        // binary. GetBaseProfileFromInstalledRegValues later finds this name by
                        // the suffix.
                        subKey.SetValue(strBaseICCProfile, m_baseICCsha256HashBytes);
                        // The type value written here has the same role as the RegKeyProfieType
                        // value that InitInstalledICCFileDetails reads. It is written as an int,
                        // so it is stored as a DWord.
                        subKey.SetValue(Constants.RegKeyProfileType, (int)m_ICCProfileType);
                    }
                }
            }
            catch (Exception)
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// To prepares the color space info of the adaptive profile
        /// </summary>
        /// <param name="strEDID">EDID x,y coordinates.</param>
        /// <returns>Color space info with primaries, white point and gamma</returns>
        private Color_space_info Color_matrix(EDID_TRAN strEDID)
        {
            // The primaries and gamma come from the EDID. The white point is fixed at D50 (x
            // 0.3457, y 0.3585), which is the ICC profile connection white.
            return new Color_space_info()
            {
                Rx = strEDID.Red_x(),
                Ry = strEDID.Red_y(),
                Gx = strEDID.Green_x(),
                Gy = strEDID.Green_y(),
                Bx = strEDID.Blue_x(),
                By = strEDID.Blue_y(),
                Wx = 0.3457f,
                Wy = 0.3585f,
                gamma = strEDID.Display_Gamma()
            };
        }

        /// <summary>
        /// convert x, y of Color space to XYZ
        /// </summary>
        /// <param name="e1">RGB Color space on EDID with x, y coordinatesm</param>
        /// <returns>XYZ</returns>
        private double[,] xy2XYZ(Color_space_info e1, EDID_TRAN EDID)
        {
            RGB_xyY rgb_xyY = new RGB_xyY();
            double[,] nCIEXYZ = new double[5, 3];

            rgb_xyY.RX11 = e1.RX11();
            rgb_xyY.RX12 = e1.RX12();
            rgb_xyY.RX13 = e1.RX13();
            rgb_xyY.RX21 = e1.RX21();
            rgb_xyY.RX22 = e1.RX22();
            rgb_xyY.RX23 = e1.RX23();
            rgb_xyY.RX31 = e1.RX31();
            rgb_xyY.RX32 = e1.RX32();
            rgb_xyY.RX33 = e1.RX33();
            rgb_xyY.gamma = e1.gamma;

            // Red Calculate
            rgb_xyY.iR = 255;
            rgb_xyY.iG = 0;
            rgb_xyY.iB = 0;

            nCIEXYZ[0, 0] = rgb_xyY.X();
            nCIEXYZ[0, 1] = rgb_xyY.Y();
            nCIEXYZ[0, 2] = rgb_xyY.Z();

            // Green Calculate
            rgb_xyY.iR = 0;
            rgb_xyY.iG = 255;
            rgb_xyY.iB = 0;

            nCIEXYZ[1, 0] = rgb_xyY.X();
            nCIEXYZ[1, 1] = rgb_xyY.Y();
            nCIEXYZ[1, 2] = rgb_xyY.Z();

            // Blue Calculate
            rgb_xyY.iR = 0;
            rgb_xyY.iG = 0;
            rgb_xyY.iB = 255;

            nCIEXYZ[2, 0] = rgb_xyY.X();
            nCIEXYZ[2, 1] = rgb_xyY.Y();
            nCIEXYZ[2, 2] = rgb_xyY.Z();

            // White Calculate
            double tmp_whitex = EDID.White_x();
            double tmp_whitey = EDID.White_y();
            // White is normalized so that Y = 1. For example, x 0.3127 and y 0.3290 give X ≈
            // 0.9505 and Z ≈ 1.0891. If y is zero the row stays at zero, which avoids dividing by
            // zero.
            if (tmp_whitey > double.Epsilon)
            {
                nCIEXYZ[3, 0] = tmp_whitex / tmp_whitey;
                nCIEXYZ[3, 1] = 1;
                nCIEXYZ[3, 2] = (1 - tmp_whitex - tmp_whitey) / tmp_whitey;
            }

            // All channels at zero give the black point in row 4.
            rgb_xyY.iR = 0;
            rgb_xyY.iG = 0;
            rgb_xyY.iB = 0;

            nCIEXYZ[4, 0] = rgb_xyY.X();
            nCIEXYZ[4, 1] = rgb_xyY.Y();
            nCIEXYZ[4, 2] = rgb_xyY.Z();

            return nCIEXYZ;
        }

        /// <summary>
        /// Transform from 2-dimensional array to 128bytes EDID data
        /// </summary>
        /// <param name="dd">[dimension1, dimension2]</param>
        private async Task<EDID_TRAN> EDIDtransform(byte[,] dd)
        {
            // EDID byte[,] transform to byte[]
            ColorValidator checker = await ColorValidator.CreateAsync();
            EDID_TRAN EDID = new EDID_TRAN(checker)
            {
                raw = dd.Cast<byte>().ToArray()
            };
            return EDID;
        }
    }
}
