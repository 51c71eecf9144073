/*
 * Builds the page for a menu entry: the account page (profile and change password), the map-and-wall MasterPage, the
 * settings page and the circles page.
 */
using LanreRia.Models;
using LanreRia.Services.Resources;
using Xamarin.Forms;

namespace LanreRia.Shared.Pages
{
    /// <summary>
    /// Turns menu entries into pages. Only BuildMap passes the OptionItem on; the others ignore it.
    /// Every page except the account page gets the root page.
    /// </summary>
    public class MasterPageBuilder
    {
        readonly RootPage _root;

        public MasterPageBuilder(RootPage root)
        {
            _root = root;
        }

        public Page BuildAccount(OptionItem option)
        {
            var page = new ContentPage { Title = AppResource.AccountSettingPage_title, BackgroundColor = Color.White };
            var profile = new Button { Text = AppResource.ProfilePage_title };
            // Both buttons push through the account page's own Navigation, which needs that page
            // to sit inside a NavigationPage.
            profile.Clicked += async (sender, e) => await page.Navigation.PushAsync(new ProfilePage());
            var changePass = new Button { Text = AppResource.AccountSettingPage_changePass };
            changePass.Clicked += async (sender, e) => await page.Navigation.PushAsync(new ChangePassPage());
            page.Content = new StackLayout { Padding = 10, Children = { profile, changePass } };
            return page;
        }

        public Page BuildMap(OptionItem option) => new MasterPage(option, _root);

        public Page BuildAlert(OptionItem option) => new SettingPage(_root);

        public Page BuildCircleOption(OptionItem option) => new CirclePage(_root, false) { Icon = "list.png" };
    }
}
