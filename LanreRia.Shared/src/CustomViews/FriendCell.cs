/*
 * A list cell that lays out a 55-unit round image and a name label side by side on a grey
 * background, with a hidden arrow image at the right end. The label and image get their values
 * through bindings on the cell's binding context. Each time that context changes, the handler
 * reads the cell's own bindable properties to decide whether the arrow shows and whether the name
 * is silver or black. It uses whatever values those properties hold at that moment.
 */
using System;
using ImageCircle.Forms.Plugin.Abstractions;
using LanreRia.Shared.Helpers;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class FriendCell : ViewCell
    {
        public static readonly BindableProperty UserIdProperty = BindableProperty.Create<FriendCell, int?>(p => p.UserId, null);

        public static readonly BindableProperty NameProperty = BindableProperty.Create<FriendCell, string>(p => p.Name, null);

        public static readonly BindableProperty AvatarUrlProperty= BindableProperty.Create<FriendCell, string>(p => p.AvatarUrl, null);

        public static readonly BindableProperty IsAdminProperty = BindableProperty.Create<FriendCell, int?>(p => p.IsAdmin, 0);

        public static readonly BindableProperty EnableCmdProperty = BindableProperty.Create<FriendCell, bool>(p => p.EnableCmd, false);

        public static readonly BindableProperty IsBlockedProperty = BindableProperty.Create<FriendCell, bool>(p => p.IsBlocked, false);

        /// <summary>
        /// Kept as fields because the context-change handler restyles them after the constructor
        /// has finished.
        /// </summary>
        StackLayout stackCmd;
        Label lblName;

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

        public string AvatarUrl
        {
            get { return (string)GetValue(AvatarUrlProperty); }
            set { SetValue(AvatarUrlProperty, value); }
        }

        public int? IsAdmin
        {
            get { return (int?)GetValue(IsAdminProperty); }
            set { SetValue(IsAdminProperty, value); }
        }

        public bool EnableCmd
        {
            get { return (bool)GetValue(EnableCmdProperty); }
            set { SetValue(EnableCmdProperty, value); }
        }

        public bool IsBlocked
        {
            get { return (bool)GetValue(IsBlockedProperty); }
            set { SetValue(IsBlockedProperty, value); }
        }

        public FriendCell()
        {
            var imgAvatar = new CircleImage
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                WidthRequest = 55,
                HeightRequest = 55
            };

            var layout = new StackLayout { BackgroundColor = Color.FromHex("#eee") };

            var stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var stackCenter = new StackLayout
            {
                Padding = new Thickness(5, 10, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    (lblName = new Label())
                }
            };

            // These paths are resolved against the binding context object, not against this cell's
            // Name and AvatarUrl properties. The context therefore needs members with these names.
            lblName.SetBinding(Label.TextProperty, "Name");
            imgAvatar.SetBinding(Image.SourceProperty, "AvatarUrl");

            stackLayout.Children.Add(imgAvatar);
            stackLayout.Children.Add(stackCenter);

            layout.Children.Add(stackLayout);

            var imgCmd = new Image
            {
                HeightRequest = 10,
                WidthRequest = 10,
                HorizontalOptions = LayoutOptions.End,
                Source = "icon_next.png",
                BackgroundColor = Color.Transparent
            };

            // The arrow starts hidden. Only the handler can show it, and only when EnableCmd is
            // true.
            stackCmd = new StackLayout
            {
                Padding = new Thickness(5, 15, 10, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = { imgCmd },
                IsVisible = false
            };

            stackLayout.Children.Add(stackCmd);
            
            layout.Padding = new Thickness(5, 5, 0, 5);

            View = layout;
            // A fixed row height for this cell, matching the 55-unit image plus the layout's top
            // and bottom padding.
            Height = 70;
            // Subscribing here means the styling below runs on every new context, not just once at
            // construction.
            BindingContextChanged += Cell_BindingContextChanged;
        }

        private void Cell_BindingContextChanged(object sender, EventArgs e)
        {
            // When EnableCmd is false, visibility is left as it is, so the arrow stays hidden
            // unless an earlier call showed it.
            if (EnableCmd)
            {
                // The comparison is ordinal and case-sensitive. A Name equal to Constants.UserName
                // hides the arrow, and any other value, null included, shows it.
                stackCmd.IsVisible = Name != Constants.UserName;
            }

            // Both branches set a colour, so a row that was silver goes back to black once
            // IsBlocked is false.
            if (IsBlocked)
            {
                lblName.TextColor = Color.Silver;
            }
            else
            {
                lblName.TextColor = Color.Black;
            }
        }
    }
}
