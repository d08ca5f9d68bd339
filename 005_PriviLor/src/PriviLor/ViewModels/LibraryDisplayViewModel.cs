/*
 * Empty page view model that the library area shows as its display page.
 */
using Avalonia.Threading;
using PriviLor.Models;

namespace PriviLor.ViewModels
{
    public class LibraryDisplayViewModel : LibraryViewBase
    {
        public LibraryDisplayViewModel()
        {

        }
    }
}
