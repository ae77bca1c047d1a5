using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalreNo.Common;
using Microsoft.Win32;

namespace AICCCoreComponent.Implementation
{
    /// <summary>
    /// The internal panel and its colour profile associations in the registry. An association
    /// list is the REG_MULTI_SZ value ICMProfile (SDR) or ICMProfileAC (HDR); its last entry is
    /// the default profile.
    /// </summary>
    internal static class DisplayProfiles
    {
        private static readonly string DisplayEnumKey = @"SYSTEM\CurrentControlSet\Enum\DISPLAY";
        private static readonly string DeviceParametersKey = "Device Parameters";
        private static readonly string SystemAssociationKey = @"SYSTEM\CurrentControlSet\Control\Class\";
        private static readonly string UserAssociationKey = @"Software\Microsoft\Windows NT\CurrentVersion\ICM\ProfileAssociations\Display\";
        private static readonly string UsePerUserProfiles = "UsePerUserProfiles";
        private static readonly int EDIDBaseBlockSize = 128;

        /// <summary>
        /// The first display instance that has an EDID, as its EDID base block and the Driver
        /// value that names its class key; false when there is none.
        /// </summary>
        public static bool FindPanel(out byte[] edidBaseBlock, out string driver)
        {
            edidBaseBlock = null;
            driver = null;
            using (RegistryKey displays = Registry.LocalMachine.OpenSubKey(DisplayEnumKey))
            {
                foreach (string model in displays?.GetSubKeyNames() ?? new string[0])
                {
                    using (RegistryKey modelKey = displays.OpenSubKey(model))
                    {
                        foreach (string instance in modelKey.GetSubKeyNames())
                        {
                            using (RegistryKey instanceKey = modelKey.OpenSubKey(instance))
                            using (RegistryKey parameters = instanceKey.OpenSubKey(DeviceParametersKey))
                            {
                                if (parameters?.GetValue("EDID") is byte[] edid && edid.Length >= EDIDBaseBlockSize)
                                {
                                    edidBaseBlock = edid.Take(EDIDBaseBlockSize).ToArray();
                                    driver = instanceKey.GetValue("Driver") as string;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The panel's association list of one scope and profile type (1 SDR, 2 HDR).
        /// </summary>
        public static List<string> GetAssociations(bool bUser, int type)
        {
            using (RegistryKey key = OpenAssociationKey(bUser, false))
            {
                return ((key?.GetValue(ValueName(type)) as string[]) ?? new string[0]).ToList();
            }
        }

        public static void SetAssociations(bool bUser, int type, List<string> profiles)
        {
            using (RegistryKey key = OpenAssociationKey(bUser, true))
            {
                if (bUser)
                {
                    key.SetValue(UsePerUserProfiles, 1, RegistryValueKind.DWord);
                }
                key.SetValue(ValueName(type), profiles.ToArray(), RegistryValueKind.MultiString);
            }
        }

        /// <summary>
        /// Changes the association list of one scope; the change gets the list and returns whether
        /// it may be saved.
        /// </summary>
        public static bool Change(bool bUser, int type, Func<List<string>, bool> change)
        {
            List<string> profiles = GetAssociations(bUser, type);
            bool bStatus = change(profiles);
            if (bStatus)
            {
                SetAssociations(bUser, type, profiles);
            }
            return bStatus;
        }

        /// <summary>
        /// Makes the profile the default: it moves to the end of the list.
        /// </summary>
        public static bool SetDefault(List<string> profiles, string profileName)
        {
            Remove(profiles, profileName);
            profiles.Add(profileName);
            return true;
        }

        /// <summary>
        /// Associates the profile without making it the default: it goes to the front of the list.
        /// </summary>
        public static bool Associate(List<string> profiles, string profileName)
        {
            if (!profiles.Contains(profileName, StringComparer.OrdinalIgnoreCase))
            {
                profiles.Insert(0, profileName);
            }
            return true;
        }

        public static bool Remove(List<string> profiles, string profileName)
        {
            profiles.RemoveAll(profile => string.Equals(profile, profileName, StringComparison.OrdinalIgnoreCase));
            return true;
        }

        public static bool IsDefault(List<string> profiles, string profileName)
        {
            return string.Equals(profiles.LastOrDefault(), profileName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The state of a profile in a list: the default is set, another associated one is reset,
        /// one not in the list is disassociated.
        /// </summary>
        public static ProfileStatus GetState(List<string> profiles, string profileName)
        {
            if (IsDefault(profiles, profileName))
            {
                return ProfileStatus.ProfileSet;
            }
            return profiles.Contains(profileName, StringComparer.OrdinalIgnoreCase) ? ProfileStatus.ProfileReset : ProfileStatus.ProfileDisassociated;
        }

        /// <summary>
        /// A profile can be associated only once it is installed in the colour directory.
        /// </summary>
        public static bool IsInstalled(string profileName)
        {
            return !string.IsNullOrEmpty(profileName) && File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + Constants.WinColorDirPath + profileName);
        }

        private static string ValueName(int type)
        {
            return type == 2 ? "ICMProfileAC" : "ICMProfile";
        }

        /// <summary>
        /// The display's class key (system scope) or its per-user association key; the panel's
        /// Driver value names both.
        /// </summary>
        private static RegistryKey OpenAssociationKey(bool bUser, bool writable)
        {
            if (!FindPanel(out _, out string driver) || string.IsNullOrEmpty(driver))
            {
                throw new InvalidOperationException("No internal panel was found.");
            }
            if (bUser)
            {
                return writable ? Registry.CurrentUser.CreateSubKey(UserAssociationKey + driver) : Registry.CurrentUser.OpenSubKey(UserAssociationKey + driver);
            }
            return writable ? Registry.LocalMachine.CreateSubKey(SystemAssociationKey + driver) : Registry.LocalMachine.OpenSubKey(SystemAssociationKey + driver);
        }
    }
}
