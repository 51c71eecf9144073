/*
 * A wall tab page that lists posts from the view model's Models collection through a WallCell
 * template. Selecting a post stores it as the view model's selected model and fetches place
 * details by its Google place id. It then hands the result to the master page, which switches to
 * the map tab and centres it, then pops navigation and clears the selection. LoadData copies
 * CircleId into the view model before running its load command, so CircleId must be set first.
 */
using System;
using System.Runtime.CompilerServices;
using LanreRia.Shared.CustomViews;
using LanreRia.Shared.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace LanreRia.Shared.Pages
{
    public class ListPage : ListPageBase
    {
        public string CircleId { get; set; }

        WallViewModel ViewModel
        {
            get { return BindingContext as WallViewModel; }
        }

        public DataTemplate Cell { get; private set; }

        public ListPage(WallViewModel viewModel, MasterPage main)
            : base(viewModel)
        {

            {
                BindingContext = viewModel;
                Title = "Wall";


                this.SetBinding(Page.IconProperty, "Icon");

                var list = new ListView()
                {
                    HasUnevenRows = true,
                    ItemsSource = ViewModel.Models,
                };

                Cell = new DataTemplate(typeof(WallCell));
                Cell.SetBinding(TextCell.TextProperty, "Title");
                Cell.SetBinding(TextCell.DetailProperty, "Body");
                Cell.SetBinding(WallCell.CreatedDateProperty, "CreatedDate");
                Cell.SetBinding(WallCell.GooglePlaceIdProperty, "GooglePlaceId");
                Cell.SetBinding(WallCell.ScoreProperty, "Scores");
                Cell.SetBinding(WallCell.CommentProperty, "Body");

                list.SeparatorColor = Helpers.Color.APP_TINT_COLOR.ToFormsColor();

                list.ItemTemplate = Cell;


                list.ItemSelected += async (sender, e) =>
                {
                    // Setting SelectedItem to null at the end raises ItemSelected again with a
                    // null item. This return ignores that second event.
                    if (e.SelectedItem == null)
                        return;

                    viewModel.SelectedModel = e.SelectedItem as Models.WallModels;

                    // The lookup is awaited, so the map tab switch happens only after the place
                    // details arrive.
                    var result = await new Services.PlaceService().PlaceDetail(viewModel.SelectedModel.GooglePlaceId);

                    main.LoadPlaceByLatLng(result.result);

                    await Navigation.PopAsync();

                    list.SelectedItem = null;
                };

                Content = new StackLayout
                {
                    Children = { list }
                };

            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void LoadData()
        {
            // This must come before Execute so that the load command reads the current circle.
            ViewModel.CircleId = CircleId;
            ViewModel.LoadModelsCommand.Execute(null);
        }
    }
}
