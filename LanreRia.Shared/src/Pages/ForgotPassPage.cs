/*
 * Shows a page where a user enters their user name or email and asks the account service to send a
 * new password. An empty entry shows an error without calling the service. Otherwise the service's
 * message is shown, and on success the page pops itself off the navigation stack.
 */
using System;

using Xamarin.Forms;
using LanreRia.Services;
using LanreRia.Services.Resources;

namespace LanreRia.Shared.Pages
{
	public class ForgotPassPage : ContentPage
	{
		public ForgotPassPage ()
		{
			BackgroundColor = Color.White;
			Title = AppResource.ForgotPassPage_title;
            var slMain = new StackLayout
            {
                Padding = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var lblHeader = new Label
            {
                Text = AppResource.ForgotPassPage_header,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
            };

            var lblContent = new Label
			{
                Text = AppResource.ForgotPassPage_content,
                TextColor = Color.Black
			};
			var email = new Entry
			{
				Placeholder = AppResource.ForgotPassPage_txtUserName,
				BackgroundColor = Color.White
            };

            var btnSend = new Button
            {
                Text = AppResource.ForgotPassPage_btnSend,
                TextColor = Color.Black
            };

            // The empty-field alert reuses the sign-up page's empty user name text.
            btnSend.Clicked += async (sender, e) =>
            {
                //If fields is empty show message user try again			
                if (string.IsNullOrEmpty(email.Text))
                {
                    await DisplayAlert(AppResource.Error, AppResource.SignUpPage_emptyUserName, AppResource.OK);
                }
                else
                {
                    // IsBusy is set before the request and cleared only after the result alert is
                    // dismissed, in both the success and failure branches.
                    IsBusy = true;
                    AccountService _accountService = new AccountService();
                    // The entry text is passed to the service as typed, with no trimming or format
                    // check.
                    var result = await _accountService.SendNewPassword(email.Text);
                    if (result.isSuccess)
                    {
                       await DisplayAlert(AppResource.ForgotPassPage_sendSuccess, result.message, AppResource.OK);
                       // Success returns to the previous page; failure leaves the user here to try
                       // again.
                       await Navigation.PopAsync();
                    }
                    else
                    {
                       await DisplayAlert(AppResource.ForgotPassPage_sendFail, result.message, AppResource.OK);
                    }
                    IsBusy = false;
                }

            };

            slMain.Children.Add(lblHeader);
            slMain.Children.Add(lblContent);
            slMain.Children.Add(email);
            slMain.Children.Add(btnSend);

            Content = slMain;


        }
	}
}
