/*
 * Lets the user view and change an emergency contact's name and phone number through
 * AccountService. The constructor builds two labelled entries and a toolbar save item, then starts
 * loadData, which fills the entries when the service replies. Saving runs ExecuteSave. It checks
 * the entries and sends them with the session token kept in Application.Current.Properties. The
 * page closes only when the service reports success.
 */
using System;
using LanreRia.Services.Resources;
using LanreRia.Services;
using Xamarin.Forms;
using LanreRia.Shared.Helpers;
using LanreRia.Models;
using System.Text.RegularExpressions;

namespace LanreRia.Shared.Pages
{
    public class EmergencyOptionPage : ContentPage
    {
        /// <summary>
        /// Kept as fields because ExecuteSave and loadData reach them outside the constructor.
        /// </summary>
        Entry txtFullName;
        Entry txtPhone;
        public EmergencyOptionPage() {
            BackgroundColor = Color.White;
            Title = AppResource.EmergencyOptionPage_title;
            var toolSave = new ToolbarItem()
            {
                Text = AppResource.ProfilePage_save,
                Command = new Command(ExecuteSave)
            };
            this.ToolbarItems.Add(toolSave);
            var layoutMain = new StackLayout()
            {
                Padding = new Thickness()
                {
                    Left = 5,
                    Top = 30,
                    Right = 5,
                    Bottom = 0
                }
            };

            Label lbTitleContactName = new Label()
            {
                Text = AppResource.EmergencyOptionPage_contactName,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Element)),
                TranslationX = 10
            };

            layoutMain.Children.Add(lbTitleContactName);

            txtFullName = new Entry()
            {
                Placeholder = AppResource.EmergencyOptionPage_contactName
            };

            layoutMain.Children.Add(txtFullName);

            Label lbTitlePhone = new Label()
            {
                Text = AppResource.EmergencyOptionPage_phone,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Element)),
                TranslationX = 10,
                TranslationY = 20
            };

            layoutMain.Children.Add(lbTitlePhone);

            txtPhone = new Entry()
            {
                Placeholder = AppResource.EmergencyOptionPage_phone,
                TranslationY = 20
            };

            layoutMain.Children.Add(txtPhone);
            this.Content = layoutMain;

            // Not awaited, so the page shows at once with empty entries; they are filled later if
            // the service returns a contact.
            loadData();
        }

        /// <summary>
        /// Checks stop at the first failure with an alert, in this order: name present, phone
        /// present, phone digits only.
        /// </summary>
        private async void ExecuteSave() {
            if (String.IsNullOrEmpty(txtFullName.Text)) {
                await DisplayAlert(AppResource.Error, AppResource.EmergencyOptionPage_emptyContact, AppResource.OK);
                return;
            }
            if (String.IsNullOrEmpty(txtPhone.Text))
            {
                await DisplayAlert(AppResource.Error, AppResource.EmergencyOptionPage_emptyPhone, AppResource.OK);
                return;
            }
            // Only the trimmed text is tested, so " 0123 " passes while "012-3", "+1" or only spaces
            // fail. The service call below receives the trimmed phone text.
            if (!Regex.IsMatch(txtPhone.Text.Trim(),@"^[0-9]+$")) {
                await DisplayAlert(AppResource.Error, AppResource.EmergencyOptionPage_errorNumber, AppResource.OK);
                return;
            }
            AccountService accountService = new AccountService();
            // The token key must already be in Properties, since reading a missing key through the
            // dictionary indexer throws.
            bool result = await accountService.UpdateEmergencyOption(txtFullName.Text, txtPhone.Text.Trim(), Application.Current.Properties[Constants.BELRINO_Token].ToString());
            // On success the page is popped off the navigation stack. On failure the alert below
            // shows and the entries keep what was typed, so the user can retry.
            if (result)
            {
                await Navigation.PopAsync();
                return;
            }
            await DisplayAlert(AppResource.Error, AppResource.EmergencyOptionPage_failSave, AppResource.OK);
        }

        private async void loadData() {
            AccountService accountService = new AccountService();
            EmergencyOptionViewModel emergencyOption = await accountService.EmergencyOptionInfo();
            // A null reply leaves both entries as they are.
            if (emergencyOption != null)
            {
                txtFullName.Text = emergencyOption.ContactName;
                txtPhone.Text = emergencyOption.PhoneNumber;
            }
        }
    }
}
