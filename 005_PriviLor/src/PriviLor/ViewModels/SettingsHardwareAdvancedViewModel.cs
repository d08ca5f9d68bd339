/*
 * Backs an advanced hardware settings page. It lists the installed panel profiles, shows details
 * of the current and selected profile, keeps an editable list of extra paths, and imports or
 * exports an INI of hardware settings and a JSON of profiles through file pickers. The live
 * HardwareSettings and PanelConfigContainer objects come from the DI container. The selected
 * profile, the edited path list and any imported data stay in this view model until
 * SaveSettingsAction writes them. Flags record what was changed or imported, so Save knows whether
 * to write the imported settings or the live ones and whether to save an imported profile set.
 * Errors in the picker-based commands are caught and shown as footer messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using PriviLor.Models;
using PriviLor.Models.Services;
using Avalonia.Platform.Storage;
using System.Runtime;
using System.IO;



namespace PriviLor.ViewModels
{
    public class SettingsHardwareAdvancedViewModel : SettingsViewBase
    {
        /// <summary>
        /// Live hardware settings resolved from DI. Save and the LedHost import write into this
        /// object, and the path list is reloaded from its AddFiles.
        /// </summary>
        public HardwareSettings _HardwareSettings;
        public PanelConfigContainer _PanelConfigContainer;
        public IHardwareSettingService _HardwareSettingsService { get; set; }

        /// <summary>
        /// Hold the result of the last successful import until SaveSettingsAction writes it. They
        /// are only read when the matching flag below is true.
        /// </summary>
        public HardwareSettings importedHardwareSettings;
        public PanelConfigContainer importedPanelConfigContainer;
        /// <summary>
        /// Set by a successful import and cleared by Save. They decide which objects Save writes.
        /// </summary>
        private bool hasHardwareSettingsBeenImported;
        private bool hasPanelSettingsBeenImported;

        /// <summary>
        /// True after the path list was cleared or extended. Save then rebuilds
        /// _HardwareSettings.AddFiles from CurrentlyAddedFiles.
        /// </summary>
        private bool hasAddFilesSettingsBeenChanged;
        /// <summary>
        /// Model names of the profiles in _PanelConfigContainer, rebuilt as a new collection by
        /// RefreshCurrentValues.
        /// </summary>
        public ObservableCollection<string> InstalledProfiles { get; set; }
        /// <summary>
        /// Path list shown for editing. It is null until UpdateAddedPathListFromHardwareSettings
        /// runs, and that method replaces it with a new collection each time.
        /// </summary>
        public ObservableCollection<string> CurrentlyAddedFiles { get; set; }

        private string _selectedProfile;
        public string SelectedProfile
        {
            get => _selectedProfile;
            set => this.RaiseAndSetIfChanged(ref _selectedProfile, value);
        }

        private string _currentProfileToString;
        public string CurrentProfileToString
        {
            get => _currentProfileToString;
            set => this.RaiseAndSetIfChanged(ref _currentProfileToString, value);
        }


        private string _selectedInstalledProfile;
        public string SelectedInstalledProfile
        {
            get => _selectedInstalledProfile;
            set
            {
                // Setting the selection also refreshes SelectedProfileToString, so the detail text
                // follows the chosen profile.
                this.RaiseAndSetIfChanged(ref _selectedInstalledProfile, value);
                UpdateSelectedProfileToString();
            } 
        }

        private string _selectedProfileToString;
        public string SelectedProfileToString
        {
            get => _selectedProfileToString;
            set => this.RaiseAndSetIfChanged(ref _selectedProfileToString, value);
        }

        private string _newPathString;
        public string NewPathString
        {
            get => _newPathString;
            set => this.RaiseAndSetIfChanged(ref _newPathString, value);
        }

        private bool _useReletivePaths;
        public bool UseRelativePaths
        {
            get => _useReletivePaths;
            set => this.RaiseAndSetIfChanged(ref _useReletivePaths, value);
        }

        public ReactiveCommand<Unit, Unit> ImportLedHostCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ExportLedHostCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ImportProfilesCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ExportProfilesCommand { get; set; }

        public ReactiveCommand<Unit, Unit> LaunchLedHostCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddPathByStringCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddPathByFolderCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddPathByFileCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ClearAllPathsCommand { get; set; }


        public SettingsHardwareAdvancedViewModel()
        {
            // Runs before the services are resolved. The actions below use _FileIOService, _App
            // and _AppSettings from the base class.
            InitializeServices();
            _HardwareSettings = DIUtils.GetRequiredService<HardwareSettings>();
            _PanelConfigContainer = DIUtils.GetRequiredService<PanelConfigContainer>();
            _HardwareSettingsService = DIUtils.GetRequiredService<IHardwareSettingService>();

            // Commands that open pickers or start processes use CreateFromTask so the async action
            // runs through the command. Clear, Save, Load and Default are synchronous.
            LaunchLedHostCommand = ReactiveCommand.CreateFromTask(() => LaunchLedHostActionAsync());

            SaveSettingsCommand = ReactiveCommand.Create(() => SaveSettingsAction());
            LoadSettingsCommand = ReactiveCommand.Create(() => LoadSettingsAction());
            DefaultSettingsCommand = ReactiveCommand.Create(() => LoadDefaultSettingsAction());

            ImportLedHostCommand = ReactiveCommand.CreateFromTask(() => ImportLedHostAction());
            ExportLedHostCommand = ReactiveCommand.CreateFromTask(() => ExportLedHostAction());
            ImportProfilesCommand = ReactiveCommand.CreateFromTask(() => ImportHardwareProfiles());
            ExportProfilesCommand = ReactiveCommand.CreateFromTask(() => ExportHardwareProfiles());

            AddPathByStringCommand = ReactiveCommand.CreateFromTask(() => AddPathByStringAction());
            AddPathByFolderCommand = ReactiveCommand.CreateFromTask(() => AddPathByFolderAction());
            AddPathByFileCommand = ReactiveCommand.CreateFromTask(() => AddPathByFileAction());
            ClearAllPathsCommand = ReactiveCommand.Create(() => ClearAllPathsAction());

            UseRelativePaths = false;
            // Must run before any path command is used, since CurrentlyAddedFiles has no other
            // initial value. RefreshCurrentValues then fills the profile list and the selection.
            UpdateAddedPathListFromHardwareSettings();
            RefreshCurrentValues();
        
        }

        private void ClearAllPathsAction()
        {
            // Empties the on-screen list only. _HardwareSettings.AddFiles keeps its entries until
            // Save rebuilds it from this empty list.
            CurrentlyAddedFiles.Clear();
            hasAddFilesSettingsBeenChanged = true;
            _App.SetFooterText("Additional paths cleared", "", 2000);
            NewPathString = null;
        }


        private void UpdateAddedPathListFromHardwareSettings()
        {
            // Copies AddFiles into a new collection, so edits in the list do not reach the
            // settings until Save. PropertyChanged is raised by hand because the property setter
            // does not notify.
            CurrentlyAddedFiles = new ObservableCollection<string>(_HardwareSettings.AddFiles);
            this.RaisePropertyChanged(nameof(CurrentlyAddedFiles));
        }
     
        private async Task LaunchLedHostActionAsync()
        {
            IProgramLauncher programLauncher = DIUtils.GetRequiredService<IProgramLauncher>();

            // The executable is expected as LedHost.exe inside the Utilities folder. A null folder
            // path becomes empty, which leaves just "LedHost.exe".
            string ledHostFileName = Path.Combine(_FileIOService.GetFilePath(IFileIOService.FilePaths.Utilities) ?? "", "LedHost.exe");

            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = ledHostFileName,
                WorkingDirectory = _FileIOService.GetFilePath(IFileIOService.FilePaths.Utilities) ?? "", //could break illSaveAllFiles.exe
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // LaunchAppAsync reports failure as false, and the footer then shows the path that was
            // tried.
            if (!await programLauncher.LaunchAppAsync(processStartInfo))
                _App.SetFooterText("LedHost could not be started: " + ledHostFileName, "", 4000);
        }

        public override void RefreshCurrentValues()
        {
            // Shows the profile held in the live settings, which can differ from the list
            // selection until Save.
            CurrentProfileToString = _HardwareSettings.CurrentPanelConfig.ToString();

            InstalledProfiles = new ObservableCollection<string>();

            foreach (PanelConfigSettings pc in _PanelConfigContainer.PanelConfigList)
            {
                InstalledProfiles.Add(pc.model);
            }
            
            // Keeps the previous selection if it still exists after the rebuild, else falls back
            // to the first entry. Example: with profiles A, B, C and B selected, the index is 1
            // and B stays. If B was removed or nothing was selected, IndexOf returns -1 and A is
            // chosen. An empty profile list makes the indexer throw.
            int index = (InstalledProfiles.IndexOf(SelectedInstalledProfile) != -1) ? InstalledProfiles.IndexOf(SelectedInstalledProfile) : 0;
            SelectedInstalledProfile = InstalledProfiles[index];

            if (SelectedInstalledProfile == null)
                SelectedInstalledProfile = InstalledProfiles[0];
            // Raised by hand because InstalledProfiles is replaced with a new instance and its
            // setter does not notify.
            this.RaisePropertyChanged(nameof(InstalledProfiles));
        }

        private void UpdateSelectedProfileToString()
        {
            try
            {
                // Looks up the profile by model name and falls back to the first one when the name
                // is not found. The catch turns any failure, such as an empty list, into a fixed
                // text.
                var selectedPanelConfig = _PanelConfigContainer.PanelConfigList.FirstOrDefault(panelConfig => panelConfig.model == SelectedInstalledProfile);
                if (selectedPanelConfig == null)
                    selectedPanelConfig = _PanelConfigContainer.PanelConfigList[0];

                SelectedProfileToString = selectedPanelConfig.ToString();
            }
            catch(Exception ex)
            {
                SelectedProfileToString = "Details not found";
            }
            
        }


        private async Task ExportLedHostAction()
        {
            try
            {
                FilePickerSaveOptions exportSaveOptions = new FilePickerSaveOptions
                {
                    Title = "Export Hardware Settings",
                    SuggestedFileName = "LedHost.ini",
                };

                IStorageFile? storageFile = await _FileIOService.DoSaveFilePickerAsync(exportSaveOptions);

                if (storageFile == null)
                    return;

                string pathToFile = storageFile.Path.LocalPath;

                // The export is built in a new HardwareSettings object filled from the live
                // settings. The on-screen path list and the selected profile take the place of the
                // saved ones, so the export matches what the page shows even before Save.
                HardwareSettings tempHardwareSettings = new HardwareSettings();
                tempHardwareSettings.UpdateAllHardwareSettings(_HardwareSettings);
                tempHardwareSettings.AddFiles.Clear();

                foreach (string currentFile in CurrentlyAddedFiles)
                {
                    if (currentFile != "none")        //Clear generates "none"
                        tempHardwareSettings.AddFiles.Add(currentFile);
                }

                // Same model-name lookup with first-entry fallback as
                // UpdateSelectedProfileToString.
                PanelConfigSettings? selectedPanelConfig = _PanelConfigContainer.PanelConfigList.FirstOrDefault(panelConfig => panelConfig.model == SelectedInstalledProfile);
                if (selectedPanelConfig == null)
                    selectedPanelConfig = _PanelConfigContainer.PanelConfigList[0];

                
                tempHardwareSettings.CurrentPanelConfig = selectedPanelConfig;

                // A false result from the writer is shown with the path. Exceptions go to the
                // catch below with their message.
                if (!_HardwareSettingsService.WriteHardwareSettingsIni(pathToFile, tempHardwareSettings))
                    _App.SetFooterText("Hardware Settings could not be exported: " + pathToFile, "", 4000);
            }
            catch (Exception ex) { _App.SetFooterText("Hardware Settings could not be exported: " + ex.Message, "", 4000); }
        }

        private async Task AddPathByFileAction()
        {
            try
            {
                FilePickerOpenOptions addFileOptions = new FilePickerOpenOptions
                {
                    Title = "Add Model to LedHost",
                    SuggestedFileName = "*.*",
                    AllowMultiple = false
                };

                IStorageFile? storageFile = await _FileIOService.DoOpenFilePickerAsync(addFileOptions);

                if (storageFile == null)
                    return;

                string pathToFile = storageFile.Path.LocalPath;

                // With relative paths on, the file service makes the picked path relative to the
                // Runtime folder before it is checked and added.
                if (UseRelativePaths)
                    pathToFile = _FileIOService.GetRelativePath(pathToFile, _FileIOService.GetFilePath(IFileIOService.FilePaths.Runtime));

                await AddToPath(pathToFile);
                _App.SetFooterText("File Added to LedHost Paths", "", 2000);
            }
            catch (Exception ex) { _App.SetFooterText("File could not be added: " + ex.Message, "", 4000); }
        }

        private async Task AddPathByFolderAction()
        {
            try
            {
                FolderPickerOpenOptions addFolderOptions = new FolderPickerOpenOptions
                {
                    Title = "Add Folder to LedHost",
                    SuggestedFileName = "*.*",
                    AllowMultiple = false
                };

                IStorageFolder? storageFolder = await _FileIOService.DoOpenFolderPickerAsync(addFolderOptions);

                if (storageFolder == null)
                    return;

                string selectedFolderPathStr = storageFolder.Path.LocalPath;

                if (UseRelativePaths)
                    selectedFolderPathStr = _FileIOService.GetRelativePath(selectedFolderPathStr, _FileIOService.GetFilePath(IFileIOService.FilePaths.Runtime));


                // Stores the folder as a wildcard pattern; for example C:\Models becomes
                // C:\Models\*.* on Windows. The relative-path conversion above is applied before
                // the pattern is joined on.
                string pathToFile = Path.Join(selectedFolderPathStr, "*.*");

                await AddToPath(pathToFile);
                _App.SetFooterText("Folder Added to LedHost Paths", "", 2000);
            }
            catch (Exception ex) { _App.SetFooterText("Folder could not be added: " + ex.Message, "", 4000); }
        }

        private async Task AddPathByStringAction()
        {
            // Typed text goes through the same validity check as picked paths. The input box is
            // cleared afterwards whether or not the path was accepted.
            await AddToPath(NewPathString);
            NewPathString = null;
        }

        private async Task AddToPath(string path)
        {
            // A rejected path leaves the list and the changed flag untouched.
            if (_FileIOService.IsPathValid(path) == false)
            {
                _App.SetFooterText("File Path Not Valid", "", 2000);
                return;
            }

            // Iterates over a copy made by ToList, because removing from CurrentlyAddedFiles while
            // enumerating it directly would throw.
            foreach (string currentFile in CurrentlyAddedFiles.ToList())
            {
                if (currentFile == "none")      //Clear adds none                
                    CurrentlyAddedFiles.Remove(currentFile);                    
            }

            // Duplicates are not checked, so adding the same path twice lists it twice.
            CurrentlyAddedFiles.Add(path);  
            hasAddFilesSettingsBeenChanged = true;
            _App.SetFooterText(path + " Path Added", "", 2000);

        }

        private async Task ImportLedHostAction()
        {
            try
            {
                FilePickerOpenOptions importOpenOptions = new FilePickerOpenOptions
                {
                    Title = "Import Hardware Settings",
                    SuggestedFileName = "LedHost.ini",
                    AllowMultiple = false
                };

                IStorageFile? storageFile = await _FileIOService.DoOpenFilePickerAsync(importOpenOptions);

                if (storageFile == null)
                    return;

                string pathToFile = storageFile.Path.LocalPath;

                // A null result means the file could not be read. The flag is not set, so Save
                // behaves as before.
                importedHardwareSettings = _HardwareSettingsService.ReadHardwareSettingsIni(pathToFile);
                if (importedHardwareSettings == null)
                {
                    _App.SetFooterText("Hardware Settings could not be imported: " + pathToFile, "", 4000);
                    return;
                }
                hasHardwareSettingsBeenImported = true;

                // Refreshes first so SelectedInstalledProfile names an existing profile before its
                // settings are copied into the imported panel config.
                RefreshCurrentValues();
                UpdateSelectedProfileToString();

                // The imported file's panel config is overwritten by the profile selected on the
                // page. The whole imported set is then merged into the live settings, and the path
                // list and displays are reloaded from them.
                importedHardwareSettings.CurrentPanelConfig.UpdateSettings(_PanelConfigContainer.PanelConfigList.FirstOrDefault(panelConfig => panelConfig.model == SelectedInstalledProfile));

                _HardwareSettings.UpdateAllHardwareSettings(importedHardwareSettings);
                UpdateAddedPathListFromHardwareSettings();
                RefreshCurrentValues();
                _App.SetFooterText("Hardware Settings Imported", "", 2000);
            }
            catch (Exception ex)
            {
                hasHardwareSettingsBeenImported = false;    //Save keeps the settings in use
                _App.SetFooterText("Hardware Settings could not be imported: " + ex.Message, "", 4000);
            }
        }

        private async Task ImportHardwareProfiles()
        {
            try
            {
                FilePickerOpenOptions importOpenOptions = new FilePickerOpenOptions
                {
                    Title = "Import Profiles Hardware Settings",
                    SuggestedFileName = "Panels.Json",
                    AllowMultiple = false
                };

                IStorageFile? storageFile = await _FileIOService.DoOpenFilePickerAsync(importOpenOptions);

                if (storageFile == null)
                    return;

                string pathToFile = storageFile.Path.LocalPath;

                importedPanelConfigContainer  = _HardwareSettingsService.LoadPanelConfigSettings(pathToFile);
                if (importedPanelConfigContainer == null)
                {
                    _App.SetFooterText("Profiles could not be imported: " + pathToFile, "", 4000);
                    return;
                }
                hasPanelSettingsBeenImported = true;

                // Merges the imported profiles into the live container at once. The imported
                // container is kept so Save can also write it to the panel config JSON.
                _PanelConfigContainer.UpdateSettings(importedPanelConfigContainer);

                // RefreshCurrentValues keeps the selection if its model name still exists, else it
                // picks the first imported profile.
                RefreshCurrentValues();
                UpdateSelectedProfileToString();

                _App.SetFooterText("Profiles Imported", "", 2000);
            }
            catch (Exception ex) { _App.SetFooterText("Profiles could not be imported: " + ex.Message, "", 4000); }
        }

        private async Task ExportHardwareProfiles()
        {
            try
            {
                FilePickerSaveOptions exportSaveOptions = new FilePickerSaveOptions
                {
                    Title = "Export Profiles ",
                    SuggestedFileName = "Profiles.json"
                };

                IStorageFile? storageFile = await _FileIOService.DoSaveFilePickerAsync(exportSaveOptions);

                if (storageFile == null)
                    return;

                string pathToFile = storageFile.Path.LocalPath;

                // Writes the whole live container, not just the selected profile.
                if (!await _HardwareSettingsService.SavePanelConfigSettings(pathToFile, _PanelConfigContainer))
                    _App.SetFooterText("Profiles could not be exported: " + pathToFile, "", 4000);
            }
            catch (Exception ex) { _App.SetFooterText("Profiles could not be exported: " + ex.Message, "", 4000); }
        }

        private void SaveSettingsAction()
        {
            // Path edits are applied first so that the imported settings below can take the
            // updated AddFiles.
            if (hasAddFilesSettingsBeenChanged == true)
            {
                _HardwareSettings.AddFiles.Clear();
                foreach (string currentFile in CurrentlyAddedFiles)
                {
                    if (currentFile != "none")      //Clear generates "none"
                        _HardwareSettings.AddFiles.Add(currentFile);
                }
                hasAddFilesSettingsBeenChanged = false;
            }

            if (hasHardwareSettingsBeenImported == true)
            {
                // With an import pending, the imported settings get the selected profile and the
                // current paths. They are then written to the LedHost path from the app settings
                // and merged into the live settings.
                importedHardwareSettings.CurrentPanelConfig.UpdateSettings(_PanelConfigContainer.PanelConfigList.FirstOrDefault(panelConfig => panelConfig.model == SelectedInstalledProfile));
                importedHardwareSettings.AddFiles = _HardwareSettings.AddFiles;
                _HardwareSettingsService.WriteHardwareSettingsIni(_AppSettings.LedHostPath, importedHardwareSettings);
                _HardwareSettings.UpdateAllHardwareSettings(importedHardwareSettings);
                hasHardwareSettingsBeenImported = false;
            }
            else
            {
                // Without an import, the selected profile is copied into the live panel config and
                // the live settings are written to the LedHost path.
                _HardwareSettings.CurrentPanelConfig.UpdateSettings(_PanelConfigContainer.PanelConfigList.FirstOrDefault(panelConfig => panelConfig.model == SelectedInstalledProfile));
                _HardwareSettingsService.WriteHardwareSettingsIni(_AppSettings.LedHostPath, _HardwareSettings);
                _HardwareSettings.UpdateAllHardwareSettings(_HardwareSettings);
            }
            
            if(hasPanelSettingsBeenImported == true)
            {
                // Imported profiles are written to the panel config JSON path. The live container
                // has held them since the import.
                _HardwareSettingsService.SavePanelConfigSettings(_FileIOService.GetFilePath(IFileIOService.FilePaths.HardwarePanelConfigJson), importedPanelConfigContainer);
                hasPanelSettingsBeenImported = false;
            }
            // Reloads the path list and profile displays from the saved state.
            UpdateAddedPathListFromHardwareSettings();
            RefreshCurrentValues();




            _App.SetFooterText("Settings Saved", "", 2000);
        }

        /// <summary>
        /// Posts a footer message only; no settings are read here.
        /// </summary>
        private void LoadSettingsAction()
        {
       
            _App.SetFooterText("Settings Loaded", "", 2000);
        }

        private void LoadDefaultSettingsAction()
        {
            // Discards unsaved path edits and re-reads the profile list from the live objects. The
            // changed and imported flags are left as they are.
            UpdateAddedPathListFromHardwareSettings();
            RefreshCurrentValues();
        }
    }
}
