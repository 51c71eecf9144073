/*
 * One notification: its message, and for a friend request (Type 1) an Accept button that joins the circle and reloads
 * the root page.
 */
using System;
using System.Collections.ObjectModel;
using LanreRia.Models;
using LanreRia.Services;
using LanreRia.Services.Resources;
using LanreRia.Shared.Pages;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    /// <summary>
    /// A list row for one notification, shown as its Message text, with an Accept button only for
    /// Type 1.
    /// </summary>
    public class NotiCell : ViewCell
    {
        public static readonly BindableProperty IdProperty = BindableProperty.Create<NotiCell, Guid>(p => p.Id, Guid.Empty);
        public static readonly BindableProperty TypeProperty = BindableProperty.Create<NotiCell, int?>(p => p.Type, null);
        public static readonly BindableProperty StatusProperty = BindableProperty.Create<NotiCell, int?>(p => p.Status, null);
        public static readonly BindableProperty ReferenceIdProperty = BindableProperty.Create<NotiCell, Guid?>(p => p.ReferenceId, null);
        public static readonly BindableProperty ToUserProperty = BindableProperty.Create<NotiCell, int?>(p => p.ToUser, null);
        public static readonly BindableProperty NotificationProperty = BindableProperty.Create<NotiCell, ud_BELRINONotification>(p => p.Notification, null);

        public Guid Id { get { return (Guid)GetValue(IdProperty); } set { SetValue(IdProperty, value); } }
        public int? Type { get { return (int?)GetValue(TypeProperty); } set { SetValue(TypeProperty, value); } }
        public int? Status { get { return (int?)GetValue(StatusProperty); } set { SetValue(StatusProperty, value); } }
        public Guid? ReferenceId { get { return (Guid?)GetValue(ReferenceIdProperty); } set { SetValue(ReferenceIdProperty, value); } }
        public int? ToUser { get { return (int?)GetValue(ToUserProperty); } set { SetValue(ToUserProperty, value); } }
        public ud_BELRINONotification Notification { get { return (ud_BELRINONotification)GetValue(NotificationProperty); } set { SetValue(NotificationProperty, value); } }

        /// <summary>
        /// Starts hidden; the BindingContextChanged handler shows it once the context turns out to
        /// be a friend request.
        /// </summary>
        readonly Button btnAccept = new Button { Text = AppResource.NotiCell_btnAccept, IsVisible = false };

        public NotiCell(ObservableCollection<ud_BELRINONotification> list, NotiPage page)
        {
            var message = new Label { TextColor = Color.Black };
            message.SetBinding(Label.TextProperty, "Message");
            btnAccept.Clicked += async (sender, e) =>
            {
                // The context is read at click time, so the notification accepted is the one the
                // cell shows at that moment.
                var notification = BindingContext as ud_BELRINONotification;
                // On true, the notification leaves the shared list, which drops its row, and the
                // root page reloads. On false, an error alert with an empty message is shown and
                // the row stays.
                if (await new NotificationService().PostAcceptFriend(notification))
                {
                    list.Remove(notification);
                    page.ReloadRoot();
                }
                else
                    await page.DisplayAlert(AppResource.Error, "", AppResource.OK);
            };
            View = new StackLayout { Padding = new Thickness(10, 5), Children = { message, btnAccept } };
            // Recomputed on every context change. A context that is not a notification, or whose
            // Type is null or 2, gives false, so the button hides again.
            BindingContextChanged += (sender, e) => btnAccept.IsVisible = (BindingContext as ud_BELRINONotification)?.Type == 1;
        }
    }
}
