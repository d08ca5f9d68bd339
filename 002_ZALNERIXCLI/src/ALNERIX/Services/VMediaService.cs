/*
 * Finds, prepares and removes media packages in the registered media folder, following the same
 * pattern as the app service. The search builds a VMedia from each subfolder except the MYMEDIA
 * folder and keeps those typed as media that pass an optional filter. CheckAndCreateMyMediaPath
 * checks for, and on request creates, that MYMEDIA folder. Remove refuses while any file is
 * locked, then deletes the folder and its shortcut.
 */
using System.Dynamic;
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Services
{
    public class VMediaService : IVMediaService
    {
        private IPathsService _pathsService;
        private IPackageDetailsService _packageDetailsService;
        private IFileService _fileService;
        private IPackageService _packageService;
        public VMediaService(IPathsService pathsService,IPackageDetailsService packageDetailsService, IPackageService packageService, IFileService fileService)
        {
            _pathsService = pathsService;
            _packageDetailsService = packageDetailsService;
            _fileService = fileService;
            _packageService = packageService;
        }
        
        /// <summary>
        /// Throws DirectoryNotFoundException when no path is registered; a missing folder gives an
        /// empty result. Failing folders are logged and skipped.
        /// </summary>
        public Dictionary<string,VMedia> SearchInstalledMedia(VMedia? filter = null, bool onefile=false)
        {
            Dictionary<string, VMedia> results = new Dictionary<string, VMedia>();
            
            //get the list of app folders...
            string libraryPath = _pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH);
            if (libraryPath == "not found")
            {
                throw new DirectoryNotFoundException("ZALNERIX media path not found.");
            }
            string[] folders = Directory.Exists(libraryPath) ? Directory.GetDirectories(libraryPath) : [];
            
            foreach(string folder in folders) {

                try {


                // The exact, case-sensitive string comparison relies on the folder name on disk
                // matching the enum's string value in case.
                if (folder == Path.Combine(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH), ZALNERIX_MEDIA_PATHS.MYMEDIA.GetStringValue()))
                    {
                        continue;
                    }


                
                VMedia thisMedia = _packageDetailsService.CreateVMediaFromPath(folder);

                if (thisMedia.Type != ZALNERIX_PACKAGE_TYPE.PACKAGE_MEDIA)
                    {
                        continue;
                    }
                
                    if (filter != null && !MatchesVMediaFilter(thisMedia, filter))
                    {
                        continue;
                    }
               
              
                    // Add to the result
                    results.Add(thisMedia.Path,thisMedia);

                    if (onefile)
                    {
                        return results;
                    }

                }
                catch (Exception ex)
                {
                    Theme.WriteErrorLine($"Error creating VMedia from path {folder}: {ex.Message}... not a valid media folder");
                    
                }
                
                
            }
            return results;
           
        }

        /// <summary>
        /// Returns whether the folder existed before the call: a first call with createPath true
        /// returns false even though the folder exists afterwards. There is no Directory.Exists
        /// check, so a missing media folder raises from Directory.GetDirectories.
        /// </summary>
        public bool CheckAndCreateMyMediaPath(bool createPath)
        {
            //get the list of current folders...
            string[] folders = Directory.GetDirectories(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH));
            bool exists = false;
            foreach(string folder in folders) {
                if (folder == Path.Combine(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH), ZALNERIX_MEDIA_PATHS.MYMEDIA.GetStringValue()))
                    {
                        exists = true;
                        break;
                    }
                
            }
            
            // The folder is created only when it is absent and creation was requested.
            if (!exists & createPath)
            {
                 _fileService.CreateDirectory(System.IO.Path.Join(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH),ZALNERIX_MEDIA_PATHS.MYMEDIA.GetStringValue()));
            }
            
            return exists;
        }

        /// <summary>
        /// Works like the app Remove: a locked file or a failed scan aborts before deletion, and
        /// both deletions are attempted, with each failure counted.
        /// </summary>
        public string Remove(VMedia media)
        {
            string result = "";
            int errorCount = 0;
            // Check for files in use
            try
            {
                if (Directory.Exists(media.Path))
                {
                    var files = Directory.GetFiles(media.Path, "*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        if (FileUtils.IsFileInUse(file))
                        {
                            result += Theme.WriteErrorLine($"File in use: {file}. Cannot remove {media.Name}:{media.Version}.");
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result += Theme.WriteErrorLine($"Error checking files in {media.Path}: {ex.Message}");
                return result;
            }

            // Remove media
            try
            {
                Theme.WriteLine($"Removing {media.Name}:{media.Version} from {media.Path} :");
                Theme.WriteLine($"{_fileService.DeleteDirectory(media.Path)}");
            }
            catch (Exception ex)
            {
                result += Theme.WriteErrorLine($"Error removing {media.Name}:{media.Version} from {media.Path}: {ex.Message}");
                errorCount++;
            }
            try
            {
                // The shortcut is expected at <shortcuts folder>\<media name>.lnk.
                string shortcutPath =System.IO.Path.Combine(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH), media.Name+".lnk"); 
                Theme.WriteLine("Removing Shortcut "+shortcutPath+" :");
                Theme.WriteLine($"{_fileService.DeleteFile(shortcutPath)}");
            }
            catch (Exception ex)
            {
                // The message carries the full exception text, not just its message.
                result += Theme.WriteErrorLine($"Error removing shortcut for {media.Name} {ex}");
                errorCount++;
            }
            
            
            if (errorCount == 0)
            {
                result += "Successfully Removed "+media.Name;
            }
            return result;
        }
        
        /// <summary>
        /// A filter field must match only when it is set. DefaultViewer is compared by enum value,
        /// and list fields must match in the same order.
        /// </summary>
        private bool MatchesVMediaFilter(VMedia media, VMedia filter)
        {
                // Filter by mediaFileTypes if provided
                if (filter.MediaFileTypes != null)
                {
                    if (!filter.MediaFileTypes.SequenceEqual(media.MediaFileTypes)) return false;
                }

                //Filter by LaunchParams if provided
                if (filter.LaunchParams != null)
                {
                    if (!filter.LaunchParams.SequenceEqual(media.LaunchParams)) return false;
                }

                // Filter by DefaultViewer if provided (assuming you want exact match)
                if (filter.DefaultViewer != null)
                {
                    if (media.DefaultViewer != filter.DefaultViewer) return false;
                }

            // Filter by the core package fields
            return _packageService.MatchesVPackageCoreFilter(media,filter);
        }

        /// <summary>
        /// Null when nothing matches.
        /// </summary>
        public VMedia? FindFirstInstalledMedia(VMedia? filter = null)
        {
            return SearchInstalledMedia(filter,true).Values.FirstOrDefault();
        }
    }
}
