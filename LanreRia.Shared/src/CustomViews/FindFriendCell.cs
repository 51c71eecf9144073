/*
 * Builds a contact row with a round 55-unit avatar on the left and the name above a grey e-mail on
 * its right, on a light grey background. The labels and the image bind to Name, Email and
 * AvatarUrl on the row's binding context. Each time that context changes, a handler sets the image
 * source directly. It uses a web address built from the REST base and the cell's own AvatarUrl, or
 * a bundled fallback picture.
 */
using System;
using Xamarin.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using LanreRia.Services.Helpers;

namespace LanreRia.Shared.CustomViews
{
    public class FindFriendCell: ViewCell
    {
        private Image image;

        /// <summary>
        /// All four bindable properties default to null. The handler reads this cell's AvatarUrl,
        /// not the item's, and shows the bundled picture while that value is null or empty.
        /// </summary>
        public static readonly BindableProperty UserIdProperty =
            BindableProperty.Create<FindFriendCell, int?>(p => p.UserId, null);

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create<FindFriendCell, string>(p => p.Name, null);

        public static readonly BindableProperty EmailProperty =
            BindableProperty.Create<FindFriendCell, string>(p => p.Email, null);

        public static readonly BindableProperty AvatarUrlProperty =
            BindableProperty.Create<FindFriendCell, string>(p => p.AvatarUrl, null);

        public int? UserId
        {
            get { return (int?)GetValue(UserIdProperty); }
            set { SetValue(UserIdProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string Email
        {
            get { return (string)GetValue(EmailProperty); }
            set { SetValue(EmailProperty, value); }
        }

        public string AvatarUrl
        {
            get { return (string)GetValue(AvatarUrlProperty); }
            set { SetValue(AvatarUrlProperty, value); }
        }

        public FindFriendCell()
        {
            // CircleImage clips the picture to a circle, and AspectFill crops rather than
            // stretches it to fill the 55 by 55 box.
            this.image = new CircleImage {
                WidthRequest = 55,
                HeightRequest = 55,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill
            };

            var cell = new StackLayout();

            var stackCmd = new StackLayout {
                Orientation = StackOrientation.Horizontal,
            };

            var stackSig = new StackLayout {
                Padding = new Thickness(5, 10, 5, 5),
            };

            var labelName = new Label();
            var labelEmail = new Label {
                TextColor = Color.FromHex("a1a1a1")
            };

            var contentStack = new StackLayout {
                Padding = new Thickness(5, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            contentStack.Children.Add(labelName);
            contentStack.Children.Add(labelEmail);

            // From here the text column is contentStack, which expands to take the width left
            // after the avatar.
            stackSig = contentStack;

            labelName.SetBinding(Label.TextProperty, "Name");
            labelEmail.SetBinding(Label.TextProperty, "Email");

            image.SetBinding(Image.SourceProperty, "AvatarUrl");

            cell.BackgroundColor = Color.FromHex("#eee");

            stackCmd.Children.Add(image);
            stackCmd.Children.Add(stackSig);

            cell.Children.Add(stackCmd);

            cell.Padding = new Thickness(5, 5, 0, 5);

            View = cell;

            // 70 fits the 55-unit avatar plus the row's 5-unit top and bottom padding, which total
            // 65.
            Height = 70;

            BindingContextChanged += Cell_BindingContextChanged;
        }

        void Cell_BindingContextChanged(object sender, System.EventArgs e) {
            if (!string.IsNullOrEmpty(AvatarUrl)) {
                try {
                    // RestUrl is used as a format string: "Avatar/" fills its first placeholder
                    // and AvatarUrl is appended. If the result is malformed, the Uri constructor
                    // throws and the catch shows the fallback picture instead.
                    image.Source =ImageSource.FromUri(new Uri(string.Format(Constants.RestUrl, "Avatar/") + AvatarUrl));
                }
                catch {
                    image.Source = ImageSource.FromFile("avatar_new_user.png");
                }

            } else {
                image.Source = ImageSource.FromFile("avatar_new_user.png");
            }
        }
    }
}
