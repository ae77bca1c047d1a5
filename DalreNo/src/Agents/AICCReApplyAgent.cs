/*
 * Reads an application path and a command line from a machine-wide registry key, then hands both
 * to an AICCCore instance to create the re-apply agent task. The core call runs only when a
 * non-empty path was found. Any exception in either step comes back as false instead of being
 * thrown.
 */
using System;
using Microsoft.Win32;
using System.Threading.Tasks;
using DalreNo.Common;
namespace DalreNo.Agents
{
    internal class AICCReApplyAgent
    {
        public async Task<bool> ConfigureReApplyHandlerTask()
        {
            bool Status = true;
            try
            {
                string appPath = string.Empty;
                string cmdLine = string.Empty;
                // GetAgentDetails returns true even when the key or its values are missing;
                // appPath then stays empty, the core call is skipped, and this method still
                // returns true.
                Status = GetAgentDetails(out appPath, out cmdLine);
                if (Status && !string.IsNullOrEmpty(appPath)) 
                {
                    var aiccCore = new AICCCoreComponent.AICCCore();
                    if (aiccCore != null)
                    {
                        Status = await aiccCore.CreateReApplyAgentTask(appPath, cmdLine);
                    }
                }
                

            }
            catch(Exception)
            {
                // This also catches exceptions from the awaited CreateReApplyAgentTask call, so a
                // failure there reads the same as a registry failure.
                Status = false;
            }
            return Status;
        }

        private bool GetAgentDetails(out string appPath, out string cmdLine)
        {
            bool Status = true;
            appPath = string.Empty;
            cmdLine = string.Empty;
            try 
            {
                using (var regkey = Registry.LocalMachine.OpenSubKey(Constants.RegPanelReplaceAgent)) 
                {
                    if (regkey != null)
                    {
                        // The default passed to GetValue is the int 0, so `as string` yields null
                        // when the value is missing or is not a string. A stored literal "0" is
                        // also treated as absent, so appPath stays empty.
                        string val = regkey.GetValue(Constants.RegKeyApp, 0) as string;
                        if (!string.IsNullOrEmpty(val) && !val.Equals("0"))
                        {
                            appPath = val;
                        }

                        // The command line follows the same rules, but an empty one is allowed;
                        // only appPath decides whether a task is created.
                        string cmd = regkey.GetValue(Constants.RegKeyCMDLine, 0) as string;
                        if (!string.IsNullOrEmpty(cmd) && !cmd.Equals("0"))
                        {
                            cmdLine = cmd;
                        }
                    }
                }
            }
            catch(Exception) 
            {
                Status = false;
            } 
            return Status;
        }
    }
}
