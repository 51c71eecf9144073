/*
 * Works the side menu from the map and checks that it reaches the settings, circle and alerts
 * pages, and that the help and share rows send out the app's links. It also checks that a user's
 * map lists a place and that tapping a point shows its address and visit notes.
 */
using Xunit;

namespace LanreRia.Tests
{
    public class MenuAndMapTests
    {
        [Fact]
        public void MenuLeadsToEachPageAndSharesTheAppLinks()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            var printed = app.Printed(() =>
            {
                app.Tap("menu");
                app.Tap("row: How to use");
                app.Tap("row: Share");
            });
            Assert.Contains(Shared.Helpers.Urls.HelpUrl, printed);
            Assert.Contains(Shared.Helpers.Urls.InstallUrl, printed);
            app.Tap("row: Setting");
            Assert.Contains("link: Safety Score Option", app.Screen);
            app.Do("back");
            app.Tap("menu");
            app.Tap("row: Circle Option");
            Assert.Contains("==== My Circle", app.Screen);
            app.Do("back");
            app.Tap("menu");
            app.Tap("row: Alerts");
            app.Tap("tab: Notifications Wall");
            Assert.Contains("Visit 1: well lit", app.Screen);
        }

        [Fact]
        public void MapShowsMembersAndHistoryAndAClickFindsThePlace()
        {
            using var app = new AppDriver();
            app.LogInToMap("bob@example.com", "bob123");
            Assert.Contains("place: Long Chau Pharmacy", app.Screen);
            // This point lies just beside the pharmacy's listed place, and the page is expected to
            // show its address and the visit note.
            app.TapMap("21.0035,105.8420");
            Assert.Contains("12 Giai Phong, Hanoi", app.Screen);
            Assert.Contains("Visit 1: well lit", app.Screen);
        }
    }
}
