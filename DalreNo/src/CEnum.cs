/*
 * Declares the outcomes a display status check can report, and a sequential-layout struct matching
 * the Windows SetupAPI device information record for interop calls.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace DalreNo
{
    internal enum ReApplyStatus
    {
        ReAppliedProfile,
        DisplayNotReplaced,
        DisplayReplaced,
        NotFoundAICCProfile,
        GfxDrvReInstalled,
        GenericError,
        None
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVINFO_DATA
    {
        public uint cbSize;
        public Guid ClassGuid;
        public uint DevInst; // DEVINST handle
        public IntPtr Reserved;
    }

}
