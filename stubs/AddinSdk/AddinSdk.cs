// Stand-in for the add-in SDK that TelemetrylibAddinbridge imports: JSON serialization, the RPC request and
// response, the RPC client, the telemetry logger and the logger, with only the members the bridge calls. The RPC client
// hands each request to the stand-in system-management service (SystemManagementService.cs); the telemetry logger
// appends each event as a JSON line to the file named by env ADDIN_TELEMETRY.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lenovo.VantageService.Utilities;
using Lenovo.VantageService.Utilities.Contract;
using Lenovo.VantageService.Utilities.SerializeUtil;

namespace Lenovo.VantageService.Utilities.SerializeUtil
{
    /// <summary>
    /// JSON round trip of a message type.
    /// </summary>
    public abstract class Serialization<T>
    {
        public static T FromJson(string json) => JsonConvert.DeserializeObject<T>(json);

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}

namespace Lenovo.VantageService.Utilities.Contract
{
    public sealed class Request : Serialization<Request>
    {
        [JsonProperty("contract")]
        public string Contract { get; set; }

        [JsonProperty("command")]
        public string Command { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }
    }

    public sealed class Response : Serialization<Response>
    {
        [JsonProperty("payload")]
        public string Payload { get; set; }
    }
}

namespace Lenovo.Vantage
{
    /// <summary>
    /// Sends requests to the system-management service on behalf of one add-in.
    /// </summary>
    public sealed class RpcClient
    {
        private readonly string m_clientId;

        public RpcClient(string clientId)
        {
            m_clientId = clientId;
        }

        /// <summary>
        /// The service's reply as JSON; throws when the service refuses the request or the call
        /// is cancelled. The progress handler, when given, sees the reply first.
        /// </summary>
        public string MakeRequest(string request, Action<string> progressHandler, CancellationTokenSource cancellation)
        {
            cancellation?.Token.ThrowIfCancellationRequested();
            string reply = SystemManagementService.Handle(Request.FromJson(request)).ToJson();
            progressHandler?.Invoke(reply);
            return reply;
        }
    }
}

namespace Lenovo.VantageService.Utilities.TelemetryClient
{
    /// <summary>
    /// Logs the events of one application on the telemetry channel that its app id names.
    /// </summary>
    public sealed class TelemetryLogger
    {
        private static readonly object s_lock = new object();
        private readonly string m_appName;
        private readonly string m_appVersion;
        private readonly string m_appId;

        public TelemetryLogger(string appName, string appVersion, string appId)
        {
            m_appName = appName;
            m_appVersion = appVersion;
            m_appId = appId;
        }

        public void LogEvent(string eventName, object eventData, IDictionary<string, string> properties)
        {
            JObject entry = new JObject
            {
                ["appId"] = m_appId,
                ["app"] = m_appName,
                ["version"] = m_appVersion,
                ["time"] = DateTime.UtcNow,
                ["event"] = eventName,
                ["data"] = eventData == null ? null : JToken.FromObject(eventData),
                ["properties"] = properties == null ? null : JToken.FromObject(properties)
            };
            string file = Environment.GetEnvironmentVariable("ADDIN_TELEMETRY") ?? throw new InvalidOperationException("No telemetry channel is set.");
            lock (s_lock)
            {
                File.AppendAllText(file, entry.ToString(Formatting.None) + Environment.NewLine);
            }
        }
    }
}

namespace Lenovo.VantageService.Utilities.LogUtil
{
    public static class Logger
    {
        public enum Level
        {
            DEBUG,
            INFO,
            WARN,
            ERROR
        }

        public static void Log(Level level, string message)
        {
            System.Diagnostics.Trace.WriteLine($"{DateTime.UtcNow:o} {level} {message}");
        }
    }
}
