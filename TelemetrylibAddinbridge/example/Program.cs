/*
 * Main calls the bridge's static MetricCollection methods in sequence, reading the status before
 * and after the switch so the two printed lines can be compared. Return codes are printed as they
 * come and are not checked.
 */
using System;
using TelemetrylibAddinbridge;

namespace TelemetrylibAddinbridge.Example
{
    /// <summary>
    /// Reads the eye-care status, switches it, reads it again, and sends one hotkey event on each
    /// telemetry channel, printing what comes back.
    /// </summary>
    internal class Program
    {
        static void Main(string[] args)
        {
            PrintStatus("before");

            bool bEyeMode = false;
            string strResponse = string.Empty;
            // bEyeMode goes in as false by ref, and the printed state and both events use whatever
            // value the call leaves in it.
            int returnValue = MetricCollection.VsSetEyeCareModeStatus(0, ref bEyeMode, ref strResponse);
            Console.WriteLine($"switch: returned {returnValue}, eye care now {(bEyeMode ? "on" : "off")}");

            PrintStatus("after");

            // The "on" or "off" sent on each channel follows the state left after the switch, not
            // the state read before it.
            Console.WriteLine($"event on the service channel: {MetricCollection.SendTelemetryDataAsVantage("EyeCare", bEyeMode ? "on" : "off", "example")}");
            Console.WriteLine($"event on the add-in channel: {MetricCollection.SendTelemetryDataAsAddin("EyeCare", bEyeMode ? "on" : "off", "example")}");
        }

        private static void PrintStatus(string when)
        {
            // Every output starts at zero, so a call that leaves one untouched prints zero for it.
            int nEyeMode = 0, nColorTemperature = 0, nInSchedule = 0, nAPICapability = 0, nSupported = 0;
            string strResponse = string.Empty;
            int returnValue = MetricCollection.VsGetEyeCareModeStatus(0, ref nEyeMode, ref nColorTemperature, ref nInSchedule, ref nAPICapability, ref nSupported, ref strResponse);
            Console.WriteLine($"status {when}: returned {returnValue}, eye care {nEyeMode}, colour temperature {nColorTemperature}, in schedule {nInSchedule}, API capability {nAPICapability}, supported {nSupported}");
        }
    }
}
