/*
 * Searches places for the user through three paths. Each keystroke passes the page's latest
 * coordinates and text to the view model and runs its load command, and the results fill the list.
 * Picking a result fetches that place's details, hands them to the root page and pops back.
 * Category buttons run a nearby search around the stored position and give the results to the root
 * page. The position is requested each time the page appears, and the location handler fills both
 * the page fields and the shared constants that the type search falls back on.
 */
using System;
using Xamarin.Forms;
using LanreRia.Shared.ViewModels;
using LanreRia.Models;
using LanreRia.Shared.Helpers;
using LanreRia.Services;
using System.Collections.Generic;
using LanreRia.Services.Resources;
using LanreRia.Shared.CustomViews;
using System.Threading.Tasks;
using LanreRia.Services.Models;
using System.Linq;

namespace LanreRia.Shared.Pages
{
  public class SearchPage : ContentPage
    {
        
        ILocationService loc;
        Entry searchBar;
        Picker pickerType;
        /// <summary>
        /// Both stay zero until Loc_locationObtained runs, and SearchPlaceByType treats a zero in
        /// either one as an unknown position.
        /// </summary>
        double lat, lng;
        RootPage _root;
        ActivityIndicator ai;
        PlaceTypeRepository placeType = new PlaceTypeRepository();
        StackLayout stackListButton = new StackLayout();

        public DataTemplate Cell { get; private set; }

        AutoCompleteViewModel<Contact> ViewModel{
            get{
                return BindingContext as AutoCompleteViewModel<Contact>;
            }
        }

