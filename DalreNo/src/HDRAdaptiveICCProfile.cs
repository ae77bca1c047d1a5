using System;
using System.Linq;
using System.Threading.Tasks;
using DalreNo.AICC_Install;
using DalreNo.Common;

namespace DalreNo
{
    internal class HDRAdaptiveICCProfile : AbstractAdaptiveICCProfile
    {
        /// <summary>
        /// The base constructor runs first, so the suffix, profile type and version set here
        /// overwrite any base defaults.
        /// </summary>
        public HDRAdaptiveICCProfile() : base()
        {
            m_ICCFileSuffix = "_HDR";
            m_ICCProfileType = ICCProfileType.HDR;
            InitializeHDRVersion();
        }

        // Sets ICC file version for HDR from registry
        public void InitializeHDRVersion()
               {
            string strHDRVersion = string.Empty;
            if (Common.CGenericUtility.GetCurrentVersion("HDRVersion", out strHDRVersion) && !string.IsNullOrEmpty(strHDRVersion))
            {
                m_CurrentAICCVersion = strHDRVersion; 
            }
            else
            {
                // "1" is the fallback when the registry version is missing or empty.
                m_CurrentAICCVersion = "1";
            }
        }

        /// <summary>
        /// Entry method for AICC profile updates
        /// </summary>
        /// <returns> Errors / Success </returns>
        public override async Task<ICCProfileUpdateStatus> UpdateAsync()
        {
            ICCProfileUpdateStatus status = ICCProfileUpdateStatus.Fail;

            try
            {
                // load AICCP database xml
                status = await Load();
                if (status != ICCProfileUpdateStatus.Success)
                {
                    return status;
                }

                // Load the ICC file
                status = await LoadICCFile();

                // No ICC file means AICC is not to be installed
                if (status == ICCProfileUpdateStatus.ICC_FileNotFound)
                {
                    return ICCProfileUpdateStatus.Success;
                }

                if (status != ICCProfileUpdateStatus.Success)
                {
                    return status;
                }

                // Reset status
                status = ICCProfileUpdateStatus.Fail;

                //3. Apply (Using the dll)
                if (await Apply())
                {
                    UpdateProfileDesc();

                    //4. SaveICC (Save the ICC to Program Data folder)
                    if (await SaveICC())
                    {
                        //5. Set default ICC profile to OS
                        if (await SetDefaultColorProfile())
                        {
                            status = ICCProfileUpdateStatus.Success;
                        }
                    }
                }

                //Save install profile status
                if (status == ICCProfileUpdateStatus.Success)
                {
                    // Install status is recorded only after every step has succeeded, so a partial
                    // install is never marked as done.
                    await SaveInstallProfileStatus();
                }
            }
            catch (Exception)
            {
                status = ICCProfileUpdateStatus.Fail;
            }
            return status;
        }

        // Call DLL API for updateing ICC file data
        public override async Task<bool> Apply()
        {
            bool success = true;

            // Check for original ICC data
            if (ICCdata_original == null)
            {
                return false;
            }

            try
            {
                DalreNo.AICC_Install.HDR.AICCP_HDR aiccp = await DalreNo.AICC_Install.HDR.AICCP_HDR.CreateAsync(ICCdata_original, nCIEXYZ, EDID_e1);

                // A null result or a failed build leaves ICCdata_updated unchanged and fails.
                if (aiccp != null && aiccp.Data != null)
                {
                    ICCdata_updated = aiccp.Data;
                }
                else
                {
                    success = false;
                }

            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

    }
}
