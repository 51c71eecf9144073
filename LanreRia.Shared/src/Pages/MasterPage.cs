/*
 * A tabbed container that holds the map tab first and the wall tab second, and passes itself to
 * both so they can call back into it. LoadPlaceByLatLng switches to the map tab and gives it the
 * place's coordinates and details. Switching to the wall tab reloads that tab's data for its
 * CircleId. When the page appears, tab titles are set from localized resources, then both tabs
 * refresh and the layout updates.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using LanreRia.Models;
using LanreRia.Shared.ViewModels;
using LanreRia.Shared.CustomViews;
using System.Runtime.CompilerServices;
using LanreRia.Shared.Pages;
using LanreRia.Services.Interface;
using LanreRia.Services.Resources;

namespace LanreRia.Shared.Pages
{
    public class MasterPage : TabbedPage
    {
        public RootPage Root;
        public MapPageAndroid Map { get; private set; }
        public WallPage List { get; private set; }

        public MasterPage(OptionItem menuItem, RootPage root)
        {
            Root = root;
            this.SetValue(IconProperty, menuItem.Icon);

            Map = new MapPageAndroid(this){ Icon = "tracking.png"};
            List = new WallPage(this){Icon = "safety.png"};

            Children.Add(Map);
            Children.Add(List);

            CurrentPageChanged += MasterPage_CurrentPageChanged;
        }

        public void LoadPlaceByLatLng(Services.Models.Result result)
        {
            // The map becomes the visible tab before it is asked to centre on the place.
            CurrentPage = Map;
            Map.LoadPlaceByLatLng(result.geometry.location.lat, result.geometry.location.lng, result, true);
        }

        void MasterPage_CurrentPageChanged(object sender, EventArgs e)
        {
            if (this.CurrentPage is WallPage)
            {
                List.LoadData(List.CircleId, false, false);
            }
        }

        protected override void OnAppearing()
        {

            // While the map title already equals the localized text, the title setting, refresh
            // and relayout are skipped.
            if (Map.Title != AppResource.Menu_map)
            {
                List.Title = AppResource.Menu_wall;
                Map.Title = AppResource.Menu_map;
                Map.refreshControl();
                List.refreshControl();
                UpdateChildrenLayout();
            }
        }
    }
}
