/*
 * The backend's addresses. RestUrl takes the controller path as format argument 0. The base address is a setting:
 * the LANRERIA_BASE_URL environment variable, or the server stand-in on this machine.
 */
using System;

namespace LanreRia.Services.Helpers
{
    public static class Constants
    {
        public static string BaseUrl = Environment.GetEnvironmentVariable("LANRERIA_BASE_URL") ?? "http://127.0.0.1:5080/";

        public static string RestUrl => BaseUrl + "{0}";

        /// <summary>Avatars are served under BaseUrl + "Avatar/".</summary>
        public static string AvatarUrl => BaseUrl;

        /// <summary>The place search (nearby, detail, autocomplete).</summary>
        public static string PlacesUrl => BaseUrl + "places/";

        /// <summary>The Application.Current.Properties key that holds the session token.</summary>
        public const string TokenKey = "BELRINO_Token";
    }
}
