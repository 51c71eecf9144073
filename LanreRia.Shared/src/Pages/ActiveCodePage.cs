/*
 * Shows a page where a user types an activation code and sends it with their user name to the
 * account service. On success, it returns to the previous page and signs in through the given
 * login page with the user name and password it was given. A tappable label asks the service to
 * send a new code for the same user name. That user name is kept in a field because the tap
 * handler is a separate method. Both calls show the service's returned message in an alert.
 */
using System;


using Xamarin.Forms;
using LanreRia.Services;
using LanreRia.Shared;
using LanreRia.Shared.Helpers;
using LanreRia.Models;
using System.Security.Cryptography;
using LanreRia.Services.Resources;
using Color = Xamarin.Forms.Color;

namespace LanreRia.Shared.Pages
{
    public class ActiveCodePage : ContentPage
    {
        /// <summary>
        /// Lets TapResend_Tapped, which runs outside the constructor, send the same user name; the
        /// submit handler reads the constructor parameter directly instead.
        /// </summary>
        private string _userName;
        /// <summary>
        /// loginPage, userName and password are captured by the submit handler and used only after
        /// a successful activation.
        /// </summary>
        public ActiveCodePage(LoginPage loginPage,string userName,string password)
        {
            _userName = userName;
            BackgroundColor = Helpers.Color.APP_TINT_COLOR.ToFormsColor();

            var slMain = new StackLayout
            {
                Padding = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand

            };
            var lblTitle = new Label
            {
                Text = AppResource.ActiveCodePage_header,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
            };

            var lblComment = new Label
            {
                Text = AppResource.ActiveCodePage_lblComment,
                TextColor = Color.White,
                HeightRequest =55
            };
            var activecode = new Entry
            {
                Placeholder = AppResource.ActiveCodePage_txtActive,
                BackgroundColor = Color.White
            };
            var btnSend= new Button
            {
                Text =AppResource.ActiveCodePage_btnSend,
                TextColor = Color.White
            };



            // A null or empty entry stops here with an alert, so the service is never called
            // without a code.
            btnSend.Clicked += async (sender, e) =>
            {

                //If active code is empty show message user try again			
                if (string.IsNullOrEmpty(activecode.Text))
                {
                    await DisplayAlert(AppResource.Error, AppResource.ActiveCodePage_emptyActiveCode, AppResource.OK);

                }
                else
                {
                    AccountService _accountService = new AccountService();
                    UserActiveViewModel userActive = new UserActiveViewModel();
                    userActive.UserName = userName;
                    userActive.ActiveCode = activecode.Text;
                    // The result's isSuccess picks the branch, and its message is shown in both
                    // cases.
                    var result = await _accountService.SendActiveCode(userActive);
                    if (result.isSuccess)
                    {
                        await DisplayAlert(AppResource.Successful, result.message, AppResource.OK);
                        // This page is removed from the navigation stack before loginPage.Login is
                        // called with the captured user name and password.
                        await Navigation.PopAsync();
                        loginPage.Login(userName,password);
                    }
                    else
                    {
                        // On failure the page stays open, so the user can correct the code or
                        // request a new one.
                        await DisplayAlert(AppResource.Error, result.message, AppResource.OK);
                    }

                }


            };


            Label lblResendLink = new Label
            {
                Text = AppResource.ActiveCodePage_lblGetCodeAgain,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };

            // A tap recognizer makes the plain label act as a link.
            var tapResendLink = new TapGestureRecognizer();
            tapResendLink.Tapped += TapResend_Tapped;
            lblResendLink.GestureRecognizers.Add(tapResendLink);


            //Add elements to StackLayout
            slMain.Children.Add(lblTitle);
            slMain.Children.Add(lblComment);
            slMain.Children.Add(activecode);
            slMain.Children.Add(btnSend);
            slMain.Children.Add(lblResendLink);

            Content = slMain;

        }

        /// <summary>
        /// Sends only the user name with no code, which asks the service to issue the code again;
        /// async void is the form an event handler needs here.
        /// </summary>
        private async void TapResend_Tapped(object sender, EventArgs e)
        {
            AccountService _accountService = new AccountService();
            UserActiveViewModel userActive = new UserActiveViewModel();
            userActive.UserName = _userName;
            var result = await _accountService.SendRequestActiveCode(userActive);
            if (result.isSuccess)
            {
                await DisplayAlert(AppResource.Successful, result.message, AppResource.OK);
            }
            else
            {
                // Failure uses the resend-specific title rather than the generic Error title used
                // by the submit button.
                await DisplayAlert(AppResource.ActiveCodePage_sendFail, result.message, AppResource.OK);
            }
        }


      
    }
}
