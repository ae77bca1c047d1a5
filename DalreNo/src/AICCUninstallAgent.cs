/*
 * Registers an uninstaller task through AICCCore, pointing it at the uninstall app in the AICC
 * folder under Program Files with a fixed command line. Returns true once the task call completes,
 * or false if anything throws.
 */
using System;
using System.Threading.Tasks;
using AICCCoreComponent;
using DalreNo.Common;

namespace DalreNo
{
    internal class AICCUninstallAgent
    {
        public async Task<bool> ConfigureUninstallTask()
        {
            try
            {
                // The path is plain string concatenation: the Program Files root, then
                // "\Evritra\AICC\", then the app name.
                var uninstallCMD = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Evritra\\AICC\\" + Constants.UninstallTaskRunApp;
                var cmdLine = Constants.UninstallTaskRunAppCMDLine;
                
                var aiccCore = new AICCCore();
                await aiccCore?.CreateUninstallerTask(uninstallCMD, cmdLine);
                return true;
            }
            catch (Exception) { }
            // Only reached when an exception was swallowed above.
            return false;
        }
    }
}
