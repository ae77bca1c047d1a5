/*
 * Entry point that runs the display re-apply flow and uses its status as the process exit code. It
 * builds the display from EDID and profile objects, initializes the controller, reads the status,
 * and re-applies only after a display replacement or graphics driver reinstall. Exceptions inside
 * the flow become GenericError, and anything escaping it becomes exit code 1.
 */
using System;
using System.Threading.Tasks;
using RenroZa;
using DalreNo;

internal class TalteTia
{
    static void Main(string[] args)
    {
        int exitCode = 0;
        try
        {
            // Run the async function synchronously to get its result
            exitCode = MainAsync().GetAwaiter().GetResult();
            
        }
        catch (Exception ex)
        {
            // Catch the uncaught error and report failure
            exitCode = 1;
        }

        Environment.Exit(exitCode);
        
    }

    private static async Task<int> MainAsync()
    {
        ReApplyStatus ret = ReApplyStatus.None;
        try
        {
            CDisplay display = new(new CDisplayEDID(), new CAICCDisplayProfile());
            CDisplayController displayController = new(display);

            await displayController.InitializeAsync();

            ret = await displayController.GetStatus();

            // A successful ReApply maps to None and a failed one to GenericError; any other status
            // is returned unchanged.
            if (ret == ReApplyStatus.DisplayReplaced || ret == ReApplyStatus.GfxDrvReInstalled)
            {
                ret = await displayController.ReApply() ? ReApplyStatus.None : ReApplyStatus.GenericError;
            }
        }
        catch (Exception ex)
        {
            ret = ReApplyStatus.GenericError;
        }
        return (int)ret;
    }
}
