/*
 * Collects email, password, password confirmation and full name, and checks them in that order.
 * The first failed check shows an error alert and ends the handler. If all checks pass, the
 * account is created through AccountService. A null or empty result from SignUp means success: the
 * page shows a confirmation, passes the same email and password to the LoginPage it was given, and
 * pops itself. Any other result is shown as the error text.
 */
using System;

using Xamarin.Forms;
using LanreRia.Services.Resources;
using LanreRia.Shared.CustomViews;
using Plugin.Share;
using LanreRia.Shared.Helpers;

namespace LanreRia.Shared.Pages
{
	public class SignUpPage : ContentPage
	{
		LoginPage _LoginPage;
		ActivityIndicator ai;

		public SignUpPage (LoginPage loginPage)
		{
			BackgroundColor = Color.White;
			Title = AppResource.SignUpPage_title;
			_LoginPage = loginPage;			

			var stackLayout = new StackLayout { Padding = 20, VerticalOptions = LayoutOptions.CenterAndExpand };

			var email = new Entry{ Placeholder = AppResource.SignUpPage_txtUserName, BackgroundColor = Color.White };
			stackLayout.Children.Add (email);

			var pass = new Entry{ Placeholder = AppResource.SignUpPage_txtPass, BackgroundColor = Color.White, IsPassword = true };
			stackLayout.Children.Add (pass);

			var confirmPass = new Entry{ Placeholder = AppResource.SignUpPage_txtConPass, BackgroundColor = Color.White, IsPassword = true };
			stackLayout.Children.Add (confirmPass);

			var fullName = new Entry{ Placeholder = AppResource.SignUpPage_txtFullName, BackgroundColor = Color.White };
			stackLayout.Children.Add (fullName);		

			var termLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
			var termTitle = new ExtendedLabel { Text = AppResource.SignUp_TermsTitle, FontSize=12, HorizontalOptions=LayoutOptions.Start};
			var term = new ExtendedLabel { Text = AppResource.SignUp_Terms, FontSize=12, TextColor=Color.Blue, HorizontalOptions=LayoutOptions.Start};
			// A single tap on the terms text opens Urls.TermUrl in the browser through
			// Plugin.Share.
			var tapGesture = new TapGestureRecognizer{ TappedCallback = (v, o) => {
				CrossShare.Current.OpenBrowser(Urls.TermUrl);
				}, NumberOfTapsRequired = 1 };
			term.GestureRecognizers.Add(tapGesture);
			termLayout.Children.Add (termTitle);
			termLayout.Children.Add (term);
			stackLayout.Children.Add (termLayout);

			var btnSignup = new Button{ Text = AppResource.SignUpPage_btnSignUp, TextColor = Color.Black };
			btnSignup.Clicked += async (object sender, EventArgs e) => {

				if(string.IsNullOrEmpty(email.Text))
				{
					await DisplayAlert(AppResource.Error, AppResource.SignUpPage_emptyUserName, AppResource.OK);
					return;
				}

				if(string.IsNullOrEmpty(pass.Text))
				{
					await DisplayAlert(AppResource.Error, AppResource.SignUpPage_emptyPass, AppResource.OK);
					return;
				}

				// This is a plain string comparison. A confirmation that differs in case or
				// whitespace fails here, and so does an empty confirmation when the password is
				// not empty.
				if(pass.Text != confirmPass.Text)
				{
					await DisplayAlert(AppResource.Error, AppResource.SignUpPage_matchPass, AppResource.OK);
					return;
				}

				if(string.IsNullOrEmpty(fullName.Text))
				{
					await DisplayAlert(AppResource.Error, AppResource.SignUpPage_emptyFullName, AppResource.OK);
					return;
				}

				var accountService = new LanreRia.Services.AccountService ();

				// IsBusy drives the spinner's visibility through its binding, and it is set around
				// the SignUp call only.
				IsBusy = true;
				var result = await accountService.SignUp (fullName.Text, email.Text, pass.Text, confirmPass.Text);
				IsBusy = false;

				if (string.IsNullOrEmpty (result)) {
					await DisplayAlert (AppResource.Successful, AppResource.SignUpPage_successful, AppResource.OK);
				
					_LoginPage.Login (email.Text, pass.Text);
					await Navigation.PopAsync ();

				} else {
					await DisplayAlert (AppResource.Error, result, AppResource.OK);
				}

				return;
			};

			stackLayout.Children.Add (btnSignup);
			var absoluteLayout = new AbsoluteLayout();
			absoluteLayout.HeightRequest = 80;

			ai = new ActivityIndicator();
			ai.VerticalOptions = LayoutOptions.CenterAndExpand;
			ai.IsRunning = true;
			ai.IsEnabled = true;
			ai.BindingContext = this;
			ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
			stackLayout.Children.Add(absoluteLayout);

			// The position 0.5, 0 is proportional: the spinner is centered horizontally at the top
			// of the 80-high layout, and its size is automatic.
			absoluteLayout.Children.Add(	
				ai,
				new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize),
				AbsoluteLayoutFlags.PositionProportional);

			Content = stackLayout;
		}


	}
}
