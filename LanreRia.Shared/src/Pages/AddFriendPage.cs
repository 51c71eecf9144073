/*
 * Page that searches people by keyword and invites the chosen person into the circle whose id it
 * was given. Every text change clears the shown list and starts a new lookup. The results fill a
 * shared list, which is then reassigned as the ListView source. Tapping a row asks for
 * confirmation, then sends the user and circle ids to the circle user service, and pops the page
 * on success.
 */
using LanreRia.Services;
using LanreRia.Services.Resources;
using LanreRia.Shared.CustomViews;
using LanreRia.Shared.Helpers;
using System;
using System.Collections.Generic;
using Xamarin;
using Xamarin.Forms;

namespace LanreRia.Shared.Pages
{
	public class AddFriendPage : BackPage
	{
		Entry searchBar;
		ActivityIndicator ai;
		Guid CircleId;
		public DataTemplate Cell { get; private set; }
		ListView list;
		List<objAutoSuggestPeople> ViewModel;
		public AddFriendPage(Guid circleId)
		{
			CircleId = circleId;
			ViewModel = new List<objAutoSuggestPeople>();
			this.SetValue(Page.TitleProperty, AppResource.AddFriendsPage_title);
			this.SetBinding(Page.IconProperty, "Icon");
			list = new ListView();
			list.RowHeight = 70;
			list.ItemSelected += async (sender, e) =>
			{
			
				// Resetting SelectedItem at the end raises this event again with null, and this
				// check ignores that. The reset also lets the same row be tapped again.
				if (e.SelectedItem != null)
				{
					var item = (objAutoSuggestPeople)e.SelectedItem;
					var result = await DisplayAlert(AppResource.Error, String.Format(AppResource.AddFriendsPage_invate, item.Name), AppResource.Yes, AppResource.No);
					if (result)
					{
						CircleUserService CP = new CircleUserService();
						var khuVuc = new objPeopleInCircle() { UserId = item.UserId, CircleId = CircleId };
						IsBusy = true;
						// result is the Yes/No answer to the prompt, while _result is whether the
						// service added the person.
						var _result = await CP.AddPeopleToCircle(khuVuc);
						IsBusy = false;
						if (_result)
						{
							await DisplayAlert(AppResource.Successful, AppResource.AddFriendsPage_alertSuccess + " " + item.Name + "!", AppResource.OK);

							await Navigation.PopAsync();
						}
						else {

							await DisplayAlert(AppResource.Error, AppResource.AddFriendsPage_alertError, AppResource.OK);
							searchBar.Focus();
						}
					}
					
				}
				list.SelectedItem = null;
			};
			// Each row is a FindFriendCell, with its properties bound to the item's Email, Name
			// and AvatarUrl.
			Cell = new DataTemplate(typeof(FindFriendCell));
			Cell.SetBinding(FindFriendCell.EmailProperty, "Email");
			Cell.SetBinding(FindFriendCell.NameProperty, "Name");
			Cell.SetBinding(FindFriendCell.AvatarUrlProperty, "AvatarUrl");
			list.ItemTemplate = Cell;
			StackLayout mainLayout = new StackLayout();
			searchBar = new Entry()
			{
				Placeholder = AppResource.AddFriendsPage_txtSearch,
				BackgroundColor = Xamarin.Forms.Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			searchBar.TextChanged += SearchBar_TextChanged;
			StackLayout StackSearch = new StackLayout()
			{
				Padding = new Thickness(10, 5, 5, 5),
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = Color.APP_TINT_COLOR.ToFormsColor(),
				Children = {
					searchBar
				}
			};

			mainLayout.Children.Add(StackSearch);
			mainLayout.Children.Add(list);
			ai = new ActivityIndicator();
			ai.IsRunning = true;
			ai.IsEnabled = true;
			ai.BindingContext = this;
			ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
			mainLayout.Children.Add(ai);
			this.Content = mainLayout;
		}

		void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Clearing the source empties the view at once. The same List instance is reassigned
			// later, and a plain List raises no change events, so that reassignment is what makes
			// the new rows appear.
			list.ItemsSource = null;
			ViewModel.Clear();
			LoadSuggestPeople(searchBar.Text);
		}

		public async void LoadSuggestPeople(string keyword)
		{
			try
			{
				// An empty keyword returns out of the whole method. This skips the busy reset and
				// the rebinding, so the cleared list stays empty.
				if (String.IsNullOrEmpty(keyword))
				{
					return;
				}
				IsBusy = true;
				var listPeople = await new CircleUserService().AutoSuggestPeoples(keyword);
				// A lookup for a keyword that has since been changed adds nothing.
				if (keyword == searchBar.Text)
				{
					foreach (var item in listPeople)
					{
						ViewModel.Add(item);
					}
				}
			} catch (Exception ex) {
				// A failed lookup is reported as a warning, and any items added before the failure
				// are still shown.
				Insights.Report(ex, Insights.Severity.Warning);
			}
			IsBusy = false;

			BindingList();
		}
		void BindingList()
		{
			list.ItemsSource = ViewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			searchBar.Focus();
		}
	}
}
