using DalreNo.AICCPCommon;
using DalreNo.AICC_Updater;
using DalreNo.Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace DalreNo
{
    /// <summary>
    /// Drives the per-user side of adaptive colour profile upkeep: verifies profiles, reacts to
    /// panel changes and then waits in a loop for account state changes.
    /// </summary>
    internal class AICCUpdater
    {
        public async Task<ActionType> WaitForUsrUpdate()
        {
            try
            {
                // Any failure in the wait is reported as UnKnown, so the loop in Handle keeps
                // waiting instead of ending on an exception.
                return (ActionType)await new AICCCoreComponent.AICCCore().WaitForUsrUpdate();
            }
            catch (Exception)
            {
                return ActionType.UnKnown;
            }
        }

        /// <summary>
        /// True only when both the key and the named value exist under the current user's hive; any
        /// registry error counts as absent.
        /// </summary>
        private bool IsRegistryValueAvailable(string strRegKey, string strKeyName)
        {
            bool bRegAvailable = false;
            try
            {
                using (RegistryKey? localRegkey = Registry.CurrentUser.OpenSubKey(strRegKey))
                {
                    // Check whether the Registry path and key name exists
                    if (localRegkey != null && localRegkey.GetValue(strKeyName) != null)
                    {
                        bRegAvailable = true;
                    }
                }
            }
            catch (Exception)
            {
                bRegAvailable = false;
            }
            return bRegAvailable;
        }

        /// <summary>
        /// Returns 0 when the key is missing, the value is not a DWORD or the read throws, so
        /// callers cannot tell "state 0" from "no state".
        /// </summary>
        private async Task<UInt32> GetInstallState()
        {
            UInt32 installState = 0;

            try
            {
                await Task.Factory.StartNew(() =>
                {
                    using (RegistryKey? regkey = Registry.CurrentUser.OpenSubKey(Constants.RegInstallState))
                    {
                        // GetValueKind is checked first so a string or binary value is never
                        // passed to Convert.ToUInt32.
                        if (regkey != null && regkey.GetValueKind(Constants.State) == RegistryValueKind.DWord)
                        {
                            Object? installStateRegValue = regkey.GetValue(Constants.State);
                            if (installStateRegValue != null) installState = Convert.ToUInt32(installStateRegValue);
                        }
                    }
                });
            }
            catch (Exception)
            { }

            return installState;
        }

        /// <summary>
        /// Copies the install state into the per-user node; the node is only opened, never created,
        /// so a missing node leaves nothing written yet still returns true.
        /// </summary>
        private async Task<bool> WriteUsrInstallState()
        {
            bool bStatus = true;
            try
            {
                UInt32 installState = await GetInstallState();

                using (RegistryKey? regkey = Registry.CurrentUser.OpenSubKey(Constants.AICCUserStateRegistryNode, true))
                {
                    // Modify the Value in Registry
                    if (regkey != null) regkey.SetValue(Constants.State, installState, RegistryValueKind.DWord);
                    return bStatus;
                }

            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Writes the per-user state only on the first run for this user, when the value is not yet
        /// present; later runs leave the stored value alone.
        /// </summary>
        private async Task<bool> UpdateUserInstallState()
        {
            bool bStatus = true;

            try
            {
                if (!IsRegistryValueAvailable(Constants.AICCUserStateRegistryNode, Constants.State))
                {
                    //fresh iss install
                    bStatus = await WriteUsrInstallState();
                    return bStatus;
                }

            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }
        /// <summary>
        /// Enabled only when the machine-wide value converts to exactly 1; a missing key keeps the
        /// default of true.
        /// </summary>
        public async Task<bool> IsEnabled()
        {
            bool bStatus = true;
            int enbled = 0;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    using (RegistryKey? localRegkey = Registry.LocalMachine.OpenSubKey(Constants.RegUserAgent))
                    {
                        if (localRegkey != null)
                        {
                            // A missing value falls back to an empty string, which Convert.ToInt32
                            // rejects with FormatException, caught below as disabled.
                            enbled = Convert.ToInt32(localRegkey.GetValue(Constants.RegKeyEnabled, string.Empty));
                            bStatus = (enbled == 1);
                        }
                    }
                });
            }
            catch (System.Security.SecurityException)
            {
                bStatus = false;
            }
            catch (System.ObjectDisposedException)
            {
                bStatus = false;
            }
            catch (System.IO.IOException)
            {
                bStatus = false;
            }
            catch (ArgumentException)
            {
                bStatus = false;
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }
        /// <summary>
        /// Starts the loader service if it is not running, then sends the re-apply custom command.
        /// </summary>
        public async Task<bool> ReApply()
        {
            bool bStatus = true;

            try
            {
                await Task.Factory.StartNew(() =>
                {
                    using (ServiceController aiccpSvc = new ServiceController(Constants.AICCPLoaderServiceName))
                    {
                        if (aiccpSvc != null)
                        {
                            if (aiccpSvc.Status != ServiceControllerStatus.Running)
                            {
                                //start the service.
                                aiccpSvc.Start();
                                aiccpSvc.WaitForStatus(ServiceControllerStatus.Running, Constants.AICCPLoaderServiceStartTimeout);
                            }
                            aiccpSvc.ExecuteCommand(Constants.ReApplyServiceCMD);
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
        /// A panel ID change is reported when the device node is not present; any error counts as
        /// no change.
        /// </summary>
        public async Task<bool> IsPanelIDChanged()
        {
            bool bStatus = false;
            try
            {
                //while downgrade panel ID change detected case, after a reboot we ned to enbale the this usrAccess node.
                //So that we can handle panel ID change.
                bStatus = !CDeviceNode.IsPresent(Constants.ACPI_PNPID_AICCP);
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }
        public async Task<bool> IsPanelReplaced()
        {
            bool bStatus = false;
            try
            {
                Display display = await Display.CreateAsync();
                if (display != null)
                {
                    bStatus = await display.IsPanelReplaced();
                }
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Checks SDR and HDR in turn; the service is told once, after both, if either reported a
        /// system profile reset or disassociation.
        /// </summary>
        public async Task<bool> VerifyProfileAndSetDefault()
        {
            bool status = true;
            try
            {
                //If its sysssetprofile or disassociateprofile operation
                bool IsSysProfileResetOrDisassociated = false;

                //Verify for both SDR and HDR cases

                List<ICCProfileType> profileTypes = new List<ICCProfileType>();
                IAdaptiveICCProfileFactory factory = new AdaptiveICCProfileFactory();
                AbstractAdaptiveICCProfile? adapticcprofileInst = null;

                profileTypes.Add(ICCProfileType.SDR);
                profileTypes.Add(ICCProfileType.HDR);

                foreach (var profileType in profileTypes)
                {
                    //Get required factory instance
                    adapticcprofileInst = factory.Create(profileType);
                    if (adapticcprofileInst != null)
                    {
                        await adapticcprofileInst.VerifyAndUpdateUserProfile();

                        // The flag is only ever set, never cleared, so one type reporting the
                        // reset is enough to notify the service.
                        if (await adapticcprofileInst.IsSystemProfileResetOrDisassociate()) IsSysProfileResetOrDisassociated = true;
                    }
                }
                // If SysProfile is reset or disassociated, notify the service to generate SDR ICM And Associate it
                if (IsSysProfileResetOrDisassociated)
                {
                    await NotifyService(Constants.SysProfileResetOrDisassocCMD);
                }
            }
            catch (Exception)
            {
                status = false;
            }
            return status;
        }
        /// <summary>
        /// Same start-then-command sequence as ReApply, with the command supplied by the caller.
        /// </summary>
        public async Task<bool> NotifyService(int command)
        {
            bool bStatus = true;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    using (ServiceController aiccpSvc = new ServiceController(Constants.AICCPLoaderServiceName))
                    {
                        if (aiccpSvc != null)
                        {
                            if (aiccpSvc.Status != ServiceControllerStatus.Running)
                            {
                                //start the service.
                                aiccpSvc.Start();
                                aiccpSvc.WaitForStatus(ServiceControllerStatus.Running, Constants.AICCPLoaderServiceStartTimeout);
                            }
                            aiccpSvc.ExecuteCommand(command);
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
        public async Task<bool> HandlePanelIdChange()
        {
            bool bStatus = true;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    using (ServiceController aiccpSvc = new ServiceController(Constants.AICCPLoaderServiceName))
                    {
                        if (aiccpSvc != null)
                        {
                            if (aiccpSvc.Status != ServiceControllerStatus.Running)
                            {
                                //start the service.
                                aiccpSvc.Start();
                                aiccpSvc.WaitForStatus(ServiceControllerStatus.Running, Constants.AICCPLoaderServiceStartTimeout);
                            }
                            aiccpSvc.ExecuteCommand(Constants.PanelIDChangeServiceCMD);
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
        /// Order matters: profile verification runs first, then a panel ID change takes precedence
        /// over a panel replacement, and both return before the wait loop.
        /// </summary>
        public async Task<ICCProfileUpdateStatus> Handle(CancellationToken cancelToken)
        {
            ICCProfileUpdateStatus status = ICCProfileUpdateStatus.Success;
            ActionType action = ActionType.UnKnown;

            try
            {
                //This is new added api for user agent
                await VerifyProfileAndSetDefault();

                if (await PanelIDChangeHandler.IsPanelIDChanged())
                {
                    //Handle the scenario that ACPI Node is detected but the the old cached panel ID was different
                    //in this case check whether the reg entry is present, if yes dont call SetIccProfile() now
                    //final panel id will match the cached node id after the user accepts a AICCP_DROP_PacketId packet from the panel
                    //hence donot call SetIccProfile() now.
                    await PanelIDChangeHandler.Handle();
                    return ICCProfileUpdateStatus.PanelIDChanged;
                }

                // The device is present, so its absences are counted afresh.
                await PanelIDChangeHandler.ResetDevNodeStateCount();
                if (await IsPanelReplaced())
                {
                    // Panel configuration has not changed but the HdmiImId set by the AICCP Display Minidriver has changed
                    // We dont write install registry state value during AICCPScheduler startup flow
                    // Intent: whenever panel is replaced between two different access monitors which includes unknownmonitor id as well.
                    //we dont register for display setting change, hence we could miss this scenario.
                    //hence to make sure we apply settings that is earlier to this packet during this scenario as well.
                    //HandlePanelIDChangeRequest() will ensure that whne HdmiImId set by the AICCP Display Minidriver has changed
                    await ReApply();
                    return ICCProfileUpdateStatus.PanelReplaced;
                }
                else if (await IsEnabled())
                {
                    // UpdateUserInstallState returns false when the first-run state could not be
                    // written, and that ends with Fail here.
                    if (await UpdateUserInstallState() == false) //fresh install
                    {
                        return ICCProfileUpdateStatus.Fail;
                    }
                }

                // Cancellation is checked only between waits; a pending WaitForUsrUpdate is not
                // interrupted by the token.
                while (!cancelToken.IsCancellationRequested)
                {
                    action = await WaitForUsrUpdate();

                    if (action == ActionType.UsrSet)
                    {
                        AICCInstaller instAICC = new AICCInstaller();
                        // status holds only the result of the latest action, so an earlier failure
                        // is overwritten by a later success.
                        status = await instAICC.SetDefaultProfile(WinProfileType.User);
                    }
                    else if (action == ActionType.UsrReSet)
                    {
                        //User account state has changed from Advanced color to Basic color
                        //So move the SDR and HDR profiles to profiles folder
                        AICCInstaller instAICC = new AICCInstaller();
                        status = await instAICC.ResetDefaultProfile(WinProfileType.User);
                    }
                    // Note: When user uninstalls and the user profile has been deleted
                    // Operation will end with error if we continue again in the loop 
                    // hence add a break in this scenario.
                    if (ActionType.ErrorUserRegNotFound == action) break;
                }
            }
            catch (Exception)
            {
                status = ICCProfileUpdateStatus.Fail;
            }
            return status;
        }
    }
}
