using Microsoft.Win32;

namespace DalreNo.Tests
{
    /// <summary>
    /// The sample panel's EDID in the stand-in machine's registry.
    /// </summary>
    internal static class Panel
    {
        public const string InstanceKey = @"SYSTEM\CurrentControlSet\Enum\DISPLAY\ABC9B0A\4&2a3b4c5d&0&UID8388688";
        public const string DeviceParametersKey = InstanceKey + @"\Device Parameters";

        public const string SdrBase = "TPLCD_9B0A_SDR.icm";
        public const string SdrAdaptive = "AICCP_V1_TPLCD_9B0A_SDR.icm";
        public const string HdrBase = "TPLCD_9B0A_HDR.icm";
        public const string HdrAdaptive = "AICCP_V1_TPLCD_9B0A_HDR.icm";

        /// <summary>
        /// The custom commands the loader service has received, or null.
        /// </summary>
        public static string[] LoaderCommands => (string[])Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader").GetValue("Commands");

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
