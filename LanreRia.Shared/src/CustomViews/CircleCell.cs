/*
 * Builds a group row with a 55-unit image at the start and a 15-point name label centred beside
 * it. It uses the same grey background and 70-unit height as the contact row. Only the image and
 * the label bind to the row's binding context, to AvatarUrl and Name. CircleId and CreatedBy are
 * bindable properties that the layout does not display.
 */
using System;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class CircleCell: ViewCell
    {
        /// <summary>
        /// CircleId defaults to Guid.Empty because a Guid cannot be null, while CreatedBy is
        /// nullable and defaults to null.
        /// </summary>
        public static readonly BindableProperty CircleIdProperty =
            BindableProperty.Create<CircleCell, Guid>(p => p.CircleId, Guid.Empty);

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create<CircleCell, string>(p => p.Name, null);

        public static readonly BindableProperty AvatarUrlProperty =
            BindableProperty.Create<CircleCell, string>(p => p.AvatarUrl, null);

        public static readonly BindableProperty CreatedByProperty =
            BindableProperty.Create<CircleCell, int?>(p => p.CreatedBy, null);

        private StackLayout stackCmd;

        public Guid CircleId
        {
            get { return (Guid)GetValue(CircleIdProperty); }
            set { SetValue(CircleIdProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        public string AvatarUrl
        {
            get { return (string)GetValue(AvatarUrlProperty); }
            set { SetValue(AvatarUrlProperty, value); }
        }

        public int? CreatedBy
        {
            get { return (int?)GetValue(CreatedByProperty); }
            set { SetValue(CreatedByProperty, value); }
        }

        public CircleCell()
        {
            // This is a plain Image, unlike the contact row's CircleImage, so the picture is not
            // clipped to a circle.
            var image = new Image {
                WidthRequest = 55,
                HeightRequest = 55,
                HorizontalOptions = LayoutOptions.Start
            };

            var cell = new StackLayout();

            var stackCmd = new StackLayout {
                Orientation = StackOrientation.Horizontal,
            };

            var stackSig = new StackLayout {
                Padding = new Thickness(5, 10, 5, 5),
            };

            var labelName = new Label {
                FontSize = 15
            };

            // StartAndExpand takes the spare width but keeps the label at the start, and Center
            // lines it up vertically with the image.
            var contentStack = new StackLayout {
                Padding = new Thickness(5, 10, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            contentStack.Children.Add(labelName);

            stackSig = contentStack;

            labelName.SetBinding(Label.TextProperty, "Name");

            image.SetBinding(Image.SourceProperty, "AvatarUrl");
            // The string converts implicitly to a file image source that names the bundled group
            // picture.
            image.Source = "circle_image_1.png";

            cell.BackgroundColor = Color.FromHex("#eee");

            stackCmd.Children.Add(image);
            stackCmd.Children.Add(stackSig);

            cell.Children.Add(stackCmd);

            cell.Padding = new Thickness(5, 5, 0, 5);

            View = cell;

            Height = 70;
        }
    }
}
