// Stand-in for the Windows registry (Microsoft.Win32.Registry), compiled into the component when it
// is not built on Windows. It reads a JSON file named by the REGISTRY_STUB_FILE environment variable:
// { "<key path as the code writes it>": { "<value name>": <value>, ... }, ... }
using System.Text.Json;

namespace Microsoft.Win32
{
    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey(null);
    }

    public sealed class RegistryKey : IDisposable
    {
        private readonly Dictionary<string, JsonElement> values;

        internal RegistryKey(Dictionary<string, JsonElement> values)
        {
            this.values = values;
        }

        public RegistryKey OpenSubKey(string name)
        {
            var path = Environment.GetEnvironmentVariable("REGISTRY_STUB_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            var keys = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(path));
            var key = keys.FirstOrDefault(k => string.Equals(k.Key, name, StringComparison.OrdinalIgnoreCase));
            return key.Value == null ? null : new RegistryKey(key.Value);
        }

        public object GetValue(string name)
        {
            if (values == null || !values.TryGetValue(name, out var value))
            {
                return null;
            }

            return value.ValueKind switch
            {
                JsonValueKind.Number => value.GetInt32(),
                JsonValueKind.String => value.GetString(),
                _ => null
            };
        }

        public void Dispose()
        {
        }
    }
}