        public SearchPage(AutoCompleteViewModel<Contact> viewModel, RootPage main)
        {
            _root = main;
            BindingContext = viewModel;
            this.SetValue(TitleProperty, AppResource.SearchPage_title);
            this.SetBinding(IconProperty, "Icon");

            var list = new ListView();
            list.ItemsSource = ViewModel.Models;
            Cell = new DataTemplate(typeof(ListTextCell));

            Cell.SetBinding(TextCell.TextProperty, "title");
            Cell.SetBinding(TextCell.DetailProperty, "desc");

            list.ItemTemplate = Cell;

            // Shows the chosen suggestion on the map: it loads the details by place_id, gives them
            // to the root page before popping, and then clears the selection.
            list.ItemSelected += async (sender, e) =>
            {
                
                // Setting SelectedItem to null at the end of this handler raises the event again
                // with a null item, and this return ends that second pass.
                if (e.SelectedItem == null)
                    return;

                // Stores the pick in the view model; its place_id is the key used for the detail
                // lookup below.
                viewModel.SelectedModel = e.SelectedItem as ResultTerm;

                RootObjectPlaceDetail place = await new PlaceService().PlaceDetail(viewModel.SelectedModel.place_id);

                var d = place.result;

                main.LoadPlaceDetail(d);

                await Navigation.PopAsync();

                // Clearing the selection lets the same row be picked again later, since selecting
                // an already selected row raises no event.
                list.SelectedItem = null;
            };

            var stackOutSide = new StackLayout();

            searchBar = new Entry()
            {
                Placeholder = AppResource.SearchPage_txtSearch,
                BackgroundColor = Xamarin.Forms.Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Xamarin.Forms.Color.Black
            };

            // The handler runs on every text change, so each keystroke starts a new autocomplete
            // load.
            searchBar.TextChanged += SearchBar_TextChanged;

            StackLayout searchStack = new StackLayout()
            {
                Padding = new Thickness(10.0, 5.0, 5.0, 5.0),
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Helpers.Color.APP_TINT_COLOR.ToFormsColor()
            };

            searchStack.Children.Add(searchBar);

            stackListButton = new StackLayout() { 
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };

            var scrollView = new ScrollView()
            {

                Orientation = ScrollOrientation.Horizontal,
                HeightRequest = 50,
                WidthRequest = 80,
                Content = new StackLayout() { Children = { stackListButton } },
                Padding = new Thickness(5.0, 5.0, 5.0, 10.0)
            };

            pickerType = new Picker() { HorizontalOptions = LayoutOptions.FillAndExpand };

            // Adds one button per place type. The button text is the type name, which
            // BtnType_Clicked later uses to find the type again.
            pickerType.Items.Add("All");
            foreach(var x in placeType)
            {
                pickerType.Items.Add(x.name);

                var btn = new Button();
                btn.Text = x.name;
                btn.Image = x.icon;

                stackListButton.Children.Add(btn);

                btn.Clicked += BtnType_Clicked;

            }

            pickerType.SelectedIndexChanged += PickerType_SelectedIndexChanged;

            Label labelType = new Label()
            {
                Text = "Type: ",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            StackLayout stackType = new StackLayout()
            {
                Padding = new Thickness(5.0, 10.0, 5.0, 10.0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Children = { labelType, pickerType }
            };

            stackOutSide.Children.Add(searchStack);

            ai = new ActivityIndicator();
            ai.IsRunning = true;
            ai.IsEnabled = true;
            ai.BindingContext = this;
            // Binds to the page itself, so the spinner shows only while IsBusy is true during a
            // type search.
            ai.SetBinding(IsVisibleProperty, "IsBusy");

            stackOutSide.Children.Add(list);
            stackOutSide.Children.Add(ai);
            stackOutSide.Children.Add(scrollView);
            stackOutSide.Children.Add(stackType);
            Content = stackOutSide;

        }


        async void BtnType_Clicked(object sender, EventArgs e)
        {
            // Any exception from the lookup, the search or the navigation is caught and ignored
            // here, because an unhandled exception from an async void handler would surface on the
            // UI context.
            try
            {
                var btnType = (sender as Button);
                // Matches by visible text; if two types share a name, the first one wins.
                var type = placeType.FirstOrDefault(x => x.name == btnType.Text);

                if (type != null)
                {
                    IsBusy = true;
                    var r = await SearchPlaceByType(type.code);
                        IsBusy = false;
                        _root.LoadPlaceByType(r, type.code);
                        await Navigation.PopAsync();
                }

            }
            catch (Exception ex) { 
                IsBusy = false;
                await DisplayAlert(AppResource.Error, ex.Message, AppResource.OK);
            }
        }

        async Task PutTaskDelay ()
        {
            await Task.Delay(500);
        }

        async void PickerType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // "All" is not a type code, so it starts no search.
            var selectedType = pickerType.Items[pickerType.SelectedIndex];

            if (selectedType != "All")
            {

                var type = placeType.FirstOrDefault(x => x.name == selectedType);
                if (type != null)
                {
                    IsBusy = true;
                    var r = await SearchPlaceByType(type.code);
                    IsBusy = false;
                    _root.LoadPlaceByType(r, type.code);
                    await Navigation.PopAsync();
                }
            }
        }

        public async Task<List<Result>> SearchPlaceByType(string type)
        {

            var pl = new PlaceService();

            // Falls back to the shared constants when either coordinate is zero. For example, lat
            // 0 and lng 10.5 are both replaced, which keeps a mixed pair from being sent.
            if (lat == 0 || lng == 0)
            {
                lat = Helpers.Constants.CurrentLat;
                lng = Helpers.Constants.CurrentLng;
            }

           // Sends a radius of 5000, the five kilometre range, centred on the chosen coordinates,
           // and filters by type code.
           var r = await pl.NearBySearch(lat, lng, 5000, type);

            return r.results;
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The coordinates are set before Input, so the load command sees them; they are zero
            // until a location has arrived.
            ViewModel.Lng = lng;
            ViewModel.Lat = lat;
            ViewModel.Input = searchBar.Text;
            ViewModel.LoadModelsCommand.Execute(null);
        }

        async void TapBack_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            loc = DependencyService.Get<ILocationService>();
            // The handler is attached before the request so that a location raised at once is not
            // missed. It detaches itself after the first event, so each appearance handles one
            // update.
            loc.locationObtained += Loc_locationObtained;
            loc.ObtainMyLocation();
   
            searchBar.Focus();
        }

        /// <summary>
        /// Stores the position in the shared constants so later searches, on this page or
        /// elsewhere, can fall back on it.
        /// </summary>
        void Loc_locationObtained(object sender, ILocationEventArgs e)
        {
            Constants.CurrentLat = e.lat;
            Constants.CurrentLng = e.lng;

            lat = e.lat;
            lng = e.lng;

            loc.locationObtained -= Loc_locationObtained;
        }

    }
}
