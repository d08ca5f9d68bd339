using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using SharpCompress.Archives.GZip;
using SharpCompress.Archives.Tar;
using SharpCompress.Common.Tar;
using SharpCompress.Common;
using SharpCompress.Common.GZip;
using SharpCompress.Archives;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;
using ALNERIX.DTOs;

namespace ALNERIX.Services
{
    /// <summary>
    /// Service to handle packaging of ZALNERIX.EXE
    /// </summary>
    public class PackageService : IPackageService
    {
        
        private readonly IPathsService _pathService;
        private readonly IFileService _fileService;
        private readonly IPackageDetailsService _packageDetailsService;
        private readonly IAppSettings _appSettings;
        
        public PackageService(IPathsService pathService, IFileService fileService, IPackageDetailsService packageDetails, IAppSettings appSettings)
        {
            _pathService = pathService;
            _fileService = fileService;
            _packageDetailsService = packageDetails;
            _appSettings = appSettings;            
        }
        
        public Dictionary<string, string> ListAllPackagesLocallyByPathFiltered(string fileExtensionFilter, string[]? searchFolderFilter = null)
        {
            Dictionary<string, string> contentList = new Dictionary<string, string>();

            string packagesRootPath = _pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH);
            // The path service reports a missing registry entry as the text "not found" rather
            // than null.
            if (string.IsNullOrEmpty(packagesRootPath) || packagesRootPath == "not found") 
            {
                throw new DirectoryNotFoundException("ZALNERIX packages root path not found.");
            }
            
            // Define standard package paths and filter on select only
            List<string> searchDirList = new List<string>();
            // The filter holds folder strings. An unfiltered call searches the DOWNLOADS root
            // itself, as one of these paths, as well as each of its sub-folders.
            foreach (ZALNERIX_PACKAGES_PATHS path in Enum.GetValues(typeof(ZALNERIX_PACKAGES_PATHS)))
            {
                if (searchFolderFilter == null || searchFolderFilter.Contains(path.GetStringValue()))
                {
                    searchDirList.Add(path.GetStringValue());
                }
            }
            // Define download paths and filter on select only
            foreach (ZALNERIX_PACKAGES_DOWNLOADS_SUB_PATHS downloadPath in Enum.GetValues(typeof(ZALNERIX_PACKAGES_DOWNLOADS_SUB_PATHS)))
            {
                if (searchFolderFilter == null || searchFolderFilter.Contains(downloadPath.GetStringValue()))
                {
                    searchDirList.Add(Path.Combine(ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue(), downloadPath.GetStringValue()));
                }
            }

            // here we build the extension search filter
            string searchFilter;
            if (fileExtensionFilter == null)
            {
                searchFilter = "*";
            }
            else
            {
                searchFilter = fileExtensionFilter;
            }

            // Create the full paths to search
            foreach (string subPath in searchDirList)
            {
                
                string dir = Path.Combine(packagesRootPath, subPath);
                // Check if directory exists
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                // Only the top level of each folder is listed, not its sub-folders. The key is the
                // full path and the value the bare file name.
                string[] files = Directory.GetFiles(dir, searchFilter);
                
                foreach (string file in files)
                {
                    string fileName = Path.GetFileName(file);
                    contentList.Add(file,fileName);
                }
            }
            
            return contentList;
        }

        /// <summary>
        /// Finds the first package path matching the given search pattern, optionally filtering by search folders.
        /// </summary>
        /// <param name="fileNameSearchPattern">The search pattern used to find the package file (can include wildcards).</param>
        /// <param name="searchFolderFilter">List of standard root folders to search, do not include download package paths</param>
        /// <returns>The full path to the matching package file, onlu the first file found, returns null if no match found.</returns>
        public string FindFirstPackagePathFiltered(string fileNameSearchPattern, string[]? searchFolderFilter = null)
        {
            string? packagePath = null; 
            
            string packagesRootPath = _pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH);
            if (string.IsNullOrEmpty(packagesRootPath) || packagesRootPath == "not found") 
            {
                throw new DirectoryNotFoundException("ZALNERIX packages root path not found.");
            }
            // Define standard package paths and filter on select only
            List<string> searchDirList = new List<string>();
            // Folders are tried in enum order and the first existing file wins. Download
            // sub-folders are selected by their own sub-path name, not by the DOWNLOADS prefix.
            foreach (ZALNERIX_PACKAGES_PATHS path in Enum.GetValues(typeof(ZALNERIX_PACKAGES_PATHS)))
            {
                if (searchFolderFilter == null || searchFolderFilter.Contains(path.GetStringValue()))
                {
                    searchDirList.Add(path.GetStringValue());
                }
            }
            // Define download paths and filter on select only
            foreach (ZALNERIX_PACKAGES_DOWNLOADS_SUB_PATHS downloadPath in Enum.GetValues(typeof(ZALNERIX_PACKAGES_DOWNLOADS_SUB_PATHS)))
            {
                if (searchFolderFilter == null || searchFolderFilter.Contains(downloadPath.GetStringValue()))
                {
                    searchDirList.Add(Path.Combine(ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue(), downloadPath.GetStringValue()));
                }
            }
            
