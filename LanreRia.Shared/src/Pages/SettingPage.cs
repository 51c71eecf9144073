/*
 * Shows a settings list of tappable text rows separated by one-unit gray lines. Tapping a row
 * pushes that option's page onto the navigation stack, except the language row, which asks for
 * English or Vietnamese in an action sheet. Choosing a language sets the resource culture, stores
 * the culture name in the application properties and rewrites each label from the resources. The
 * labels need rewriting because their texts are read once at construction and do not follow a
 * culture change. An activity indicator at the bottom shows whenever the page's IsBusy is true.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using LanreRia.Services.Resources;
using LanreRia.Shared.Helpers;
using LanreRia.Shared.Pages;
using LanreRia.Shared.CustomViews;

namespace LanreRia.Shared.Pages
{
	public class SettingPage : ContentPage
	{
		Label lang, circleOptions, emergencyOption, safetyScoreOption;
		ActivityIndicator ai;
		private RootPage Root;

		public SettingPage(RootPage _root)
		{
			this.Root = _root;
			Title = AppResource.SettingPage_title;

			BackgroundColor = Color.White;
			var stack = new StackLayout { Padding = new Thickness(0, 10, 0, 0) };

			safetyScoreOption = new Label { Text = AppResource.SettingPage_safetyScoreOption, TextColor = Color.Black, 
				TranslationX = 15, 
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				HeightRequest = 35};

			try
			{
				var tapGestureRecognizer = new TapGestureRecognizer ();
				tapGestureRecognizer.Tapped += TapSafetyScore_Tapped;
				safetyScoreOption.GestureRecognizers.Add(tapGestureRecognizer);
				stack.Children.Add(safetyScoreOption);
			}
			catch(Exception) {
				throw;
			}

			stack.Children.Add(new BoxView{Color = Color.Gray, HeightRequest = 1});

			circleOptions = new Label { Text = AppResource.SettingPage_circleOption, TextColor = Color.Black, 
				TranslationX = 15, 
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				HeightRequest = 35};

			try
			{
				var tapGestureRecognizer = new TapGestureRecognizer ();
				tapGestureRecognizer.Tapped += TapCircle_Tapped;
				circleOptions.GestureRecognizers.Add(tapGestureRecognizer);
				stack.Children.Add(circleOptions);
			}
			catch(Exception) {
				throw;
			}

			emergencyOption = new Label { TextColor = Color.Black, 
				TranslationX = 15, 
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				HeightRequest = 35};
			emergencyOption.Text = AppResource.SettingPage_emergencyOption;

			try
			{
				var tapGestureRecognizer = new TapGestureRecognizer ();
				tapGestureRecognizer.Tapped += TapEmergency_Tapped;
				emergencyOption.GestureRecognizers.Add(tapGestureRecognizer);
				stack.Children.Add(emergencyOption);

			}
			catch(Exception) {
				throw;
			}

			stack.Children.Add(new BoxView{Color = Color.Gray, HeightRequest = 1});

			lang = new Label { TextColor = Color.Black, 
				TranslationX = 15, 
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				HeightRequest = 35 };
			lang.Text = AppResource.SettingPage_language;

			try
			{
				var tapGestureRecognizer = new TapGestureRecognizer ();
				tapGestureRecognizer.Tapped += TapLang_Tapped;
				lang.GestureRecognizers.Add(tapGestureRecognizer);
				stack.Children.Add(lang);
			}
			catch(Exception) {
				throw;
			}

			stack.Children.Add(new BoxView{Color = Color.Gray, HeightRequest = 1});

			// IsRunning stays true, so only the IsVisible binding decides whether the spinner
			// shows. BindingContext is the page itself so that this binding reads the page's own
			// IsBusy.
			ai = new ActivityIndicator();
			ai.IsRunning = true;
			ai.IsEnabled = true;
			ai.BindingContext = this;
			ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
			stack.Children.Add(ai);

			Content = stack;
		}
			
		async void TapSafetyScore_Tapped(object sender, EventArgs e)
		{
			var safetyScoreOptionPage = new SafetyScoreOptionPage ();
			await Navigation.PushAsync (safetyScoreOptionPage);
		}

		async void TapEmergency_Tapped(object sender, EventArgs e)
		{
			var emergencyPage = new EmergencyOptionPage ();
			await Navigation.PushAsync (emergencyPage);
		}
			
		async void TapLang_Tapped(object sender, EventArgs e)
		{
			try{
				// The cancel and destruction buttons are null, so only the two language choices
				// appear. The returned text is compared with the same resource strings that were
				// displayed, before the culture changes.
				var action = await DisplayActionSheet (LanreRia.Services.Resources.AppResource.SettingPage_chooseLanguage, 
					null, null, 
					LanreRia.Services.Resources.AppResource.SettingPage_english,
					LanreRia.Services.Resources.AppResource.SettingPage_vietnamese);
				if (action == LanreRia.Services.Resources.AppResource.SettingPage_english) {
					// Later resource lookups return English text once the culture is set, and the
					// culture name is kept under the language key in the application properties.
					AppResource.Culture = new CultureInfo("en-US");	
					Xamarin.Forms.Application.Current.Properties [Constants.language] = "en-US";					
					// Labels already on screen keep the old language until RefreshLayout reassigns
					// them.
					RefreshLayout ();
				}
				else if (action == LanreRia.Services.Resources.AppResource.SettingPage_vietnamese) {			
					AppResource.Culture = new CultureInfo("vi-VN");					
					Xamarin.Forms.Application.Current.Properties [Constants.language] = "vi-VN";
					RefreshLayout();
				}
			}
			catch(Exception) {
				throw;
			}
		}

		async void TapCircle_Tapped(object sender, EventArgs e)
		{
			// The root page is handed on, so that choosing a circle makes it current there.
			var circlePage = new CirclePage (Root, true) { Icon = "list.png" };		
			await Navigation.PushAsync (circlePage);
		}

		/// <summary>
		/// Reads each visible text again from AppResource under the current culture. It then lays
		/// out the children again, because the new strings can differ in length.
		/// </summary>
		protected void RefreshLayout()
		{
			Title = AppResource.SettingPage_title;
			circleOptions.Text = AppResource.SettingPage_circleOption;
			lang.Text = AppResource.SettingPage_language;
			emergencyOption.Text = AppResource.SettingPage_emergencyOption;
			safetyScoreOption.Text = AppResource.SettingPage_safetyScoreOption;
			UpdateChildrenLayout ();
		}
	}
}
