// Stand-in for Xamarin.Forms.Maps (not served here): a map that draws nothing but keeps its pins and region, and a geocoder.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => $"{Latitude:0.#####}, {Longitude:0.#####}";
    }

    public struct Distance
    {
        public double Meters { get; private set; }
        public static Distance FromMiles(double miles) => new Distance { Meters = miles * 1609.344 };
    }

    public class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan { Center = center, Radius = radius };
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
    }

    public class Map : View
    {
        public Map() { }
        public Map(MapSpan region) { VisibleRegion = region; }
        public bool IsShowingUser { get; set; }
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public MapSpan VisibleRegion { get; private set; }
        /// <summary>
        /// The region is set at once here. In Xamarin.Forms.Maps, VisibleRegion follows only after
        /// the platform map has moved.
        /// </summary>
        public void MoveToRegion(MapSpan region) => VisibleRegion = region;
    }

    /// <summary>The platform geocoder is not here: a position's address is its coordinates.</summary>
    public class Geocoder
    {
        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position) =>
            Task.FromResult<IEnumerable<string>>(new[] { position.ToString() });
    }
}
