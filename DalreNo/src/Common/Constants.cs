using System;

namespace DalreNo.Common
{
    /// <summary>
    /// Shared names, command numbers, registry paths and limits. All fields are static readonly
    /// rather than const, so callers in other assemblies read the value at run time.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Uninstaller assembly name
        /// </summary>
        public static readonly string AssemblyNameUninstaller = "EvritraAICCUninstaller.exe";

        /// <summary>
        /// Utility assembly name
        /// </summary>
        public static readonly String AssemblyNameAICCUtil = "AICCUtil.dll";

        /// <summary>
        /// AICCP Loader driver service name in Windows
        /// </summary>
        public static readonly String AICCPLoaderServiceName = "EvritraAICCLoader";

        /// <summary>
        /// How long a started loader service is waited for to reach Running before a command is sent
        /// </summary>
        public static readonly TimeSpan AICCPLoaderServiceStartTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// COmmand Number in Driver to re-apply profile
        /// </summary>
        public static readonly int ReApplyServiceCMD = 0xFD;  //253

        /// <summary>
        /// Command Number in driver to handle Panelid change.
        /// </summary>
        public static readonly int PanelIDChangeServiceCMD = 0xFB; //251

        /// <summary>
        /// Stores the AICCProfile set flag to the service registry path used during user login
        /// </summary>
        public static readonly int SetUserProfileCMD = 0xFE;  //254

        /// <summary>
        /// Stores the AICCProfile set flag to the service Registry path used during system reboot
        /// </summary>
        public static readonly int SetSystemProfileCMD = 0xFF;  //255

        /// <summary>
        /// Stores Profile set flags to service registry path used during system reboot and user login
        /// </summary>
        public static readonly int SetAllProfilesCMD = 0xFA;  //250

        /// <summary>
        /// Resets the profile set flag
        /// </summary>
        public static readonly int SysProfileResetOrDisassocCMD = 0xF9;  //249

        /// <summary>
        /// Specifies the registry subkey name for the SDR version
        /// </summary>
        public static readonly String RegKeySDRVersion = "SDRVersion";

        /// <summary>
        /// specifies the suffix to the SDR ICC profile
        /// </summary>
        public static readonly String SDR_ICCFileSuffix = "_SDR";

        /// <summary>
        /// Registry to the profile type used in the AICCP settings
        /// HDR or SDR
        /// </summary>
        public static readonly String RegKeyProfileType = "Type";

        /// <summary>
        /// System objects guid string
        /// </summary>
        public static readonly string SystemDevicesClassGuid = "{4d36e97d-e325-11ce-bfc1-08002be10318}";

        /// <summary>
        /// Enumerator value for the system AICCP device
        /// </summary>
        public static readonly string EnumeratorACPIDevice = "ACPI";

        /// <summary>
        /// Specifies the Enumerator prefix for the AICCP device
        /// </summary>
        public static readonly string ACPI_PNPID_AICCP = @"ACPI\VEN_LEN&DEV_0140";

        /// <summary>
        /// Specifies the AppName to apply ICC profile
        /// </summary>
        public static readonly string AppNameSetProfile = "SetAICCProfile.exe";

        /// <summary>
        /// Specifies the ICC Profile Name prefix
        /// </summary>
        public static readonly string AdaptiveICCProfilePrefix = "AICCP";

        /// <summary>
        /// specifies the prefix to profile version 
        /// </summary>
        public static readonly string AICCProfileVersionPrefix = "V";

        /// <summary>
        /// Specifies the prefix of the ICC file
        /// </summary>
        public static readonly string ICCFilePrefix = "TPLCD_";

        /// <summary>
        /// Schedule task Force param 
        /// </summary>
        public static readonly string SchTaskForceParam = " /F";
        /// <summary>
        /// Scheduled task description
        /// </summary>
        public static readonly string AICCUsrAgentTaskDesc = "Adaptive ICC Profile is used to enhance the display.";

        /// <summary>
        /// Scheduled task description
        /// </summary>
        public static readonly string AICCUninstallTaskDesc = "Check if Evritra Adaptive ICC Profile is being uninstalled and then complete the uninstall tasks.";

        /// <summary>
        /// Scheduled task description
        /// </summary>
        public static readonly string AICCReApplyHandlerDesc = "Check and reapply Evritra Adaptive ICC Profile if required.";

