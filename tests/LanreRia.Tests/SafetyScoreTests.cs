/*
 * Two end-to-end tests drive the app through AppDriver to a fixed map point and rate the place
 * found there, checking both the rendered screen text and what the Backend stored. The first
 * rating carries a comment and a photo, and is read back through the place detail. The second test
 * first ticks the Safety Score Option checkbox in settings. From then on, submitting a rating
 * opens a request form whose fields are checked one at a time. Once that request is sent, a later
 * submit only reports the ask as sent and stores no rating for user 1.
 */
using System.Linq;
using Xunit;

namespace LanreRia.Tests
{
    public class SafetyScoreTests
    {
        [Fact]
        public void PlaceIsRatedWithAReviewAndPhotoAndItsDetailShown()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            // The same coordinate string is tapped three times in this test, and each tap reopens
            // the place at that point.
            app.TapMap("21.0035,105.8420");
            app.Tap("link: Tells us why");
            app.Choose("Harassment");
            Assert.Contains("Whistling", app.Screen);
            app.Tap("ss_harassment");
            // Tapping the harassment category shows "No Data" because nothing of that kind has
            // been recorded at this point yet.
            Assert.Contains("No Data", app.Screen);
            app.TapMap("21.0035,105.8420");
            Assert.Contains("Long Chau Pharmacy", app.Screen);
            app.Tap("smile.png");
            app.Type("editor:", "Kind staff");
            // PhotoFile is set up before the camera is tapped, so a picture is ready when "Take a
            // photo" is chosen.
            app.PhotoFile();
            app.Tap("camera");
            app.Choose("Take a photo");
            app.Tap("SUBMIT");
            app.Choose("Public");
            Assert.Contains("DETAIL", app.Screen);
            app.Answer("Thank you for rating!");
            var rating = app.Backend.Ratings.First(r => r.Comment == "Kind staff");
            // User id 1 is the account LogInToMap signs in with by default, and the rating must
            // carry at least one file from the photo.
            Assert.Equal(1, rating.UserId);
            Assert.NotEmpty(rating.Files);
            app.TapMap("21.0035,105.8420");
            Assert.Contains("Alice Nguyen", app.Screen);
            app.Tap("tap area");
            Assert.Contains("==== Quality of Services", app.Screen);
            // The attitudes entry counts 1, which is the single rating just posted.
            Assert.Contains("- Attitudes\n    1\n", app.Screen);
        }

        [Fact]
        public void InformingTheOrganisationAsksForAnAttachmentFirstThenWaits()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            app.Tap("menu");
            app.Tap("row: Setting");
            app.Tap("Safety Score Option");
            // Ticking this option is what makes the next SUBMIT open the request form instead of
            // storing a rating.
            app.Tap("checkbox: unchecked");
            app.Do("back");
            app.Do("back");
            app.TapMap("21.0035,105.8420");
            app.Tap("smile.png");
            app.Tap("SUBMIT");
            app.Choose("Public");
            app.Answer("Wanna tell us something?");
            // 31 February is not a real date, so it is refused with the format message, while 28
            // February is accepted.
            app.Type("'Birthday'", "31/02/1990");
            app.Tap("SUBMIT");
            app.Answer("right format of birthday");
            app.Type("'Birthday'", "28/02/1990");
            app.Tap("SUBMIT");
            app.Answer("Please input gender");
            // Gender option 1 is picked, and the recorded request holds "Female" for it.
            app.Do($"pick {app.Find("'Gender'")} 1");
            foreach (var field in new[] { "'IC'", "'Address'", "'Job'", "'Reason'" })
                app.Type(field, "x");
            app.Tap("SUBMIT");
            app.Answer("Your ask has sent!");
            Assert.Contains(app.Backend.Received, r => r is Models.RequestAttachModels m && m.Birthday == "28/02/1990" && m.Gender == "Female");
            app.TapMap("21.0035,105.8420");
            app.Tap("smile.png");
            app.Tap("SUBMIT");
            app.Choose("Public");
            app.Answer("Your ask has sent!");
            // The second submit only answers "sent" again, so no rating for user 1 exists at all.
            Assert.DoesNotContain(app.Backend.Ratings, r => r.UserId == 1);
        }
    }
}
