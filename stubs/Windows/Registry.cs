// Stand-in for the Windows registry (Microsoft.Win32.Registry, RegistryKey, RegistryValueKind) on machines without
// Windows. Each key is a folder under the folder named by env WINHOST_REGISTRY (HKEY_LOCAL_MACHINE, HKEY_CURRENT_USER
// at the top); the values of a key are kept in the file values.json in its folder, each as { "Kind": data }.
// Key and value names are case-insensitive, and the members behave as the registry does where the callers rely on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Microsoft.Win32
{
    internal enum RegistryValueKind
    {
        None = -1,
        Unknown = 0,
        String = 1,
        ExpandString = 2,
        Binary = 3,
        DWord = 4,
        MultiString = 7,
        QWord = 11
    }

    internal static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey("HKEY_LOCAL_MACHINE", true);
        public static readonly RegistryKey CurrentUser = new RegistryKey("HKEY_CURRENT_USER", true);
    }

    internal sealed class RegistryKey : IDisposable
    {
        private const string ValuesFile = "values.json";
        private readonly string m_relativePath;
        private readonly bool m_writable;

        internal RegistryKey(string relativePath, bool writable)
        {
            m_relativePath = relativePath;
            m_writable = writable;
        }

        private string FolderPath => Path.Combine(Environment.GetEnvironmentVariable("WINHOST_REGISTRY") ?? "", m_relativePath);

        public RegistryKey OpenSubKey(string name) => OpenSubKey(name, false);

        /// <summary>
        /// Null when the key does not exist.
        /// </summary>
        public RegistryKey OpenSubKey(string name, bool writable)
        {
            string relativePath = Resolve(name, false);
            return relativePath == null ? null : new RegistryKey(relativePath, writable);
        }

        /// <summary>
        /// Opens the key for writing, creating it and any missing parent keys.
        /// </summary>
        public RegistryKey CreateSubKey(string name)
        {
            CheckWritable();
            return new RegistryKey(Resolve(name, true), true);
        }

        /// <summary>
        /// Throws when the key has subkeys or does not exist.
        /// </summary>
        public void DeleteSubKey(string name)
        {
            CheckWritable();
            string relativePath = Resolve(name, false) ?? throw new ArgumentException("Cannot delete a subkey tree because the subkey does not exist.");
            string folder = new RegistryKey(relativePath, false).FolderPath;
            if (Directory.GetDirectories(folder).Length > 0)
            {
                throw new InvalidOperationException("Registry key has subkeys and recursive removes are not supported by this method.");
            }
            Directory.Delete(folder, true);
        }

        public string[] GetSubKeyNames()
        {
            return Directory.GetDirectories(ExistingFolder()).Select(Path.GetFileName).ToArray();
        }

        public string[] GetValueNames()
        {
            return ReadValues().Select(value => value.Key).ToArray();
        }

        public object GetValue(string name) => GetValue(name, null);

        /// <summary>
        /// The value as the registry types it (string, int, long, byte[], string[]), or the
        /// default when it is missing.
        /// </summary>
        public object GetValue(string name, object defaultValue)
        {
            KeyValuePair<string, JsonNode> value = FindValue(name);
            if (value.Key == null)
            {
                return defaultValue;
            }
            JsonNode data = value.Value.AsObject().First().Value;
            switch (KindOf(value.Value))
            {
                case RegistryValueKind.DWord:
                    return unchecked((int)data.GetValue<long>());
                case RegistryValueKind.QWord:
                    return data.GetValue<long>();
                case RegistryValueKind.Binary:
                    return Convert.FromHexString(data.GetValue<string>());
                case RegistryValueKind.MultiString:
                    return data.AsArray().Select(item => item.GetValue<string>()).ToArray();
                default:
                    return data.GetValue<string>();
            }
        }

        /// <summary>
        /// Throws IOException when the value is missing.
        /// </summary>
        public RegistryValueKind GetValueKind(string name)
        {
            KeyValuePair<string, JsonNode> value = FindValue(name);
            return value.Key != null ? KindOf(value.Value) : throw new IOException("The system cannot find the file specified.");
        }

        /// <summary>
        /// The kind follows the data: int is a DWord, byte[] Binary, string[] MultiString, anything
        /// else its text as a String.
        /// </summary>
        public void SetValue(string name, object value)
        {
            RegistryValueKind kind = value is int ? RegistryValueKind.DWord : value is byte[] ? RegistryValueKind.Binary : value is string[] ? RegistryValueKind.MultiString : RegistryValueKind.String;
            SetValue(name, value, kind);
        }

        public void SetValue(string name, object value, RegistryValueKind kind)
        {
            CheckWritable();
            JsonNode data;
            switch (kind)
            {
                case RegistryValueKind.DWord:
                    data = JsonValue.Create(unchecked((uint)Convert.ToInt32(value)));
                    break;
                case RegistryValueKind.QWord:
                    data = JsonValue.Create(Convert.ToInt64(value));
                    break;
                case RegistryValueKind.Binary:
                    data = JsonValue.Create(Convert.ToHexString((byte[])value));
                    break;
                case RegistryValueKind.MultiString:
                    data = new JsonArray(((string[])value).Select(item => (JsonNode)JsonValue.Create(item)).ToArray());
                    break;
                default:
                    data = JsonValue.Create(value.ToString());
                    break;
            }
            List<KeyValuePair<string, JsonNode>> values = ReadValues();
            values.RemoveAll(item => string.Equals(item.Key, name ?? "", StringComparison.OrdinalIgnoreCase));
            values.Add(new KeyValuePair<string, JsonNode>(name ?? "", new JsonObject { [kind.ToString()] = data }));
            WriteValues(values);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        private void CheckWritable()
        {
            if (!m_writable)
            {
                throw new UnauthorizedAccessException("Cannot write to the registry key.");
            }
        }

        private string ExistingFolder()
        {
            return Directory.Exists(FolderPath) ? FolderPath : throw new IOException("Illegal operation attempted on a registry key that has been marked for deletion.");
        }

        /// <summary>
        /// The folder path of a subkey, each part matched without regard to case; null when a part
        /// is missing and create is false.
        /// </summary>
        private string Resolve(string name, bool create)
        {
            string relativePath = m_relativePath;
            foreach (string part in name.Split('\\', StringSplitOptions.RemoveEmptyEntries))
            {
                string folder = new RegistryKey(relativePath, false).FolderPath;
                string existing = Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName).FirstOrDefault(sub => string.Equals(sub, part, StringComparison.OrdinalIgnoreCase)) : null;
                if (existing == null && !create)
                {
                    return null;
                }
                relativePath = Path.Combine(relativePath, existing ?? part);
            }
            Directory.CreateDirectory(new RegistryKey(relativePath, false).FolderPath);
            return relativePath;
        }

        private static RegistryValueKind KindOf(JsonNode value)
        {
            return Enum.Parse<RegistryValueKind>(value.AsObject().First().Key);
        }

        private KeyValuePair<string, JsonNode> FindValue(string name)
        {
            return ReadValues().FirstOrDefault(item => string.Equals(item.Key, name ?? "", StringComparison.OrdinalIgnoreCase));
        }

        private List<KeyValuePair<string, JsonNode>> ReadValues()
        {
            string file = Path.Combine(ExistingFolder(), ValuesFile);
            if (!File.Exists(file))
            {
                return new List<KeyValuePair<string, JsonNode>>();
            }
            return JsonNode.Parse(File.ReadAllText(file)).AsObject().Select(item => new KeyValuePair<string, JsonNode>(item.Key, item.Value?.DeepClone())).ToList();
        }

        /// <summary>
        /// Written through a temporary file, so a reader in another process never sees half of it.
        /// </summary>
        private void WriteValues(List<KeyValuePair<string, JsonNode>> values)
        {
            string file = Path.Combine(ExistingFolder(), ValuesFile);
            string temporary = file + "." + Environment.ProcessId + "." + Environment.CurrentManagedThreadId + ".tmp";
            JsonObject json = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> value in values)
            {
                json[value.Key] = value.Value;
            }
            File.WriteAllText(temporary, json.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temporary, file, true);
        }
    }
}
