/*
 * One review of a place: the reviewer, the date, the text and the photos. The owner sets CreatedDate and Photos through
 * bindings on the CommentModels context, then calls Binding.
 */
using System;
using System.Collections.Generic;
using LanreRia.Models;
using LanreRia.Services.Helpers;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    /// <summary>
    /// A vertical stack that starts with the name and comment labels and, after Binding, may gain a
    /// row of photos below them.
    /// </summary>
    public class CommentItem : StackLayout
    {
        public static readonly BindableProperty CreatedDateProperty =
            BindableProperty.Create<CommentItem, DateTime?>(p => p.CreatedDate, default(DateTime?));

        public static readonly BindableProperty PhotosProperty =
            BindableProperty.Create<CommentItem, List<AttachmentModels>>(p => p.Photos, null);

        readonly ContentPage _page;
        readonly Label lblName = new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
        readonly Label lblComment = new Label { TextColor = Color.FromHex("a1a1a1") };

        public CommentItem(ContentPage page)
        {
            _page = page;
            // Both labels bind by path to the inherited BindingContext, so they stay empty until
            // the owner sets a context that has FullName and LocationComment.Comment.
            lblName.SetBinding(Label.TextProperty, "FullName");
            lblComment.SetBinding(Label.TextProperty, "LocationComment.Comment");
            Children.Add(lblName);
            Children.Add(lblComment);
        }

        public DateTime? CreatedDate
        {
            get { return (DateTime?)GetValue(CreatedDateProperty); }
            set { SetValue(CreatedDateProperty, value); }
        }

        public List<AttachmentModels> Photos
        {
            get { return (List<AttachmentModels>)GetValue(PhotosProperty); }
            set { SetValue(PhotosProperty, value); }
        }

        /// <summary>
        /// Reads CreatedDate and Photos once, so the owner must bind them before calling. A second
        /// call appends the date to the name again and adds a second photo row.
        /// </summary>
        public void Binding()
        {
            // The '/' in the format is replaced by the current culture's date separator, and HH
            // gives 24-hour time.
            if (CreatedDate.HasValue)
                lblName.Text += " - " + CreatedDate.Value.ToString("dd/MM/yyyy HH:mm");
            // A null or empty photo list leaves only the name and comment labels.
            if (Photos == null || Photos.Count == 0)
                return;
            var stackPhoto = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            foreach (var entity in Photos)
            {
                // Each photo is 60 by 60 and gets the page passed to the constructor. It loads
                // from RestUrl formatted with Attachments_sd/, followed by the attachment's
                // FilePath.
                var photo = new CPhoto(null, 60, 60, _page) { FilePath = entity.FilePath };
                photo.Photo.Source = new UriImageSource { Uri = new Uri(string.Format(Constants.RestUrl, "Attachments_sd/") + entity.FilePath) };
                stackPhoto.Children.Add(photo);
            }
            Children.Add(new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = stackPhoto });
        }
    }
}
