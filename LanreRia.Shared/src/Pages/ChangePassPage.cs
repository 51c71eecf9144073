/*
 * Shows three password fields and a button that checks them in order. The first failed check is
 * reported in an error alert; if all pass, the fields go to AccountService.ChangePassword. The
 * session token is read from the application properties at click time, and the message the service
 * returns is shown as either a success or an error.
 */
using System;

using ImageCircle.Forms.Plugin.Abstractions;
using LanreRia.Models;
using LanreRia.Services;
using LanreRia.Services.Resources;
using LanreRia.Shared.Helpers;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;

namespace LanreRia.Shared.Pages
{
	public class ChangePassPage : ContentPage
	{
		public ChangePassPage ()
		{
			this.Title = AppResource.ChangePassPage_title;

			this.BackgroundColor = Color.White;

			//StackLayout
			var stackLayout = new StackLayout ();

			stackLayout.VerticalOptions = LayoutOptions.StartAndExpand;

			stackLayout.Children.Add (new BoxView{ HeightRequest = 40 });

			Entry oldPass = new Entry { IsPassword=true, Placeholder = AppResource.ChangePassPage_txtCurrentPass };
			Entry newPass = new Entry { IsPassword = true, Placeholder = AppResource.ChangePassPage_txtNewPass };
			Entry conNewPass = new Entry { IsPassword = true, Placeholder = AppResource.ChangePassPage_txtConNewPass };

			stackLayout.Children.Add (oldPass);
			stackLayout.Children.Add (newPass);
			stackLayout.Children.Add (conNewPass);

			Button btnChange = new Button{ Text = AppResource.ChangePassPage_btnChangePass, TextColor = Color.Black, BorderColor=Color.Black };

			stackLayout.Children.Add (btnChange);

			btnChange.Clicked+= async(object sender, EventArgs e)=>{

				// The checks run in this order, so only the first problem is reported; text made
				// only of whitespace passes the empty checks.
				if(string.IsNullOrEmpty(oldPass.Text)){
					await DisplayAlert(AppResource.Error, AppResource.ChangePassPage_emptyCurrentPass, AppResource.OK);
				}
				else if(string.IsNullOrEmpty(newPass.Text)){
					await DisplayAlert(AppResource.Error, AppResource.ChangePassPage_emptyNewPass, AppResource.OK);
				}
				else if(string.IsNullOrEmpty(conNewPass.Text)){
					await DisplayAlert(AppResource.Error, AppResource.ChangePassPage_emptyConfirmNewPass, AppResource.OK);
				}
				else if (newPass.Text != conNewPass.Text) {
					await DisplayAlert(AppResource.Error, AppResource.ChangePassPage_notMatchPass, AppResource.OK);
				} else {

					//call api change password
					AccountService acc = new AccountService ();

					// If no token is stored, the call still goes ahead with an empty string.
					string _token = "";
					if (Application.Current.Properties.ContainsKey(Constants.BELRINO_Token))
					{
						_token = Application.Current.Properties[Constants.BELRINO_Token] as string;
					}


					var result = await acc.ChangePassword (oldPass.Text, newPass.Text, conNewPass.Text,_token);

					// The alert shows whatever message the service returns, and the fields stay
					// filled in either case.
					if (result.isSuccess) {
						await DisplayAlert(AppResource.Successful, result.message, AppResource.OK);
					} else {
						await DisplayAlert(AppResource.Error, result.message, AppResource.OK);
					}

				}
			};


			stackLayout.Padding = new Thickness (10, 5, 15, 0);
			this.Content = stackLayout;
		}


	}
}
