/*
 * These tests call the service clients directly, without the UI. They check how the clients behave
 * when the Backend refuses a request and when nothing is reachable at all. They check that nearby
 * place search orders and filters its results the same way under a culture that uses a comma as
 * the decimal separator. They also check that every string in AppResource has both an English and
 * a Vietnamese value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LanreRia.Models;
using LanreRia.Services;
using LanreRia.Services.Resources;
using Xunit;

namespace LanreRia.Tests
{
    public class ServiceRuleTests
    {
        [Fact]
        public void ClientsFallBackToAnEmptyListOrFalseWhenTheServerRefusesOrIsDown()
        {
            using var app = new AppDriver();
            var url = Services.Helpers.Constants.BaseUrl;
            // The loopback port stands for a server that cannot be reached, so each call fails at
            // the connection rather than being refused.
            foreach (var baseUrl in new[] { url, "http://127.0.0.1:9/" })
            {
                // BaseUrl is a static value that the clients read, so it is set before they are
                // constructed and restored afterwards.
                Services.Helpers.Constants.BaseUrl = baseUrl;
                var wall = new WallService();
                // In both passes the calls must not throw; they yield an empty list or false.
                Assert.Empty(wall.GetWall(app.Backend.Circles[0].CircleId.ToString(), true, null, 10).Result);
                Assert.False(wall.Hide(new ud_BELRINOHide { WallId = app.Backend.Ratings[0].Id }).Result);
                Assert.False(wall.Report(new ud_BELRINOReport { WallId = app.Backend.Ratings[0].Id }).Result);
            }
            // This call still uses the unreachable address, and a null results list counts as
            // empty through the ?? new() fallback.
            Assert.Empty(new PlaceService().NearBySearch(21.003, 105.840, 1000, "all").Result.results ?? new());
            Services.Helpers.Constants.BaseUrl = url;
            // Since both Report calls failed, the Backend holds no reports.
            Assert.Empty(app.Backend.Reports);
        }

        [Fact]
        public void NearbySearchKeepsTheTypeWithinTheRadiusNearestFirstInAnyCulture()
        {
            using var app = new AppDriver();
            var culture = CultureInfo.CurrentCulture;
            // vi-VN writes 21.003 as "21,003", so any coordinate formatted with the current
            // culture would change the query.
            CultureInfo.CurrentCulture = new CultureInfo("vi-VN");
            try
            {
                var places = new PlaceService();
                // The results are listed nearest first and are filtered by type "all".
                Assert.Equal(new[] { "Long Chau Pharmacy", "Bach Mai Hospital", "Vietcombank Kim Lien" },
                    places.NearBySearch(21.003, 105.840, 1000, "all").Result.results.Select(p => p.name));
                Assert.Equal(new[] { "Bach Mai Hospital" }, places.NearBySearch(21.003, 105.840, 5000, "hospital").Result.results.Select(p => p.name));
                // With a 5 km radius only the nearby hospital is found, while 2,000 km also
                // reaches the hospital in Ho Chi Minh City, about 1,100 km away.
                Assert.Equal(new[] { "Bach Mai Hospital", "Ho Chi Minh City Hospital" },
                    places.NearBySearch(21.003, 105.840, 2000000, "hospital").Result.results.Select(p => p.name));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EveryResourceHasAnEnglishAndAVietnameseText()
        {
            // Reflection collects every public static string property of AppResource.
            var strings = typeof(AppResource).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToList();
            // GetResourceSet is called with tryParents false, so a key missing from the Vietnamese
            // set reads as null rather than falling back to the English value.
            var vietnamese = AppResource.ResourceManager.GetResourceSet(new CultureInfo("vi"), true, false);
            Assert.All(strings, p => Assert.False(string.IsNullOrEmpty(vietnamese.GetString(p.Name)), p.Name));
            try
            {
                foreach (var (language, text) in new[] { ("en-US", "Wanna tell us something?"), ("vi-VN", "Bạn muốn nói gì với chúng tôi?") })
                {
                    AppResource.Culture = new CultureInfo(language);
                    // GetValue(null) reads each static property under the AppResource.Culture just
                    // set.
                    Assert.All(strings, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
                    Assert.Equal(text, AppResource.Request_Title);
                }
            }
            finally
            {
                // Setting Culture back to null returns AppResource to its default lookup for later
                // tests.
                AppResource.Culture = null;
            }
        }
    }
}
