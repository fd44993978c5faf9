// Makes Platform's packaged configuration from its readable source: each <market>.json of the
// source folder becomes <market>.abc, in the binary form Platform's BinaryConfigurationFile reads,
// and all of them go into one zip (Configuration/Configuration.zip in the app's package).
//
//     dotnet run MakeConfiguration.cs -- SOURCE_FOLDER ZIP_FILE SERVER_URL
//
// JSON objects become dictionaries, arrays lists; strings, whole numbers (Int32) and true/false
// keep their type. "{server}" in a string stands for SERVER_URL, the content server's address.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

public static class MakeConfiguration
{
    const uint Magic = 0xEDFEF8AB;
    const byte Version = 1;
    const byte ItemMarker = 0xFC;

    public static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: dotnet run MakeConfiguration.cs -- SOURCE_FOLDER ZIP_FILE SERVER_URL");
            return 2;
        }
        MakeZip(args[0], args[1], args[2]);
        return 0;
    }

    public static void MakeZip(string sourceFolder, string zipFile, string server)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(zipFile)));
        File.Delete(zipFile);
        using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
        {
            foreach (string source in Directory.GetFiles(sourceFolder, "*.json").OrderBy(name => name, StringComparer.Ordinal))
            {
                // A fixed time, so that the same source makes the same zip.
                ZipArchiveEntry entry = zip.CreateEntry(Path.GetFileNameWithoutExtension(source) + ".abc");
                entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
                byte[] file = MakeFile(File.ReadAllText(source), server);
                using (Stream stream = entry.Open())
                    stream.Write(file, 0, file.Length);
            }
        }
    }

    /// <summary>The .abc file: magic, version, a 16-byte hash of the items (the reader skips it), the root item.</summary>
    public static byte[] MakeFile(string json, string server)
    {
        MemoryStream items = new MemoryStream();
        using (JsonDocument document = JsonDocument.Parse(json))
        using (BinaryWriter writer = new BinaryWriter(items, System.Text.Encoding.UTF8, true))
            WriteItem(writer, null, document.RootElement, server);
        MemoryStream file = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(file))
        {
            writer.Write(Magic);
            writer.Write(Version);
            byte[] body = items.ToArray();
            writer.Write(MD5.HashData(body));
            writer.Write(body);
        }
        return file.ToArray();
    }

    static void WriteItem(BinaryWriter writer, string key, JsonElement value, string server)
    {
        writer.Write(ItemMarker);
        writer.Write((byte)(value.ValueKind switch
        {
            JsonValueKind.Object => 1,
            JsonValueKind.Array => 2,
            JsonValueKind.String => 3,
            JsonValueKind.Number => 4,
            JsonValueKind.True or JsonValueKind.False => 5,
            _ => throw new InvalidDataException("No configuration item for " + value.ValueKind + " (" + key + ")"),
        }));
        writer.Write(key != null);
        if (key != null)
            writer.Write(key);
        switch (value.ValueKind)
        {
            case JsonValueKind.Object:
                writer.Write(checked((ushort)value.EnumerateObject().Count()));
                foreach (JsonProperty property in value.EnumerateObject())
                    WriteItem(writer, property.Name, property.Value, server);
                break;
            case JsonValueKind.Array:
                writer.Write(checked((ushort)value.GetArrayLength()));
                foreach (JsonElement element in value.EnumerateArray())
                    WriteItem(writer, null, element, server);
                break;
            case JsonValueKind.String:
                writer.Write(value.GetString().Replace("{server}", server));
                break;
            case JsonValueKind.Number:
                writer.Write(value.GetInt32());
                break;
            default:
                writer.Write(value.GetBoolean());
                break;
        }
    }
}
