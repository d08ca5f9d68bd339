/*
 * Base view model classes. All of them derive from ReactiveObject, which supplies the change
 * notification used by RaiseAndSetIfChanged. The abstract bases let page arrays be typed by role.
 * SettingsViewBase adds the shared services and the save, load and default commands that each
 * settings page sets up in its constructor.
 */
using ReactiveUI;
using PriviLor.Models;


namespace PriviLor.ViewModels
{
    public class ViewModelBase : ReactiveObject
    {

        public ViewModelBase() : base()
        {
        }
    }

    public abstract class MainPageViewBase : ViewModelBase
    {
        protected MainPageViewBase() : base()
        {
        }
    }

    public abstract class SettingsViewBase : ViewModelBase
    {
        protected IFileIOService? _FileIOService;
        protected AppSettings? _AppSettings;
        protected App? _App;
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>? SaveSettingsCommand { get; set; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>? LoadSettingsCommand { get; set; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>? DefaultSettingsCommand { get; set; }
        /// <summary>
        /// SettingsViewModel calls this on every page switch to reload the page from the current
        /// settings.
        /// </summary>
        public abstract void RefreshCurrentValues();

        /// <summary>
        /// Derived constructors call this first, and the three fields stay null until they do.
        /// </summary>
        public void InitializeServices()
        {
            _FileIOService = DIUtils.GetRequiredService<IFileIOService>();
            _AppSettings = DIUtils.GetRequiredService<AppSettings>();
            _App = DIUtils.GetRequiredService<App>();
        }
        protected SettingsViewBase() : base()
        {
        }
    }
    public abstract class LibraryViewBase : ViewModelBase
    {
        protected LibraryViewBase() : base()
        {
        }
    }
}
