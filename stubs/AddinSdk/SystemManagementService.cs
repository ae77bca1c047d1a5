// Stand-in for the system-management service that answers the add-in SDK's RPC client: only contract
// SystemManagement.VisionProtection with Get-CTempSettings and Set-CTempSettings. The eye-care settings persist in the
// JSON file named by env ADDIN_SETTINGS; without that setting the service is not there.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Lenovo.VantageService.Utilities.Contract;

namespace Lenovo.VantageService.Utilities
{
    internal static class SystemManagementService
    {
        private static readonly string Contract = "SystemManagement.VisionProtection";
        private static readonly string EyeModeState = "EyeModeState";

        /// <summary>
        /// The settings of a machine whose eye care is off and supported.
        /// </summary>
        private static readonly (string key, string value)[] Defaults =
        {
            (EyeModeState, "False"), ("ColorTemperature", "6500"), ("InSchedule", "False"),
            ("MyScheduleState", "False"), ("APICapability", "True"), ("Capability", "True")
        };

        public static Response Handle(Request request)
        {
            string file = Environment.GetEnvironmentVariable("ADDIN_SETTINGS") ?? throw new InvalidOperationException("The system-management service is not running.");
            if (request.Contract != Contract || (request.Command != "Get-CTempSettings" && request.Command != "Set-CTempSettings"))
            {
                throw new InvalidOperationException($"Refused: {request.Contract} {request.Command}");
            }
            JArray settings = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray(Defaults.Select(setting => Setting(setting.key, setting.value)));
            if (request.Command == "Set-CTempSettings")
            {
                foreach (JObject sent in JObject.Parse(request.Payload)["ctempSettings"]["settings"].Children<JObject>())
                {
                    string key = (string)sent["key"];
                    string value = (string)sent["value"];
                    JObject stored = settings.Children<JObject>().FirstOrDefault(setting => (string)setting["key"] == key);
                    if (key == EyeModeState && string.IsNullOrEmpty(value))
                    {
                        // An empty EyeModeState switches eye care over.
                        value = string.Equals((string)stored?["value"], "True", StringComparison.OrdinalIgnoreCase) ? "False" : "True";
                    }
                    stored?.Remove();
                    settings.Add(Setting(key, value));
                }
                File.WriteAllText(file, settings.ToString());
            }
            JObject payload = new JObject { ["ctempSettings"] = new JObject { ["settings"] = settings } };
            return new Response { Payload = payload.ToString() };
        }

        private static JObject Setting(string key, string value)
        {
            return new JObject { ["key"] = key, ["preview"] = "", ["value"] = value };
        }
    }
}
