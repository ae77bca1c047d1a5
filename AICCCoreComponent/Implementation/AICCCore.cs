using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using DalreNo.Common;
using Microsoft.Win32;

namespace AICCCoreComponent.Implementation
{
    /// <summary>
    /// The core component: the panel's EDID, the default system profile, the user's profile
    /// state and the scheduled tasks of the agents. Every call reports failure as false instead
    /// of throwing.
    /// </summary>
    internal sealed class AICCCore : global::AICCCoreComponent.IAICCCore
    {
        private static readonly XNamespace TaskNamespace = "http://schemas.microsoft.com/windows/2004/02/mit/task";
        private static readonly int PollMilliSeconds = 200;

        /// <summary>
        /// The internal panel's EDID base block, or null without a panel.
        /// </summary>
        public byte[] EDIDBaseBlock
        {
            get
            {
                byte[] returnValue = null;
                try
                {
                    DisplayProfiles.FindPanel(out returnValue, out _);
                }
                catch (Exception)
                {
                    returnValue = null;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// True when the profile is the default system SDR profile of the display.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> IsDefaultSysProfile(int type, string szpProfileName)
        {
            return AICCProfileManager.Run(() => DisplayProfiles.IsDefault(DisplayProfiles.GetAssociations(false, (int)ICCProfileType.SDR), szpProfileName));
        }

        /// <summary>
        /// Records the installed profile for the current user.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> SaveUserProfile(string szProfileName)
        {
            return AICCProfileManager.Run(() =>
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.RegInstalledUserProfile))
                {
                    key.SetValue("Profile", szProfileName, RegistryValueKind.String);
                }
                return true;
            });
        }

        /// <summary>
        /// Records the apply status of a profile type with the loader service's settings.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> SaveCurrentApplyStatus(int iType, int iStatus)
        {
            return AICCProfileManager.Run(() =>
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.RegAICC))
                {
                    key.SetValue((ICCProfileType)iType + "ApplyStatus", iStatus, RegistryValueKind.DWord);
                }
                return true;
            });
        }

        /// <summary>
        /// Waits for the user's State value to change: to 1 gives 2 (set), to 0 gives 3 (reset);
        /// a missing state key gives 1.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<int> WaitForUsrUpdate()
        {
            return Task.Run(async () =>
            {
                int returnValue = 0;
                try
                {
                    object lastState = ReadUserState(out bool bKeyExists);
                    while (bKeyExists && returnValue == 0)
                    {
                        await Task.Delay(PollMilliSeconds);
                        object state = ReadUserState(out bKeyExists);
                        if (bKeyExists && !Equals(state, lastState))
                        {
                            returnValue = Equals(state, Constants.RegSetProfileState) ? 2 : Equals(state, Constants.RegReSetProfileState) ? 3 : 0;
                            lastState = state;
                        }
                    }
                    returnValue = bKeyExists ? returnValue : 1;
                }
                catch (Exception)
                {
                    returnValue = 0;
                }
                return returnValue;
            }).AsAsyncOperation();
        }

        /// <summary>
        /// The check for an uninstall: runs as the system on the device removal event.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> CreateUninstallerTask(string szAppPath, string szCMDLine)
        {
            XElement trigger = new XElement(TaskNamespace + "EventTrigger", new XElement(TaskNamespace + "Subscription", Constants.UninstallEvtSubscription));
            return CreateTask(Constants.AICCUninstallTaskName, Constants.AICCUninstallTaskDesc, trigger, new XElement(TaskNamespace + "UserId", Constants.WinTaskSystemGroupId), Constants.AICCUninstallTaskLimit, szAppPath, szCMDLine);
        }

        /// <summary>
        /// The reapply handler: runs as the system at each logon.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> CreateReApplyAgentTask(string szAppPath, string szCMDLine)
        {
            return CreateTask(Constants.AICCReApplyHandlerTaskName, Constants.AICCReApplyHandlerDesc, new XElement(TaskNamespace + "LogonTrigger"), new XElement(TaskNamespace + "UserId", Constants.WinTaskSystemGroupId), Constants.AICCTaskExecLimit, szAppPath, szCMDLine);
        }

        /// <summary>
        /// The user agent: runs as each user at that user's logon.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> CreateUserAgentTask(string szAppPath, string szCMDLine)
        {
            return CreateTask(Constants.AICCUsrAgentTaskName, Constants.AICCUsrAgentTaskDesc, new XElement(TaskNamespace + "LogonTrigger"), new XElement(TaskNamespace + "GroupId", Constants.WinTaskUsersGroupId), Constants.AICCTaskExecLimit, szAppPath, szCMDLine);
        }

        public Windows.Foundation.IAsyncOperation<bool> DeleteTask(string szTaskName)
        {
            return AICCProfileManager.Run(() => RunSchTasks("/Delete", "/TN", szTaskName, Constants.SchTaskForceParam.Trim()));
        }

        private static object ReadUserState(out bool bKeyExists)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.AICCUserStateRegistryNode))
            {
                bKeyExists = key != null;
                return key?.GetValue(Constants.State);
            }
        }

        /// <summary>
        /// Registers a task from its definition through schtasks.exe, replacing a task of the same
        /// name.
        /// </summary>
        private static Windows.Foundation.IAsyncOperation<bool> CreateTask(string taskName, string description, XElement trigger, XElement principal, string executionTimeLimit, string appPath, string cmdLine)
        {
            return AICCProfileManager.Run(() =>
            {
                XElement task = new XElement(TaskNamespace + "Task", new XAttribute("version", "1.2"),
                    new XElement(TaskNamespace + "RegistrationInfo", new XElement(TaskNamespace + "Description", description)),
                    new XElement(TaskNamespace + "Triggers", trigger),
                    new XElement(TaskNamespace + "Principals", new XElement(TaskNamespace + "Principal", new XAttribute("id", "Author"), principal, new XElement(TaskNamespace + "RunLevel", "HighestAvailable"))),
                    new XElement(TaskNamespace + "Settings", new XElement(TaskNamespace + "ExecutionTimeLimit", executionTimeLimit), new XElement(TaskNamespace + "MultipleInstancesPolicy", "IgnoreNew")),
                    new XElement(TaskNamespace + "Actions", new XAttribute("Context", "Author"), new XElement(TaskNamespace + "Exec", new XElement(TaskNamespace + "Command", appPath), new XElement(TaskNamespace + "Arguments", cmdLine))));
                string definitionFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
                try
                {
                    task.Save(definitionFile);
                    return RunSchTasks("/Create", "/TN", taskName, "/XML", definitionFile, Constants.SchTaskForceParam.Trim());
                }
                finally
                {
                    File.Delete(definitionFile);
                }
            });
        }

        private static bool RunSchTasks(params string[] arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("schtasks.exe") { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }
            using (Process process = Process.Start(startInfo))
            {
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                return process.WaitForExit(Constants.AppWaitExitMilliSeconds) && process.ExitCode == 0;
            }
        }
    }
}
