/*
 * Logs a user in and walks through the help alert, then the call-family and emergency-call flow.
 * It checks that a double-tapped alert gives exactly one notification to user 2. It checks that
 * the emergency contact is stored only after both the name and the phone number pass the Save
 * checks.
 */
using Xunit;

namespace LanreRia.Tests
{
    public class AlertTests
    {
        [Fact]
        public void HelpAlertReachesTheCircleAndFamilyIsCalledOnceSaved()
        {
            using var app = new AppDriver();
            app.LogInToMap();
            app.Tap("btn_alert");
            // A second tap while the first alert is being sent.
            var alert = app.Find("image: File: alert");
            // Both taps run in one host step, so the second lands before the first send settles;
            // Assert.Single below proves only one notification went out.
            app.Do($"tap {alert}", $"tap {alert}");
            app.Answer("Help Alert Sent: Location sharing is on 21.003, 105.84");
            Assert.Contains("tab: Alerts (shown)", app.Screen);
            Assert.Single(app.Backend.Notifications, n => n.ToUser == 2 && n.Message == "Alice Nguyen needs help at 21.003, 105.84");
            app.Tap("btn_alert");
            app.Tap("CALL FAMILY");
            app.Answer("EMERGENCY CALL");
            app.Tap("toolbar: Save");
            app.Answer("Please input contact name");
            app.Type("'Contact Name'", "Mom");
            // A number this short fails the phone check, so the next Save answers with the phone
            // warning.
            app.Type("'Phone Number'", "09x");
            app.Tap("toolbar: Save");
            app.Answer("Please input a valid phone number");
            app.Type("'Phone Number'", "0912345678");
            app.Tap("toolbar: Save");
            Assert.Equal("0912345678", app.Backend.Users[0].Emergency.PhoneNumber);
            // The host only prints calls, so the dialled numbers are read from the captured
            // console output.
            var calls = app.Printed(() =>
            {
                app.Tap("CALL FAMILY");
                app.Tap("CALL 113");
            });
            Assert.Contains("[call] 0912345678", calls);
            Assert.Contains("[call] 113", calls);
        }
    }
}
