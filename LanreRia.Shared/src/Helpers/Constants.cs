/*
 * The signed-in user, the keys of the stored settings, and the last known position.
 */
namespace LanreRia.Shared.Helpers
{
    public static class Constants
    {
        public const string AppTitle = "S-City";

        /// <summary>Application.Current.Properties keys.</summary>
        public const string language = "language";
        public const string BELRINO_Token = LanreRia.Services.Helpers.Constants.TokenKey;
        public const string Setting_SafetyScore = "Setting_SafetyScore";

        public static int UserId;
        public static string UserName;
        public static string FullName;
        /// <summary>The user's avatar file name under the server's Avatar/ folder.</summary>
        public static string AvatarUrl;

        /// <summary>The push token the platform registered, which login sends to the backend.</summary>
        public static string Device_Token;

        /// <summary>Wall posts asked for per page.</summary>
        public const int PageLimit = 10;

        public static double CurrentLat;
        public static double CurrentLng;
    }

    public static class Urls
    {
        public static string TermUrl => LanreRia.Services.Helpers.Constants.BaseUrl + "terms";
        public static string HelpUrl => LanreRia.Services.Helpers.Constants.BaseUrl + "help";
        public static string InstallUrl => LanreRia.Services.Helpers.Constants.BaseUrl + "install";
    }

    public class LatLon
    {
        public LatLon(double lat, double lon) { Lat = lat; Lon = lon; }
        public double Lat { get; }
        public double Lon { get; }
    }

    public static class Haversine
    {
        /// <summary>The great-circle distance in kilometres.</summary>
        public static double GetDistanceKM(LatLon from, LatLon to)
        {
            const double EarthRadiusKm = 6371;
            double dLat = ToRadians(to.Lat - from.Lat), dLon = ToRadians(to.Lon - from.Lon);
            double a = System.Math.Pow(System.Math.Sin(dLat / 2), 2)
                + System.Math.Cos(ToRadians(from.Lat)) * System.Math.Cos(ToRadians(to.Lat)) * System.Math.Pow(System.Math.Sin(dLon / 2), 2);
            return 2 * EarthRadiusKm * System.Math.Asin(System.Math.Sqrt(a));
        }

        static double ToRadians(double degrees) => degrees * System.Math.PI / 180;
    }
}
