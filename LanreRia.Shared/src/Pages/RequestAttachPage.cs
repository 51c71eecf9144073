/*
 * Asks the backend to let the user inform the organisation with their ratings: birthday, gender, IC, address, job and
 * reason, each checked for being filled in and the birthday for its format. A sent request is pending until granted.
 */
using System;
using System.Globalization;
using LanreRia.Models;
using LanreRia.Services;
using LanreRia.Services.Resources;
using Xamarin.Forms;

namespace LanreRia.Shared.Pages
{
    public class RequestAttachPage : ContentPage
    {
        public RequestAttachPage()
        {
            Title = AppResource.RequestAttachPage_Title;
            BackgroundColor = Color.White;
            var birthday = new Entry { Placeholder = AppResource.RequestAttachPage_Birthday };
            var gender = new Picker { Title = AppResource.RequestAttachPage_Gender };
            // The picker lists Female, Male and Other in this order. SelectedIndex counts from 0
            // in that order, and -1 means nothing is picked.
            foreach (var item in new[] { AppResource.RequestAttachPage_Female, AppResource.RequestAttachPage_Male, AppResource.RequestAttachPage_Other })
                gender.Items.Add(item);
            var ic = new Entry { Placeholder = AppResource.RequestAttachPage_IC };
            var address = new Entry { Placeholder = AppResource.RequestAttachPage_Address };
            var job = new Entry { Placeholder = AppResource.RequestAttachPage_Job };
            var reason = new Entry { Placeholder = AppResource.RequestAttachPage_Reason };
            var btnSend = new Button { Text = AppResource.MapPageAndroid_btnSend, TextColor = Color.Black };

            btnSend.Clicked += async (sender, e) =>
            {
                // The checks run in form order and stop at the first failure, so only one missing
                // or bad field is reported per tap.
                string error = null;
                // An empty birthday is caught before the format check. The trimmed text must then
                // match day/month/year or day-month-year under the invariant culture, with one or
                // two digits for day and month. The parsed value is discarded.
                if (string.IsNullOrEmpty(birthday.Text))
                    error = AppResource.RequestAttachPage_EmptyBirthday;
                else if (!DateTime.TryParseExact(birthday.Text.Trim(), new[] { "dd/MM/yyyy", "dd-MM-yyyy", "d/M/yyyy", "d-M-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                    error = AppResource.RequestAttachPage_InvalidBirthday;
                else if (gender.SelectedIndex < 0)
                    error = AppResource.RequestAttachPage_EmptyGender;
                else if (string.IsNullOrEmpty(ic.Text))
                    error = AppResource.RequestAttachPage_EmptyIC;
                else if (string.IsNullOrEmpty(address.Text))
                    error = AppResource.RequestAttachPage_EmptyAddress;
                else if (string.IsNullOrEmpty(job.Text))
                    error = AppResource.RequestAttachPage_EmptyJob;
                else if (string.IsNullOrEmpty(reason.Text))
                    error = AppResource.RequestAttachPage_EmptyReason;
                // Any error ends the click here, so nothing is sent.
                if (error != null)
                {
                    await DisplayAlert(AppResource.Error, error, AppResource.OK);
                    return;
                }

                IsBusy = true;
                // The birthday goes as the trimmed text the user typed, not as a parsed date.
                // Gender goes as the picker's shown text, which comes from AppResource and so
                // follows the app's language.
                var result = await new AccountService().RequestAttach(new RequestAttachModels
                {
                    Birthday = birthday.Text.Trim(), Gender = gender.Items[gender.SelectedIndex], IC = ic.Text, Address = address.Text, Job = job.Text, Reason = reason.Text
                });
                IsBusy = false;
                // On success, the pending message is shown and the page is popped, which needs a
                // NavigationPage beneath it. On failure, the server's message is shown and the
                // form keeps its input.
                if (result.isSuccess)
                {
                    await DisplayAlert("", AppResource.RequestAttachPage_PendingMessage, AppResource.OK);
                    await Navigation.PopAsync();
                }
                else
                    await DisplayAlert(AppResource.Error, result.message, AppResource.OK);
            };

            Content = new ScrollView { Content = new StackLayout { Padding = 20, Children = { birthday, gender, ic, address, job, reason, btnSend } } };
        }
    }
}
