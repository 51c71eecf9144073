/*
 * Shows the signed-in user's circles in a list and lets the user pick one. The constructor builds
 * the list, a busy spinner and an add button, and wires selection in one of two modes chosen by
 * isRootPage. In root mode, picking a circle makes it current on the RootPage and returns;
 * otherwise it opens that circle's option page. OnAppearing calls BindingCircles, so the list is
 * fetched again every time the page comes back into view.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using LanreRia.Shared.Helpers;
using LanreRia.Services.Resources;
using LanreRia.Services;

namespace LanreRia.Shared.Pages
{
    public class CirclePage : ContentPage
    {
        ListView listPeoples;
        List<objCircle> DataCircle;
        ActivityIndicator ai;
        RootPage rootPage;

		public CirclePage(Page page, bool isRootPage = true)
        {
            // rootPage stays null unless the caller passes a RootPage.
            if (page is RootPage)
            {
                rootPage = (RootPage)page;
            }
            
            SetValue(TitleProperty, AppResource.CirclePage_title);
            this.SetBinding(IconProperty, "Icon");

            var mainLayout = new StackLayout();

            listPeoples = new ListView { RowHeight = 70 };

		    DataTemplate dtCircle = new DataTemplate(typeof(CustomViews.CircleCell));
            dtCircle.SetBinding(CustomViews.CircleCell.CircleIdProperty, "CircleId");
            dtCircle.SetBinding(CustomViews.CircleCell.NameProperty, "Name");
            dtCircle.SetBinding(CustomViews.CircleCell.CreatedByProperty, "CreatedBy");
            listPeoples.ItemTemplate = dtCircle;

		    if (isRootPage)
            {
                // Root mode writes the pick into rootPage, reloads it, and relabels its circle
                // button with the name plus a down arrow.
                listPeoples.ItemSelected += async (sender, e) =>
                {
                    if (e.SelectedItem != null)
                    {
                        var objCircle = (objCircle)e.SelectedItem;
                        rootPage.currentCircleId = objCircle.CircleId;
                        rootPage.LoadData();
                        rootPage.tbCircle.Text = objCircle.Name + " ▼";

                        // Clearing the selection lets the same circle be picked again next time.
                        // It also raises ItemSelected with null, which the check above ignores.
                        listPeoples.SelectedItem = null;
                        await Navigation.PopAsync();
                    }
                };
            }
            else
            {
                listPeoples.ItemSelected += async (sender, e) =>
                {
                    if (e.SelectedItem != null)
                    {
                        // This page is handed to the option page along with the chosen circle.
                        CircleOptionPage page1 = new CircleOptionPage((objCircle)e.SelectedItem, this) { Icon = "list.png" };

                        await Navigation.PushAsync(page1);
                    }
                };
            }


            mainLayout.Children.Add(listPeoples);

            // IsRunning stays true, so the IsBusy binding below alone decides whether the spinner
            // shows.
            ai = new ActivityIndicator
            {
                IsRunning = true,
                IsEnabled = true,
                BindingContext = this

            };

            ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");

            mainLayout.Children.Add(ai);


		    var AddCircBut = new CustomViews.ImageButton { HeightRequest = 60, Text = AppResource.RootPage_alertCreateCircle , FontSize = 17, VerticalOptions = LayoutOptions.CenterAndExpand };

            AddCircBut.Clicked += BtnAdd_Clicked;

		    var stackAddCircle = new StackLayout { Padding = new Thickness(5, 5, 5, 5), HorizontalOptions = LayoutOptions.CenterAndExpand };
            stackAddCircle.Children.Add(AddCircBut);
            // The add button only appears in root mode.
            stackAddCircle.IsVisible = isRootPage;

            mainLayout.Children.Add(stackAddCircle);

            Content = mainLayout;
        }

        async void BtnAdd_Clicked(object sender, EventArgs e)
        {
            AddCirclePage page1 = new AddCirclePage(this) { Icon = "list.png" };

            await Navigation.PushAsync(page1);
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingCircles();
        }

        public async void BindingCircles()
        {
            // IsBusy drives the spinner's visibility for the duration of the fetch.
            IsBusy = true;

            try
            {
                var circleService = new CircleService();
                DataCircle = await circleService.GetCircleByUser(Constants.UserId);
                listPeoples.ItemsSource = DataCircle;
            }
            catch
            { 
                // Any failure empties the list instead of keeping stale rows. IsBusy is still
                // cleared below.
                listPeoples.ItemsSource = null; 
            }
          

            IsBusy = false;
        }


        public void ReloadRootCircle(Guid deleteCircle)
        {
            // When the given circle is the current one, the root page falls back to Guid.Empty and
            // reloads.
            if (rootPage.currentCircleId == deleteCircle)
            {
                rootPage.currentCircleId = Guid.Empty;
                rootPage.LoadData();
            }
        }
	}
}
