/*
 * Covers start-up: the first onboarding screen, start with no configuration and no server,
 * onboarding that picks the closest airport from location, denied location with a manual choice
 * that survives a restart, a later start served from cached configuration while the server is
 * down, and a forced upgrade. Restart tests keep the first phone's DataHome and pass it to a
 * second Phone.
 */
using System.IO;
using Xunit;

namespace FenriNix.Tests
{
    // Issue 2 and 3: the start, onboarding, start-up configuration and the airport choice.
    public class StartTests
    {
        /// <summary>
        /// A loopback address where no Server runs, for starts that must do without the web API.
        /// </summary>
        const string ClosedPort = "http://127.0.0.1:9";

        [Fact]
        public void FirstStartShowsOnboardingAndItsNextStep()
        {
            using var phone = new Phone(ClosedPort);
            Phone.Shows(phone.Screen, "Welcome");
            Phone.Shows(phone.Screen, "[1] Get started");
            var screen = phone.Do("tap 1");
            // After the first step the button shows as disabled and the notification row appears.
            Phone.Shows(screen, "Get started (disabled)");
            Phone.Shows(screen, "] Allow notifications");
        }

        [Fact]
        public void NoConfigurationShowsTheErrorAlertAgainAndAgain()
        {
            // A fresh data directory holding only the onboarding flag, in the type-and-value JSON
            // form of properties.json, so the app skips onboarding and goes straight to loading
            // configuration.
            var data = Directory.CreateTempSubdirectory("fenrinix-").FullName;
            Directory.CreateDirectory(Path.Combine(data, "FenriNix"));
            File.WriteAllText(Path.Combine(data, "FenriNix", "properties.json"),
                "{\"OnboardingCompleted\":{\"type\":\"System.String\",\"value\":\"True\"}}");
            using var phone = new Phone(ClosedPort, dataHome: data);
            var screen = phone.WaitFor("An error has occurred");
            Phone.Shows(screen, "Error");
            Phone.Shows(screen, "OK");
            phone.Do("tap OK");
            // Dismissing the alert leads to another attempt, which fails again and brings the
            // alert back.
            Phone.Shows(phone.WaitFor("An error has occurred"), "An error has occurred");
            // The phone is ended before the file is read, so the check sees what remains on disk
            // after shutdown.
            phone.Dispose();
            Phone.Shows(File.ReadAllText(Path.Combine(data, "FenriNix", "properties.json")), "OnboardingCompleted");
        }

        [Fact]
        public void OnboardingWithLocationChoosesTheClosestAirport()
        {
            using var server = new Server();
            // With the location given here, onboarding with location allowed picks Landvetter, as
            // the assertions below show.
            using var phone = new Phone(server.Url, location: "57.66,12.28");
            phone.Onboard();
            // Landvetter's urgent announcement opens by itself
            Phone.Shows(phone.WaitFor("Reduced capacity"), "ImportantInfoPage");
            phone.CloseAnnouncement();
            var screen = phone.WaitFor("Start*");
            Phone.Shows(screen, "Landvetter");
            Phone.Shows(screen, "Flights");
        }

        [Fact]
        public void DenyingLocationAsksForTheAirportAndALaterStartKeepsIt()
        {
            using var server = new Server();
            string data;
            using (var phone = new Phone(server.Url, location: "59.65,17.93"))
            {
                data = phone.DataHome;
                // Location is denied although the phone has one, so no airport is chosen and the
                // airport list is shown instead of the Start tab.
                phone.Onboard(location: false);
                var screen = phone.WaitFor("Landvetter");
                Phone.Lacks(screen, "Start*");
                phone.Do("tap Landvetter");
                Phone.Shows(phone.CloseAnnouncement(), "Landvetter");
            }
            // The second start has no location at all, so Landvetter can only come from the stored
            // choice.
            using (var phone = new Phone(server.Url, dataHome: data))
            {
                var screen = phone.CloseAnnouncement();
                Phone.Lacks(screen, "Welcome");
                Phone.Shows(screen, "Landvetter");
            }
        }

        [Fact]
        public void ALaterStartWithTheServerDownUsesTheCachedConfiguration()
        {
            string data;
            using (var server = new Server())
            using (var phone = new Phone(server.Url, location: "59.65,17.93"))
            {
                data = phone.DataHome;
                phone.Onboard();
                Phone.Shows(phone.WaitFor("Start*"), "Arlanda");
            }
            // The first run stored the configuration under DataHome; with only the closed port to
            // reach, the Start tab must still appear.
            using (var phone = new Phone(ClosedPort, dataHome: data))
                Phone.Shows(phone.WaitFor("Start*"), "Start*");
        }

        [Fact]
        public void AForcedUpgradeShowsItsMessageThenOpensTheUpgradeUrl()
        {
            using var server = new Server();
            // Switches the server into forced-upgrade mode before the phone starts, so the first
            // configuration it loads already carries the upgrade.
            server.Post("/_test/force-upgrade?on=1");
            using var phone = new Phone(server.Url);
            phone.Onboard(location: false);
            var screen = phone.WaitFor("Information");
            Phone.Shows(screen, "Information");
            screen = phone.Do("tap OK");
            // After OK the phone logs the upgrade address it opens in the browser.
            Phone.Shows(screen, "[browser] http");
        }
    }
}
