/*
 * Builds, in code, a screen for one circle: a header with the circle's name and an edit button, a
 * member list, a busy indicator and a leave button. Each time the page appears, BindingPeoples
 * fetches the members from CircleUserService and replaces the list's ItemsSource. Tapping a member
 * opens an action sheet; block, unblock and remove call the service and reload the list on
 * success. The edit button switches between a label and an entry, and saving sends the circle
 * record to CircleService. A successful rename or leave also calls BindingCircles on the parent
 * CirclePage, and the page's IsBusy drives the indicator's visibility.
 */
using System;
using LanreRia.Services.Resources;
using LanreRia.Services;
using LanreRia.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin;
using LanreRia.Shared.CustomViews;
using LanreRia.Shared.Helpers;

namespace LanreRia.Shared.Pages
{
	public class CircleOptionPage : ContentPage
    {
        /// <summary>
        /// The circle being managed. Its Name is overwritten after a successful rename, and its
        /// CircleId keys every service call made here.
        /// </summary>
        objCircle Circle;
        ListView listPeoples;
        ActivityIndicator ai;
        Label lblName;
        ImageButton btnEdit;
        StackLayout stackCircleName;
        Entry txtName;
        /// <summary>
        /// Parent page whose BindingCircles is called after a rename or a leave so its list shows
        /// the change.
        /// </summary>
        CirclePage circlePage;

		public CircleOptionPage (objCircle circle, CirclePage page)
		{
            Circle = circle;
            circlePage = page;

            Title = AppResource.CircleOptionPage_title;
            this.SetBinding(IconProperty, "Icon");

            #region GUI

            var mainLayout = new StackLayout();

            var imgCircle = new Image
            {
                Source = "circle_image_1.png",
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 55,
                HeightRequest = 55
            };

            lblName = new Label
            {
                Text = circle.Name,
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center
            };

            // Holds either lblName or txtName, never both. BtnEdit_Clicked swaps them when
            // entering and leaving edit mode.
            stackCircleName = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = { lblName }
            };

