/*
 * Deletes the scheduled task named by Constants.AICCReApplyHandlerTaskName through AICCCore.
 * RemoveReApplyHandler catches every exception and reports it as false.
 */
using AICCCoreComponent;
using System;
using System.Threading.Tasks;

namespace DalreNo.Common
{
    internal class UpgradeHandler
    {
        public static async Task<bool> Handle()
        {
            bool bStatus = true;
            try
            {
                // The bool result is discarded, so Handle reports true even when the deletion
                // fails.
                await RemoveReApplyHandler();
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;

        }

        private static async Task<bool> RemoveReApplyHandler()
        {
            bool bStatus = true;
            try
            {
                AICCCore core = new AICCCore();
                if (core != null)
                {
                    // The status is whatever DeleteTask returns for the task name.
                    bStatus = await core.DeleteTask(Constants.AICCReApplyHandlerTaskName);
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
