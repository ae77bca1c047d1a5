/*
 * Reads and sets an eye-care colour-temperature mode through an RPC contract, and sends
 * hotkey-press telemetry events through two lazily created static loggers. The eye-care methods
 * build a JSON payload by joining strings and send it through HandleRequest. They then unwrap the
 * reply in layers (response payload, then ctempSettings, then the settings array) and copy
 * individual key/value entries into ref outputs. Telemetry goes through GetInstance, whose private
 * constructor tries to create both loggers on first use. The static Send wrappers call the
 * instance methods, so logger creation has already been attempted before any event is logged.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lenovo.Vantage;
using Lenovo.VantageService.Utilities;
using Lenovo.VantageService.Utilities.SerializeUtil;
using Lenovo.VantageService.Utilities.Contract;
using Lenovo.VantageService.Utilities.TelemetryClient;
using Lenovo.VantageService.Utilities.LogUtil;

namespace TelemetrylibAddinbridge
{
    public class MetricCollection
    {
        /// <summary>
        /// Returns "" for a missing token and otherwise the token's text in lower case, so a JSON
        /// boolean true and the string "True" both compare equal to "true".
        /// </summary>
        public static string GetJsonLower(JToken jObject)
        {
            if (jObject == null)
            {
                return "";
            }
            return jObject.ToString().ToLower();
        }

        /// <summary>
        /// Maps the "ctempSettings" member of the reply payload; the value is kept as a plain
        /// object and turned back into JSON text by the caller for the next parse.
        /// </summary>
        public sealed class CtempSettingsResult : Serialization<CtempSettingsResult>
        {
            [JsonProperty("ctempSettings")]
            public object CtempSettings;
        }

        /// <summary>
        /// Maps the "settings" member of the ctempSettings object; the caller parses its text as a
        /// JSON array of key/value entries.
        /// </summary>
        public sealed class SettingsResult : Serialization<SettingsResult>
        {
            [JsonProperty("settings")]
            public object Settings;
        }

        /// <summary>
        /// Every ref output is reset to 0 and strResponse to "null" first. If HandleRequest returns
        /// null, the method still returns 1 with all outputs 0 and strResponse "null". Only an
        /// exception while parsing returns 0. Unlisted keys are ignored, and a key that appears
        /// twice keeps its last value.
        /// </summary>
        public static int VsGetEyeCareModeStatus(int nIsVantage3x,ref int nEyeModeStatus,ref int nEyeModeColorTemperature,ref int nIsEyeModeInSchedule,ref int nIsAPICapability, ref int nSupportEyeMode,ref string strResponse)
        {
            nEyeModeStatus = 0;
            nEyeModeColorTemperature = 0;
            nIsEyeModeInSchedule = 0;
            nIsAPICapability = 0;
            nSupportEyeMode = 0;
            strResponse = "null";
            // The two schedule flags are only combined after the loop, because their entries can
            // arrive in any order.
            bool _inSchedule = false;
            bool _myScheduleState = false;
            string strKind = "{\"key\":\"Source\",\"preview\":\"\",\"value\":\"BG3.X\"}";
            // When nIsVantage3x is 0 the Source entry says "BG"; any other value sends "HOTKEY".
            if (nIsVantage3x == 0)
                strKind = "{\"key\":\"Source\",\"preview\":\"\",\"value\":\"BG\"}";
            else
                strKind = "{\"key\":\"Source\",\"preview\":\"\",\"value\":\"HOTKEY\"}";
            // The request nests OsVersion and Source entries under ctempSettings.settings, the
            // same shape the reply is parsed from below.
            string strPayload = "{\"ctempSettings\":{\"settings\":[{\"key\":\"OsVersion\",\"preview\":\"\",\"value\":\"False\"},"
                + strKind + "]}}";

            try
            {
                string strReturn = HandleRequest("SystemManagement.VisionProtection", "Get-CTempSettings", strPayload);
                if (strReturn != null)
                {
                    // The raw reply is stored before parsing, so that a parse failure's message is
                    // appended to the reply text in the catch.
                    strResponse = strReturn;
                    string retPayload = Response.FromJson(strReturn).Payload;
                    if (retPayload != null)
                    {
                        var ctempSettings = CtempSettingsResult.FromJson(retPayload).CtempSettings;
                        if (ctempSettings != null)
                        {
                            var settings = SettingsResult.FromJson(ctempSettings.ToString()).Settings;
                            if (settings != null)
                            {
                                // Each layer is serialized back to text and parsed again; a
                                // settings value that is not a JSON array makes JArray.Parse
                                // throw, and the method returns 0.
                                var settingsArray = JArray.Parse(settings.ToString());
                                foreach (var item in settingsArray)
                                {
                                    // An array element that is not an object makes the cast throw
                                    // InvalidCastException, which ends the loop and returns 0.
                                    // Outputs already set by earlier entries keep their values.
                                    var jSetting = (JObject)item;
                                    if (jSetting != null && jSetting["key"] != null)
                                    {
                                        var settingKey = jSetting["key"].ToString();
                                        if (settingKey == "EyeModeState")
                                        {
                                            var value = GetJsonLower(jSetting["value"]);
                                            nEyeModeStatus = value == "true" ? 1 : 0;
                                        }
                                        else if (settingKey == "ColorTemperature")
                                        {
                                            var value = GetJsonLower(jSetting["value"]);
                                            // Convert.ToInt32 on a non-numeric value throws
                                            // FormatException, which lands in the catch and
                                            // returns 0. An empty or missing value gives 0.
                                            nEyeModeColorTemperature = value.Length == 0 ? 0 : Convert.ToInt32(value);
                                        }
                                        else if (settingKey == "InSchedule")
                                        {
                                            var value = GetJsonLower(jSetting["value"]);
                                            _inSchedule = value == "true";
                                        }
                                        else if (settingKey == "MyScheduleState")
                                        {
                                            var value = GetJsonLower(jSetting["value"]);
                                            _myScheduleState = value == "true";
                                        }
                                        else if (settingKey == "APICapability")
                                        {
                                            var value = GetJsonLower(jSetting["value"]);
                                            nIsAPICapability = value == "true" ? 1 : 0;
                                        }
                                        else if (settingKey == "Capability")
                                        {
                                            var value = GetJsonLower(jSetting["value"]);
                                            nSupportEyeMode = value == "true" ? 1 : 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Both flags must be true: InSchedule "true" with MyScheduleState "false" gives 0.
                // This line is skipped when parsing throws, so the output stays at the 0 it was
                // reset to.
                nIsEyeModeInSchedule = (_inSchedule && _myScheduleState) ? 1 : 0;

            }
            catch (Exception ex)
            {
                // Appends to whatever strResponse holds: "null" if the failure came before the
                // reply was stored, otherwise the raw reply text.
                strResponse += ", Exception error: " + ex.Message;
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Sends Set-CTempSettings with OsVersion, EyeModeState and Source entries, then updates
        /// _nEyeModeStatus from the EyeModeState entry of the reply. If the reply has no such
        /// entry, the ref keeps the caller's value. It returns 1 unless parsing throws, with
        /// strResponse filled as in the getter.
        /// </summary>
        public static int VsSetEyeCareModeStatus(int nIsVantage3x, ref bool _nEyeModeStatus,ref string strResponse)
        {
            strResponse = "null";
            string strKind = "{\"key\":\"Source\",\"preview\":\"\",\"value\":\"BG3.X\"}";
            if (nIsVantage3x == 0)
                strKind = "{\"key\":\"Source\",\"preview\":\"\",\"value\":\"BG\"}";
            else
                strKind = "{\"key\":\"Source\",\"preview\":\"\",\"value\":\"HOTKEY\"}";

            // The trailing comma joins this entry to strKind inside the settings array.
            string strUpdate = "{\"key\":\"EyeModeState\",\"preview\":\"\",\"value\":\"\"},";

            string strPayload = "{\"ctempSettings\":{\"settings\":[{\"key\":\"OsVersion\",\"preview\":\"\",\"value\":\"False\"},"+ strUpdate
                + strKind + "]}}";

            try
            {
                string strReturn = HandleRequest("SystemManagement.VisionProtection", "Set-CTempSettings", strPayload);
                if (strReturn != null)
                {
                    strResponse = strReturn;
                    string retPayload = Response.FromJson(strReturn).Payload;
                    if (retPayload != null)
                    {
                        var ctempSettings = CtempSettingsResult.FromJson(retPayload).CtempSettings;
                        if (ctempSettings != null)
                        {
                            var settings = SettingsResult.FromJson(ctempSettings.ToString()).Settings;
                            if (settings != null)
                            {
                                var settingsArray = JArray.Parse(settings.ToString());
                                foreach (var item in settingsArray)
                                {
                                    var jSetting = (JObject)item;
                                    if (jSetting != null && jSetting["key"] != null)
                                    {
                                        // Only the EyeModeState entry is read from the reply;
                                        // every other entry is skipped.
                                        if (jSetting["key"].ToString() == "EyeModeState")
                                        {
                                            var value = GetJsonLower(jSetting["value"]);
                                            _nEyeModeStatus = value == "true";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                strResponse += ", Exception error: " + ex.Message;
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Wraps the contract, command and payload in a Request, serializes it with ToJson and
        /// sends it over a new RpcClient on each call; the reply text is returned unchanged. Any
        /// exception, whether from creating the client or from the call, returns null. Callers
        /// treat null as an empty reply rather than an error.
        /// </summary>
        public static string HandleRequest(string contractNmae, string commandName, string payloadDesc = "")
        {
            try
            {
                RpcClient client = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                Request request = new Request
                {
                    Contract = contractNmae,
                    Command = commandName,
                    Payload = payloadDesc,
                };

                string _returnString = client.MakeRequest(request.ToJson(), null, null);
                return _returnString;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// These static fields are shared by every instance. A null logger means its creation has
        /// not yet been attempted or it threw.
        /// </summary>
        static string appVersion = string.Empty;
        static TelemetryLogger g_suTelemetryLogger_HotkeysAppDriverAsAddin = null;
        static TelemetryLogger g_suTelemetryLogger_LenovoVantageService = null;
        /// <summary>
        /// Each logger is created only while its field is null, so a later construction does not
        /// replace a working logger. If creation throws, the exception is swallowed and the field
        /// stays null, so the next construction tries again. Both loggers take the executing
        /// assembly's version and differ only in the last constructor argument.
        /// </summary>
        private MetricCollection()
        {
            if (g_suTelemetryLogger_HotkeysAppDriverAsAddin == null)
            {
                try
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    if (null != assembly)
                    {
                        appVersion = assembly.GetName().Version.ToString();
                        g_suTelemetryLogger_HotkeysAppDriverAsAddin = new TelemetryLogger("LenovoHotkeysAppDriver", appVersion, "TELEMETRY_APP_ID_ADDIN");
                    }
                }
                catch (Exception)
                {

                }
              
            }
            if(g_suTelemetryLogger_LenovoVantageService == null)
            {
                // This log line is written only when the service logger still has to be created.
                Logger.Log(Logger.Level.INFO, "hot keys InitMetricCollectionAgent");
                try
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    if (null != assembly)
                    {
                        appVersion = assembly.GetName().Version.ToString();
                        g_suTelemetryLogger_LenovoVantageService = new TelemetryLogger("LenovoHotkeysAppDriver", appVersion, "TELEMETRY_APP_ID_SERVICE");
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        static MetricCollection g_MetricCollection = null;
        /// <summary>
        /// Creates the instance on the first call, which runs the constructor and its logger setup;
        /// later calls return the same object.
        /// </summary>
        public static MetricCollection GetInstance()
        {
            if (g_MetricCollection == null)
            {
                g_MetricCollection = new MetricCollection();
            }

            return g_MetricCollection;
        }

        /// <summary>
        /// Returns true only when the service logger exists and LogEvent returns without throwing.
        /// It returns false when the logger is null or the call throws. The event is
        /// "KbdHotkeyPress" with evt "click", and the three arguments are sent as position, value
        /// and state.
        /// </summary>
        public bool SendTelemetryDataAsVtanageIF(string strName, string strValue, string strState)
        {
            try
            {
                if (g_MetricCollection == null)
                {
                    g_MetricCollection = new MetricCollection();
                }

                if (g_suTelemetryLogger_LenovoVantageService != null)
                {
                    g_suTelemetryLogger_LenovoVantageService.LogEvent("KbdHotkeyPress", new
                    {
                        evt = "click",
                        position = strName,
                        value = strValue,
                        state = strState
                    }, null);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Works the same way as the service variant, but logs through the addin logger and returns
        /// false when that logger is null or LogEvent throws.
        /// </summary>
        public bool SendTelemetryDataAsAddinIF(string strName, string strValue, string strState)
        {
            try
            {
                if (g_MetricCollection == null)
                {
                    g_MetricCollection = new MetricCollection();
                }

                if (g_suTelemetryLogger_HotkeysAppDriverAsAddin != null)
                {
                    g_suTelemetryLogger_HotkeysAppDriverAsAddin.LogEvent("KbdHotkeyPress", new
                    {
                        evt = "click",
                        position = strName,
                        value = strValue,
                        state = strState
                    }, null);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Calling through GetInstance ensures the constructor has run, so the null check sees the
        /// result of logger creation.
        /// </summary>
        public static bool SendTelemetryDataAsVantage(string strName, string strValue, string strState)
        {
            return GetInstance().SendTelemetryDataAsVtanageIF(strName, strValue, strState);
        }

        /// <summary>
        /// Routes through GetInstance for the same reason, then logs through the addin logger.
        /// </summary>
        public static bool SendTelemetryDataAsAddin(string strName, string strValue, string strState)
        {
            return GetInstance().SendTelemetryDataAsAddinIF(strName, strValue, strState);
        }

    }
    
}
