/*
 * Parses install arguments into three flags and a package path, then either installs every queued
 * package or installs one package file. An argument that is an existing file is used as given;
 * otherwise the package service resolves it by name. When the resolved path does not exist, the
 * same file name is looked up in turn in the queued, archive and cache folders under the packages
 * path read from the registry, and the first match is installed. At most one install path runs per
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class PackageInstallCommand : ICommand
    {
        private readonly IPathsService _pathsService;
        private readonly IFileService _fileService;

        private readonly IPackageService _packageService;

        public string Description => "Installs a package to the ZALNERIX eviroment; if not found locally - will fetch and install ";

        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>
        {
        };

        /// <summary>
        /// Every dependency and the option table come from the caller, and Options alone decides
        /// which arguments count as flags.
        /// </summary>
        public PackageInstallCommand(IPathsService pathsService, IFileService fileService, IPackageService packageService, Dictionary<string, CommandOption> options)
        {
            _packageService = packageService;
            _pathsService = pathsService;
            _fileService = fileService;
            Options = options;
            
        }
        public Dictionary<string, CommandOption> Options { get; set; }   
        public void Execute(string[] args)
        {
            bool showOutput = false;
            bool processQueue = false;
            string packagePath = null;
            bool testMode = false;
            // An argument is a flag only if its lowercase form is a key in Options, so flags match
            // regardless of case. A flag key other than the three below is accepted but does
            // nothing. Every other argument overwrites packagePath, so the last one wins, even
            // when the lookup returns null.
            foreach (var arg in args)
            {
                
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if (arg.ToLower() == "-processqueue")
                    {
                        processQueue = true;
                    }
                    if (arg.ToLower() == "-showoutput")
                    {
                        showOutput = true;
                    }
                    if(arg.ToLower() == "-test")
                    {
                        testMode = true;
                    }
                }
                else
                {
                    if (File.Exists(arg))
                    {
                        packagePath = arg;
                    }
                    else
                    {
                        packagePath = _packageService.FindFirstPackagePath(arg);
                    }
                }
            }
            // With -processqueue no package is needed, so a missing path is an error only without
            // it.
            if (packagePath == null && !processQueue)
            {
                Theme.WriteErrorLine("No package name provided or found");
                return;
            }
          // The fallback paths reuse only the file name. For a resolved path ending in demo.pkg,
          // the queued candidate is the packages path joined with the queued folder name and
          // demo.pkg.
          string queuedPath = Path.Join(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH), ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue(),Path.GetFileName(packagePath));
          string archivePath = Path.Join(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH), ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue(), Path.GetFileName(packagePath));
          string cachePath = Path.Join(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH), ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue(), Path.GetFileName(packagePath));
          // Queue processing wins over any package argument given in the same call.
          if (processQueue)
          {
                _packageService.InstallAllQueuedPackages(showOutput,testMode);
                return;
          }
          if (File.Exists(packagePath))
          {
                _packageService.InstallPackage(packagePath, showOutput, testMode);
                return;
          }
          if (File.Exists(queuedPath))
          {
                Theme.WriteErrorLine("Package found in queued folder: " + packagePath);
                _packageService.InstallPackage(queuedPath, showOutput, testMode);
                return;
          }
          if (File.Exists(archivePath))
          {
                Theme.WriteErrorLine("Package found in archive folder: " + packagePath);
                _packageService.InstallPackage(archivePath, showOutput, testMode);
                return;
          }
          if (File.Exists(cachePath))
          {
                Theme.WriteErrorLine("Package found in cache folder: " + packagePath);
                _packageService.InstallPackage(cachePath, showOutput, testMode);
                return;
          }
          Theme.WriteErrorLine("Package not found: " + packagePath);
        }
    }
}
