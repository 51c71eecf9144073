/*
 * Runs the app's main screen as a master-detail page, with a menu in the master pane, a
 * map-and-feed MasterPage in the detail pane, and three toolbar buttons that push the group,
 * search and notification pages. The constructor sets the resource culture from a stored language,
 * builds the menu, opens the second menu entry, then shows login modally while notifications start
 * loading. After login, LoadData picks a group, passes its id to the detail page's feed and map,
 * and refreshes notifications. The loaders act on Detail only when it is a MasterPage; otherwise
 * they put a new NavigationPage around a fresh MasterPage in its place. The shared
 * currentCircleId, the notification list and several SharedPreferences keys carry state between
 * these steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using LanreRia.Models;
using LanreRia.Services;
using Xamarin.Forms;

using LanreRia.Services.Resources;
using LanreRia.Services.Models;
using Android.Content;

using System.Threading.Tasks;
using LanreRia.Shared.Helpers;
using LanreRia.Shared.ViewModels;
using Xamarin;

namespace LanreRia.Shared.Pages
{
    public class RootPage : MasterDetailPage
    {
        /// <summary>
        /// Menu item marked by the last NavigateTo. It is unmarked at the start of the next call,
        /// which matters when a call returned early and left its item selected.
        /// </summary>
        OptionItem previousItem = null;

        MenuPage optionsPage;
        public ToolbarItem tbCircle;
        ToolbarItem tbSearch;

        /// <summary>
        /// Replaced with a new collection on every LoadNotifications rather than updated in place,
        /// and the new instance is handed to notiPage.ViewModel.
        /// </summary>
        public ObservableCollection<ud_BELRINONotification> NotificationList { get; set; }

        ud_BELRINONotification _noti;
        /// <summary>
        /// _noti is stored before OnRecieve runs because OnRecieve reads the value back through
        /// this getter. Each assignment reloads the list and may open the notification page.
        /// </summary>
        public ud_BELRINONotification Noti
        {
            set
            {
                _noti = value;
                OnRecieve(Noti);
            }

            get { return _noti; }
        }

        NotiPage notiPage;

        SearchPage searchPage;

        public string message = "";
        public ToolbarItem tbNoti;

        /// <summary>
        /// Guid.Empty means no group has been chosen, and LoadData then takes the first of the
        /// user's groups.
        /// </summary>
        public Guid currentCircleId = Guid.Empty;

        public RootPage()
        {
            //Control Language
            string language = "vi-VN";

            if (Application.Current.Properties.ContainsKey(Constants.language))
                language = Application.Current.Properties[Constants.language] as string;

            // Set before any AppResource string is read, so the menu title and later texts use the
            // stored language or the "vi-VN" default.
            AppResource.Culture = new CultureInfo(language);

            Title = "";
            optionsPage = new MenuPage
            {
                Icon = "menu.png",
                Title = AppResource.RootPage_menu
            };

            // Both handlers can fire for one tap. Selection goes through NavigateTo, while tap
            // handles LogOut, Share and How To Use, names for which PageForOption returns null so
            // NavigateTo stops early.
            optionsPage.Menu.ItemSelected += (sender, e) => NavigateTo(e.SelectedItem as OptionItem);
            optionsPage.Menu.ItemTapped += (sender, e) => MenuTapped(e.Item as OptionItem);

            Master = optionsPage;
            // The start-up page is built through NavigateTo, so a MasterPage is loaded with
            // currentCircleId, which is still Guid.Empty at this point.
            NavigateTo(optionsPage.Menu.ItemsSource.Cast<OptionItem>().ToList()[1]);
            
            // LoadData later replaces this text with the chosen group's name plus " ▼", or with "
            // ▼" alone when the user has no groups.
            tbCircle = new ToolbarItem
            {
                Text = "Group ▼",
                StyleId="aa",
                Command = new Command(ShowSettingsPage)
            };
            tbSearch = new ToolbarItem
            {
                Icon = "abc_ic_search_api_mtrl_alpha",
                Command = new Command(ShowSearchPage)
            };

            tbNoti = new ToolbarItem
            {
                Icon = "topbar_icon_notification",                
                Command = new Command(ShowNotiPage)
            };

            ToolbarItems.Add(tbCircle);
            ToolbarItems.Add(tbSearch);
            ToolbarItems.Add(tbNoti);

            // The method is async void, so the constructor does not wait for login and goes on to
            // create notiPage and start loading while the login page is on screen.
            ShowLoginDialog();
            // Created before LoadNotifications because that method writes ViewModel once the list
            // arrives. The same instance is pushed on every bell press.
            notiPage = new NotiPage(this)
            {
                Icon = "list.png",
            };
            LoadNotifications();
            LoadMyPlace();
        }

        async void ShowSettingsPage()
        {
            var page = new CirclePage(this,true)
            {
                Icon = "list.png",
            };

            await Navigation.PushAsync(page);
        }

        void LoadPeopleInCircle()
        {
            ShownMasterPage().Map.LoadData(currentCircleId);
        }

        public async void ShowAlertPage()
        {
            var page = new AlertPage(this);
            // The alert page receives the group that is current when it is opened, so changing
            // groups later does not update it.
            page.CircleId = currentCircleId;
            await Navigation.PushAsync(page);
        }
        async void ShowNotiPage()
        {
            // The page is pushed first, unless it is already open, and the list is fetched
            // afterwards, so it shows the previous list until the new ViewModel is assigned.
            if (!Navigation.NavigationStack.Contains(notiPage))
                await Navigation.PushAsync(notiPage);

            LoadNotifications();
        }

        async void ShowSearchPage()
        {
            // A fresh view model and page are built on each press, so no earlier search text or
            // results carry over.
            AutoCompleteViewModel<Contact> viewModel = new AutoCompleteViewModel<Contact>();
            searchPage = new SearchPage(viewModel,this)
            {
                Icon = "list.png",
            };

            await Navigation.PushAsync(searchPage);
        }

        async void ShowLoginDialog()
        {
            var loginPage = new LoginPage(this);

            await Navigation.PushModalAsync(new NavigationPage(loginPage));
        }

        async void AutoLogin(string token)
        {
            // On success the user's groups and notifications are loaded; otherwise the login page
            // is shown again.
            if (await GetUserInfo())
            {
                LoadData();
            }
            else
            {
                var loginPage = new LoginPage(this);
                await Navigation.PushModalAsync(new NavigationPage(loginPage));
            }
        }

        /// <summary>
        /// Copies avatar, user name and full name into the static Constants and returns false when
        /// the service returns null. Constants.UserId, which LoadData reads, is not set here.
        /// </summary>
        public async Task<bool> GetUserInfo()
        {
            var user = await new AccountService().UserInfo();
            if (user != null)
            {
                Constants.AvatarUrl = user.AvatarUrl;
                Constants.UserName = user.UserName;
                Constants.FullName = user.FullName;
                return true;
            }

            return false;
        }
        public async void LoadData()
        {
            // Example: with no current group and groups [A, B], the button reads "A ▼", the wall
            // gets A's id and currentCircleId becomes A. With no groups, the id stays Guid.Empty
            // and the map below loads with it.
            if (currentCircleId.Equals(Guid.Empty))
            {
                var meCircles = await new CircleService().GetCircleByUser(Constants.UserId);
                if (meCircles.Count > 0)
                {
                    tbCircle.Text = meCircles[0].Name+ " ▼";
                    LoadWall(meCircles[0].CircleId);
                    currentCircleId = meCircles[0].CircleId;
                }
                else
                {
                    tbCircle.Text = " ▼";
                }
            }
            else
            {
                LoadWall(currentCircleId);
            }
            
            // Runs after the group is chosen, so the map receives the same id the wall was given.
            ShownMasterPage().Map.LoadData(currentCircleId);

            LoadNotifications();
        }
        void LoadWall(Guid circleId)
        {
            ShownMasterPage().List.CircleId = circleId.ToString();
        }

        /// <summary>The shown MasterPage; when Detail is another page, a new one on the first menu item replaces it.</summary>
        MasterPage ShownMasterPage()
        {
            if (!(Detail is MasterPage masterPage))
                Detail = masterPage = new MasterPage(optionsPage.Menu.ItemsSource.Cast<OptionItem>().First(), this);
            return masterPage;
        }
        
        /// <summary>
        /// Any failure, from the service call onward, is reported to Insights and the old list
        /// stays. The icon switches to the "new" form when any item has Status 1, and nothing in
        /// this class switches it back.
        /// </summary>
        public async void LoadNotifications()
        {            
            try
            {
                List<ud_BELRINONotification> items = await new NotificationService().GetList();

                NotificationList = new ObservableCollection<ud_BELRINONotification>(items);

                //change notification icon
                if (NotificationList.Where(x => x.Status == 1).ToList().Count > 0)
                {
                    tbNoti.Icon = "topbar_icon_notification_new";
                }

                notiPage.ViewModel = NotificationList;
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
        }

        /// <summary>
        /// "Map" replaces Detail, and every other built page is pushed onto the navigation stack. A
        /// MasterPage has its map and feed loaded with currentCircleId before it is shown.
        /// </summary>
        void NavigateTo(OptionItem option)
        {
            if (previousItem != null)
                previousItem.Selected = false;

            option.Selected = true;
            previousItem = option;

            var newPage = PageForOption(option);
            
            if (newPage is MasterPage)
            {
                MasterPage m = (MasterPage)newPage;
                m.Map.LoadData(currentCircleId);
                m.List.LoadData(currentCircleId.ToString(), true, true);
            }

            if (newPage == null)
                return;
            if (option.Name == "Map")
                Detail = newPage;
            else
                Navigation.PushAsync(newPage);
            // Unmarks the item and closes the drawer after navigating, so the same entry can be
            // chosen again.
            option.Selected = false;
            IsPresented = false;
        }

        async void MenuTapped(OptionItem option)
        {
            // Logout reads the stored token and calls the service. An empty reply counts as
            // success and clears the stored token, user name and password. Any other reply is
            // shown as an error, and the drawer closes either way.
            if (option.Name == "LogOut")
            {
                option.Selected = false;
                
                var accService = new AccountService();
                var token = "";
                var sharedPreferences = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                token = sharedPreferences.GetString("token_aaa", "");
                var message = await accService.Logout(token);
                
                if (string.IsNullOrEmpty(message))
                {
                    ISharedPreferencesEditor editor = sharedPreferences.Edit();
                    editor.PutString("token_aaa", "");
                    
                    //clean logout
                    editor.PutString("username_aaa", "");
                    editor.PutString("password_aaa", "");
                    editor.Apply();
                    currentCircleId = Guid.Empty;

                    LoginPage p = new LoginPage(this);

                    MasterBehavior = MasterBehavior.Popover;
                    await Navigation.PushModalAsync(new NavigationPage(p));
                    // Called directly so that, when the menu has a selection, the menu is rebuilt
                    // in the current language and data reloads once login completes.
                    OnAppearing();
                }
                else
                {
                    await DisplayAlert(AppResource.Error, message, AppResource.OK);
                }
                IsPresented = false;
            }
            else if (option.Name == "Share")
            {
                option.Selected = false;
                // Shares the install link with an empty message and the app title as the subject.
                await Plugin.Share.CrossShare.Current.ShareLink(Urls.InstallUrl, "", Constants.AppTitle);
            }
            else if (option.Name == "How To Use")
            {
                option.Selected = false;
                await Plugin.Share.CrossShare.Current.OpenBrowser(Urls.HelpUrl);
            }
        }

        public async void LoadPlaceDetail(Result result)
        {
            // Hands the chosen search result to the map page, which places it.
            ShownMasterPage().LoadPlaceByLatLng(result);
        }       

        /// <summary>
        /// Tìm kiếm những nơi theo loại
        /// </summary>
        public async void LoadPlaceByType(List<Result> results, string SearchType)
        {
            // Passes the results and their type unchanged to the map.
            ShownMasterPage().Map.SearchPlaceByType(results, SearchType);
        }

        public async void LoadMyPlace()
        {
            // SearchMyPlace receives a new empty list each time.
            List<Result> results = new List<Result>();
            ShownMasterPage().Map.SearchMyPlace(results);
        }   
        
        /// <summary>
        /// A new builder is made per call, so pages are rebuilt on each navigation. The "Settings"
        /// entry is built by BuildAlert, and any name not listed gives null.
        /// </summary>
        Page PageForOption(OptionItem option)
        {
            MasterPageBuilder builder = new MasterPageBuilder(this);

            if (option.Name == "Account")
            {
                return builder.BuildAccount(option);
            }
            else if (option.Name == "Map")
            {
                return builder.BuildMap(option);
            }
            else if (option.Name == "Settings")
            {
                return builder.BuildAlert(option);
            }
            else if (option.Name == "Circle Option")
            {
                return builder.BuildCircleOption(option);
            }

            return null;
        }

        protected override async void OnAppearing()
        {
            // The menu is rebuilt only when it has a selection. The new MenuPage gets its own
            // handlers and rereads its strings in the current culture, and LoadData runs again.
            if (optionsPage.Menu.SelectedItem != null)
            {
                    tbSearch.Text = AppResource.RootPage_search;
                    tbNoti.Text = AppResource.RootPage_notification;
                
                    optionsPage = new MenuPage
                    {
                        Icon = "menu.png",
                        Title = AppResource.RootPage_menu
                    };

                    optionsPage.Menu.ItemSelected += (sender, e) => NavigateTo(e.SelectedItem as OptionItem);
                    optionsPage.Menu.ItemTapped += (sender, e) => MenuTapped(e.Item as OptionItem);
                    Master = optionsPage;
                    LoadData();
            }

            // Runs on every appearance, whatever the menu state.
            CheckFirstUse();
        }

        async void OnRecieve(ud_BELRINONotification noti)
        {
            LoadNotifications();

            // Opens the notification page only when the incoming item has ViewAction set and Type
            // 1. Otherwise only the list and icon refresh.
            if (noti.ViewAction && noti.Type == 1)
            {
                ShowNotiPage();
            }
        }

        /// <summary>
        /// New user logic
        /// </summary>
        async void CheckFirstUse()
        {            
            var sharedPreferences = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
            // The flag defaults to true when the key is absent and is written false after every
            // check, so help is offered only on the first appearance for the stored preferences.
            var isFirst = sharedPreferences.GetBoolean("first_user_aaa", true);
            if (isFirst)
            {
                ShowHelp();
            }
            Android.Content.ISharedPreferencesEditor editor = sharedPreferences.Edit();
            editor.PutBoolean("first_user_aaa", false);
            editor.Apply();
        }

        async void ShowHelp()
        {
            var answer = await DisplayAlert("",AppResource.Help_Title, AppResource.Yes,AppResource.No);
            // Yes opens the help URL in the browser, and No does nothing.
            if (answer)
            {
                await Plugin.Share.CrossShare.Current.OpenBrowser(Urls.HelpUrl);
            }
        }
        async void ShowChooseLanguage()
        {
            // The first button picks "en-US" and the second "vi-VN". The choice is kept in
            // Application.Current.Properties, where the constructor reads it.
            var answer = await DisplayAlert("", AppResource.SettingPage_chooseLanguage,AppResource.SettingPage_english,AppResource.SettingPage_vietnamese);
            if (answer)
            {
                AppResource.Culture = new CultureInfo("en-US"); // set the RESX for resource localization
                Application.Current.Properties[Constants.language] = "en-US";
            }
            else
            {
                AppResource.Culture = new CultureInfo("vi-VN"); // set the RESX for resource localization
                Application.Current.Properties[Constants.language] = "vi-VN";
            }
            RefreshLayout();
        }

        /// <summary>
        /// Only the page title is reset from resources; toolbar and menu texts are not reread here.
        /// </summary>
        protected void RefreshLayout()
        {
            Title = AppResource.SettingPage_title;
            UpdateChildrenLayout();
        }
    }
}
