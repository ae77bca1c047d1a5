using System;
using System.Threading.Tasks;
using DalreNo.Agents;
using DalreNo.Common;

namespace DalreNo.AICCPCommon
{
    /// <summary>
    /// Runs a profile operation for the SDR and then the HDR adaptive profile. The result is the
    /// first status that is not Success, else Success.
    /// </summary>
    internal class AICCInstaller
    {
        /// <summary>
        /// Builds and sets the adaptive profiles; once that succeeded, saves the panel's colour
        /// values and registers the agents' tasks.
        /// </summary>
        public async Task<ICCProfileUpdateStatus> Install()
        {
            ICCProfileUpdateStatus returnValue = ICCProfileUpdateStatus.Success;
            try
            {
                if (Common.CGenericUtility.IsUpgradeInstall())
                {
                    await UpgradeHandler.Handle();
                }
                CalibrationManagementHelper.EnableWindowsDisplayCalibration();

                returnValue = await ForEachProfileType(profile => profile.UpdateAsync());
                if (returnValue == ICCProfileUpdateStatus.Success)
                {
                    Display display = await Display.CreateAsync();
                    await display.SaveColorValuesAsync();

                    await new AICCUserAgent().ConfigureUserAgentTask();
                    await new AICCUninstallAgent().ConfigureUninstallTask();
                    await new AICCReApplyAgent().ConfigureReApplyHandlerTask();
                }
            }
            catch (Exception)
            {
                returnValue = ICCProfileUpdateStatus.Fail;
            }
            return returnValue;
        }

        /// <summary>
        /// Makes the adaptive profiles the default of the given scope.
        /// </summary>
        public async Task<ICCProfileUpdateStatus> SetDefaultProfile(WinProfileType type)
        {
            return await ForEachProfileType(profile => profile.ForceSetDefaultProfile(type));
        }

        /// <summary>
        /// Makes the base profiles the default of the given scope again.
        /// </summary>
        public async Task<ICCProfileUpdateStatus> ResetDefaultProfile(WinProfileType type)
        {
            return await ForEachProfileType(profile => profile.ForceResetDefaultProfile(type));
        }

        /// <summary>
        /// Sets or associates the adaptive system profiles where they were reset or disassociated.
        /// </summary>
        public async Task<ICCProfileUpdateStatus> VerifyAndUpdateSystemProfile()
        {
            return await ForEachProfileType(profile => profile.VerifyAndUpdateSystemProfile());
        }

        /// <summary>
        /// Disassociates the adaptive profiles from the display.
        /// </summary>
        public async Task<ICCProfileUpdateStatus> DisassociateProfile()
        {
            return await ForEachProfileType(async profile => await profile.DisassociateProfile() ? ICCProfileUpdateStatus.Success : ICCProfileUpdateStatus.Fail);
        }

        /// <summary>
        /// Deletes the adaptive profile files; Load and InitICCFileDetails give their paths.
        /// </summary>
        public async Task<ICCProfileUpdateStatus> RemoveProfile()
        {
            return await ForEachProfileType(async profile =>
                (await profile.Load() == ICCProfileUpdateStatus.Success) && profile.InitICCFileDetails() && await profile.RemoveProfile() ? ICCProfileUpdateStatus.Success : ICCProfileUpdateStatus.Fail);
        }

        private async Task<ICCProfileUpdateStatus> ForEachProfileType(Func<AbstractAdaptiveICCProfile, Task<ICCProfileUpdateStatus>> operation)
        {
            ICCProfileUpdateStatus returnValue = ICCProfileUpdateStatus.Success;
            try
            {
                IAdaptiveICCProfileFactory factory = new AdaptiveICCProfileFactory();
                foreach (ICCProfileType profileType in new[] { ICCProfileType.SDR, ICCProfileType.HDR })
                {
                    ICCProfileUpdateStatus status = await operation(factory.Create(profileType));
                    if (returnValue == ICCProfileUpdateStatus.Success)
                    {
                        returnValue = status;
                    }
                }
            }
            catch (Exception)
            {
                returnValue = ICCProfileUpdateStatus.Fail;
            }
            return returnValue;
        }
    }
}
