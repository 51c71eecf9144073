/*
 * Lists notifications in a ListView, with an activity indicator bound to the page's IsBusy.
 * Assigning ViewModel rebuilds the cell template and points the list at the new collection; each
 * cell receives that collection and this page. Each time the page appears, it sets its title
 * again, posts a read request and resets the root page's notification toolbar icon.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

using LanreRia.Services.Models;
using LanreRia.Models;

using LanreRia.Services;


namespace LanreRia.Shared.Pages
{
    public class NotiPage : ContentPage
    {
        #region Contruct
      
        public ListView list;
           

        RootPage _root;

        ActivityIndicator ai;
        public NotiPage(RootPage main)
        {
            _root = main;

            SetValue(Page.TitleProperty, Services.Resources.AppResource.NotiPage_title);
            this.SetBinding(Page.IconProperty, "Icon");

            list = new ListView();
            list.HasUnevenRows = true;
            list.SeparatorVisibility = SeparatorVisibility.None;

            var layout = new StackLayout();
            layout.Children.Add(list);



            ai = new ActivityIndicator();
            ai.IsRunning = true;
            ai.IsEnabled = true;
            ai.BindingContext = this;
            // The indicator's visibility follows IsBusy because the binding's context is the page
            // itself.
            ai.SetBinding(IsVisibleProperty, "IsBusy");

            layout.Children.Add(ai);

            this.Content = layout;
        }
        #endregion
       
        public DataTemplate Cell { get; private set; }
        public ObservableCollection<ud_BELRINONotification> ViewModel_ = new ObservableCollection<ud_BELRINONotification>();
        /// <summary>
        /// Only this setter calls BindingList. Assigning the public ViewModel_ field directly
        /// changes the collection without rebinding the list.
        /// </summary>
        public ObservableCollection<ud_BELRINONotification> ViewModel
        {
            get
            {
                return this.ViewModel_;
            }

            set
            {
                this.ViewModel_ = value;

                BindingList();
            }
        }

        #region Binding
        private void BindingList()
        {
            // ViewModel is read each time a cell is created, so cells get whichever collection is
            // current at that moment.
            Cell = new DataTemplate(() => { return new CustomViews.NotiCell(ViewModel, this); });

            Cell.SetBinding(CustomViews.NotiCell.IdProperty, "NotificationId");
            Cell.SetBinding(CustomViews.NotiCell.TypeProperty, "Type");
            Cell.SetBinding(CustomViews.NotiCell.StatusProperty, "Status");
            Cell.SetBinding(CustomViews.NotiCell.ReferenceIdProperty, "ReferenceId");
            Cell.SetBinding(CustomViews.NotiCell.ToUserProperty, "ToUser");
            Cell.SetBinding(CustomViews.NotiCell.NotificationProperty, "ud_BELRINONotification");
            list.ItemTemplate = Cell;
            list.ItemsSource = ViewModel;
        }

        #endregion
      
        #region Call From Cell
        private async void TapBack_Tapped(object sender, EventArgs e)
        {
            await this.Navigation.PopModalAsync();
        }
        #endregion From Cell

        #region Event
        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetValue(Page.TitleProperty, Services.Resources.AppResource.NotiPage_title);
            this.UpdateChildrenLayout();

            ReadNoti();

        }

        private async void ReadNoti()
        {
         
            // The read request carries a newly constructed notification with no fields set.
            var action = await new NotificationService().PostRead(new ud_BELRINONotification());


            // The icon is reset after the request finishes, whatever the request returns.
            this._root.tbNoti.Icon = "topbar_icon_notification";


        }
      
        /// <summary>
        /// Runs the root page's LoadData. It is public, so code that holds this page, such as the
        /// cells built in BindingList, can ask for it.
        /// </summary>
        public void ReloadRoot()
        {
            _root.LoadData();
        }
       
    }
    #endregion

}
