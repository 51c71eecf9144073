/*
 * Wall tests log in, open the Notifications Wall tab, and count posts by their "Visit N:" labels.
 * ScrollToEnd feeds raw scroll positions to the wall's scroll view on the host, then renders the
 * page so it can react. One test pages to the end and then reports, opens, hides and navigates
 * from posts. The other checks that repeated end-of-wall events load no extra pages, and that
 * refresh adds only a newer post, placed above the older ones.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xunit;

namespace LanreRia.Tests
{
    public class WallTests
    {
        /// <summary>
        /// Each seeded post's comment starts with "Visit" and a number, so counting those labels
        /// counts the posts on screen.
        /// </summary>
        internal static int Posts(AppDriver app) => Regex.Matches(app.Screen, @"Visit \d+:").Count;

        /// <summary>Scroll events as the platform sends them, at these distances from the end of the wall.</summary>
        static void ScrollToEnd(AppDriver app, params double[] fromEnd)
        {
            // This is the first ScrollView inside the list of the MasterPage shown as the root's
            // Detail.
            var scroll = ((Shared.Pages.MasterPage)app.Root.Detail).List.Descendants().OfType<ScrollView>().First();
            app.Host.Do(() =>
            {
                foreach (var distance in fromEnd)
                    ((IScrollViewController)scroll).SetScrolledPosition(0, scroll.ContentSize.Height - scroll.Height - distance);
            });
            app.Render();
        }

        [Fact]
        public void WallPagesReportsHidesAndOpensAPostsPlaceAndPhoto()
        {
            using var app = new AppDriver();
            // The file is attached before login so that the wall loads the post with its photo.
            app.Backend.Ratings[0].Files.Add("visit1.png");
            app.LogInToMap();
            app.Tap("tab: Notifications Wall");
            Assert.Equal(Shared.Helpers.Constants.PageLimit, Posts(app));
            // Fractional pixels leave the end a little short.
            ScrollToEnd(app, 0.4);
            // 12 is every seeded post, since later paging and refresh add no more until a 13th
            // post exists.
            Assert.Equal(12, Posts(app));

            app.Tap("tap area");
            app.Choose("Report this");
            app.Answer("Thanks");
            Assert.Equal(app.Backend.Ratings[0].Id, app.Backend.Reports.Single());

            // The second tap area on a post opens its photo, whose address is BaseUrl plus
            // "Attachments/" and the file name.
            app.Tap("tap area", 2);
            Assert.Contains("image: Uri: " + Services.Helpers.Constants.BaseUrl + "Attachments/visit1.png", app.Screen);
            app.Do("back");

            app.Tap("tap area");
            app.Choose("Hide this");
            Assert.DoesNotContain("Visit 1:", app.Screen);
            // Hiding removes the post from the screen and records its id in the user's Hidden
            // list.
            Assert.Contains(app.Backend.Ratings[0].Id, app.Backend.Users[0].Hidden);

            app.Tap("tap area");
            app.Choose("Go to");
            Assert.Contains("tab: Alerts (shown)", app.Screen);
            // Go to switches to the map tab and shows the post's place with its address.
            Assert.Contains("2 Kim Lien, Hanoi", app.Screen);
        }

        [Fact]
        public void PagingStopsAfterTheLastPostAndRefreshAddsOnlyNewerOnes()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            app.Tap("tab: Notifications Wall");
            // Two scroll events at the end, half a pixel apart, before the next page arrives.
            ScrollToEnd(app, 0, -0.5);
            // Two end events in quick succession still yield the same 12 posts, with no page
            // loaded twice.
            Assert.Equal(12, Posts(app));
            app.Do($"scroll {app.Find("scroll")}");
            // A further scroll after the last post loads nothing.
            Assert.Equal(12, Posts(app));
            app.Backend.Ratings.Add(new Server.Rating { UserId = 2, PlaceId = "p-bank", Comment = "Visit 13: new" });
            app.Tap("pull to refresh");
            app.Tap("pull to refresh");
            // Refreshing twice adds the new post only once.
            Assert.Equal(13, Posts(app));
            // The newer post is shown above the older ones, and the screen is passed as the
            // failure message.
            Assert.True(app.Screen.IndexOf("Visit 13:") < app.Screen.IndexOf("Visit 1:"), app.Screen);
        }
    }
}
