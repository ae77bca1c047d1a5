/*
 * Keeps a count in the registry of how many times the panel's device node has been found missing.
 * Once that count reaches Constants.MaxCountDevNodeNotAvailable, it asks the loader service to
 * handle a panel ID change. Handle either raises the count by one or, at the threshold, starts the
 * loader service if needed and sends it a custom command. ResetDevNodeStateCount sets the count
 * back to zero. Each public method catches all exceptions and returns a bool instead of throwing.
 */
using DalreNo.AICCPCommon;
using DalreNo.Common;
using Microsoft.Win32;
using System;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace DalreNo.AICC_Updater
{
    internal class PanelIDChangeHandler
    {
        /// <summary>
        /// Returns true only when the device node is absent; any exception counts as unchanged.
        /// </summary>
        public static async Task<bool> IsPanelIDChanged()
        {
            bool bStatus = false;
            try
            {
                bStatus = !CDeviceNode.IsPresent(Constants.ACPI_PNPID_AICCP);
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// The bool results of both branches are not read, so the result is false only when an
        /// exception gets past them. The count is not reset after notifying, so later calls keep
        /// notifying until ResetDevNodeStateCount runs.
        /// </summary>
        public static async Task<bool> Handle()
        {
            bool bStatus = true;
            try
            {
                // With a threshold of N, calls that find the stored count at 0 through N-1 raise
                // it by one, and any call that finds it at N or more notifies the service.
                if (IsDeviceIdNotAvailableThreeTimes())
                {
                    await NotifyPanelIDChanged();
                }
                else
                {
                    IncrementDevNodeStateCount();
                }
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        public static async Task<bool> ResetDevNodeStateCount()
        {
            bool bStatus = true;
            try
            {
                await Task.Run(() =>
                {
                    // The key is opened writable because the count may be rewritten. A missing key
                    // gives false. A value of another kind is left as is and still gives true. A
                    // missing value makes GetValueKind throw, which the catch turns into false.
                    using (RegistryKey rKey = Registry.LocalMachine.OpenSubKey(Constants.RegUserAgent, true))
                    {
                        if (rKey != null)
                        {
                            if (rKey.GetValueKind(Constants.RegKeyDevNodeStateCount) == RegistryValueKind.DWord)
                            {
                                object regValue = rKey.GetValue(Constants.RegKeyDevNodeStateCount);
                                if (regValue != null)
                                {
                                    // The value is written only when it is nonzero. A stored DWORD
                                    // with its top bit set reads back as a negative int, so
                                    // Convert.ToUInt32 throws and the result is false.
                                    if (Convert.ToUInt32(regValue) > 0)
                                    {
                                        rKey.SetValue(Constants.RegKeyDevNodeStateCount, 0, RegistryValueKind.DWord);
                                    }
                                }
                            }
                        }
                        else
                        {
                            bStatus = false;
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
        /// The key is opened read-only. A missing key, a value that is not a DWORD, or a missing
        /// value each leaves the answer false, so an absent count never triggers a notification.
        /// </summary>
        private static bool IsDeviceIdNotAvailableThreeTimes()
        {
            bool isRequired = false;
            try
            {
                using (RegistryKey rKey = Registry.LocalMachine.OpenSubKey(Constants.RegUserAgent))
                {
                    isRequired = (rKey != null);
                    if (isRequired)
                    {
                        isRequired = rKey.GetValueKind(Constants.RegKeyDevNodeStateCount) == RegistryValueKind.DWord;
                        if (isRequired)
                        {
                            object regValue = rKey.GetValue(Constants.RegKeyDevNodeStateCount);
                            isRequired = (regValue != null);
                            if (isRequired)
                            {
                                isRequired = Convert.ToUInt32(regValue) >= Constants.MaxCountDevNodeNotAvailable;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                isRequired = false;
            }
            return isRequired;
        }

        /// <summary>
        /// Returns false without writing when the key or value is missing, when the value is not a
        /// DWORD, or when it already holds UInt32.MaxValue. The count therefore stops at that
        /// maximum instead of wrapping to zero.
        /// </summary>
        private static bool IncrementDevNodeStateCount()
        {
            bool bStatus = false;
            try
            {
                using (RegistryKey rKey = Registry.LocalMachine.OpenSubKey(Constants.RegUserAgent, true))
                {
                    bStatus = (rKey != null);
                    if (bStatus)
                    {
                        uint uiCount = 0;
                        bStatus = rKey.GetValueKind(Constants.RegKeyDevNodeStateCount) == RegistryValueKind.DWord;
                        if (bStatus)
                        {
                            object regValue = rKey.GetValue(Constants.RegKeyDevNodeStateCount);
                            bStatus = regValue != null;
                            if (bStatus)
                            {
                                uiCount = Convert.ToUInt32(regValue);
                                bStatus = uiCount != UInt32.MaxValue;
                                if (bStatus)
                                {
                                    uiCount = uiCount + 1;
                                    // The DWord write is given an int, so the uint is
                                    // reinterpreted bit for bit. For example, 2147483647 + 1 =
                                    // 2147483648 is stored as int -2147483648, which is the same
                                    // DWORD 0x80000000.
                                    rKey.SetValue(Constants.RegKeyDevNodeStateCount, unchecked((int)uiCount), RegistryValueKind.DWord);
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

        private static async Task<bool> NotifyPanelIDChanged()
        {
            bool bStatus = true;
            try
            {
                // The blocking ServiceController calls run inside a thread-pool task. An exception
                // thrown there, including a timeout from WaitForStatus, comes back out at the
                // await and makes the result false.
                await Task.Factory.StartNew
                (
                    () =>
                    {
                        using (ServiceController controller = new ServiceController(Constants.AICCPLoaderServiceName))
                        {
                            if (controller != null)
                            {
                                // The service must be running to receive the custom command. A
                                // service in any other state is started and waited on for up to
                                // Constants.AICCPLoaderServiceStartTimeout.
                                if (controller.Status != ServiceControllerStatus.Running)
                                {
                                    controller.Start();
                                    controller.WaitForStatus(ServiceControllerStatus.Running, Constants.AICCPLoaderServiceStartTimeout);
                                }
                                controller.ExecuteCommand(Constants.PanelIDChangeServiceCMD);
                            }
                        }
                        return;
                    }
                );
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }
    }
}
