/*
 * Declares native signatures for ICC colour-profile and user-update operations, and binds four of
 * them to delegates that target a library beside this assembly. AppMethodTemplate holds only
 * extern declarations. PInvokeHelper's static constructor pairs each of the four with a full
 * library path and stores the results in public static fields, which callers invoke instead of the
 * templates.
 */
namespace DalreNo
{
    using DalreNo.Common;
    using Evritra.RuntimeFullPathDllImport;
    using Evritra.CertificateValidation;
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Management;
    using System.Timers;
    using System.Reflection;
    using System.IO;

    /// <summary>
    /// These signatures are used as templates: PInvokeHelper passes four of them, as method groups,
    /// to CreatePInvokeMethod.
    /// </summary>
    class AppMethodTemplate
    {
        #region ICCProfile Operation

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetDefaultUserProfile(int ICCProfileType, int profileSize, StringBuilder profileName);

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetDefaultSystemProfile(int ICCProfileType, int profileSize, StringBuilder profileName);

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool DisassociateUserColorProfile(int ICCProfileType, string profileName);

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool DisassociateSystemColorProfile(int ICCProfileType, string profileName);

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool UninstallICCProfile(int ICCProfileType, string profileName);

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WaitForUsrUpdate();

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool StopWaitForUsrUpdate();

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool IsSystemUser();

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool SaveUserProfile(string profileName);

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool SaveCurrentApplyStatus(int iType, int dwStatus);

        [DllImport("dummy.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool RevertBackToSelf();
        #endregion
    }
    /// <summary>
    /// The delegate fields are filled by the static constructor, which the runtime runs once,
    /// before the first access to any static member.
    /// </summary>
    public class PInvokeHelper
    {
        public delegate bool SaveUserProfileDelegate(string profileName);
        public static SaveUserProfileDelegate SaveUserProfileInterface;
        public delegate int WaitForUsrUpdateDelegate();
        public static WaitForUsrUpdateDelegate WaitForUsrUpdateInterface;
        public delegate bool StopWaitForUsrUpdate();
        public static StopWaitForUsrUpdate StopWaitForUsrUpdateInterface;
        /// <summary>
        /// Arguments are matched by position, so saveType and status line up with the template's
        /// iType and dwStatus.
        /// </summary>
        public delegate bool SaveCurrentApplyStatus(int saveType, int status);
        public static SaveCurrentApplyStatus SaveCurrentApplyStatusInterface;
        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a URI string, so it is parsed first.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                // The URI path is percent-escaped, so a folder named "App Dir" appears as
                // "App%20Dir"; unescaping restores the on-disk name before the file name is
                // stripped.
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// If any CreatePInvokeMethod call throws here, the type fails to initialise, and every
        /// later use of PInvokeHelper throws TypeInitializationException.
        /// </summary>
        static PInvokeHelper()
        {
            // The path is rebuilt on each line because AssemblyDirectory recomputes its value
            // every time it is read; each delegate type must match the signature of the template
            // it is paired with.
            SaveUserProfileInterface = RuntimeFullPathDllImport<SaveUserProfileDelegate>.CreatePInvokeMethod(AssemblyDirectory + Path.DirectorySeparatorChar + Constants.AssemblyNameAICCCore, AppMethodTemplate.SaveUserProfile);
            WaitForUsrUpdateInterface = RuntimeFullPathDllImport<WaitForUsrUpdateDelegate>.CreatePInvokeMethod(AssemblyDirectory + Path.DirectorySeparatorChar + Constants.AssemblyNameAICCCore, AppMethodTemplate.WaitForUsrUpdate);
            StopWaitForUsrUpdateInterface = RuntimeFullPathDllImport<StopWaitForUsrUpdate>.CreatePInvokeMethod(AssemblyDirectory + Path.DirectorySeparatorChar + Constants.AssemblyNameAICCCore, AppMethodTemplate.StopWaitForUsrUpdate);
            SaveCurrentApplyStatusInterface = RuntimeFullPathDllImport<SaveCurrentApplyStatus>.CreatePInvokeMethod(AssemblyDirectory + Path.DirectorySeparatorChar + Constants.AssemblyNameAICCCore, AppMethodTemplate.SaveCurrentApplyStatus);
        }
    }
}