            // Create the full paths to search
            foreach (string subPath in searchDirList)
            {
                // File.Exists tests a literal path and expands no wildcards, so the pattern acts
                // as an exact file name. When the pattern is rooted, Path.Combine discards the
                // folder parts and checks that path directly.
                string packagePathToCheck = Path.Combine(packagesRootPath, subPath, fileNameSearchPattern);
                if (File.Exists(packagePathToCheck))
                {
                    packagePath = packagePathToCheck;
                    break;
                }
            }
            
            return packagePath;

        }
        
        public bool CreateShortcut(string shortcutFilename, string targetEXEPath, string icoPath, string launchArgs)
        {
          
            // This code works on windows, but must be checked on macOS or on Linux
            
            // Check the operating system and choose the appropriate method to create a shortcut
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Windows shortcut creation
                if (!CreateWindowsShortcut(shortcutFilename, targetEXEPath, icoPath, launchArgs))
                {
                    return false;
                }
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // Linux shortcut creation (.desktop file)
                CreateLinuxShortcut(shortcutFilename, targetEXEPath, icoPath, launchArgs);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                // macOS shortcut creation (.app bundle)
                CreateMacOSShortcut(shortcutFilename, targetEXEPath, icoPath);
            }
            else
            {
                throw new PlatformNotSupportedException("Unsupported OS platform");
            }
            Theme.WriteLine("Shortcut Created " + shortcutFilename);
            return true;
        }

        private bool CreateWindowsShortcut(string shortcutFilename, string targetEXEPath, string icoPath, string launchArgs)
        {
            string workingDirectory;
            try
            {
                // A failure here only warns, and the write below then fails and reports false. A
                // shortcut path with no parent folder throws a NullReferenceException, which is
                // caught here.
                string directory = new DirectoryInfo(shortcutFilename).Parent!.FullName;

                if (!Directory.Exists(directory)) 
                {
                    Directory.CreateDirectory(directory);
                }
            } catch(Exception ex)
            {
                Theme.WriteLine("Warning creating shortcut: " + ex.Message);
            }

            // The working directory is the executable's own folder.
            workingDirectory = Path.GetDirectoryName(targetEXEPath);

            try
            {
                // The icon is taken from index 0 of icoPath.
                ShellLink.Shortcut.CreateShortcut(targetEXEPath, launchArgs, workingDirectory, icoPath, 0).WriteToFile(shortcutFilename);
            }
            catch (Exception ex)
            {
                Theme.WriteLine("Warning creating shortcut: " + ex.Message);
                return false;
            }
            return true;
        }
        
        // Placeholder for Linux shortcut creation logic
        private void CreateLinuxShortcut(string shortcutFilename, string targetEXEPath, string icoPath, string launchArgs)
        {
            // This should create a .desktop file on Linux
            File.WriteAllText(shortcutFilename, $"[Desktop Entry]\nType=Application\nName={Path.GetFileNameWithoutExtension(shortcutFilename)}\n" +
                                                $"Exec=\"{targetEXEPath}\" {launchArgs}\nPath={Path.GetDirectoryName(targetEXEPath)}\nIcon={icoPath}\n");
        }

        // Placeholder for macOS shortcut creation logic
        private void CreateMacOSShortcut(string shortcutFilename, string targetEXEPath, string icoPath)
        {
            // This should create a .app bundle on macOS

        }

        public bool Extract(string packagePath, string extractPath, bool overwrite, bool verbose = false)
        {
            Theme.WriteMarkLine("Installing " + packagePath + " ZALNERIX Package to " + extractPath);
            try
            {
                if (!Directory.Exists(extractPath))
                {
                    Directory.CreateDirectory(extractPath);
                }
                // These EndsWith checks are case-sensitive, so "PKG.ZIP" falls through to the
                // unsupported-format branch, even though the local search accepts any case.
                if (packagePath.EndsWith(".zip"))
                {
                    using var archive = ZipFile.OpenRead(packagePath);
                    if (verbose)
                    {
                       Theme.WriteMarkLine("Extracting " + packagePath + " to " + extractPath);
                    }
                    ZipFile.ExtractToDirectory(packagePath, extractPath, overwrite);
                }
                else if (packagePath.EndsWith(".tar.gz") || packagePath.EndsWith(ZALNERIX_PACKAGE_FILE_NAMES.VPACK_FILE_EXTENSION.GetStringValue()))
                {
                    // GetFileNameWithoutExtension strips only the last extension, so "app.tar.gz"
                    // gives "app.tar", and a single-extension package "name.ext" gives "name",
                    // which the next line turns into "name.tar".
                    string tarPath = Path.Combine(extractPath, Path.GetFileNameWithoutExtension(packagePath));
                    // Ensure the tarPath ends with .tar if it does not already
                    tarPath = tarPath.EndsWith(".tar") ? tarPath : tarPath + ".tar";

                    // The whole archive is decompressed to a temporary .tar inside extractPath
                    // before any entry is read. Extraction therefore needs disk room for the full
                    // uncompressed size on top of the extracted files.
                    using (Stream stream = new GZipStream(File.OpenRead(packagePath), CompressionMode.Decompress))
                    using (Stream tar = File.Create(tarPath))
                    {
                        stream.CopyTo(tar);
                    }

                    if (File.Exists(tarPath))
                    {
                        using (Stream stream = File.OpenRead(tarPath))
                        using (var archive = TarArchive.Open(stream))
                        {
                            foreach (var entry in archive.Entries)
                            {
                                // Directory entries are skipped because ExtractFullPath creates
                                // each file's parent folders as the file is written.
                                if (!entry.IsDirectory)
                                {
                                    // Extract the entry
                                    entry.WriteToDirectory(extractPath, new ExtractionOptions()
                                    {
                                        ExtractFullPath = true,
                                        Overwrite = overwrite                                        
                                    });
                                    if (!OperatingSystem.IsWindows())
                                    {
                                        // keep the execute bits of the package's programs
                                        File.SetUnixFileMode(Path.Combine(extractPath, entry.Key), (UnixFileMode)(entry.Mode & 0x1FF));
                                    }
                                    if (verbose)
                                    {
                                        Theme.WriteLine("Extracted: " + entry.Key);
                                    }
                                }
                            }
                        }
                        // This runs only when every entry succeeds. If an entry throws, the catch
                        // below returns false and the .tar file is left in extractPath.
                        File.Delete(tarPath);
                    }
                }
                else
                {
                    throw new NotSupportedException("Unsupported file format");
                }
               Theme.WriteMarkLine("Files successfully extracted!");
            }
            catch (Exception ex)
            {
                // Any failure is reported and turned into false. Files already written stay in
                // extractPath.
                Theme.WriteErrorLine("Install Error: " + ex.Message);
                return false;
            }
            return true;
        }

        public bool MatchesVPackageCoreFilter(VPackageCore testObject, VPackageCore filterObject)
        {
            // Check if filter value contains '*' and skip the filter comparison if it does
            if (!string.IsNullOrEmpty(filterObject.Name) && filterObject.Name.Contains('*'))
            {
                // Regex.Escape turns '*' into "\*", which is then widened to ".*", and the ^ and $
                // anchors force a whole-string match. For example, "com.acme.*" becomes
                // "^com\.acme\..*$" and matches "COM.ACME.tools", because this match ignores case
                // while the exact comparison below does not.
                string pattern = "^" + Regex.Escape(filterObject.Name).Replace("\\*", ".*") + "$"; 
                // A test package with no Name never passes a wildcard filter, even "*".
                if (testObject.Name == null || !Regex.IsMatch(testObject.Name, pattern, RegexOptions.IgnoreCase))
                {
                    return false; // A wildcard filter is matched here, in place of the exact comparison
                }
            }
            else if (filterObject.Name != null && testObject.Name != filterObject.Name)
            {
                return false;
            }
            // PackageId follows the same rule as Name: a '*' anywhere makes it a case-insensitive
            // whole-string wildcard, otherwise it must be equal exactly.
            if (!string.IsNullOrEmpty(filterObject.PackageId) && filterObject.PackageId.Contains('*'))
            {
                string pattern = "^" + Regex.Escape(filterObject.PackageId).Replace("\\*", ".*") + "$"; 
                if (testObject.PackageId == null || !Regex.IsMatch(testObject.PackageId, pattern, RegexOptions.IgnoreCase))
                {
                    return false; // A wildcard filter is matched here, in place of the exact comparison
                }
            }
            else if (filterObject.PackageId != null && testObject.PackageId != filterObject.PackageId)
            {
                return false;
            }
            // From here on every filter field left null is not compared, and every set field must
            // be exactly equal.
            if (filterObject.Id != null  && testObject.Id != filterObject.Id)
            {
                return false;
            }
            if (filterObject.Version != null && testObject.Version != filterObject.Version)
            {
                return false;
            }
            if (filterObject.DeveloperName != null && testObject.DeveloperName != filterObject.DeveloperName)
            {
                return false;
            }
            if (filterObject.DeveloperId != null && testObject.DeveloperId != filterObject.DeveloperId)
            {
                return false;
            }
            if (filterObject.ServerId != null && testObject.ServerId != filterObject.ServerId)
            {
                return false;
            }
            if (filterObject.BuildDate != null && testObject.BuildDate != filterObject.BuildDate)
            {
                return false;
            }
            if (filterObject.Description != null && testObject.Description != filterObject.Description)
            {
                return false;
            }
            // SequenceEqual compares in order, so tags ["a","b"] do not match a filter of
            // ["b","a"].
            if (filterObject.Tags != null && !testObject.Tags!.SequenceEqual(filterObject.Tags))
            {
                return false;
            }
            if (filterObject.TargetPlatforms != null && !testObject.TargetPlatforms!.SequenceEqual(filterObject.TargetPlatforms))
            {
                return false;
            }
            return true;
        }
        
        public bool MatchesVPackageFilter(VPackage testObject, VPackage filterObject)
        {
            
            // Path, Size and Hash are checked first, and then the shared core fields, using the
            // same null-means-any rule.
            if (filterObject.Path != null && testObject.Path != filterObject.Path)
            {
                return false;
            }
            if (filterObject.Size != null && testObject.Size != filterObject.Size)
            {
                return false;
            }
            if (filterObject.Hash != null && testObject.Hash != filterObject.Hash)
            {
                return false;
            }
            return MatchesVPackageCoreFilter(testObject, filterObject);
          
        }
        
        // SearchAllPackagesLocally must be used to be accurate as this actual deserializes the package metadata to get the package details not relying on filenames
        public Dictionary<string, VPackage> SearchAllPackagesLocally(VPackage? vFilter = null, bool findFirst = false)
        {
            // This search reads each archive's metadata, so matches come from package contents
            // rather than file names. It skips DOWNLOADS, walks the other folders recursively, and
            // with findFirst returns after the first match in precedence order.
            Dictionary<string, VPackage> foundPackages = new Dictionary<string, VPackage>();

            string packagesRootPath = _pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH);
            if (string.IsNullOrEmpty(packagesRootPath) || packagesRootPath == "not found") 
            {
                throw new DirectoryNotFoundException("ZALNERIX packages root path not found.");
            }

            // Define standard package paths and filter on select only
            List<string> searchDirList = new List<string>();
            foreach (ZALNERIX_PACKAGES_PATHS path in Enum.GetValues(typeof(ZALNERIX_PACKAGES_PATHS)))
            {
                if (path == ZALNERIX_PACKAGES_PATHS.DOWNLOADS)
                {
                    continue; // Skip the downloads path, we do not search here since it uses the archive folder
                }
                else
                {
                   searchDirList.Add(path.GetStringValue());
                }
            }
           
            // Set the ordered how we search, order by precedence
            List<string> order = new List<string>
            {
                ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue(),
                ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue(),
                ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue()
            };
            
            // Sort the searchDirList according to the order list
            searchDirList = searchDirList
                .OrderBy(path => 
                {
                    int index = order.IndexOf(path);
                    // Folders missing from the order list sort after QUEUED, ARCHIVE and CACHE.
                    // OrderBy is stable, so they keep their enum order.
                    return index != -1 ? index : int.MaxValue; // Place unmatched paths at the end
                })
                .ToList();
            
            // Create the full paths to search
            foreach (string subPath in searchDirList)
            {       
                string dir = Path.Combine(packagesRootPath, subPath);
                if (!Directory.Exists(dir))
                {
                    continue; // Skip if directory does not exist
                }

                // The extension filter ignores case here.
                foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                                                .Where(f => f.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
                                                         || f.EndsWith(".vpk", StringComparison.OrdinalIgnoreCase)
                                                         || f.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase))
                                                .ToArray())                                        
                {
                    
                    // GetFiles returns paths that already begin with dir, so when dir is rooted,
                    // Path.Combine returns file unchanged.
                    string packagePath = Path.Combine(dir, file);
                    
                    VPackage testObject = _packageDetailsService.CreateVPackageFromPath(packagePath);
                   
                    if (vFilter == null || MatchesVPackageFilter(testObject, vFilter))
                    {
                        // Dictionary.Add throws if two files produce the same Path key.
                        foundPackages.Add(testObject.Path, testObject);
                        // If findFirst is true, we stop after finding the first match
                        if (findFirst)
                        {
                            // Return the first found package immediately
                            return foundPackages;
                        }
                    }
                }
                
            }

            // If findFirst is false, return all found packages
            return foundPackages;
        }
        
        
        /// <summary>
        ///  Find the first instance of a package name in the local packages directory
        /// </summary>
        /// <returns> vPackage attributes</returns>
        /// <param name="name">Package ID to search for</param>
        public VPackage FindFirstPackageByName(string name)
        {
            // Create a filter object for VPackage, searching by PackageId
            VPackage filter = new VPackage();
            filter.ResetProperties();
            // After the reset only PackageId is set, so the match is on PackageId alone, and a '*'
            // in the name makes it a wildcard match.
            filter.PackageId = name;

            // Search for the package using the filter
            Dictionary<string, VPackage> foundPackages = SearchAllPackagesLocally(filter, true);

            // Check if we found any packages and return the first one
            if (foundPackages.Count == 0)
            {
                // Callers detect "not found" by a null Path on the returned object.
                filter.Name = null;
                return filter; // Return an empty VPackage if nothing is found
            }

            // With findFirst the dictionary holds at most one entry.
            return foundPackages.Values.FirstOrDefault() ?? filter;
        }
        
        /// <summary>
        /// Finds the first package path using a .vpk file, a Guid Id, a search pattern, or a package name.
        /// </summary>
        /// <param name="searchPattern">The package filename, Guid Id, search pattern, or package name to find the package path.</param>
        /// <returns>The full path to the package file</returns>
        public string FindFirstPackagePath(string searchPattern)
        {
            string? packagePath = null;

            // Check if it is a wildcard pattern, if so, we search by package ID
            if (searchPattern.Contains('*'))
            {
                VPackage testObject = FindFirstPackageByName(searchPattern);

                if (testObject.Path == null) 
                {
                    Theme.WriteErrorLine("Package " + searchPattern + " not found");
                    // The result is null when nothing matches, so callers must check it.
                    return null;
                }
                packagePath = testObject.Path;
            }
            // Check if it is a file path, if so, we return it
            else if (File.Exists(searchPattern))
            {
                packagePath = searchPattern;
            }    
            // Check if it is a well-formed URI
            else if (!Uri.IsWellFormedUriString(searchPattern, UriKind.Absolute))
            {
                packagePath = FindFirstPackagePathFiltered(searchPattern, new[] { ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue(),
                                                                                        ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue()
                                                                                        });
            }

            if (packagePath == null)
            {

                VPackage testObject = FindFirstPackageByName(searchPattern);

                if (testObject.Path == null) 
                {
                    Theme.WriteErrorLine("Package " + searchPattern + " not found");
                    return null;
                }
                packagePath = testObject.Path;
            }

            return packagePath;

        }

        
        /// <summary>
        /// Installs all queued packages in the designated "queued" folder.
        /// </summary>
        /// <param name="showOutput">Shows each file as it is extracted.</param>
        /// <param name="testOnly">Only checks that each package is valid; nothing is installed.</param>
        /// <returns>A message summarizing the installation outcome.</returns>
        public string InstallAllQueuedPackages(bool showOutput, bool testOnly = false)
        {
            // A null extension filter lists every file. Only the top level of the QUEUED folder is
            // read, and each key is the full path handed to InstallPackage.
            Dictionary<string, string> queuedPackages = ListAllPackagesLocallyByPathFiltered(
                null,new[] { ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue() });
            
            List<string> notInstalled = new List<string>();
            foreach (var package in queuedPackages)
            {
                string result = InstallPackage(package.Key, showOutput, testOnly);
                // Success is recognised only by the literal "installed" or a result beginning with
                // "Test:". Any other text, including "Package is not valid" from a test run, puts
                // the package in the not-installed list, so these strings must stay in step with
                // InstallPackage.
                if (result != "installed" && !result.StartsWith("Test:"))
                {
                    notInstalled.Add(package.Key);
                }
            }
            
            return notInstalled.Count == 0 ? "Sucessfully installed all queued packages" : "Not installed: " + string.Join(", ", notInstalled);
        }
        
        public string InstallPackage(string packageSearchPattern, bool showOutput, bool testOnly = false)
        {
            string? packagePath;
            
            packagePath = FindFirstPackagePath(packageSearchPattern);
            
            VPackage? package = _packageDetailsService.CreateVPackageFromPath(packagePath);

            if (testOnly)
            {
                return _packageDetailsService.IsPackageValid(packagePath, true)
                    ? Theme.WriteMarkLine($"Test: {package.Name} {package.Version} is a valid {package.Type.GetStringValue()} package; nothing was installed")
                    : "Package is not valid";
            }
            // This calls the VPackage overload with forceInstall false, so the version check
            // applies and the package is archived afterwards.
            return InstallPackage(package, showOutput);

        }

        public PackageInstallArgs InstallArgsStrToObj(string? installArgs, string installPath = "")
        {
            
            PackageInstallArgs installerArgs = new PackageInstallArgs();
            
            if (string.IsNullOrEmpty(installArgs))
            {
                return installerArgs; // Return empty if no arguments
            }

            // Regex to find all the file write commands, Needs to support \r\n and \n line endings
            // 1 data between brackets 2 regex capture 3 capture group 
            var matches = Regex.Matches(installArgs, @"\[(.*?)\]"); 
            
            string[] shortCutTypeArgs = null;
            
            foreach (Match match in matches)
            {
                // Only the first '=' separates key from value, so "[writefile=x=y]" gives key
                // "writefile" and value "x=y". A block with no '=' gets a null value.
                var parts = match.Groups[1].Value.Trim().Split('=', 2); // Split into two parts: key and value
                string key = parts[0].Trim().ToLower();
                string? value = parts.Length > 1 ? parts[1].Trim() : null;
                
                switch (key)
                {
                    case "writefile":
                       
                        if (string.IsNullOrEmpty(value))
                        {
                            Theme.WriteErrorLine("writefile argument is missing a value.");
                            // Inside the switch, continue moves on to the next match in the
                            // foreach.
                            continue;
                        }
                        
                        // Ensure we match case insensitively
                        string actualFilename = value.Trim();
                        // Check if {fullpath} exists, no matter the case, and replace it with the [FullPath] placeholder
                        if (actualFilename != null && actualFilename.ToLower().Contains("{fullpath}")) 
                        {
                            // Use Regex to ignore case
                            actualFilename = Regex.Replace(actualFilename, @"\{fullpath\}", "[FullPath]", RegexOptions.IgnoreCase);
                        }
                        
                        FileUtils.WriteFileFromMetaData(installPath, actualFilename);
                        
                        break;
                    case "shortcut":

                        Theme.WriteLine("Install Arg 'shortcut' found: " + value);
                        if (string.IsNullOrEmpty(value))
                        {
                            Theme.WriteErrorLine("shortcut argument is missing a value.");
                            continue;
                        }
                       
                        // This is the default value
                        shortCutTypeArgs = value.Split(',', 2);

                        string shortCutType = shortCutTypeArgs[0].Trim().ToLower();
                        
                        try
                        {
                            // A non-numeric index is only reported, and LaunchParam keeps the
                            // value it had.
                            installerArgs.LaunchParam = shortCutTypeArgs.Length > 1 ? int.Parse(shortCutTypeArgs[1].Trim()) : 0; // Default to index 0 if not specified
                            
                        }
                        catch (Exception ex)
                        {
                            Theme.WriteErrorLine($"Error parsing shortcut parameter: {ex.Message} {value}");
                        }

                        // Check if the shortcut type is valid
                        switch (shortCutType)
                        {
                            // Both are the same, but we keep them separate for clarity
                            case "zalnerix":
                                installerArgs.ShortCutType = PackageEnums.VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_ZALNERIX;
                                break;
                            case "exe":
                                installerArgs.ShortCutType = PackageEnums.VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_EXE;
                                break;
                            // Set to nothing
                            default:
                                // An unknown type maps to the NULL value, which
                                // ProcessShortCutLogic reads as "use the package type's default".
                                installerArgs.ShortCutType = PackageEnums.VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_NULL;
                                break;
                        }
                        break;
                    // Handle Unknown Command
                    default:
                        Theme.WriteLine("Unknown option: " + key + " Value: " + value);
                        break;
                }
                
            }
            return installerArgs;
        }

        /// <summary>
        /// This helper function checks if the shortcut should be created and then creates it
        /// </summary>
        /// <param name="packageMeta"></param>
        /// <param name="packageInstallPath"></param>
        /// <returns></returns>
        private bool ProcessShortCutLogic(VPackage packageMeta, string packageInstallPath)
        {

            // Check if we are allowed to create shortcuts on install
            if (!_appSettings.CreateContentShortcuts)
            {
                Theme.WriteMarkLine("Skipping shortcut creation for " + packageMeta.Name + " as CreateContentShortcuts is set to false");
                return false;
            }
            
            // The registry path is read once here and again each time it is used below.
            if (_pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH) == null || _pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH) == "not found")
            {
                Theme.WriteErrorLine("ZALNERIX Shortcuts path not found in registry! No path has set for shorts. Run 'ZALNERIX package path -setshortcuts [Path]' To fix");
                return false;
            }

            // Get the details required
            string? packageName = packageMeta.Name;
            string? packageID = packageMeta.PackageId;
            
            
            // Set up our variables
            PackageInstallArgs installArgsObj = InstallArgsStrToObj(packageMeta.InstallArgs, packageInstallPath);
            
            // The default depends on the package type: apps link straight to their executable and
            // media links go through ZALNERIX. A shortcut type from the install args replaces this
            // default only when it is not NULL.
            VPACK_INSTALL_ARGS_SHORTCUTS_VALUES shortCutType = VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_NULL;

            List<VLaunchParams>? launchParams = null;
            
            // Set up the default shortcut type
            if (packageMeta.Type == ZALNERIX_PACKAGE_TYPE.PACKAGE_APP) // Use 'type' here
            {
                VApp packageData = new VApp();
                packageData.ResetProperties();
                packageData = _packageDetailsService.CreateVAppFromPath(packageInstallPath);
                if (packageData.LaunchParams != null) 
                {
                    launchParams = packageData.LaunchParams;
                }
                shortCutType = VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_EXE;
            } else if (packageMeta.Type == ZALNERIX_PACKAGE_TYPE.PACKAGE_MEDIA) // Use 'type' here
            {
                VMedia packageData = new VMedia();
                packageData.ResetProperties();
                packageData = _packageDetailsService.CreateVMediaFromPath(packageInstallPath);
                if (packageData.LaunchParams != null) 
                {
                    launchParams = packageData.LaunchParams;
                }
                shortCutType = VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_ZALNERIX;
            }
            else
            {
                Theme.WriteErrorLine("Package " + packageName + " is not a valid package type for shortcut creation");
                return false; // Skip if package type is not valid for shortcut creation
            }

            // Check if packageInstallArgs has a value for shortcutType
            if (installArgsObj.ShortCutType != VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_NULL)
            {
                shortCutType = installArgsObj.ShortCutType;
            }
    
            switch (shortCutType)
            {
                case VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_ZALNERIX:
                    Theme.WriteMarkLine($"Creating shortcut through ZALNERIX for {packageName}");
                    // The file is always named "<Name>.lnk" in the shortcuts folder, on every
                    // platform.
                    string shortCutFileName = Path.Combine(_pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH), $"{packageName}.lnk");
                    // When the runtime path is rooted, the Path.Combine in the return statement
                    // gives back targetEXEPath unchanged, so the shortcut runs ZALNERIX.exe from
                    // the runtime folder with "media run <PackageId> <LaunchParam>" or "app run
                    // <PackageId> <LaunchParam>".
                    string targetEXEPath = Path.Combine(_pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "ZALNERIX.exe");
                    string launchArgsParam = "";
                    if (packageMeta.Type == ZALNERIX_PACKAGE_TYPE.PACKAGE_MEDIA) // Use 'type' here
                    {
                        launchArgsParam = $"media run {packageID} {installArgsObj.LaunchParam}";
                    }

                    if (packageMeta.Type == ZALNERIX_PACKAGE_TYPE.PACKAGE_APP) // Use 'type' here
                    {
                        launchArgsParam = $"app run {packageID} {installArgsObj.LaunchParam}";
                    }
                    return CreateShortcut(shortCutFileName,Path.Combine(packageInstallPath, targetEXEPath), Path.Combine(packageInstallPath, ZALNERIX_PACKAGE_FILE_NAMES.VPACK_METADATA_FOLDER.GetStringValue(), "icon.ico"), launchArgsParam    );
                case VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_EXE:
                    Theme.WriteMarkLine($"Creating shortcut to EXE for {packageName}");
                    shortCutFileName = Path.Combine(_pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH), $"{packageName}.lnk");
                    // ExecutableFile is read from the package archive's metadata and joined to the
                    // install folder. For example, "bin/app.exe" becomes "<install>/bin/app.exe".
                    // When it is empty the shortcut points at the install folder itself and only a
                    // warning is shown.
                    targetEXEPath = _packageDetailsService.GetPackageDetailAsString(packageMeta.Path, "ExecutableFile");
                    launchArgsParam = "";
                    // Get Launch Params if there is some
                    try
                    {
                        VLaunchParams? selectedLaunchParams = null;
            
                        if (launchParams != null && launchParams.Count > 0)
                        {
                            // Validate index range
                            if (installArgsObj.LaunchParam >= 0 && installArgsObj.LaunchParam < launchParams.Count)
                            {
                                selectedLaunchParams = launchParams[installArgsObj.LaunchParam];
                            }
                            else
                            {
                                selectedLaunchParams = launchParams.FirstOrDefault();
                            }
                        }

                        if (selectedLaunchParams != null && selectedLaunchParams.Arguments != null)
                        {
                            launchArgsParam = selectedLaunchParams.Arguments;
                        }
                    }
                    catch (Exception ex)
                    {
                        Theme.WriteErrorLine($"Creating Shortcut Error, can't get Launch Parms from info-vpk.json in {packageName}");
                        return false;
                    }
                    if (targetEXEPath == null || targetEXEPath == "")
                    {
                        Theme.WriteWarnLine("No executable file found in package " + packageName + " - Shortcut won't be valid");
                    }
                    return CreateShortcut(shortCutFileName, Path.Combine(packageInstallPath, targetEXEPath), Path.Combine(packageInstallPath, ZALNERIX_PACKAGE_FILE_NAMES.VPACK_METADATA_FOLDER.GetStringValue(), "icon.ico"), launchArgsParam);
                default:
                    Theme.WriteErrorLine("Package " + packageName + " is not a valid package type for shortcut creation");
                    return false; // Skip if package type is not valid for shortcut creation
            }

            
           
        }
        
        
        /// <summary>
        ///  Process a ZALNERIX package, installing it to the appropriate location based on its type.
        ///  This method handles application and media packages, checking for existing versions and managing installation paths.
        ///  It also optionally creates shortcuts based on the install arguments and settings.
        /// </summary>
        /// <param name="packageMeta"></param>
        /// <param name="showOutput"></param>
        /// <returns></returns>
        public string InstallPackage(VPackage packageMeta, bool showOutput, bool forceInstall = false)
        {
             
            bool overwrite = true;
            bool forceUpdate = false;
            
            if (forceInstall)
            {
                overwrite = false;
                forceUpdate = true;
            }
            
            
            ////// PACKAGE CHECKS AND PRE-INSTALL STEPS
            
            if (!_packageDetailsService.IsPackageValid(packageMeta.Path, true))
            {
                return "Package is not valid";
            }

            // Make Sure we have a Package ID
            if (string.IsNullOrEmpty(packageMeta.PackageId)) // Use PackageId here
            {
                // PackageId names the install folder, so an empty one is refused before any path
                // is built.
                return Theme.WriteErrorLine("Can't install Package " + packageMeta.PackageId + " - No Package ID is provided!");
            }

            Theme.WriteLine($"Installing package {packageMeta.Name} {packageMeta.Type}");
            
            // Create folder in which to install, based on package type and ID
            string? appPath = packageMeta.Type == ZALNERIX_PACKAGE_TYPE.PACKAGE_APP
                ? _pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_APPLICATIONS_PATH)
                : packageMeta.Type == ZALNERIX_PACKAGE_TYPE.PACKAGE_MEDIA
                    ? _pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH)
                    : null;
            // Only app and media types have an install root, and any other type stops here.
            if (appPath == null || appPath == "not found")
            {
                return Theme.WriteErrorLine($"Package Installer doesn't know where to install package type {packageMeta.Type.GetStringValue()}: its path is not set");
            }

            string lastFolder = packageMeta.PackageId;
            
            string installToPath = Path.Combine(appPath,lastFolder);
            
            // Check if there is already a package with that name
            //  currently matching on PackageID only
            if (packageMeta.Type == ZALNERIX_PACKAGE_TYPE.PACKAGE_APP) // Use 'type' here
            {
                VApp appPackage = new VApp();
                appPackage.ResetProperties();
                appPackage = _packageDetailsService.CreateVAppFromPath(installToPath);

                // An existing install is recognised by a non-null Name read from the PackageId
                // folder. Installation goes ahead only when that Name equals the package's Name
                // and IsLaterVersion(package, installed) holds. In every other case, including a
                // different Name in the same folder, the package file is moved to the cache and
                // nothing is extracted.
                if (appPackage.Name != null && !forceUpdate)
                {
                    // If package already exists, check if it is a later version
                    if (appPackage.Name == packageMeta.Name && Utils.IsLaterVersion(packageMeta.Version, appPackage.Version))
                    {
                        Theme.WriteMarkLine($"{appPackage.Name}:{appPackage.Version} already installed updating to version {packageMeta.Version}");
                    }
                    else
                    {
                        _fileService.MoveFile(packageMeta.Path, Path.Combine(_pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH), ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue()), Path.GetFileName(packageMeta.Path), true);
                        return Theme.WriteMarkLine($"A newer or current version of {appPackage.Name} is already installed (installed : {appPackage.Version} package : {packageMeta.Version}), moving to cache...");
                    }               }
            }
            
            if (packageMeta.Type == ZALNERIX_PACKAGE_TYPE.PACKAGE_MEDIA) // Use 'type' here
            {
                VMedia mediaPackage = new VMedia();
                mediaPackage.ResetProperties();
                mediaPackage = _packageDetailsService.CreateVMediaFromPath(installToPath);
                
                if (mediaPackage.Name != null && !forceUpdate)
                {
                    // If package already exists, check if it is a later version
                    if (mediaPackage.Name == packageMeta.Name && Utils.IsLaterVersion(packageMeta.Version, mediaPackage.Version))
                    {
                        Theme.WriteMarkLine($"{mediaPackage.Name}:{mediaPackage.Version} already installed updating to version {packageMeta.Version}");
                    }
                    else
                    {
                        _fileService.MoveFile(packageMeta.Path, Path.Combine(_pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH), ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue()), Path.GetFileName(packageMeta.Path), true);
                        return Theme.WriteMarkLine($"A newer or current version of {mediaPackage.Name} is already installed (installed : {mediaPackage.Version} package : {packageMeta.Version}), moving to cache...");
                
                    }
                }
            }
            
            // INSTALL THE PACKAGE CONTENT
            
            if (!Extract(packageMeta.Path, installToPath, true, showOutput)) // Overwrite existing files
            {
                return "Install Error";
            }
            // The shortcut result is ignored, so a failed or skipped shortcut never fails the
            // install.
            ProcessShortCutLogic(packageMeta, installToPath);
            
            // MOVE PACKAGE TO ARCHIVE OR CACHE
            
            // to decide if we move the package to the archive after install
            if (overwrite)
            {
                // This is a plain string comparison of directory names, so a trailing separator or
                // different casing counts as "not in the archive" and the file is moved, replacing
                // any file of the same name there.
                if (Path.GetDirectoryName(packageMeta.Path) != Path.Combine(_pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH), ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue()))
                {
                    // if we did not delete and package is not already in the archive, move it there
                    Theme.WriteLine($"Moving {packageMeta.Path} to archive");
                    _fileService.MoveFile(packageMeta.Path, Path.Combine(_pathService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH), ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue()), Path.GetFileName(packageMeta.Path), true);
                }
                else
                {
                    Theme.WriteLine("Package already in archive");
                }
            }

            // InstallAllQueuedPackages treats exactly this text as success.
            return "installed";

        }
        
    }
}
