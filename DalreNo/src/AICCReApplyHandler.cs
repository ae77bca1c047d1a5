/*
 * Decides whether the adaptive ICC profile must be reapplied, and reapplies it when needed. If the
 * ACPI device named by Constants.ACPI_PNPID_AICCP is absent, it deletes the task named by
 * Constants.AICCReApplyHandlerTaskName and stops. Otherwise it builds a controller from an EDID
 * object and a profile object, initializes it, and reapplies only when the status reports a
 * replaced display or a reinstalled graphics driver.
 */
using AICCBusinessLogic;
using DalreNo;
using DalreNo.Common;
using RenroZa;
using System;
using System.Threading.Tasks;

namespace DalreNo
{
    /// <summary>
    /// AICC Reapply Handler module.
    /// </summary>
    /// 
    class AICCReApplyHandler
    {
        /// <summary>
        /// Function to handle reapply for ACSL and GFX driver.
        /// </summary>
        public async Task<ICCProfileUpdateStatus> Handle()
        {
            // Success is the default, so a failed InitializeAsync or a status that needs no
            // reapply still returns Success.
            ICCProfileUpdateStatus status = ICCProfileUpdateStatus.Success;
            try
            {
                if (!CDeviceNode.IsPresent(Constants.ACPI_PNPID_AICCP))
                {
                    AICCCoreComponent.AICCCore aiccCore = new AICCCoreComponent.AICCCore();
                    if (aiccCore != null)
                    {
                        // The result is Success only if the deletion reports true.
                        status = (await aiccCore.DeleteTask(Constants.AICCReApplyHandlerTaskName) == true) ? ICCProfileUpdateStatus.Success : ICCProfileUpdateStatus.Fail;
                    }
                    return status;
                }

                CDisplay display = new CDisplay(new CDisplayEDID(), new CAICCDisplayProfile());
                CDisplayController controller = new CDisplayController(display);
                if (await controller.InitializeAsync() == true)
                {
                    ReApplyStatus reApplyStatus = await controller.GetStatus();
                    if (reApplyStatus == ReApplyStatus.DisplayReplaced ||
                        reApplyStatus == ReApplyStatus.GfxDrvReInstalled)
                    {
                        status = (await controller.ReApply() == true) ? ICCProfileUpdateStatus.Success : ICCProfileUpdateStatus.Fail;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from the device lookup, the task deletion or any controller call
                // turns the result into Fail.
                status = ICCProfileUpdateStatus.Fail;
            }
            return status;
        }
    }
}
