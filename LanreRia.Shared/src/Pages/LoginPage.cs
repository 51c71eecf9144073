/*
 * Builds the sign-in screen in code and signs the user in, either from the typed username and
 * password or, during construction, from a token and username kept in Android shared preferences.
 * The entries bind to Username and Password on a LoginViewModel, but Login reads the entries' Text
 * directly. A successful Login stores the token, asks the RootPage for user info, registers the
 * device token when one is set, has the root reload its data and closes this modal page. Failures
 * show an alert, except the invalid_active code, which pushes ActiveCodePage. The page's IsBusy
 * drives the activity indicator while Login runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using LanreRia.Shared.Helpers;
using Xamarin;

using Color = Xamarin.Forms.Color;
using LanreRia.Services;
using LanreRia.Services.Resources;
using LanreRia.Shared.ViewModels;
using LanreRia.Services.Base;
using LanreRia.Models.Model;
using LanreRia.Shared.Caching;
using LanreRia.Models;
using Xamarin.Forms.Xaml;

namespace LanreRia.Shared.Pages
{
    /// <summary>
    /// Modal sign-in page that hands control back to the RootPage that created it once a session is
    /// set up.
    /// </summary>
    public class LoginPage : ContentPage
    {
        /// <summary>
        /// Root page used after sign-in to load user info and data; set once in the constructor.
        /// </summary>
        RootPage _root;
        /// <summary>
        /// Spinner whose visibility follows this page's IsBusy, not the view model's.
        /// </summary>
        ActivityIndicator ai;
        public LoginPage(RootPage root)
        {
            _root = root;
            // The view model receives this page's Navigation, so it can push or pop pages on the
            // same stack.
            BindingContext = new LoginViewModel(this.Navigation);
            BackgroundColor = Helpers.Color.APP_TINT_COLOR.ToFormsColor();

            var lg = new StackLayout();
            lg.Children.Add(new StackLayout()
            {
                HeightRequest=40,
                Children =
                {
                    new Label() {
                        Text = "S-City",FontSize=35,TextColor=Color.White,VerticalOptions=LayoutOptions.Center,XAlign = TextAlignment.Center,YAlign=TextAlignment.Center
                    }
                }
            });

            // Row of two logos pushed to the bottom; it is placed inside logoLayout further down.
            var logos = new StackLayout(){
                Orientation=StackOrientation.Horizontal,VerticalOptions= LayoutOptions.EndAndExpand,Children={
                    new Image(){
                        Aspect = Aspect.AspectFit,
                        WidthRequest=100,
                        HorizontalOptions=LayoutOptions.CenterAndExpand,
                        Source=ImageSource.FromFile("logo_ia"),
                    },
                    new Image(){
                        Aspect = Aspect.AspectFit,
                        WidthRequest=100,
                        HorizontalOptions=LayoutOptions.CenterAndExpand,
                        Source=ImageSource.FromFile("logo_belrino"),
                    }
                }
            };

            // Central block holding the header, both entries, the sign-in button and the two
            // links, in that order.
            var bd = new StackLayout() {   Padding = new Thickness(20) ,VerticalOptions = LayoutOptions.CenterAndExpand};
            Label la = new Label()
            {
                Text = AppResource.LoginPage_header,
                FontSize = Device.GetNamedSize(NamedSize.Medium,typeof(Label)),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                XAlign = TextAlignment.Center,
                YAlign=TextAlignment.Center
            };
            bd.Children.Add(la);
            bd.Children.Add(new BoxView() { HeightRequest=15});
            var txtusername = new Entry()
            {
                Placeholder = AppResource.LoginPage_txtUserName,
                BackgroundColor = Color.White
            };

            
            // Binding path resolves against the LoginViewModel set as BindingContext above.
            txtusername.SetBinding(Entry.TextProperty, new Binding("Username"));
            bd.Children.Add(txtusername);

            var txtpassword = new Entry()
            {
                Placeholder =  AppResource.LoginPage_txtPass,
                IsPassword = true,
                BackgroundColor = Color.White
            };
            
            txtpassword.SetBinding(Entry.TextProperty, new Binding("Password"));
            // Pressing return in the username field moves focus to the password field instead of
            // signing in.
            txtusername.Completed += (object sender, EventArgs e) =>
            {
                txtpassword.Focus();
            };
            
            // Same check as the button: if either field is null or empty an alert is shown and
            // Login is never called. Login is async void, so this handler does not wait for it to
            // finish.
            txtpassword.Completed += async (object sender, EventArgs e) =>
            {
                if (String.IsNullOrEmpty(txtusername.Text) || String.IsNullOrEmpty(txtpassword.Text))
                    await DisplayAlert(AppResource.Error, AppResource.LoginPage_empty, AppResource.OK);
                else
                {
                    Login(txtusername.Text, txtpassword.Text);
                }
            };
            bd.Children.Add(txtpassword);

            var btn = new Button()
            {
                Text = AppResource.LoginPage_btnSignIn,
                TextColor = Color.White                
            };
          
            // Sign-in button runs the same validation and Login call as pressing return in the
            // password field.
            btn.Clicked += async (object sender, EventArgs e) =>
                {
                    if (String.IsNullOrEmpty(txtusername.Text) || String.IsNullOrEmpty(txtpassword.Text))
                        await DisplayAlert(AppResource.Error, AppResource.LoginPage_empty, AppResource.OK);
                    else
                    {
                        Login(txtusername.Text, txtpassword.Text);
                    }
                };
            bd.Children.Add(btn);
           
            ExtendedLabel labelForgot = new ExtendedLabel()
            {
                Text = AppResource.LoginPage_lblForgot,
                TextColor = Color.White,
                IsUnderline = true,
                IsDropShadow = true,
                HorizontalOptions = LayoutOptions.Center
            };
            // A tap on the underlined label opens the forgot-password page.
            TapGestureRecognizer tapGestureForgot = new TapGestureRecognizer();
            tapGestureForgot.Tapped += TapForgot_Tapped;
            labelForgot.GestureRecognizers.Add(tapGestureForgot);
            bd.Children.Add(labelForgot);

            ExtendedLabel labelCreate = new ExtendedLabel()
            {
                Text = AppResource.LoginPage_btnSignUp,
                TextColor = Color.White,
                IsUnderline = true,
                HorizontalOptions = LayoutOptions.Center
            };
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TapCreate_Tapped;
            labelCreate.GestureRecognizers.Add(tapGesture);
            bd.Children.Add(labelCreate);

            lg.Children.Add(bd);

            // Fixed 110-unit strip that overlays the spinner and the logos.
            var logoLayout = new AbsoluteLayout() { HeightRequest = 110 };
            logos.Padding = new Thickness(10);

            ai = new ActivityIndicator { VerticalOptions = LayoutOptions.CenterAndExpand };
            ai.IsRunning = true;
            ai.IsEnabled = true;
            ai.BindingContext = this;
            // IsBusy on the page toggles visibility; the spinner always runs but shows only while
            // busy.
            ai.SetBinding(IsVisibleProperty, "IsBusy");

            lg.Children.Add(logoLayout);

            // Proportional position (0.5, 0) centers the spinner horizontally at the top of the
            // strip.
            logoLayout.Children.Add(ai, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            // Position (0.5, 1) centers the logos horizontally at the bottom of the strip, below
            // the spinner.
            logoLayout.Children.Add(logos, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

            // Wrapped in a ScrollView so the form stays reachable when the keyboard or a small
            // screen leaves too little height.
            Content = new ScrollView() { Content = lg };

            var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
            var token = prefs.GetString("token_aaa", "");
            var username = prefs.GetString("username_aaa", "");
            // Auto sign-in runs only when both a token and a username were saved; an empty value
            // for either leaves the form for manual entry.
            if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(username))
            {
                Login(username, null, token);
            }
            

        }
        /// <summary>Logs in with the password, or, given the stored token, goes on with that session.</summary>
        public async void Login(string username, string password, string storedToken = null)
        {
            try
            {
                AccountService _service = new AccountService();
                this.IsBusy = true;
                // With a stored token no network call is made: a successful result is built
                // locally, so the invalid_active branch below can never see a null password from
                // the auto sign-in path.
                objResult objR = storedToken != null ? new objResult { isSuccess = true, token = storedToken } : await _service.Login(username, password);

                if (objR.isSuccess)
                {
                    // Token is kept in application properties under a shared key and saved to disk
                    // before continuing.
                    Application.Current.Properties[Constants.BELRINO_Token] = objR.token;
                    await Application.Current.SavePropertiesAsync();
                    // The same token and username are written to preferences, which the
                    // constructor reads to sign in automatically next time.
                    var editor = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).Edit();
                    editor.PutString("token_aaa", objR.token);
                    editor.PutString("username_aaa", username);
                    // The password is not kept; a stored one from before is cleared.
                    editor.PutString("password_aaa", "");
                    editor.Apply();
                    // If user info cannot be loaded the page stays open with no message; IsBusy is
                    // still cleared below.
                    if (await _root.GetUserInfo())
                    {
                        //store device token
                        if (!String.IsNullOrEmpty(Constants.Device_Token))
                        {
                            IDeviceService deviceSvc = DependencyService.Get<IDeviceService>();
                            DeviceService svc = new DeviceService();
                            var device = new ud_BELRINODevice();
                            device.UserId = Constants.UserId;
                            device.Token = Constants.Device_Token;
                            device.OS = (int)MobileOS.Android;
                            device.DeviceCode = deviceSvc.GetIdentifier();
                            svc.Post(device);
                        }
                        // Root data is loaded before the modal closes, so the root has its data
                        // request under way when shown again.
                        _root.LoadData();
                        await this.Navigation.PopModalAsync();
                    }
                    

                }
                else 
                {
                    // Without an error code only the server message is shown.
                    if (objR.errorCode == null)
                    {
                        await DisplayAlert(AppResource.Error, objR.message, AppResource.OK);
                    }
                    else
                    {
                        if (objR.errorCode.Equals("invalid_active"))
                        {
                            // An account that is not yet active goes to the activation page, which
                            // gets the credentials so it can sign in afterwards.
                            ActiveCodePage page = new ActiveCodePage(this, username, password);
                            await this.Navigation.PushAsync(page);
                        }
                        else
                            await DisplayAlert(AppResource.Error, objR.message, AppResource.OK);
                    }
                }

                // Busy flag is cleared on every non-throwing path, including the quiet one where
                // user info failed.
                this.IsBusy = false;
                objR = null;
            }
            catch (Exception ex)
            {
                // Any exception from the service, storage or navigation is reported with a tag
                // naming this page and method, then shown to the user.
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("LoginPage", "Login");
                Insights.Report(ex, parameters, Insights.Severity.Warning);
                this.IsBusy = false;
                await DisplayAlert(AppResource.Error, ex.Message, AppResource.OK);
            }
        }
        /// <summary>
        /// Opens sign-up and passes this page so sign-up can come back to it.
        /// </summary>
        void TapCreate_Tapped(object sender, EventArgs e)
        {
            SignUpPage page = new SignUpPage(this);
            this.Navigation.PushAsync(page);
        }
        void TapForgot_Tapped(object sender, EventArgs e)
        {
            ForgotPassPage page = new ForgotPassPage();
            this.Navigation.PushAsync(page);
        }

        /// <summary>
        /// Returns the base result, so the back button acts as on any other page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
