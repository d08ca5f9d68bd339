/*
 * Store page view model that exposes two fixed message strings, one for its sidebar and one for
 * its main view.
 */
namespace PriviLor.ViewModels
{
    public class StoreViewModel : MainPageViewBase
    {
        public string SideBarMessage => "Store SideBar View";

        public string MainMessage => "Store View";

        public StoreViewModel()
        {
        }
    }
}
