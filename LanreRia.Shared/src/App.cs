/*
 * The app's start: a RootPage inside a NavigationPage, since RootPage pushes its pages and shows its toolbar there.
 */
using LanreRia.Shared.Pages;
using Xamarin.Forms;

namespace LanreRia.Shared
{
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new RootPage());
        }
    }
}
