/*
 * Six end-to-end tests cover the account flow from start to password change. They check the first
 * screen and login validation, then device registration after login. They also check that a login
 * survives a restart until logout, and cover sign-up with activation by a mailed code. The last
 * two cover a mailed replacement password and a password change from the Profile menu. Each test
 * starts a fresh AppDriver, and most of them check the Backend's Users or Received requests as
 * well as the screen.
 */
using System.Linq;
using Xunit;

namespace LanreRia.Tests
{
    public class StartAndAccountTests
    {
        [Fact]
        public void StartShowsLoginOverTheRootPage()
        {
            using var app = new AppDriver();
            Assert.Contains("SIGN IN", app.Screen);
            // The main page is a NavigationPage whose root is RootPage, and the sign-in screen is
            // shown over it.
            Assert.IsType<Shared.Pages.RootPage>(((Xamarin.Forms.NavigationPage)app.Host.App.MainPage).RootPage);
        }

        [Fact]
        public void LoginChecksItsFieldsAndThePasswordThenRegistersTheDevice()
        {
            using var app = new AppDriver();
            app.Tap("SIGN IN");
            // Tapping SIGN IN with both fields empty gives the missing-input message before any
            // password check.
            app.Answer("Please input user name and password");
            app.LogIn("alice@example.com", "wrong");
            app.Answer("Incorrect user name or password");
            app.LogInToMap();
            Assert.Contains("toolbar: Friends ▼", app.Screen);
            // After login, a dictionary whose Token starts with "host-" must have reached the
            // Backend, which is the device registration.
            Assert.Contains(app.Backend.Received, r => r is System.Collections.Generic.Dictionary<string, object> d && $"{d["Token"]}".StartsWith("host-"));
        }

        [Fact]
        public void LoginLastsUntilLogout()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            // The preferences file must not contain the password in plain text, yet the restart
            // below still opens straight onto the map.
            Assert.DoesNotContain("alice123", System.IO.File.ReadAllText(Android.Preferences.PreferenceManager.FilePath));
            app.Quit();
            app.Start();
            Assert.Contains("toolbar: Friends ▼", app.Screen);
            app.Tap("menu");
            app.Tap("row: Logout");
            Assert.Contains("SIGN IN", app.Screen);
            // After logout, a restart shows the sign-in screen, so logout cleared the stored
            // login.
            app.Quit();
            app.Start();
            Assert.Contains("SIGN IN", app.Screen);
        }

        [Fact]
        public void SignUpThenActivateWithTheMailedCode()
        {
            using var app = new AppDriver();
            app.Tap("link: Sign Up");
            app.Type("'Email address'", "dan@example.com");
            app.Type("'Password'", "dan123");
            // The confirmation differs from the password on purpose, so the first SIGN UP is
            // refused.
            app.Type("'Confirm Password'", "dan124");
            app.Tap("SIGN UP");
            app.Answer("Password and confirm password do not match");
            app.Type("'Confirm Password'", "dan123");
            app.Type("'Full name'", "Dan Pham");
            app.Tap("SIGN UP");
            app.Answer("Please check your email");
            // The account is not active yet, so login leads to the activation page.
            Assert.Contains("'Activation code'", app.Screen);
            var dan = app.Backend.Users.Single(u => u.UserName == "dan@example.com");
            // The first code is kept so the test can prove that "Get it again" replaced it.
            var firstCode = dan.ActiveCode;
            app.Tap("Get it again");
            app.Answer("A new activation code has been sent");
            Assert.NotEqual(firstCode, dan.ActiveCode);
            // Once replaced, the old code is refused with the wrong-code message.
            app.Type("'Activation code'", firstCode);
            app.Tap("Re-TRY");
            app.Answer("The activation code is wrong");
            app.Type("'Activation code'", dan.ActiveCode);
            app.Tap("Re-TRY");
            app.Answer("Your account is activated");
            Assert.True(dan.Active);
            // After activation, the activation page stays open with its "Any other problem?" text.
            Assert.Contains("Any other problem?", app.Screen);
        }

        [Fact]
        public void ForgotPasswordMailsANewOneThatLogsIn()
        {
            using var app = new AppDriver();
            app.Tap("Forgot your password?");
            app.Tap("SEND");
            // An empty user name is refused before any lookup, and an unknown address gets its own
            // message.
            app.Answer("Please input your user name");
            app.Type("'Username'", "nobody@example.com");
            app.Tap("SEND");
            app.Answer("make sure that you are input right email address");
            app.Type("'Username'", "alice@example.com");
            app.Tap("SEND");
            app.Answer("A new password has been sent");
            // The Backend holds the mailed password in plain form, so the test reads it back to
            // log in.
            app.LogInToMap("alice@example.com", app.Backend.Users[0].Password);
        }

        [Fact]
        public void ChangePasswordFromTheAccountMenu()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            app.Tap("menu");
            app.Tap("row: Profile");
            app.Tap("button: Change Pass");
            app.Type("'Current Pass'", "alice123");
            app.Type("'New Pass'", "secret1");
            app.Tap("CHANGE PASS");
            // Leaving the confirmation empty gives its own message before the change is attempted.
            app.Answer("Please input confirm password");
            app.Type("'Confirm New Pass'", "secret1");
            app.Tap("CHANGE PASS");
            app.Answer("Your password is changed");
            // The Backend now stores the new password.
            Assert.Equal("secret1", app.Backend.Users[0].Password);
            app.Quit();
            app.Start();
            // A restart after the change still opens straight onto the map, so the stored login
            // keeps working.
            Assert.Contains("toolbar: Friends ▼", app.Screen);
        }
    }
}
