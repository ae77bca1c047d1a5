using Microsoft.Win32;

namespace DalreNo.Tests
{
    /// <summary>
    /// The sample panel's EDID in the stand-in machine's registry.
    /// </summary>
    internal static class Panel
    {
        public const string DeviceParametersKey = @"SYSTEM\CurrentControlSet\Enum\DISPLAY\ABC9B0A\4&2a3b4c5d&0&UID8388688\Device Parameters";

        public static byte[] EDID => (byte[])Registry.LocalMachine.OpenSubKey(DeviceParametersKey).GetValue("EDID");

        /// <summary>
        /// Changes the high byte of the red x coordinate; the product code stays.
        /// </summary>
        public static void SetRedX(byte value)
        {
            byte[] edid = EDID;
            edid[0x1B] = value;
            Registry.LocalMachine.OpenSubKey(DeviceParametersKey, true).SetValue("EDID", edid, RegistryValueKind.Binary);
        }
    }
}