            // Not added to any layout here; it appears only when BtnEdit_Clicked puts it in place
            // of lblName.
            txtName = new Entry
            {
                WidthRequest = 180,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            btnEdit = new ImageButton
            {
                HeightRequest = 45,
                WidthRequest = 70,
                Text = AppResource.CircleOptionPage_btnEdit,
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center
            };
            btnEdit.Clicked += BtnEdit_Clicked;

            // The edit button is shown only when Circle.CanEdit is true, so users without that
            // right cannot rename.
            var stackEdit = new StackLayout
            {
                Children = { btnEdit },
                Padding = new Thickness(5, 3, 10, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = Circle.CanEdit
            };

            var stack = new StackLayout
            {
                Children = { imgCircle, stackCircleName, stackEdit },
                Padding = new Thickness(10, 10, 5, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };

            mainLayout.Children.Add(stack);

            listPeoples = new ListView
            {
                RowHeight = 70
            };

            // Each binding path names a property read from the list items, which the selection
            // handler treats as objPeopleInCircle.
            var dataTemplate = new DataTemplate(typeof(FriendCell));
            dataTemplate.SetBinding(FriendCell.UserIdProperty, "UserId");
            dataTemplate.SetBinding(FriendCell.NameProperty, "Name");
            dataTemplate.SetBinding(FriendCell.AvatarUrlProperty, "AvatarUrl");
            dataTemplate.SetBinding(FriendCell.IsAdminProperty, "IsAdmin");
            dataTemplate.SetBinding(FriendCell.IsBlockedProperty, "IsBlocked");
            // EnableCmd is set to the constant true for every row instead of being bound to a
            // property.
            dataTemplate.SetValue(FriendCell.EnableCmdProperty, true);

            listPeoples.ItemTemplate = dataTemplate;

            listPeoples.ItemSelected += async (sender, e) =>
            {
                // Setting SelectedItem to null, as the remove branch and the leave handler do,
                // raises ItemSelected again with a null item; this return ignores that event.
                if (e.SelectedItem == null)
                    return;

                var people = e.SelectedItem as objPeopleInCircle;

                // The user's own row is skipped by comparing display names, so no action sheet
                // opens for it.
                if (people.Name == Constants.UserName)
                    return;

                string strselect = "";
                // An admin member (IsAdmin == 1), or any member when the circle cannot be edited,
                // gets only block or unblock; otherwise remove is also offered. For example, a
                // non-admin in an editable circle gets both choices.
                if (people.IsAdmin == 1 || Circle.CanEdit == false)
                {
                    if (people.IsBlocked)
                        strselect = await DisplayActionSheet(people.Name, AppResource.Cancel, null, AppResource.CircleOptionPage_UnBlockPerson);
                    else
                        strselect = await DisplayActionSheet(people.Name, AppResource.Cancel, null, AppResource.CircleOptionPage_BlockPerson);
                }
                else
                {
                    if (people.IsBlocked)
                        strselect = await DisplayActionSheet(people.Name, AppResource.Cancel, null, AppResource.CircleOptionPage_UnBlockPerson, AppResource.CircleOptionPage_RemovePerson);
                    else
                        strselect = await DisplayActionSheet(people.Name, AppResource.Cancel, null, AppResource.CircleOptionPage_BlockPerson, AppResource.CircleOptionPage_RemovePerson);
                }

                // The sheet returns the text of the chosen button, so choosing Cancel matches none
                // of these branches and nothing happens.
                if (strselect == AppResource.CircleOptionPage_BlockPerson)
                {
                    IsBusy = true;
                    var userSer = new CircleUserService();
                    var obj = new ud_BELRINOBlockFriend
                    {
                        FriendId = people.UserId
                    };
                    // Blocking sends only the member's user id, not the circle id.
                    var result = await userSer.BlockPerson(obj);
                    if (result)
                        BindingPeoples();
                    else
                        await DisplayAlert(AppResource.Error, "", AppResource.OK);

                    IsBusy = false;
                }
                else if (strselect == AppResource.CircleOptionPage_UnBlockPerson)
                {
                    IsBusy = true;
                    var userSer = new CircleUserService();
                    var obj = new ud_BELRINOBlockFriend
                    {
                        FriendId = people.UserId
                    };
                    var result = await userSer.UnblockPerson(obj);
                    if (result)
                        BindingPeoples();
                    else
                        await DisplayAlert(AppResource.Error, "", AppResource.OK);

                    IsBusy = false;
                }
                else if (strselect == AppResource.CircleOptionPage_RemovePerson)
                {
                    // Removal asks for confirmation first, with the member's name put into the
                    // message.
                    var answer = await DisplayAlert(AppResource.Confirm, string.Format(AppResource.CircleOptionPage_confirmRemove, people.Name), AppResource.Yes, AppResource.Cancel);
                    if (answer)
                    {
                        IsBusy = true;

                        var serv = new CircleUserService();
                        // Removal sends Status 2 with the member's UserId; leaving the circle
                        // sends the same Status with UserId 0.
                        var obj = new ud_BELRINOCircleUser
                        {
                            CircleId = Circle.CircleId,
                            UserId = people.UserId,
                            Status = 2
                        };
                        var result = await serv.Update(Circle.CircleId, obj);

                        if (result)
                            BindingPeoples();
                        else
                            await DisplayAlert(AppResource.Error, AppResource.CircleOptionPage_errorRemove, AppResource.OK);
                    }
                    IsBusy = false;
                }
                // Clearing the selection, whatever was chosen, lets the same row be tapped again.
                listPeoples.SelectedItem = null;
            };
            mainLayout.Children.Add(listPeoples);

            ai = new ActivityIndicator();
            ai.IsRunning = true;
            ai.IsEnabled = true;
            // With the page as binding context, the "IsBusy" path resolves to the page's own
            // IsBusy. The spinner always runs, and only its visibility changes.
            ai.BindingContext = this;
            ai.SetBinding(IsVisibleProperty, "IsBusy");

            mainLayout.Children.Add(ai);

            var btnLeave = new ImageButton
            {
                HeightRequest = 70,
                Text = AppResource.CircleOptionPage_btnLeave,
                FontSize = 15,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            btnLeave.Clicked += BtnLeave_Clicked;

            var stackLeave = new StackLayout
            {
                Children = { btnLeave },
                Padding = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            mainLayout.Children.Add(stackLeave);

            Content = mainLayout;

            #endregion
		}

        /// <summary>
        /// The button's current text selects the mode: while it reads the Edit caption, a click
        /// opens edit mode; otherwise the click saves the typed name.
        /// </summary>
        async void BtnEdit_Clicked(object sender, EventArgs e)
        {
            if (btnEdit.Text.Equals(AppResource.CircleOptionPage_btnEdit))
            {
                stackCircleName.Children.Remove(lblName);
                stackCircleName.Children.Add(txtName);
                txtName.Text = lblName.Text;
                txtName.Focus();
                btnEdit.Text = AppResource.CircleOptionPage_btnSave;
            }
            else
            {
                // An empty or whitespace-only name keeps edit mode open and sends nothing.
                if (string.IsNullOrEmpty(txtName.Text.Trim()))
                    return;

                try
                {
                    IsBusy = true;
                    var serv = new CircleService();
                    // The existing Status, CreatedBy and CreatedDate are copied so the update
                    // carries the whole record, with only the name changed.
                    var obj = new ud_BELRINOCircle
                    {
                        CircleId = Circle.CircleId,
                        Name = txtName.Text.Trim(),

                        Status = Circle.Status,
                        CreatedBy = Circle.CreatedBy,
                        CreatedDate = Circle.CreatedDate
                    };
                    var result = await serv.Update(Circle.CircleId, obj);

                    if (result)
                    {
                        // The label and the local circle change only after the service reports
                        // success; on failure the old name stays.
                        lblName.Text = Circle.Name = obj.Name;
                        circlePage.BindingCircles();
                    }
                    else
                        await DisplayAlert(AppResource.Error, AppResource.CircleOptionPage_errorRename, AppResource.OK);
                }
                catch (Exception ex)
                {
                    // Exceptions are reported to Insights and shown like a refused rename; the
                    // code below still leaves edit mode.
                    Insights.Report(ex);
                    await DisplayAlert(AppResource.Error, AppResource.CircleOptionPage_errorRename, AppResource.OK);
                }

                // The page returns to the label whatever the outcome, so a failed save drops the
                // typed text.
                stackCircleName.Children.Remove(txtName);
                stackCircleName.Children.Add(lblName);
                btnEdit.Text = AppResource.CircleOptionPage_btnEdit;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks for confirmation, then sends a circle-user update for UserId 0 with Status 2. On
        /// success it refreshes the parent list and closes this page.
        /// </summary>
        async void BtnLeave_Clicked(object sender, EventArgs e)
        {
            var question = AppResource.CircleOptionPage_question;

            var answer = await DisplayAlert(AppResource.Confirm, question, AppResource.Yes, AppResource.Cancel);

            if (answer)
            {
                IsBusy = true;

                var serv = new CircleUserService();
                var obj = new ud_BELRINOCircleUser
                {
                    CircleId = Circle.CircleId,
                    UserId = 0,
                    Status = 2
                };
                var res = await serv.Update(Circle.CircleId, obj);

                if (res)
                {
                    circlePage.BindingCircles();
                    // The parent is refreshed before the pop. BindingCircles is called without
                    // await, so the pop does not wait for it.
                    await Navigation.PopAsync();
                }
                else
                    await DisplayAlert(AppResource.Error, AppResource.CircleOptionPage_errorLeave, AppResource.OK);

            }

            // Runs even when the user cancels, clearing any leftover selection and the busy flag.
            listPeoples.SelectedItem = null;
            IsBusy = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading on every appearance keeps the member list current when the page is shown
            // again.
            BindingPeoples();
        }

        /// <summary>
        /// Async void, so callers cannot await it. It does nothing when Circle is null and
        /// otherwise sets IsBusy around the fetch.
        /// </summary>
        async void BindingPeoples()
        {
            if (Circle != null)
            {
                IsBusy = true;
                try
                {
                    var peoples = await new CircleUserService().GetPeopleInCircle(Circle.CircleId);
                    foreach (var item in peoples)
                    {
                        // Turns each avatar value into a full address. For example, "a.png"
                        // becomes Constants.AvatarUrl followed by "Avatar/a.png".
                        item.AvatarUrl = LanreRia.Services.Helpers.Constants.AvatarUrl + "Avatar/" + item.AvatarUrl;
                    }
                    listPeoples.ItemsSource = peoples;
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    // A failed load empties the list instead of keeping stale rows.
                    listPeoples.ItemsSource = null;
                }

                IsBusy = false;
            }
        }
    }
}
