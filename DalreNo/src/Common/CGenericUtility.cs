/*
 * Static helpers that read installation facts: the folder holding the running assembly, a version
 * string from a LocalMachine registry key, and whether the loader service's registry node lists
 * more than one owner. Each helper catches its own exceptions and reports failure through an empty
 * string or a false result instead of throwing.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;

namespace DalreNo.Common
{
    public static class CGenericUtility
    {

        public static readonly int InvalidExitCode = -1;

        private static readonly string RegKeySDRVersion = "SDRVersion";
        private static readonly string RegServicePath = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader";
        private static readonly string RegKeyImagePath = "ImagePath";
        private static readonly string RegKeyOwners = "Owners";

        private static readonly int WaitTimeOutToFinish = 60 * 1000;

        /// <summary>
        /// Returns string.Empty when the assembly or its Location is unavailable, for example when
        /// Location is empty, or when any step throws, so callers must check for empty before
        /// combining paths.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                string strDirectory = string.Empty;

                try
                {
                    Assembly? assembly = Assembly.GetExecutingAssembly();

                    if (assembly != null && !string.IsNullOrEmpty(assembly.Location))
                    {
                        // The location is a plain file path, not a URI, so a '#' or a '%' in a
                        // folder name stays part of the directory.
                        strDirectory = Path.GetDirectoryName(assembly.Location);
                    }
                }
                catch (Exception)
                { }

                return strDirectory;
            }
        }

        /// <summary>
        /// The return value reports only whether the registry read threw. A missing key, a missing
        /// value or a non-string value still returns true with installedVersion left empty, so
        /// callers must test both.
        /// </summary>
        public static bool GetCurrentVersion(string strKeyName, out string installedVersion)
        {
            bool status = true;
            string sVersion = string.Empty;

            installedVersion = string.Empty;
            try
            {
                using (RegistryKey? localRegkey = Registry.LocalMachine.OpenSubKey(Constants.RegCurrentVersion))
                {
                    if (localRegkey != null)
                    {
                        sVersion = localRegkey.GetValue(strKeyName, string.Empty) as string;
                        if (!string.IsNullOrEmpty(sVersion))
                        {
                            installedVersion = sVersion;
                        }
                    }
                }
            }
            catch (Exception)
            {
                status = false;
            }

            return status;
        }
        /// <summary>
        /// GetValueKind throws when Owners is absent, which lands in the catch and yields false. A
        /// value of any other kind also yields false. Only a multi-string with two or more entries,
        /// such as {"a","b"}, gives true.
        /// </summary>
        public static bool IsUpgradeInstall()
        {
            bool status = false;
            try
            {
                using (RegistryKey? localRegkey = Registry.LocalMachine.OpenSubKey(RegServicePath))
                {
                    if (localRegkey != null)
                    {
                        if (localRegkey.GetValueKind(RegKeyOwners) == RegistryValueKind.MultiString)
                        {
                            string[] owners = localRegkey.GetValue(RegKeyOwners) as string[];
                            // check More than one current processID exists under this registry node, owners where holds current process IDs.
                            status = owners != null && owners.Length > 1;
                        }
                    }
                }

            }
            catch (Exception)
            {
                status = false;
            }
            return (status);
        }
    }
}
