/*
 * Runs an emergency page where tapping the alert image or its tip label sends a help alert for
 * CircleId, and four bottom buttons dial fixed numbers or the user's saved contact. Each time the
 * page appears it asks the location service for a fix. The handler copies the coordinates into the
 * page and into the shared Constants, reverse-geocodes them into an address string, then
 * unsubscribes itself. SendAlert posts that cached address through CircleService, geocoding the
 * Constants coordinates first if no address is cached yet. On success it shows a confirmation and
 * pops the page. The dial, location and send handlers catch exceptions and report them to Insights
 * as warnings instead of letting them escape.
 */
using LanreRia.Services;
using LanreRia.Services.Resources;
using LanreRia.Shared.CustomViews;
using LanreRia.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace LanreRia.Shared.Pages
{
    public class AlertPage : BackPage
    {
        #region Privates
        RootPage _root;
        ActivityIndicator ai;
        Label lblTip;
        Image imgAlert;
        /// <summary>
        /// Kept in a field so Loc_locationObtained can detach itself from the same service instance
        /// it was attached to.
        /// </summary>
        ILocationService loc;
        double lat;
        double lng;
        /// <summary>
        /// Address text from the most recent geocode. When null or empty, SendAlert geocodes again
        /// before sending.
        /// </summary>
        string location;
        int _countSeconds = 10;
        #endregion

        #region Publics
        /// <summary>
        /// Set by whoever opens the page and copied into every alert sent. If never set it stays
        /// Guid.Empty.
        /// </summary>
        public Guid CircleId { get; set; }
        #endregion



        #region Constructor
        public AlertPage(RootPage root)
        {
            _countSeconds = 10;

            _root = root;

            Title = AppResource.AlertPage_title;
            this.SetBinding(IconProperty,
                 "Icon");

            var sl = new StackLayout();

            ai = new ActivityIndicator { IsRunning = true, IsEnabled = true };
            // The spinner binds to the page itself, so it is visible only while SendAlert has
            // IsBusy set to true.
            ai.BindingContext = this;
            ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");

            this.imgAlert = new Image
            {
                Source = "alert",
                WidthRequest = 100,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            this.lblTip = new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = AppResource.AlertPage_lblTip,
                TextColor = Helpers.Color.Gray.ToFormsColor()
            };

            var sl2 = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = { this.imgAlert, this.lblTip }
            };

            // One recognizer is shared by the image and the label, so a single tap on either sends
            // the alert with no confirmation step.
            var gTap = new TapGestureRecognizer
            {
                TappedCallback = (v, o) =>
                {
                    SendAlert();
                },
                NumberOfTapsRequired = 1
            };
            this.imgAlert.GestureRecognizers.Add(gTap);
            this.lblTip.GestureRecognizers.Add(gTap);

            #region Arrange the page
            sl.Children.Add(ai);

            var sl3 = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { sl2 }
            };

            // EndAndExpand pushes the call buttons to the bottom, below the alert area, which
            // fills the remaining height.
            var slEmergencyInfo = new StackLayout
            {
                Padding = new Thickness(5, 10, 5, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand,
            };

            var btnCallAlert113 = new CButtonBorder
            {
                Text = AppResource.AlertPage_btnCall113,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnCallAlert113.Clicked += BtnCall113_Clicked;

            var btnCallAlert114 = new CButtonBorder
            {
                Text = AppResource.AlertPage_btnCall114,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnCallAlert114.Clicked += BtnCall114_Clicked;

            var btnCallAlert115 = new CButtonBorder
            {
                Text = AppResource.AlertPage_btnCall115,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnCallAlert115.Clicked += BtnCall115_Clicked;

            var btnCallFriend = new CButtonBorder
            {
                Text = AppResource.AlertPage_btnCallFamily,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnCallFriend.Clicked += BtnCallFriend_Clicked;

            slEmergencyInfo.Children.Add(btnCallAlert113);
            slEmergencyInfo.Children.Add(btnCallAlert114);
            slEmergencyInfo.Children.Add(btnCallAlert115);
            slEmergencyInfo.Children.Add(btnCallFriend);

            sl.Children.Add(sl3);
            sl.Children.Add(slEmergencyInfo);

            Content = sl;
            #endregion

            Disappearing += AlertPage_Disappearing;
        }

        /// <summary>
        /// Asks AccountService for the saved emergency contact and dials its PhoneNumber. A null
        /// result means none is saved, and the user is offered the setup page instead.
        /// </summary>
        private async void BtnCallFriend_Clicked(object sender, EventArgs e)
        {
            var serviceAccount = new AccountService();
            var iEmergencies = await serviceAccount.EmergencyOptionInfo();
            if (iEmergencies != null)
                DependencyService.Get<IDeviceService>().PhoneService.DialNumber(iEmergencies.PhoneNumber);
            else
            {
                // DisplayAlert returns true only when the Yes (accept) button is pressed. Cancel
                // leaves the user on this page.
                var answer = await DisplayAlert(AppResource.Error, AppResource.AlertPage_CallFriend, AppResource.Yes, AppResource.Cancel);
                if (answer)
                {
                    EmergencyOptionPage start = new EmergencyOptionPage();
                    await Navigation.PushAsync(start);
                }
            }
        }
        #endregion

        #region Privates
        private void AlertPage_Disappearing(object sender, EventArgs e)
        {
            // A fix still awaited when the page is left is asked for again when it reappears.
            if (loc != null)
                loc.locationObtained -= Loc_locationObtained;
        }

        private void BtnSendNow_Clicked(object sender, EventArgs e)
        {
            SendAlert();
        }

        /// <summary>
        /// Usefull to call voice 
        /// </summary>
        async void BtnCall113_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The number goes as a string to the platform phone service. Any failure is
                // reported under the same "BtnCallAlert_Clicked" tag in all three dial handlers,
                // so the reports do not say which number failed.
                DependencyService.Get<IDeviceService>().PhoneService.DialNumber("113");
            }
            catch (Exception ex)
            {
                var report = new Dictionary<string, string>
                            {
                                {"AlertPage", "BtnCallAlert_Clicked"}
                            };
                Xamarin.Insights.Report(ex, report, Xamarin.Insights.Severity.Warning);
            }
        }
        async void BtnCall114_Clicked(object sender, EventArgs e)
        {
            try
            {
                DependencyService.Get<IDeviceService>().PhoneService.DialNumber("114");
            }
            catch (Exception ex)
            {
                var report = new Dictionary<string, string>
                            {
                                {"AlertPage", "BtnCallAlert_Clicked"}
                            };
                Xamarin.Insights.Report(ex, report, Xamarin.Insights.Severity.Warning);
            }
        }
        async void BtnCall115_Clicked(object sender, EventArgs e)
        {
            try
            {
                DependencyService.Get<IDeviceService>().PhoneService.DialNumber("115");
            }
            catch (Exception ex)
            {
                var report = new Dictionary<string, string>
                            {
                                {"AlertPage", "BtnCallAlert_Clicked"}
                            };
                Xamarin.Insights.Report(ex, report, Xamarin.Insights.Severity.Warning);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Runs on every appearance, so each visit subscribes again and requests a fresh
                // fix. Without the unsubscribe in the handler, repeated visits would stack
                // handlers.
                loc = DependencyService.Get<ILocationService>();
                loc.locationObtained += Loc_locationObtained;
                loc.ObtainMyLocation();
            }
            catch (Exception ex)
            {
                var report = new Dictionary<string, string>
                {
                    {"AlertPage", "OnAppearing"}
                };
                Xamarin.Insights.Report(ex, report, Xamarin.Insights.Severity.Warning);
            }
        }

        /// <summary>
        /// Reverse-geocodes a position and returns the first address with its line breaks joined by
        /// commas. For example, "12 Main St\nCity" becomes "12 Main St, City". It returns an empty
        /// string when no address is found or the geocoder throws, so callers never receive null.
        /// </summary>
        public async static Task<string> GetAddress(Position position)
        {
            try
            {
                Geocoder geoCoder = new Geocoder();

                var possibleAddresses = await geoCoder.GetAddressesForPositionAsync(position);

                // The loop returns on its first element, so it acts as "first address or fall
                // through to empty".
                foreach (var address in possibleAddresses)
                {
                    return address.ToString().Replace("\n", ", ");
                }

                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        private async void Loc_locationObtained(object sender, ILocationEventArgs e)
        {
            try
            {
                // The shared Constants give SendAlert a position to geocode even before this
                // page's own location string has been filled.
                Constants.CurrentLat = e.lat;
                Constants.CurrentLng = e.lng;
                lat = e.lat;
                lng = e.lng;
                // The handler detaches only after this await completes. A fix that arrives while
                // the geocode is pending runs the handler again and overwrites these values. If
                // the geocode yields "", location stays empty and SendAlert retries the lookup.
                location = await GetAddress(new Position(lat, lng));

                // Detaching after the first handled fix stops later location updates from
                // re-geocoding while the page is open.
                loc.locationObtained -= Loc_locationObtained;
            }
            catch (Exception ex)
            {
                var report = new Dictionary<string, string>
                {
                    {"AlertPage", "Loc_locationObtained"}
                };
                Xamarin.Insights.Report(ex, report, Xamarin.Insights.Severity.Warning);
            }
        }

        #endregion
        /// <summary>
        /// Send the alert regarding the circle and location
        /// </summary>
        async void SendAlert()
        {
            // A tap while an alert is still being sent sends no second one.
            if (IsBusy)
                return;
            try
            {
                var serviceCircle = new CircleService();
                Models.AlertModels alert = new Models.AlertModels();
                alert.CircleId = CircleId;
                // Turns on the bound spinner until the send finishes.
                IsBusy = true;

                // Covers a tap made before the location handler has stored an address. It uses
                // whatever coordinates Constants currently holds.
                if (String.IsNullOrEmpty(location))
                    location = await GetAddress(new Position(Constants.CurrentLat, Constants.CurrentLng));

                alert.Location = location;
                var result = await serviceCircle.SendAlert(alert);
                // When the service reports false, the page stays open with no message and only the
                // spinner is cleared.
                if (result)
                {
                    // The confirmation has to be dismissed before PopAsync returns the user to the
                    // previous page.
                    await DisplayAlert("Help Alert Sent", "Location sharing is on " + location, AppResource.OK);
                    await Navigation.PopAsync();
                }
                IsBusy = false;
                serviceCircle = null;
                alert = null;
            }
            catch (Exception ex)
            {
                var report = new Dictionary<string, string>
                {
                    {"AlertPage", "SendAlert"}
                };
                Xamarin.Insights.Report(ex, report, Xamarin.Insights.Severity.Warning);
                IsBusy = false;
                await DisplayAlert(AppResource.Error, ex.Message, AppResource.OK);
            }
        }
    }
}
