/*
 * Reads the user agent app and command line from a machine-wide registry key and, when both are
 * present, asks AICCCore to create a user agent task with them. A failed registry read gives
 * false, and missing values give true with no task created.
 */
using System;
using System.Threading.Tasks;
using AICCCoreComponent;
using DalreNo.Common;
using Microsoft.Win32;

namespace DalreNo
{
    internal class AICCUserAgent
    {
        public async Task<bool> ConfigureUserAgentTask()
        {
            try
            {
                string userRunApp = string.Empty;
                string userRunAppCMDLine = string.Empty;
                // Only false when the registry read threw; an absent key still counts as success.
                if (false == GetUserAgentDetails(out userRunApp, out userRunAppCMDLine))
                    return false;

                // Either value missing means there is nothing to schedule, which is treated as
                // success rather than failure.
                if (string.IsNullOrEmpty(userRunApp) || string.IsNullOrEmpty(userRunAppCMDLine))
                    return true;

                var aiccCore = new AICCCore();
                return await aiccCore?.CreateUserAgentTask(userRunApp, userRunAppCMDLine);
            }
            catch (Exception) { }
            return false;
        }

        private bool GetUserAgentDetails(out string app, out string cMDLine)
        {
            bool retValue = true;
            app = string.Empty;
            cMDLine = string.Empty;

            try
            {
                // OpenSubKey yields null for an absent key, so both outputs stay empty and the
                // method still returns true.
                using (RegistryKey installKey = Registry.LocalMachine.OpenSubKey(Constants.RegUserAgent))
                {
                    if (installKey != null)
                    {
                        // The default is the integer 0, so `as string` gives null when the value
                        // is absent or not a string; the string "0" is rejected explicitly as
                        // well.
                        string appName = installKey.GetValue(Constants.RegKeyApp, 0) as string;
                        if (!string.IsNullOrEmpty(appName) && !appName.Equals("0"))
                        {
                            app = appName;
                        }

                        string cmd = installKey.GetValue(Constants.RegKeyCMDLine, 0) as string;
                        if (!string.IsNullOrEmpty(cmd) && !cmd.Equals("0"))
                        {
                            cMDLine = cmd;
                        }
                    }
                }
            }
            catch (Exception) { retValue = false; }
            return retValue;
        }
    }
}
