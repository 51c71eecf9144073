/*
 * Shows the reviews for one place as a titled vertical list. After construction, GooglePlaceId has
 * to be set and LoadData called. LoadData empties the list and fetches the place's comments
 * through CommentService, then Binding turns each returned model into a CommentItem row. Items and
 * Models are kept alongside the on-screen rows, so all three stay in the same order.
 */
namespace LanreRia.Shared.CustomViews
{
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
		using LanreRia.Shared.ViewModels;
		using LanreRia.Models;
		using Plugin.Share;
		using ImageCircle.Forms.Plugin.Abstractions;
		using LanreRia.Services;
    public class CComment : StackLayout
    {
        private ContentPage _page;
        public StackLayout stackContent;
        public string GooglePlaceId { get; set; }
        private CommentViewModel ViewModel
        {
            get
            {
                return BindingContext as CommentViewModel;
            }
        }
        public Label lblTitle;
        private CommentItem commentItem;
        private List<CommentItem> Items = new List<CommentItem>();
        private List<CommentModels> Models = new List<CommentModels>();
        public CComment(CommentViewModel viewModel, ContentPage page)
        {
            // The view model becomes the BindingContext, which is where the ViewModel property
            // reads it back from.
            BindingContext = viewModel;
            this._page = page;
            this.lblTitle = new Label()
            {
                Text =Services.Resources.AppResource.Comment_allReviews,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black
            };

            this.stackContent = new StackLayout();

            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.Orientation = StackOrientation.Vertical;
            this.Children.Add(new StackLayout() { HeightRequest = 50, Children = { this.lblTitle } });
            this.Children.Add(stackContent);
        }
        private async void Binding(List<CommentModels> result, bool isDown)
        {
            foreach (var item in result)
            {
                commentItem = new CommentItem(this._page);
                commentItem.BindingContext = item;
                // These binding paths resolve against the comment model set as BindingContext just
                // above, so they depend on that model's LocationComment.CreatedDate and
                // Attachments members.
                commentItem.SetBinding(CustomViews.CommentItem.CreatedDateProperty, "LocationComment.CreatedDate");
                commentItem.SetBinding(CustomViews.CommentItem.PhotosProperty, "Attachments");
                commentItem.Binding();
                // Rows are added only when isDown is true; LoadData always passes true, so every
                // fetched comment is shown.
                if (isDown)
                {
                    Items.Add(commentItem);
                    stackContent.Children.Add(commentItem);
                    Models.Add(item);
                }
            }
        }
        public async void LoadData()
        {
            this.stackContent.Children.Clear();

            Items.Clear();
            Models.Clear();

            List<CommentModels> lst = new List<CommentModels>();
            CommentService comSer = new CommentService();
            // Models was cleared just above, so this check always passes and every call fetches
            // again; an empty result leaves only the title visible.
            if (this.Models.Count == 0)
            {
                lst = await comSer.GetByLocation(this.GooglePlaceId);
            }
            Binding(lst, true);
        }
        private void LoadContent()
        {
        }
        private void StackContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