        /// <summary>
        /// Scheduled Task name
        /// </summary>
        public static readonly string AICCUsrAgentTaskName = @"\Lenovo\AICC\LAICCUserAgent";

        /// <summary>
        /// Scheduled Task name
        /// </summary>
        public static readonly string AICCUninstallTaskName = @"\Lenovo\AICC\UninstallTask";

        /// <summary>
        /// Scheduled Task for Re apply 
        /// </summary>
        public static readonly string AICCReApplyHandlerTaskName = @"\Lenovo\AICC\ReApplyHandler";

        /// <summary>
        /// Event subscription
        /// </summary>
        public static readonly string UninstallEvtSubscription = "<QueryList><Query Id='0' Path='Microsoft-Windows-Kernel-PnP/Configuration'><Select " +
                                                               "Path='Microsoft-Windows-Kernel-PnP/Configuration'>*[System[Provider[@Name='Microsoft" +
                                                               "-Windows-Kernel-PnP'] and EventID=420]]</Select></Query></QueryList>";


        /// <summary>
        /// Specifies the uninstall task run application name
        /// </summary>
        public static readonly string UninstallTaskRunApp = "EvritraAICCUninstaller.exe";

        /// <summary>
        /// SPecifies the uninstall task run application command line
        /// </summary>
        public static readonly string UninstallTaskRunAppCMDLine = "-checkremoval";

        /// <summary>
        /// Win32 task scheduler defined group principal ID 
        /// </summary>
        public static readonly string WinTaskUsersGroupId = "S-1-5-32-545";

        /// <summary>
        /// Win32 task scheduler defined group principal ID 
        /// </summary>
        public static readonly string WinTaskSystemGroupId = "S-1-5-18";

        /// <summary>
        /// Long task timeout value
        /// </summary>
        public static readonly string AICCTaskExecLimit = "PT0S";

        /// <summary>
        /// Task Timeout limit
        /// </summary>
        public static readonly string AICCUninstallTaskLimit = "PT20M";

        /// <summary>
        /// Set Profile command line switch to set Profile for current user account on login
        /// </summary>
        public static readonly string CMDLineSetUsrProfile = "/userset";

        /// <summary>
        /// Set Profile command line switch to set Profile for system reboot
        /// </summary>
        public static readonly string CMDLineSetSysProfile = "/systemset";

        /// <summary>
        /// Set Profile command line switch to set all Profiles (user and system)
        /// </summary>
        public static readonly string CMDLineSetAllProfile = "/allset";

        /// <summary>
        /// Verifies if the current user profile and system profile are active and reapplies them.
        /// </summary>
        public static readonly string CMDLineBaseVerifyAndSet = "/baseverify";

        /// <summary>
        /// Registry node used to set and track AICCP settings
        /// </summary>
        public static readonly string AICCUserStateRegistryNode = @"SOFTWARE\Evritra\AICC\State";

        /// <summary>
        /// Name of the State key used by AICCP in the registry
        /// </summary>
        public static readonly string State = "State";

        /// <summary>
        /// Directory path suffix for color directory
        /// </summary>
        public static readonly string WinColorDirectoryPathSuffix = @"\spool\drivers\color\".Replace('\\', System.IO.Path.DirectorySeparatorChar);

        /// <summary>
        /// Extension for backup ICC file
        /// </summary>
        public static readonly string ICCFileExtn = ".icm";

        /// <summary>
        /// File path for color directory
        /// </summary>
        public static readonly string WinColorDirPath = @"\spool\drivers\color\".Replace('\\', System.IO.Path.DirectorySeparatorChar);

        /// <summary>
        /// Registry path keys
        /// </summary>
        public static readonly string RegCurrentVersion = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\Settings\AICC";
        /// <summary>
        /// RegAICC holds the same path as RegCurrentVersion and RegInstalledSystemProfile. Changing
        /// one of them does not move the others.
        /// </summary>
        public static readonly string RegAICC = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\Settings\AICC";
        /// <summary>
        /// The Profiles, EDID and Validation paths sit under RegAICC. If the parent path is
        /// renamed, these strings must be edited to match.
        /// </summary>
        public static readonly string RegAICCSystemProfiles = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\Settings\AICC\Profiles";
        public static readonly string RegAICCEDID = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\Settings\AICC\EDID";
        public static readonly string RegUserAgent = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\Settings\UserAgent";
        public static readonly string RegPanelReplaceAgent = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\Settings\ReApplyAgent";
        /// <summary>
        /// ColorValidator reads its binary "min:max" limit values from this key under
        /// HKEY_LOCAL_MACHINE.
        /// </summary>
        public static readonly string RegColorValidation = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\Settings\AICC\Validation";
        public static readonly string RegInstallState = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\InstallState";

