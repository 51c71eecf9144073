/*
 * Three end-to-end tests cover map search, circle invites, and circle management. Search is run
 * both from typed text and from a category button, and each result opens the Alerts tab on the
 * map. For invites, one user adds another to a circle, and the other accepts through a
 * notification that is pushed while the notification page is open. The circle test creates a
 * circle from a default type, renames one, and blocks a member. Every test then checks that the
 * Backend lists changed as well.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace LanreRia.Tests
{
    public class SearchAndCircleTests
    {
        [Fact]
        public void SearchSuggestsPlacesAndShowsTheChosenOneOnTheMap()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            app.Tap("abc_ic_search");
            app.Type("'Type your places here'", "pho");
            app.Tap("row: Pho Thin - 13 Lo Duc, Hanoi");
            // Choosing a suggestion switches to the Alerts tab and centres the map on that place's
            // coordinates.
            Assert.Contains("tab: Alerts (shown)", app.Screen);
            Assert.Contains("map at 21.018, 105.855", app.Screen);
            app.Tap("abc_ic_search");
            app.Tap("button: Hospitals");
            Assert.Contains("tab: Alerts (shown)", app.Screen);
            Assert.Contains("place: Bach Mai Hospital", app.Screen);
        }

        [Fact]
        public void NotificationInvitesToACircleThatAcceptingJoins()
        {
            using var app = new AppDriver();
            // The test signs in as the second seeded user, who sends the invite.
            app.LogInToMap("bob@example.com", "bob123");
            app.Tap("toolbar: Friends");
            app.Tap("row: Co-Worker");
            app.Tap("img_carousel_add_member");
            // A second letter typed while the first lookup is pending.
            var search = app.Find("'Type email here'");
            // Do receives both typing commands in one call, so the second text is typed before the
            // first lookup returns, and exactly one matching row must appear, not one per lookup.
            Assert.Single(Regex.Matches(app.Do($"type {search} al", $"type {search} alice"), "row: Alice Nguyen"));
            app.Tap("row: Alice Nguyen");
            // Answer is called with an empty expectation for each of the two prompts that follow
            // choosing the member.
            app.Answer("");
            app.Answer("");
            app.Tap("menu");
            app.Tap("row: Logout");
            app.LogInToMap();
            Assert.Contains("toolbar: Friends ▼", app.Screen);
            app.Tap("topbar_icon_notification_new");
            // A notification to view arrives while the page is open, as the push receiver hands it on.
            Assert.DoesNotContain("[host]", app.Printed(() => app.Host.Do(() => app.Root.Noti = new Models.ud_BELRINONotification { ViewAction = true, Type = 1 })));
            // Render returns the screen after the page has handled the arriving notification.
            Assert.Contains("Bob Tran invites you to the circle Co-Worker", app.Render());
            app.Tap("ACCEPT");
            Assert.DoesNotContain("invites you", app.Screen);
            app.Do("back");
            // Back on the map, the icon file without the "_new" suffix shows that nothing unread
            // remains.
            Assert.Contains("File: topbar_icon_notification\n", app.Screen);
            // Accepting adds a member row for user 1 in the second circle with Status 1.
            Assert.Contains(app.Backend.Members, m => m.UserId == 1 && m.CircleId == app.Backend.Circles[1].CircleId && m.Status == 1);
        }

        [Fact]
        public void CirclesAreAddedFromTheDefaultTypesRenamedAndTheirPeopleBlocked()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            app.Tap("toolbar: Friends");
            app.Tap("Create circle now?");
            // The default type button fills in the circle name, and entering the name field
            // submits it.
            app.Tap("button: Siblings");
            app.Do($"enter {app.Find("'Give a name for new circle'")}");
            app.Answer("Successful");
            Assert.Contains("row: Siblings", app.Screen);
            Assert.Contains(app.Backend.Circles, c => c.Name == "Siblings" && c.CreatedBy == 1);
            app.Do("back");
            app.Tap("menu");
            app.Tap("row: Circle Option");
            app.Tap("row: Friends");
            app.Tap("Rename circle");
            app.Type("'': Friends", "Family");
            app.Tap("button: Save");
            // The first circle's name changes on the Backend after Save.
            Assert.Equal("Family", app.Backend.Circles[0].Name);
            app.Tap("row: bob@example.com");
            // The action menu is cancelled once, which changes nothing, before it is opened again
            // to block.
            app.Do("cancel");
            app.Tap("row: bob@example.com");
            app.Choose("Block person");
            // User 2 ends up in the first user's Blocked list.
            Assert.Contains(2, app.Backend.Users[0].Blocked);
        }
    }
}
