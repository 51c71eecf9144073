/*
 * A map control whose pin-tap command, list of places and from/to direction are two-way bindable
 * properties, so values set on the view or on its binding source reach the other side. Callers
 * report a map tap with a coordinate, or a marker tap with a coordinate and a place id. The public
 * MapClick and MarkerClick methods wrap these values in event args and pass them to protected
 * virtual overloads. Those overloads raise OnMapClick or OnMarkerClick, so subclasses can override
 * them to intercept taps before subscribers see them.
 */
using System;
using System.Collections.Generic;
using LanreRia.Services.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace LanreRia.Shared.Pages
{
    public class CustomMapView : Xamarin.Forms.Maps.Map
    {
        public static readonly BindableProperty PinTappedCommandProperty =
            BindableProperty.Create<CustomMapView, Command>(x => x.PinTapped, null, BindingMode.TwoWay);

        public static readonly BindableProperty PlacesProperty =
                  BindableProperty.Create<CustomMapView, List<Result>>(p => p.Places, default(List<Result>), BindingMode.TwoWay);

        public static readonly BindableProperty DirectionProperty =
          BindableProperty.Create<CustomMapView, FromTo>(p => p.Direction, default(FromTo), BindingMode.TwoWay);

        public CustomMapView()
            : base()
        {
        }

        public CustomMapView(MapSpan region)
            : base(region)
        {

        }

        public string Text { get; internal set; }

        /// <summary>
        /// Reads and writes through PinTappedCommandProperty, so it changes with bindings as well
        /// as direct assignment. It stays null until a command is set.
        /// </summary>
        public Command PinTapped
        {
            get { return (Command)GetValue(PinTappedCommandProperty); }
            set { SetValue(PinTappedCommandProperty, value); }
        }

        public List<Result> Places
        {
            get { return (List<Result>)GetValue(PlacesProperty); }
            set { SetValue(PlacesProperty, value); }
        }

        public string SearchType { get; set; }

        public event EventHandler<OnMapClickEventArgs> OnMapClick;

        public event EventHandler<OnMarkerClickEventArgs> OnMarkerClick;

        public event EventHandler OnFinish;

        public FromTo Direction
        {
            get { return (FromTo)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        /// <summary>
        /// Wraps the tapped coordinate in event args and forwards it to the protected overload,
        /// which raises OnMapClick.
        /// </summary>
        public void MapClick(Xamarin.Forms.Maps.Position coordinate)
        {
            MapClick(new OnMapClickEventArgs()
            {
                Position = coordinate,

            });
        }

        /// <summary>
        /// Packs the coordinate and the marker's place id into one args object, so OnMarkerClick
        /// subscribers get both.
        /// </summary>
        public void MarkerClick(Position coordinate, string place_id)
        {
            MarkerClick(new OnMarkerClickEventArgs()
            {
                Position = coordinate,
                Place_Id = place_id,
            });
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null reference. With no subscribers the tap is
        /// dropped.
        /// </summary>
        protected virtual void MapClick(OnMapClickEventArgs e)
        {
            var handle = OnMapClick;
            if(handle != null)
                handle(this, e);
        }

        /// <summary>
        /// Uses the same local-copy pattern as MapClick, and a marker tap with no subscribers is
        /// likewise ignored.
        /// </summary>
        protected virtual void MarkerClick(OnMarkerClickEventArgs e)
        {
            var handle = OnMarkerClick;
            if(handle != null)
                handle(this, e);
        }
    }
}
