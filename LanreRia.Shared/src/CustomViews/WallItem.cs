/*
 * Builds one feed card as a Xamarin.Forms stack layout: the constructor wires the parts that don't
 * depend on data, and the data-driven parts are added later. When the binding context changes,
 * only the avatar is refreshed, from a hidden label bound to AvatarUrl, while name and place are
 * bound directly. The owning WallPage sets the bindable properties and then calls Binding, which
 * appends score group headers, an optional comment and a photo strip to the content column. Taps
 * on the place name and the menu arrow call back into the page, and a tap on a group header
 * expands or collapses that group's scores in place.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using LanreRia.Models;
using LanreRia.Services;
using LanreRia.Services.Helpers;
using LanreRia.Shared.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    /// <summary>
    /// Card root whose single child is the gray padded row built in the constructor, with the round
    /// avatar on the left and the content column on the right.
    /// </summary>
    public class WallItem : StackLayout
    {
        /// <summary>
        /// Keeps the page so the tap handlers can call back into it; the card itself does no
        /// navigation or menu work.
        /// </summary>
        public WallItem(WallPage parent)
        {
            _parent = parent;
            image = new CircleImage { VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit, WidthRequest = 45, HeightRequest = 45 };
            cellWrapper = new StackLayout();
            var cellDetail = new StackLayout();
            content = new StackLayout { Padding = new Thickness(5, 5, 5, 5) };
            stackScore = new StackLayout();

            var lblName = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.End };
            var lblPlaceName = new Label { FontSize = 14 };
            avatarUrl = new Label();
            createdDate = new Label { TextColor = Color.FromHex("a1a1a1"), FontSize = 10, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.CenterAndExpand };

            lblName.SetBinding(Label.TextProperty, "FullName");
            lblPlaceName.SetBinding(Label.TextProperty, "PlaceName");
            lblPlaceName.GestureRecognizers.Add(new TapGestureRecognizer
            {
                TappedCallback = (v, o) =>
                {
                    GoToLocation();
                },
                NumberOfTapsRequired = 1
            });
            // The avatar file name arrives through this invisible label, so the binding-context
            // handler can read it from the label's text.
            avatarUrl.SetBinding(Label.TextProperty, "AvatarUrl");
            avatarUrl.IsVisible = false;

            cellWrapper.BackgroundColor = Color.FromHex("#eee");
            cellDetail.Orientation = StackOrientation.Horizontal;
            var imgRight = new StackLayout { WidthRequest = 20, HeightRequest = 20, HorizontalOptions = LayoutOptions.EndAndExpand };
            var customImg = new Image { Source = "icon_next.png", WidthRequest = 10, HeightRequest = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, Rotation = 90 };

            imgRight.Children.Add(customImg);
            // The arrow passes this card itself to MenuOpen, so the page receives the specific
            // item whose menu was tapped.
            imgRight.GestureRecognizers.Add(new TapGestureRecognizer
            {
                TappedCallback = (v, o) => { _parent.MenuOpen(this); },
                NumberOfTapsRequired = 1
            });

            var stackTop = new StackLayout
            {
                Padding = new Thickness(0, 0, 8, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            lblName,
                            createdDate,
                            avatarUrl
                        }
                    },
                    imgRight
                }
            };

            scrollView = new ScrollView { HorizontalOptions = LayoutOptions.StartAndExpand, Orientation = ScrollOrientation.Horizontal, Padding = new Thickness(0, 5, 5, 5) };
            stackPhoto = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            scrollView.Content = stackPhoto;

            // Column order starts as header row, place name, score area; LoadComment and LoadPhoto
            // later append after these.
            content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    stackTop,
                    lblPlaceName,
                    stackScore
                }
            };

            cellDetail.Children.Add(image);
            cellDetail.Children.Add(content);
            cellWrapper.Children.Add(cellDetail);
            cellWrapper.Padding = new Thickness(5, 10, 5, 10);
            BackgroundColor = Color.White;
            Children.Add(cellWrapper);
            // Subscribed after image and avatarUrl exist, since the handler uses both.
            BindingContextChanged += WallItem_BindingContextChanged;
        }
        /// <summary>
        /// Used by the group toggle to map a header's title back to its group; LoadScore enumerates
        /// a separate instance of its own.
        /// </summary>
        EvaluationGroupRepository evaluationGroupRepository = new EvaluationGroupRepository();
        public static readonly BindableProperty IdProperty =
            BindableProperty.Create<WallItem, Guid?> (p => p.Id, default(Guid?), BindingMode.TwoWay);

        public static readonly BindableProperty GooglePlaceIdProperty =
            BindableProperty.Create<WallItem, string> (p => p.GooglePlaceId, default(string), BindingMode.TwoWay);

        public static readonly BindableProperty CommentProperty =
            BindableProperty.Create<WallItem, string> (p => p.Comment, default(string), BindingMode.TwoWay);

        public static readonly BindableProperty CreatedDateProperty =
            BindableProperty.Create<WallItem, DateTime?> (p => p.CreatedDate, default(DateTime?), BindingMode.TwoWay);

        public static readonly BindableProperty ScoreProperty =
            BindableProperty.Create<WallItem, List<ud_BELRINOCountScoreById_Result>> (p => p.CountScore, new List <ud_BELRINOCountScoreById_Result>(), BindingMode.TwoWay);

        public static readonly BindableProperty PhotosProperty =
            BindableProperty.Create<WallItem, List<AttachmentModels>>(p => p.Photos, new List<AttachmentModels>(), BindingMode.TwoWay);

        public static readonly BindableProperty CreatedUserNameProperty =
           BindableProperty.Create<WallItem, string>(p => p.CreatedUserName, default(string), BindingMode.TwoWay);

        public Guid? Id
        {
            get { return (Guid?)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public string GooglePlaceId
        {
            get { return (string)GetValue(GooglePlaceIdProperty); }
            set { SetValue(GooglePlaceIdProperty, value); }
        }

        public string CreatedUserName
        {
            get { return (string)GetValue(CreatedUserNameProperty); }
            set { SetValue(CreatedUserNameProperty, value); }
        }

        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        public DateTime? CreatedDate
        {
            get { return (DateTime?)GetValue(CreatedDateProperty); }
            set { SetValue(CreatedDateProperty, value); }
        }

        /// <summary>
        /// Score rows carry a GroupId; LoadScore and the group toggle filter this list by it, and
        /// it is read only when those run.
        /// </summary>
        public List<ud_BELRINOCountScoreById_Result> CountScore
        {
            get { return (List<ud_BELRINOCountScoreById_Result>)GetValue(ScoreProperty); }
            set { SetValue(ScoreProperty, value); }
        }
        public List<AttachmentModels> Photos
        {
            get { return (List<AttachmentModels>)GetValue(PhotosProperty); }
            set { SetValue(PhotosProperty, value); }
        }
        Label createdDate;

        WallPage _parent;
        CircleImage image;
        Label avatarUrl;
        StackLayout cellWrapper, stackScore;
        StackLayout content, stackPhoto;
        ScrollView scrollView;


        /// <summary>
        /// Picks the avatar source on every context change. A non-empty name is appended to
        /// Constants.AvatarUrl plus "Avatar/"; if new Uri rejects that string as malformed, the
        /// catch falls back to the bundled default under Assets. An empty name uses the default
        /// file name without that folder.
        /// </summary>
        void WallItem_BindingContextChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(avatarUrl.Text))
            {
                try
                {
                    string fileName = Constants.AvatarUrl + "Avatar/" + avatarUrl.Text;
                    image.Source = new UriImageSource { Uri = new Uri(fileName) };
                }
                catch
                {
                    image.Source = new FileImageSource { File = "Assets/avatar_new_user.png" };
                }
            }
            else
            {
                image.Source = new FileImageSource { File = "avatar_new_user.png" };
            }
            avatarUrl.ClearValue(Label.TextProperty);
        }

        /// <summary>
        /// Runs after the properties are set, because each step reads them once rather than
        /// reacting to later changes. Every call appends new views without removing old ones, so a
        /// second call adds a second copy of the scores, comment and photos.
        /// </summary>
        public void Binding()
        {
            // With no date the label keeps its current text, which is empty on a new card.
            if (CreatedDate.HasValue)
            {
                // Shows a dash, then day/month/year and a 24-hour time, after the name; a quarter
                // past two in the afternoon ends in 14:15.
                createdDate.Text = " - " + CreatedDate.Value.ToString("dd/MM/yyyy HH:mm");
            }

            LoadScore();
            LoadComment();
            LoadPhoto();
        }

        /// <summary>
        /// The scroll view is attached to the content column only when at least one photo exists,
        /// so a card without photos has no empty strip.
        /// </summary>
        public void LoadPhoto()
        {
            if (Photos != null && Photos.Count > 0)
            {
                foreach (var entity in Photos)
                {
                    var photo = new CPhoto(null, 90, 90, _parent);
                    // Constants.RestUrl acts as a format pattern filled with the attachments
                    // folder, and the entity's relative FilePath is appended to the result.
                    photo.Photo.Source = new UriImageSource()
                    {
                        Uri = new Uri(string.Format(Constants.RestUrl, "Attachments_sd/") + entity.FilePath)
                    };
                    photo.FilePath = entity.FilePath;
                    stackPhoto.Children.Add(photo);
                }

                content.Children.Add(scrollView);
            }
        }

        /// <summary>
        /// Builds one collapsed header per evaluation group that has at least one score entry.
        /// Headers follow the repository's order, not the order of CountScore. An empty or missing
        /// list hides the score area and adds nothing, not even the divider.
        /// </summary>
        public void LoadScore()
        {
            if (CountScore == null || CountScore.Count == 0)
            {
                stackScore.IsVisible = false;
                return;
            }

            stackScore.Children.Add(new BoxView() { Color = Color.FromHex("d9d9d9"), HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });

            EvaluationGroupRepository evaluationGroupRepository = new EvaluationGroupRepository();
            foreach (var item in evaluationGroupRepository)
            {
                // Groups with no matching GroupId are skipped: if the scores touch only two of the
                // repository's groups, exactly two headers are made.
                if (CountScore.FindAll(x => x.GroupId == item.GroupId).Count > 0)
                {
                    var stackContent = new StackLayout();

                    var lblTitle = new Label { Text = item.Name, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.EndAndExpand, FontSize = 14, TextColor = Color.FromHex("0077CC") };
                    // Starts at 180 degrees, the collapsed state; each tap adds another 180.
                    var imgTriangle = new Image { Source = "triangle", WidthRequest = 8, HeightRequest = 8, Rotation = 180 };
                    var stackTemp = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lblTitle, imgTriangle } };

                    stackTemp.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        TappedCallback = (v, o) =>
                        {
                            // stackContent, lblTitle and imgTriangle are declared inside the loop,
                            // so each closure captures its own header and toggles only that group.
                            BtnSelectEvaGroup_Clicked(stackContent, lblTitle, imgTriangle);
                        },
                        NumberOfTapsRequired = 1
                    });
                    stackContent.Children.Add(stackTemp);
                    stackScore.Children.Add(stackContent);
                }
            }
        }

        /// <summary>
        /// The child count encodes the state: one child (the header) means collapsed, and two means
        /// the score detail is showing at index 1. The rotation grows on every tap (180, 360, 540
        /// and so on), which alternates the triangle's visual direction.
        /// </summary>
        void BtnSelectEvaGroup_Clicked(StackLayout parent, Label title, Image triangle)
        {
            triangle.Rotation += 180;
            if (parent.Children.Count == 1)
            {
                // The group is looked up again by display name, so if two groups share a name, the
                // first in repository order is used.
                var item = evaluationGroupRepository.FirstOrDefault(x => x.Name == title.Text);
                var varSafetyScore = CountScore.Where(x => x.GroupId == item.GroupId);
                // A fresh detail view is built from this group's scores and bound on each expand;
                // collapsing discards it.
                var content = new WallSafetyScore() { GroupId = item.GroupId, SafetyScores = varSafetyScore.ToList() };
                content.Binding();
                parent.Children.Add(content);
            }
            else
            {
                parent.Children.RemoveAt(1);
            }
        }
        /// <summary>
        /// Only forwards the place id; opening the map is the page's work.
        /// </summary>
        private void GoToLocation()
        {
            _parent.GoToLocation(GooglePlaceId);
        }
        /// <summary>
        /// The divider and gray comment text are added only for a non-empty comment. Because
        /// Binding runs LoadComment before LoadPhoto, they sit between the score area and the photo
        /// strip.
        /// </summary>
        private void LoadComment()
        {
            if (!string.IsNullOrEmpty(Comment))
            {
                var lblComment = new Label { Text = Comment, TextColor = Color.FromHex("a1a1a1"), FontSize = 14 };
                content.Children.Add(new BoxView() { Color = Color.FromHex("d9d9d9"), HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });
                content.Children.Add(lblComment);
            }
        }

    }
}
