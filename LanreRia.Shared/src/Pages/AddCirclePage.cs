/*
 * Page that creates a new named circle. The user types a name, or taps a suggested name, and
 * pressing return sends it to the circle service. On success, the parent CirclePage rebinds its
 * circles before this page pops, so the new circle is there when the parent reappears. On failure,
 * the entry keeps its text and gets focus again.
 */
using LanreRia.Services;
using LanreRia.Services.Resources;
using LanreRia.Shared.Helpers;
using System;
using Xamarin.Forms;

namespace LanreRia.Shared.Pages
{
	public class AddCirclePage : ContentPage
	{
		Entry searchBar;
		CirclePage _root;
		ActivityIndicator ai;
		CircleRepository suggCircle = new CircleRepository();
		StackLayout stackListButton = new StackLayout();
		public AddCirclePage(CirclePage root)
		{
			_root = root;
			BindingContext = null;
			this.SetValue(Page.TitleProperty, AppResource.AddCirclePage_title);
			this.SetBinding(Page.IconProperty, "Icon");
			StackLayout mainLayout = new StackLayout();
			searchBar = new Entry()
			{
				Placeholder = AppResource.AddCirclePage_txtCircleName,
				BackgroundColor = Xamarin.Forms.Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			// Runs when the user presses return. Blank or whitespace-only text does nothing, so no
			// unnamed circle is sent.
			searchBar.Completed += async (sender, e) =>
			{
				
				if (!String.IsNullOrWhiteSpace(searchBar.Text))
				{
					Services.CircleService CP = new Services.CircleService();
					Models.ud_BELRINOCircle khuVuc = new Models.ud_BELRINOCircle();
					khuVuc.Name = searchBar.Text;
					// IsBusy drives the spinner through the binding set up below. Both branches
					// clear it before their alert is shown.
					IsBusy = true;
					var result = await CP.AddNewCircle(khuVuc);
					if (result)
					{
						root.BindingCircles();
						IsBusy = false;
						await DisplayAlert(AppResource.Successful, AppResource.AddCirclePage_alertSuccess, AppResource.OK);
						await Navigation.PopAsync();
					}
					else {
						IsBusy = false;
						await DisplayAlert(AppResource.Error, AppResource.AddCirclePage_alertError, AppResource.OK);
						searchBar.Focus();
					}
				}
				
			};
			StackLayout StackSearch = new StackLayout()
			{
				Padding = new Thickness(10, 5, 5, 5),
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = Color.APP_TINT_COLOR.ToFormsColor(),
				Children = {
					searchBar
				}
			};
			stackListButton = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 10,
				
			};
			ScrollView stackListCategory = new ScrollView()
			{
				Orientation = ScrollOrientation.Horizontal,
				WidthRequest = 80,
				HeightRequest = 55,
				Padding = new Thickness(5, 5, 5, 10),
				VerticalOptions = LayoutOptions.EndAndExpand,
				Content = new StackLayout()
				{
					Children = {
							stackListButton
						}
				}
			};
			// This loop must run after stackListButton is replaced above, because the scroll view
			// holds that new instance. Each suggested circle becomes one button, and all of them
			// share the same click handler.
			foreach (Models.ud_BELRINOCircle item in suggCircle)
			{
				Button btn = new Button();
				btn.Text = item.Name;
				stackListButton.Children.Add(btn);
				btn.Clicked += BtnType_Clicked;
			}
			mainLayout.Children.Add(StackSearch);
			ai = new ActivityIndicator();
			ai.IsRunning = true;
			ai.IsEnabled = true;
			// Binding to the page itself lets IsBusy toggle the spinner even though the page's own
			// BindingContext is null.
			ai.BindingContext = this;
			ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
			mainLayout.Children.Add(ai);
			mainLayout.Children.Add(stackListCategory);
			this.Content = mainLayout;
		}
		void BtnType_Clicked(object sender, EventArgs e)
		{
			// This only fills in the entry. The circle is created when the user then presses
			// return.
			var x = (Button)sender;
			searchBar.Text = x.Text;
			searchBar.Focus();
		}
		async void TapBack_Tapped(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			searchBar.Focus();
		}
	}
}
