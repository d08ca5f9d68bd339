/*
 * Holds the library area's sub-pages and the buttons that switch between them. The constructor
 * fills the button list, starts on the first page and creates a reactive command. The button's
 * relay command and that reactive command both call the same action. That action maps a view name
 * to a page and sets CurrentPage, which raises a change notification only when the page actually
 * differs.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Reactive;
using System.Security.AccessControl;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using ReactiveUI;
using PriviLor.Models;

namespace PriviLor.ViewModels
{
    public class LibraryViewModel : MainPageViewBase
    {
        public ObservableCollection<ButtonModel> LibraryViewButtons { get; set; }
        public ReactiveCommand<string, Unit> SetCurrentViewCommand { get; set; }
        /// <summary>
        /// Pages are created once here and reused, so switching never builds a new instance.
        /// </summary>
        private readonly LibraryViewBase[] Pages = {new LibraryDisplayViewModel()};

        private LibraryViewBase _CurrentPage;
        public LibraryViewModel()
        {
            PopulateButtonView();

            _CurrentPage = Pages[0];
            SetCurrentViewCommand = ReactiveCommand.Create<string>(SetCurrentViewAction);
        }

        private void PopulateButtonView()
        {
            LibraryViewButtons = new ObservableCollection<ButtonModel>();

            LibraryViewButtons.Add(new ButtonModel
            {
                Name = "Display",
                Command = new RelayCommand(() =>{SetCurrentViewAction("LibraryDisplayView");}),
                Param = "LibraryDisplayView"
            });

        }

        public LibraryViewBase CurrentPage
        {
            get => _CurrentPage;
            private set => this.RaiseAndSetIfChanged(ref _CurrentPage, value);
        }
        private void SetCurrentViewAction(string viewStr)
        {
            // Any other name leaves the current page unchanged.
            if (viewStr == "LibraryDisplayView")
                CurrentPage = Pages[0];
        }
    }
}
