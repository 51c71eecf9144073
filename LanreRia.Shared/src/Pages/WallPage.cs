/*
 * Shows a circle's wall as a vertical stack of post views inside a pull-to-refresh scroll view,
 * with a round alert button pinned to the bottom-right corner. Setting CircleId clears the page
 * and fetches the first page of posts. Scrolling to the bottom appends the page that follows the
 * last post shown, and pulling down inserts the page next to the first post at the top. Items,
 * Models and the children of stackContent are filled together in the same order. MenuOpen, given a
 * post view, offers to report it, hide it or open its place through the master page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LanreRia.Services.Models;
using LanreRia.Shared.Helpers;
using Xamarin.Forms;
using Refractored.XamForms.PullToRefresh;
using ImageCircle.Forms.Plugin.Abstractions;

namespace LanreRia.Shared.Pages
{
    public class WallPage : ContentPage
    {
        #region Contructor

        private String _CircleId;
        public String CircleId
        {
            get { return _CircleId; }
            set
            {
                _CircleId = value;

                // Any assignment, even of the same id, drops every shown post and fetches the
                // first page for that id.
                LoadData(value, true, true);
            }

        }

        /// <summary>
        /// Holds the WallId used as the paging anchor for the latest request: the last shown post
        /// when loading more, the first when refreshing.
        /// </summary>
        private Nullable<Guid> _CurrentId;
        public Nullable<Guid> CurrentId
        {
            get { return _CurrentId; }
            set
            {
                _CurrentId = value;
            }

        }

        public DataTemplate Cell { get; private set; }
        ViewModels.WallViewModel ViewModel { get { return BindingContext as ViewModels.WallViewModel; } }

        /// <summary>
        /// Post views and their models, kept at matching positions so HideThis can remove a post
        /// from both by WallId.
        /// </summary>
        List<CustomViews.WallItem> Items = new List<CustomViews.WallItem>();
        List<Models.WallModels> Models = new List<Models.WallModels>();
        /// <summary>Counts the loads that emptied the wall.</summary>
        int resets;
       
        StackLayout stackContent = new StackLayout();
        ScrollView scrollView;

        MasterPage _main;

        PullToRefreshLayout refreshView;

        ActivityIndicator aiDown;

        CustomViews.WallItem wallItem;

        AbsoluteLayout abso;
        CircleImage btnAlert;
        public WallPage(MasterPage main)
        {
            _main = main;

            SetValue(Page.TitleProperty, Services.Resources.AppResource.Menu_wall);
            this.SetBinding(Page.IconProperty, "Icon");

            stackContent.BackgroundColor = Color.FromHex("E4E4E4");

            abso = new AbsoluteLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            aiDown = new ActivityIndicator();
            aiDown.VerticalOptions = LayoutOptions.CenterAndExpand;
            aiDown.IsRunning = true;
            aiDown.IsEnabled = true;
            aiDown.BindingContext = this;
            // The indicator sits below the posts inside the scrolled content, so it shows where
            // the next page will be appended.
            this.scrollView = new ScrollView { Content = new StackLayout { Children ={ stackContent, this.aiDown }} };

            scrollView.Scrolled += ScrollView_Scrolled;

            this.refreshView = new PullToRefreshLayout
            {
                RefreshCommand = RefreshCommand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = scrollView,
                RefreshColor = Color.FromHex("#3498db")
            };

            btnAlert = new CircleImage
            {
                Source = "btn_alert.png",
                Aspect = Aspect.AspectFill,
                BorderColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 60,
                WidthRequest = 60,
                BorderThickness = 5
            };

            var boxButton = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 55, Padding = new Thickness(0, 0, 5, 5) };

            var tapButton = new TapGestureRecognizer
            {
                TappedCallback = (v, o) =>
                {
                    _main.Root.ShowAlertPage();
                },
                NumberOfTapsRequired = 1
            };

            btnAlert.GestureRecognizers.Add(tapButton);

            boxButton.Children.Add(btnAlert);

            // The refresh view fills the whole layout. The button box is placed at proportional x
            // and y of 1, with full width and 14% height, so it hugs the bottom edge; the box's
            // end alignment and right padding put the button at the right.
            abso.Children.Add(this.refreshView, new Rectangle(0, 0, 1, 1),AbsoluteLayoutFlags.All);
            abso.Children.Add(boxButton, new Rectangle(1, 1, 1, .14), AbsoluteLayoutFlags.All);

            this.Content = new StackLayout { Children = {abso}};
        }

        #endregion

        #region Push
        void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Paging pauses while IsBusy is set, as it is during a report or hide request, and while
            // the bottom indicator shows that the next page is still loading.
            if (IsBusy || aiDown.IsVisible)
            {
                return;
            }


            var height = scrollView.Height;
            var ContentSize = scrollView.ContentSize.Height;
            var ScrollY = scrollView.ScrollY;


            // Loads more only when the bottom edge of the viewport meets the end of the content.
            // For example, a height of 600, a content height of 2400 and ScrollY 1800 give 1800 +
            // 600 = 2400. Up to one pixel short still counts, so fractional pixels can't keep
            // it from matching. The ScrollY check keeps content that fits on one screen, where
            // ScrollY stays 0, from triggering.
            if (ScrollY != 0 && ScrollY + scrollView.Height >= ContentSize - 1)
            {
                LoadData(CircleId, true, false);
            }

        }
        #endregion

        #region BindData
        /// <summary>
        /// Builds one post view per model and binds its properties to the model's fields. When
        /// isDown is true, views are appended. Otherwise they are inserted at positions 0, 1, 2 and
        /// so on, so the new batch keeps its own order above the old posts: with [C, D] shown and
        /// [A, B] returned, the result is [A, B, C, D].
        /// </summary>
        async void Binding(List<Models.WallModels> result, bool isDown)
        {
            var index = 0;

            foreach (var item in result)
            {
                wallItem = new CustomViews.WallItem(this);
                wallItem.BindingContext = item;

                wallItem.SetBinding(TextCell.TextProperty, "Title");
                wallItem.SetBinding(TextCell.DetailProperty, "Body");

                wallItem.SetBinding(CustomViews.WallItem.CreatedDateProperty, "CreatedDate");
                wallItem.SetBinding(CustomViews.WallItem.GooglePlaceIdProperty, "GooglePlaceId");
                wallItem.SetBinding(CustomViews.WallItem.ScoreProperty, "Scores");
                wallItem.SetBinding(CustomViews.WallItem.CommentProperty, "Body");
                wallItem.SetBinding(CustomViews.WallItem.PhotosProperty, "Attachments");
                wallItem.SetBinding(CustomViews.WallItem.IdProperty, "WallId");

                wallItem.SetBinding(CustomViews.WallItem.CreatedUserNameProperty, "Name");


                wallItem.Binding();

                if (isDown)
                {
                    Items.Add(wallItem);

                    stackContent.Children.Add(wallItem);

                    this.Models.Add(item);
                }
                else
                {
                    Items.Insert(index, wallItem);
                    stackContent.Children.Insert(index, wallItem);
                    this.Models.Insert(index, item);
                    index += 1;
                }

            }

        }
        #endregion

        #region LoadData
        /// <summary>
        /// isReset empties all three lists first. isDown picks the indicator: the bottom
        /// ActivityIndicator when loading more, the pull-to-refresh spinner otherwise.
        /// </summary>
        public async void LoadData(String CircleId, bool isDown = true, bool isReset = false)
        {
            if (isReset)
            {
                resets++;
                stackContent.Children.Clear();
                Items.Clear();
                this.Models.Clear();
            }

            if (!isDown)
            {
                refreshView.IsRefreshing = true;
            }

            aiDown.IsVisible = isDown;
            var resetsAtStart = resets;

            var models = new List<Models.WallModels>();
            var wallService = new Services.WallService();
            // With nothing held, the first page is requested without an anchor.
            if (this.Models.Count == 0)
            {
                models = await wallService.GetWall(CircleId, true, null, Constants.PageLimit);
            }
            else
            {
                if (isDown)
                {
                    // With 20 posts held, scrolling anchors on the 20th post's WallId, while
                    // pulling down anchors on the 1st.
                    CurrentId = this.Models[this.Models.Count - 1].WallId;
                }
                else
                {
                    CurrentId = this.Models[0].WallId;
                }

                models = await wallService.GetWall(CircleId, isDown, CurrentId, Constants.PageLimit);
            }

            // A reply that arrives after a newer load has emptied the wall, as setting CircleId
            // does, is not shown.
            if (resetsAtStart != resets)
                return;
            Binding(models, isDown);
            // Hide when finish
            aiDown.IsVisible = false;

            if (!isDown)
            {
                refreshView.IsRefreshing = false;
            }
        }
        #endregion

        #region Push To Local
        public async void GoToLocation(String GooglePlaceId)
        {

            // Looks up the place's details by its Google place id and hands the result to the
            // master page.
            var place = await new Services.PlaceService().PlaceDetail(GooglePlaceId);

            _main.LoadPlaceByLatLng(place.result);

        }
        #endregion

        #region PageEvent
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        #endregion

        #region RefreshControl
        public ICommand RefreshCommand
        {
            // The command is created on first read and then cached, so the refresh layout built in
            // the constructor and any later readers share one instance.
            get { return this.loadModelsCommand ?? (this.loadModelsCommand = new Command(ExecuteLoadModelsCommand)); }
        }
        Command loadModelsCommand;
        protected virtual async void ExecuteLoadModelsCommand()
        {
            // A pull-down always loads in the upward direction, anchored on the first post held.
            LoadData(CircleId, false, false);
        }


        /// <summary>
        /// The shown posts and their models are cleared, so the following load fetches the first
        /// page again.
        /// </summary>
        public void refreshControl()
        {
            LoadData(CircleId, true, true);
        }
        #endregion

      
        #region Event
        public async void MenuOpen(CustomViews.WallItem wall)
        {
            var action = "";
            // A post whose creator name equals the signed-in user's name gets no report option.
            if (wall.CreatedUserName == Constants.UserName)
            {
                action = await DisplayActionSheet(null, Services.Resources.AppResource.Cancel, null, Services.Resources.AppResource.Wall_HideThis, Services.Resources.AppResource.Wall_GoTo);
            }
            else
            {
                action = await DisplayActionSheet(null, Services.Resources.AppResource.Cancel, null, Services.Resources.AppResource.Wall_ReportThis, Services.Resources.AppResource.Wall_HideThis, Services.Resources.AppResource.Wall_GoTo);
            }
            // The chosen text is matched against the same resource strings. Cancel, or closing the
            // sheet, matches none of them, so nothing happens.
            if (action == Services.Resources.AppResource.Wall_ReportThis)
            {
                ReportThis(wall);
               
            }
            else if(action == Services.Resources.AppResource.Wall_HideThis)
            {
                HideThis(wall);
            }
            else if (action == Services.Resources.AppResource.Wall_GoTo) {

                GoToLocation(wall.GooglePlaceId);
            }
        }

        async void ReportThis(CustomViews.WallItem wall)
        {
            // IsBusy stays set for the whole request, which also stops scroll paging until it
            // finishes.
            this.IsBusy = true;

            var result = await new Services.WallService().Report(new Models.ud_BELRINOReport { WallId = wall.Id.Value });  

            if (result)
            {
                await DisplayAlert(Services.Resources.AppResource.Successful, Services.Resources.AppResource.Wall_ReportOk, Services.Resources.AppResource.OK);
                
            }
            else
            {
                await DisplayAlert(Services.Resources.AppResource.Error, "", Services.Resources.AppResource.OK);
            }
            this.IsBusy = false;
        }

        async void HideThis(CustomViews.WallItem wall)
        {
            this.IsBusy = true;

            var result = await new Services.WallService().Hide(new Models.ud_BELRINOHide { WallId = wall.Id.Value });

            if (result)
            {
                // On success, the post is removed from all three lists so their positions stay
                // aligned.
                this.Items.RemoveAll(x => x.Id.Value == wall.Id);    

                this.stackContent.Children.Remove(wall);

                this.Models.RemoveAll(x => x.WallId == wall.Id);          
            }
            else
            {
                await DisplayAlert(Services.Resources.AppResource.Error, "", Services.Resources.AppResource.OK);
            }
            this.IsBusy = false;
        }

        #endregion
    }
}
