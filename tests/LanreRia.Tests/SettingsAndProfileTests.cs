/*
 * Two end-to-end tests cover settings and the profile. The first starts with no stored language
 * and expects Vietnamese text. It then stores English and restarts the app, switches languages
 * back and forth in Settings, rates a place and opens the wall after each switch. Finally it
 * restarts again to check that the last choice is kept. The second test saves a profile only after
 * an empty full name has been refused, and checks the new name and avatar on the Backend.
 */
using LanreRia.Services.Resources;
using Xunit;

namespace LanreRia.Tests
{
    public class SettingsAndProfileTests
    {
        [Fact]
        public void VietnameseFirstThenTheChosenLanguageIsShownAndKeptForTheNextStart()
        {
            // A null language leaves nothing stored, and the app starts with Vietnamese sign-in
            // text.
            using var app = new AppDriver(language: null);
            Assert.Contains("button: ĐĂNG NHẬP", app.Screen);
            app.Quit();
            // The language is stored while the app is quit, so the following Start reads it.
            app.StoreLanguage("en-US");
            app.Start();
            app.LogInToMap();
            app.TapMap("21.0035,105.8420");
            app.Tap("menu");
            app.Tap("row: Setting");
            app.Tap("link: Language");
            app.Choose("Vietnamese");
            Assert.Equal("vi-VN", AppResource.Culture.Name);
            Assert.Contains("==== Cài đặt", app.Screen);
            // Each return to the map in another language refreshes the map and the wall.
            app.Do("back");
            app.Tap("menu");
            // The menu label is read from AppResource, because the menu is in Vietnamese at this
            // point.
            app.Tap("row: " + AppResource.Menu_setting);
            app.Tap("link: Ngôn ngữ");
            app.Choose("Tiếng Anh");
            Assert.Equal("en-US", AppResource.Culture.Name);
            Assert.Contains("link: Language", app.Screen);
            app.Do("back");
            app.Tap("smile.png");
            app.Tap("SUBMIT");
            app.Choose("Public");
            app.Answer("Thank you for rating!");
            // The pharmacy at the tapped point has the place id "p-pharmacy".
            Assert.Contains(app.Backend.Ratings, r => r.UserId == 1 && r.PlaceId == "p-pharmacy");
            app.Tap("tab: Notifications Wall");
            // After the language changes, the wall shows exactly one page of PageLimit posts, with
            // no duplicates from the refreshes.
            Assert.Equal(Shared.Helpers.Constants.PageLimit, WallTests.Posts(app));
            // Clearing Culture before the restart means the value read back at the end can only
            // come from the stored choice.
            AppResource.Culture = null;
            app.Quit();
            app.Start();
            Assert.Equal("en-US", AppResource.Culture.Name);
        }

        [Fact]
        public void ProfileIsSavedWithANewNameAndAvatar()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            app.Tap("menu");
            app.Tap("row: Profile");
            app.Tap("button: Profile");
            app.Type("'Full name'", "");
            app.Tap("toolbar: Save");
            app.Answer("Please input full name");
            app.Type("'Full name'", "Alice Tran");
            // The photo is supplied before Change Avatar is tapped, so that tap picks it up.
            app.PhotoFile();
            app.Tap("Change Avatar");
            app.Tap("toolbar: Save");
            Assert.Contains("==== Account Setting", app.Screen);
            var alice = app.Backend.Users[0];
            Assert.Equal("Alice Tran", alice.FullName);
            // Files is keyed by the avatar name saved on the user record.
            Assert.Equal(29, app.Backend.Files[alice.Avatar].Length);
        }
    }
}
