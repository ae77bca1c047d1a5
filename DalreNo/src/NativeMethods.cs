/*
 * P/Invoke declarations for Windows color-management, system-directory and SetupAPI
 * device-enumeration calls, plus the flag and size constants passed to them. Every import loads
 * its DLL only from System32 and sets SetLastError, so a failure can be read with
 * Marshal.GetLastWin32Error right after the call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DalreNo
{
    public class NativeMethods
    {
        public static readonly uint DIGCF_ALLCLASSES = 0x00000004;
        public static readonly uint DIGCF_PRESENT = 0x00000002;
        public static readonly uint SPDRP_HARDWAREID = 0x00000001;
        public static readonly uint SPDRP_COMPATIBLEIDS = 0x00000002;
        /// <summary>
        /// SetupDiGetClassDevs returns this value, not zero, when it fails, so its result must be
        /// compared against it before enumerating.
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        /// <summary>
        /// SetupDiGetDeviceRegistryProperty fails with this error when propertyBuffer is too small.
        /// requiredSize then holds the byte count needed for a second call.
        /// </summary>
        public static readonly uint ERROR_INSUFFICIENT_BUFFER = 122;
        public static readonly uint BUFFER_SIZE = 1024;
        public static readonly int MAX_PATH = 260;

        [DllImport("Mscms.dll", EntryPoint = "WcsSetCalibrationManagementState", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool WcsSetCalibrationManagementState(bool managementEnabled);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern uint GetSystemDirectory([Out] StringBuilder lpBuffer, uint size);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr hwndParent, uint flags);

        /// <summary>
        /// Enumeration advances memberIndex from 0 until this returns false. deviceInfoData.cbSize
        /// must be set to the struct size before the first call.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, uint property, out uint propertyRegDataType, byte[] propertyBuffer, uint propertyBufferSize, out uint requiredSize);

        /// <summary>
        /// Frees the set returned by SetupDiGetClassDevs. Each successful call to that function
        /// needs a matching call here.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
    }
}
