/*
 * Searches places through the place search at Constants.PlacesUrl (nearby by location, radius and type; a place's
 * detail by id; suggestions for typed text) and saves a shown place to the backend. A failed search gives an empty
 * result, never an exception.
 */
namespace LanreRia.Services
{
    using Helpers;
    using LanreRia.Models;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;

    public class PlaceService
    {
        private readonly BELRINOHttpClient Client = new BELRINOHttpClient();

        static string LatLng(double lat, double lng) => string.Format(CultureInfo.InvariantCulture, "{0},{1}", lat, lng);

        /// <summary>Type "all" searches every type.</summary>
        public Task<RootObject> NearBySearch(double lat, double lng, int radius, string type) =>
            Client.GetJsonAsync(new Uri(Constants.PlacesUrl + "nearbysearch/json?location=" + LatLng(lat, lng) + "&radius=" + radius
                + "&type=" + Uri.EscapeDataString(type)), new RootObject());

        public Task<RootObjectPlaceDetail> PlaceDetail(string placeId) =>
            Client.GetJsonAsync(new Uri(Constants.PlacesUrl + "details/json?placeid=" + Uri.EscapeDataString(placeId ?? "")), new RootObjectPlaceDetail());

        public Task<List<ResultTerm>> AutoComplete(string input, double lat, double lng) =>
            Client.GetJsonAsync(new Uri(Constants.PlacesUrl + "autocomplete/json?input=" + Uri.EscapeDataString(input ?? "")
                + "&location=" + LatLng(lat, lng)), new List<ResultTerm>());

        public Task<bool> Save(ud_BELRINOLocation location) =>
            Client.PostJsonAsync(new Uri(string.Format(Constants.RestUrl, "api/Location")), location);
    }
}
