/*
 * Event data for map taps: the tapped position, plus the place id when a marker was hit.
 */
using System;
using Xamarin.Forms.Maps;

namespace LanreRia.Shared.Pages
{
    public class OnMapClickEventArgs : EventArgs
    {
        public Position Position { get; set; }
    }

    public class OnMarkerClickEventArgs : EventArgs
    {
        public Position Position { get; set; }

        public string Place_Id { get; set; }
    }
}
