/*
 * Keeps the per-device settings table in Globals.Settings in step with a JSON file under the
 * user's local application data folder. LoadFromFile reads and parses the file through
 * Deserialize, then refills the table with only the entries whose version matches the current
 * version for their product. SaveToFile writes the whole table back through Serialize. Both
 * directions go through SettingsConverter, which writes the dictionary as one JSON object keyed by
 * each profile's string form.
 */
using CyneRex.PetiteMonitor.Core;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CyneRex.PetiteMonitor
{
    public static class SettingsFileManager
    {
        private static JsonSerializerOptions optSerializer = new()
        {
            WriteIndented = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new SettingsConverter() },
        };
        private static JsonSerializerOptions optDeserializer = new()
        {
            Converters = { new SettingsConverter() }
        };
        public static void LoadFromFile()
        {
            try
            {
                var ds = Deserialize(File.ReadAllText(SettingFilePath));
                // The table is emptied only after parsing succeeds; if a later step throws, the
                // catch below empties it again, so a partly filled table is not left behind.
                Globals.Settings.Clear();
                foreach (var kv in ds)
                {
                    var p = kv.Key.Product;
                    // Entries saved under another settings version are dropped silently rather
                    // than converted. If this lookup throws for an unknown product, the catch
                    // discards every setting.
                    if (SysConsts.CurrentSettingVersion[p] == kv.Value.Version)
                        Globals.Settings.Add(kv.Key, kv.Value);
                }
            }
            catch (Exception)
            {
                // A missing file, malformed JSON or a duplicate key all end here, leaving an empty
                // table instead of an exception for the caller.
                Globals.Settings.Clear();
            }
        }
        public static void ClearSettings()
        {
            Globals.Settings.Clear();
        }
        public static void SaveToFile()
        {
            string filePath = SettingFilePath;
            string? directoryPath = Path.GetDirectoryName(filePath);
            // CreateDirectory does nothing when the folder already exists, so saving works on
            // first run and afterwards.
            if (directoryPath != null)
                Directory.CreateDirectory(directoryPath);
            string jsonString = Serialize(Globals.Settings);
            File.WriteAllText(filePath, jsonString);
        }
        public static string SettingFilePath
        {
            get
            {
                // Resolves to LocalApplicationData\PetiteMonitor\settings.json for the current
                // user.
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    nameof(PetiteMonitor),
                    "settings.json"
                );
            }
        }
        public static void DeleteSettingFile()
        {
            string filePath = SettingFilePath;
            if (File.Exists(filePath))
            {
                try
                {
                    // Write and WriteLine build one log line, ending either in OK or in the
                    // exception message.
                    Globals.LogStream?.Write($"Delete setting file: {filePath} ... ");
                    File.Delete(filePath);
                    Globals.LogStream?.WriteLine($"OK");
                }
                catch (Exception ex)
                {
                    Globals.LogStream?.WriteLine($"{ex.Message}");
                }
            }
            else
                Globals.LogStream?.WriteLine($"Not found");
        }
        public static string Serialize(Dictionary<DeviceProfile, DeviceSetting> settings)
        {
            return JsonSerializer.Serialize(settings, optSerializer);
        }
        public static Dictionary<DeviceProfile, DeviceSetting> Deserialize(string jsonString)
        {
            var obj = JsonSerializer.Deserialize<Dictionary<DeviceProfile, DeviceSetting>>(jsonString, optDeserializer);
            // A JSON literal null yields null here; turning it into an exception lets LoadFromFile
            // treat it like any other bad file.
            if (obj == null)
                throw new JsonException("Failed to deserialize settings");
            return obj;
        }
    }
    public class SettingsConverter : JsonConverter<Dictionary<DeviceProfile, DeviceSetting>>
    {
        public override Dictionary<DeviceProfile, DeviceSetting> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var ds = new Dictionary<DeviceProfile, DeviceSetting>();
            // The reader arrives at the first token of the value, which must open an object.
            if (reader.TokenType != JsonTokenType.StartObject)
                throw new JsonException($"Parsing JSON failed, expected {nameof(JsonTokenType.StartObject)}");
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    return ds;
                if (reader.TokenType != JsonTokenType.PropertyName)
                    throw new JsonException($"Parsing JSON failed, expected {nameof(JsonTokenType.PropertyName)}");
                // Each property name is a profile in its string form; a null name is parsed as an
                // empty string.
                var p = DeviceProfile.Parse(reader.GetString() ?? "");
                // Moves from the property name to the first token of its value, where the nested
                // Deserialize call must start; it then consumes the whole value, so the next loop
                // Read lands on the next name or the closing brace.
                reader.Read();
                var s = JsonSerializer.Deserialize<DeviceSetting>(ref reader, options);
                if (s == null)
                    throw new JsonException($"Failed to deserialize {nameof(DeviceSetting)}");
                // Add throws on a repeated key.
                ds.Add(p, s);
            }
            // Reached only when input runs out before the closing brace.
            throw new JsonException($"Parsing JSON failed, expected {nameof(JsonTokenType.EndObject)}");
        }
        public override void Write(Utf8JsonWriter writer, Dictionary<DeviceProfile, DeviceSetting> value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            foreach (var kv in value)
            {
                // Read turns this name back into a key with DeviceProfile.Parse, so the two must
                // agree for a saved file to load.
                writer.WritePropertyName(kv.Key.ToString());
                JsonSerializer.Serialize(writer, kv.Value, options);
            }
            writer.WriteEndObject();
        }
    }
}
