/*
 * Calls the static MetricCollection methods in this process with two temp files per test. One is a
 * JSON settings array named by ADDIN_SETTINGS, and the other is a log of one JSON line per event
 * named by ADDIN_TELEMETRY. The constructor writes six settings and sets both variables, and
 * Dispose deletes both files. xUnit builds a new instance for each test, so every test starts from
 * the same settings.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TelemetrylibAddinbridge;
using Xunit;

namespace DalreNo.Tests
{
    /// <summary>
    /// The telemetry bridge's calls against the stand-in service and telemetry channels.
    /// </summary>
    public class TelemetryBridgeTests : IDisposable
    {
        private readonly string m_settings = Path.GetTempFileName();
        private readonly string m_telemetry = Path.GetTempFileName();

        public TelemetryBridgeTests()
        {
            // Each setting is an object with a key, an empty preview and a value, e.g.
            // {"key":"ColorTemperature","preview":"","value":"4800"}.
            File.WriteAllText(m_settings, "[" + string.Join(",", new[] { ("EyeModeState", "True"), ("ColorTemperature", "4800"), ("InSchedule", "True"), ("MyScheduleState", "True"), ("APICapability", "False"), ("Capability", "True") }
                .Select(setting => $"{{\"key\":\"{setting.Item1}\",\"preview\":\"\",\"value\":\"{setting.Item2}\"}}")) + "]");
            Environment.SetEnvironmentVariable("ADDIN_SETTINGS", m_settings);
            Environment.SetEnvironmentVariable("ADDIN_TELEMETRY", m_telemetry);
        }

        [Fact]
        public void GetReportsTheStoredSettingsOrZerosWithoutAService()
        {
            int eyeMode = 0, temperature = 0, inSchedule = 0, apiCapability = 0, supported = 0;
            string response = null;
            // Booleans map to 1 or 0, and ColorTemperature to its number. EyeModeState True, 4800,
            // InSchedule True, APICapability False and Capability True give (1, 4800, 1, 0, 1).
            Assert.Equal(1, MetricCollection.VsGetEyeCareModeStatus(1, ref eyeMode, ref temperature, ref inSchedule, ref apiCapability, ref supported, ref response));
            Assert.Equal((1, 4800, 1, 0, 1), (eyeMode, temperature, inSchedule, apiCapability, supported));

            // Dropping the value field of ColorTemperature gives a temperature of 0 while Get
            // still returns 1.
            File.WriteAllText(m_settings, File.ReadAllText(m_settings).Replace(",\"value\":\"4800\"", ""));
            Assert.Equal(1, MetricCollection.VsGetEyeCareModeStatus(1, ref eyeMode, ref temperature, ref inSchedule, ref apiCapability, ref supported, ref response));
            Assert.Equal((1, 0), (eyeMode, temperature));

            // With no settings variable, every output is 0 and the response is "null", yet the
            // call still returns 1.
            Environment.SetEnvironmentVariable("ADDIN_SETTINGS", null);
            Assert.Equal(1, MetricCollection.VsGetEyeCareModeStatus(0, ref eyeMode, ref temperature, ref inSchedule, ref apiCapability, ref supported, ref response));
            Assert.Equal((0, 0, 0, 0, 0), (eyeMode, temperature, inSchedule, apiCapability, supported));
            Assert.Equal("null", response);
        }

        [Fact]
        public void SetSwitchesEyeCareOverAndReportsTheNewState()
        {
            bool eyeMode = true;
            string response = null;
            // Each Set flips eyeMode and hands the new state back through the same ref.
            Assert.Equal(1, MetricCollection.VsSetEyeCareModeStatus(0, ref eyeMode, ref response));
            Assert.False(eyeMode);
            Assert.Equal(1, MetricCollection.VsSetEyeCareModeStatus(0, ref eyeMode, ref response));
            Assert.True(eyeMode);

            // After two flips, Get reads EyeModeState as on and the temperature unchanged.
            int state = 0, temperature = 0, inSchedule = 0, apiCapability = 0, supported = 0;
            MetricCollection.VsGetEyeCareModeStatus(0, ref state, ref temperature, ref inSchedule, ref apiCapability, ref supported, ref response);
            Assert.Equal((1, 4800), (state, temperature));
        }

        [Fact]
        public void ANonNumericColorTemperatureFailsGetWithTheError()
        {
            // A temperature that is not a number makes Get return 0 and put the exception text in
            // response.
            File.WriteAllText(m_settings, File.ReadAllText(m_settings).Replace("4800", "warm"));
            int eyeMode = 0, temperature = 0, inSchedule = 0, apiCapability = 0, supported = 0;
            string response = null;
            Assert.Equal(0, MetricCollection.VsGetEyeCareModeStatus(0, ref eyeMode, ref temperature, ref inSchedule, ref apiCapability, ref supported, ref response));
            Assert.Contains("Exception error:", response);
        }

        [Fact]
        public void EachSendLogsOnItsOwnChannel()
        {
            // Each send appends one JSON line with the position and the event "KbdHotkeyPress".
            // SendTelemetryDataAsVantage logs with the service app id, and
            // SendTelemetryDataAsAddin with the addin app id.
            Assert.True(MetricCollection.SendTelemetryDataAsVantage("EyeCare", "on", "hotkey"));
            Assert.True(MetricCollection.SendTelemetryDataAsAddin("Mute", "off", "hotkey"));

            JObject[] events = File.ReadAllLines(m_telemetry).Select(JObject.Parse).ToArray();
            Assert.Equal(new[] { "TELEMETRY_APP_ID_SERVICE", "TELEMETRY_APP_ID_ADDIN" }, events.Select(entry => (string)entry["appId"]));
            Assert.Equal(new[] { "EyeCare", "Mute" }, events.Select(entry => (string)entry["data"]["position"]));
            Assert.All(events, entry => Assert.Equal("KbdHotkeyPress", (string)entry["event"]));
        }

        public void Dispose()
        {
            File.Delete(m_settings);
            File.Delete(m_telemetry);
        }
    }
}
