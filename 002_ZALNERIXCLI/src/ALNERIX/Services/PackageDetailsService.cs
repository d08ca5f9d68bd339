/*
 * Reads package metadata from an installed folder or a package archive and turns it into package
 * objects. GetPackageDetails takes the metadata file straight from a folder, or walks ReadEntries
 * over a .zip or gzip-compressed tar until it finds it. ReadMetadata parses it into a dictionary
 * of JSON values whose key lookup ignores case. Fill copies each value whose key matches a
 * writable property, converting it with ToValue. The Create methods build packages this way and,
 * when reading fails, return an object whose properties are reset; ShowInfo prints and returns the
 * set properties.
 */
using System.Collections;
using System.Formats.Tar;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Services
{
    /// <summary>
    /// Reads what a package says of itself: the vpk-info.json in a .vpk (gzip of a tar), .zip or .tar.gz file,
    /// or in the folder a package was installed to.
    /// </summary>
    public class PackageDetailsService : IPackageDetailsService
    {
        /// <summary>
        /// Both the folder lookup and the archive scan compare against this one name.
        /// </summary>
        private static readonly string MetadataFile = ZALNERIX_PACKAGE_FILE_NAMES.VPACK_METADATA_FILE.GetStringValue();

        public Dictionary<string, object> GetPackageDetails(string path)
        {
            // A folder must hold the metadata file at its top level, else File.OpenRead throws.
            if (Directory.Exists(path))
            {
                using var file = File.OpenRead(Path.Combine(path, MetadataFile));
                return ReadMetadata(file);
            }
            // Entries are scanned in order and the first match wins; leading dots and slashes are
            // trimmed, so "./" plus the name matches, but a copy under "sub/" does not.
            foreach (var (name, _, data) in ReadEntries(path))
            {
                if (name.TrimStart('.', '/') == MetadataFile)
                {
                    // The stream must be read here, before the loop advances, because ReadEntries
                    // disposes or moves past each entry's stream on the next step.
                    return ReadMetadata(data);
                }
            }
            // Also reached for an empty archive.
            throw new InvalidDataException($"No {MetadataFile} found in {path}");
        }

        /// <summary>
        /// Maps each file to its byte size: folder files by path relative to the folder, archive
        /// files by entry name as stored; a repeated name keeps the last size.
        /// </summary>
        public Dictionary<string, long> GetPackageContents(string path)
        {
            var contents = new Dictionary<string, long>();
            if (Directory.Exists(path))
            {
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    contents[Path.GetRelativePath(path, file)] = new FileInfo(file).Length;
                }
                return contents;
            }
            foreach (var (name, size, _) in ReadEntries(path))
            {
                contents[name] = size;
            }
            return contents;
        }

        /// <summary>
        /// PACKAGE_ERROR means nothing exists at the path; PACKAGE_UNKNOWN means something exists
        /// but its metadata could not be read or converted.
        /// </summary>
        public ZALNERIX_PACKAGE_TYPE GetPackageType(string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return ZALNERIX_PACKAGE_TYPE.PACKAGE_ERROR;
            }
            try
            {
                return Fill(new VPackage(), GetPackageDetails(path)).Type;
            }
            catch (Exception)
            {
                return ZALNERIX_PACKAGE_TYPE.PACKAGE_UNKNOWN;
            }
        }

        /// <summary>
        /// Only files pass the first check, even though GetPackageDetails can also read a folder; a
        /// package is valid when its metadata parses and names Name, PackageId and Version.
        /// </summary>
        public bool IsPackageValid(string path, bool isDev = true)
        {
            if (!File.Exists(path))
            {
                Theme.WriteErrorLine($"Package not found: {path}");
                return false;
            }
            try
            {
                VPackage package = Fill(new VPackage(), GetPackageDetails(path));
                if (package.Name == null || package.PackageId == null || package.Version == null)
                {
                    Theme.WriteErrorLine($"{MetadataFile} in {path} lacks Name, PackageId or Version");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Theme.WriteErrorLine($"Not a valid package {path}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Any failure resets every property; Path is set afterwards, so even a failed result still
        /// names the input, stored as given rather than as a full path.
        /// </summary>
        public VPackage CreateVPackageFromPath(string path)
        {
            VPackage package = new VPackage();
            try
            {
                Fill(package, GetPackageDetails(path));
                // The file is opened again after the metadata read, so Size is its length and Hash
                // the uppercase hex SHA-256 of all its bytes.
                using var file = File.OpenRead(path);
                package.Size = file.Length;
                package.Hash = Convert.ToHexString(SHA256.HashData(file));
            }
            catch (Exception)
            {
                package.ResetProperties();
            }
            package.Path = path;
            return package;
        }

        public VApp CreateVAppFromPath(string path)
        {
            return CreateFromFolder(new VApp(), path);
        }

        public VMedia CreateVMediaFromPath(string path)
        {
            return CreateFromFolder(new VMedia(), path);
        }

        /// <summary>
        /// The three Show methods share ShowInfo and differ only in the type whose extra properties
        /// get listed.
        /// </summary>
        public string ShowAppInfo(VApp appInfo)
        {
            return ShowInfo(appInfo);
        }

        public string ShowPackageInfo(VPackage packageInfo)
        {
            return ShowInfo(packageInfo);
        }

        public string ShowMediaInfo(VMedia mediaInfo)
        {
            return ShowInfo(mediaInfo);
        }

        /// <summary>
        /// A value prints as JsonElement text: a string without quotes, any other kind as raw JSON;
        /// a missing key and an unreadable package both give "".
        /// </summary>
        public string GetPackageDetailAsString(string path, string detail)
        {
            try
            {
                return GetPackageDetails(path).TryGetValue(detail, out var value) ? $"{value}" : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Unlike CreateVPackageFromPath, Path is stored as a full path; on failure ResetProperties
        /// clears Path too, leaving every property null or default.
        /// </summary>
        private T CreateFromFolder<T>(T package, string path) where T : VPackageCore
        {
            try
            {
                Fill(package, GetPackageDetails(path));
                package.Path = Path.GetFullPath(path);
            }
            catch (Exception)
            {
                package.ResetProperties();
            }
            return package;
        }

        private static Dictionary<string, object> ReadMetadata(Stream data)
        {
            // Values come back as JsonElement; copying into a dictionary that ignores key case
            // lets Fill match a key "name" to Name, and a JSON null document gives an empty
            // dictionary.
            var details = JsonSerializer.Deserialize(data, PackageDetailsJsonContext.Default.DictionaryStringObject);
            return new Dictionary<string, object>(details ?? new(), StringComparer.OrdinalIgnoreCase);
        }

        // The files of a package archive: name, size and content (read it before the next one).
        private static IEnumerable<(string Name, long Size, Stream Data)> ReadEntries(string path)
        {
            // Only the extension decides the format: .zip uses the zip reader, anything else
            // (.vpk, .tar.gz) is read as gzip holding a tar.
            if (path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                using var zip = ZipFile.OpenRead(path);
                // Names ending in '/' are directory entries and are skipped.
                foreach (var entry in zip.Entries.Where(e => !e.FullName.EndsWith('/')))
                {
                    using var data = entry.Open();
                    yield return (entry.FullName, entry.Length, data);
                }
                yield break;
            }
            using var tar = new TarReader(new GZipStream(File.OpenRead(path), CompressionMode.Decompress));
            // GetNextEntry returns null at the end of the archive; directories, links and other
            // entry kinds are passed over.
            while (tar.GetNextEntry() is { } tarEntry)
            {
                if (tarEntry.EntryType is TarEntryType.RegularFile or TarEntryType.V7RegularFile)
                {
                    // A regular entry with no data stream yields an empty stream.
                    yield return (tarEntry.Name, tarEntry.Length, tarEntry.DataStream ?? Stream.Null);
                }
            }
        }

        // Sets each property that the metadata names (keys in any case) from its JSON value.
        private static T Fill<T>(T package, Dictionary<string, object> details) where T : VPackageCore
        {
            // Only keys present with a non-null value are set, so every other property keeps what
            // the object already held.
            foreach (var property in package.GetType().GetProperties().Where(p => p.CanWrite))
            {
                if (details.TryGetValue(property.Name, out var value) && value is JsonElement { ValueKind: not JsonValueKind.Null } element)
                {
                    property.SetValue(package, ToValue(element, property.PropertyType));
                }
            }
            return package;
        }

        private static object? ToValue(JsonElement element, Type type)
        {
            // Nullable wrappers are unwrapped first, so Guid? converts as Guid and an enum? as
            // that enum.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(List<VLaunchParams>))
            {
                return new List<VLaunchParams>(element.Deserialize(PackageDetailsJsonContext.Default.ListVLaunchParams_Str)!);
            }
            // Any other generic type is taken as a list: each array item is converted by element
            // type, and items that give null are dropped, so ["application", "bogus"] for an enum
            // list keeps one value. A non-array throws, which every caller catches.
            if (type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type)!;
                foreach (var item in element.EnumerateArray())
                {
                    if (ToValue(item, type.GetGenericArguments()[0]) is { } value)
                    {
                        list.Add(value);
                    }
                }
                return list;
            }
            // Strings lose their quotes; other kinds keep their raw JSON, so 42 becomes "42".
            string text = element.ValueKind == JsonValueKind.String ? element.GetString()! : element.GetRawText();
            if (type.IsEnum)
            {
                // metadata names enum values by their EnumStringValue ("application", "modelview", "VX2"); unknown ones are left out
                return Enum.GetValues(type).Cast<Enum>().FirstOrDefault(e => string.Equals(e.GetStringValue(), text, StringComparison.OrdinalIgnoreCase));
            }
            // Guid and long are parsed from that text and throw on bad input; every other type
            // gets the text itself.
            return type == typeof(Guid) ? Guid.Parse(text) : type == typeof(long) ? long.Parse(text) : text;
        }

        private static string ShowInfo(VPackageCore info)
        {
            var text = new StringBuilder();
            // Ordering by a bool puts VPackageCore's own properties (false) before the subclass's
            // (true); OrderBy keeps the reflected order within each group.
            foreach (var property in info.GetType().GetProperties().OrderBy(p => p.DeclaringType != typeof(VPackageCore)))
            {
                object? value = property.GetValue(info);
                if (value == null)
                {
                    continue;
                }
                // Lists, but not strings, are joined with commas, so Tags ["a", "b"] shows as "a,
                // b".
                string shown = value is IEnumerable list and not string ? string.Join(", ", list.Cast<object>().Select(Shown)) : Shown(value);
                // The console shows the name in the sub style and the value plain; the returned
                // text holds the same lines without styling.
                Theme.WriteSub(property.Name);
                Theme.Write($" : {shown}\n");
                text.AppendLine($"{property.Name} : {shown}");
            }
            return text.ToString();
        }

        private static string Shown(object value)
        {
            // Enums show their string value rather than their member name.
            return value is Enum e ? e.GetStringValue() : $"{value}";
        }
    }
}