        /// <summary>
        /// Specifies the subkey for EDID Profile registry key
        /// </summary>
        public static readonly string RegSubKeyEDID = "EDID";

        /// <summary>
        /// Registry Key Values 
        /// </summary>
        public static readonly string RegKeyApp = "App";
        /// <summary>
        /// The App and CmdLine value names are read together with the command line switches
        /// declared above.
        /// </summary>
        public static readonly string RegKeyCMDLine = "CmdLine";
        public static readonly string RegKeyEnabled = "Enabled";
        /// <summary>
        /// RegKeyProfieType and RegKeyProfileType both name the value "Type", so either one reads
        /// the same registry entry.
        /// </summary>
        public static readonly string RegKeyProfieType = "Type";
        /// <summary>
        /// This is the same file name as AssemblyNameUninstaller and UninstallTaskRunApp. Keep all
        /// three the same when renaming the uninstaller.
        /// </summary>
        public static readonly string EvritraAICCUninstaller = "EvritraAICCUninstaller.exe";

        /// <summary>
        /// Registry Key to the calorimeter source values
        /// </summary>
        public static readonly string RegKeyRedXY = "R_XY";

        /// <summary>
        /// Registry Key to the calorimeter source values
        /// </summary>
        public static readonly string RegKeyGreenXY = "G_XY";

        /// <summary>
        /// Registry Key to the calorimeter source values
        /// </summary>
        public static readonly string RegKeyBlueXY = "B_XY";

        /// <summary>
        /// Registry values of the single colour coordinates
        /// </summary>
        public static readonly string RegKeyRedX = "R_X";
        public static readonly string RegKeyRedY = "R_Y";
        public static readonly string RegKeyGreenX = "G_X";
        public static readonly string RegKeyGreenY = "G_Y";
        public static readonly string RegKeyBlueX = "B_X";
        public static readonly string RegKeyBlueY = "B_Y";

        /// <summary>
        /// Registry value counting how often the profile device node was found absent
        /// </summary>
        public static readonly string RegKeyDevNodeStateCount = "DevNodeStateCount";

        /// <summary>
        /// Number of absences after which the loader service is told of a panel ID change
        /// </summary>
        public static readonly int MaxCountDevNodeNotAvailable = 3;

        /// <summary>
        /// Specifies the maximum ICC profile name length
        /// </summary>
        public static readonly int MaxProfileNameLength = 264; 
                                                        

        /// <summary>
        /// Invalid Version number
        /// </summary>
        public static readonly int InvalidVersionNumber = -1;

        /// <summary>
        /// Specifies the AICC profile name element length
        /// </summary>
        public static readonly int AICCProfileNameElementLength = 5;

        /// <summary>
        /// Wait duration for set profile
        /// </summary>
        public static readonly int AppWaitExitMilliSeconds = 60000;

        // Registry values indicating Profile set status
        public static readonly int RegSetProfileState = 1;
        /// <summary>
        /// Profile set flags are stored as 1 when set and 0 when reset.
        /// </summary>
        public static readonly int RegReSetProfileState = 0;

        /// <summary>
        /// This is a string, not an int, and InvalidVersionNumber is -1. A reader must parse this
        /// value before comparing it.
        /// </summary>
        public static readonly string SDRAICCProfileCurrentVersion = "1";

        /// <summary>
        /// Registry key for initial profile details
        /// </summary>
        public static readonly String RegInstalledSystemProfile = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader\Settings\AICC";
        /// <summary>
        /// The user profile path is the same as AICCUserStateRegistryNode without the trailing
        /// "\State".
        /// </summary>
        public static readonly String RegInstalledUserProfile = @"SOFTWARE\Evritra\AICC";

    }
}
