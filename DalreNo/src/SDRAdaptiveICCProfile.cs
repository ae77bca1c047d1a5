/*
 * Drives the SDR adaptive profile update. The constructor fixes the file suffix and profile type
 * and takes the version from a registry value, falling back to a built-in constant when the lookup
 * fails or the value is empty. UpdateAsync loads state and the source profile, and Apply has
 * AICCP_SDR build the updated bytes. It then rewrites the description, saves the file and sets it
 * as the default, recording install status only after all of these succeed.
 */
using System;
using System.Threading.Tasks;
using DalreNo.Common;

namespace DalreNo
{
    class SDRAdaptiveICCProfile : AbstractAdaptiveICCProfile
    {
        //Constructor
        public SDRAdaptiveICCProfile()
        {
            m_ICCFileSuffix = Constants.SDR_ICCFileSuffix;
            m_ICCProfileType = ICCProfileType.SDR;
            InitializeSDRVersion();
        }
        public void InitializeSDRVersion()
        {
            string Version = string.Empty;
            if (Common.CGenericUtility.GetCurrentVersion(Constants.RegKeySDRVersion, out Version) && !string.IsNullOrEmpty(Version))
            {
                m_CurrentAICCVersion = Version;
            }
            else
            {
                m_CurrentAICCVersion = Constants.SDRAICCProfileCurrentVersion;
            }
        }
        public override async Task<ICCProfileUpdateStatus> UpdateAsync()
        {
            ICCProfileUpdateStatus status = ICCProfileUpdateStatus.Success;
            try
            {
                status = await Load();
                if (status == ICCProfileUpdateStatus.Success)
                {
                    status = await LoadICCFile();
                }

                if (status == ICCProfileUpdateStatus.Success)
                {
                    // Reset to Fail so that a false result from Apply, SaveICC or
                    // SetDefaultColorProfile leaves the whole update failed.
                    status = ICCProfileUpdateStatus.Fail;
                    if (await Apply())
                    {
                        UpdateProfileDesc();
                        if (await SaveICC())
                        {
                            if (await SetDefaultColorProfile())
                                status = ICCProfileUpdateStatus.Success;
                        }
                        if (status == ICCProfileUpdateStatus.Success)
                        {
                            SaveInstallProfileStatus();
                        }
                    }
                }
            }
            catch (Exception)
            {
                status = ICCProfileUpdateStatus.Fail;
            }
            return status;
        }
        public override async Task<bool> Apply()
        {
            bool bStatus = true;
            if (ICCdata_original == null)
            {
                return false;
            }
            try
            {
                // Always builds from ICCdata_original rather than ICCdata_updated, so repeated
                // applies start from the same input profile.
                AICCP_SDR AICCdata = await AICCP_SDR.CreateAsync(ICCdata_original, nCIEXYZ, EDID_e1);
                // A null builder or a failed build leaves ICCdata_updated unchanged and fails.
                if (AICCdata != null && AICCdata.Data != null)
                {
                    ICCdata_updated = AICCdata.Data;
                }
                else
                {
                    bStatus = false;
                }
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }
    }
}
