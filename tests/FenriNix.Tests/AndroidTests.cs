using System;
using Xunit;

namespace FenriNix.Tests
{
    // Issue 8: the Android head: pushes, deep links, platform services and the web view renderer.
    public class AndroidTests
    {
        [Fact]
        public void APushOpensItsFlightWhenTapped()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            // The flight id in the push ends with today's UTC date in yyyyMMdd form, so the deep
            // link names a flight on the current board.
            var day = DateTime.UtcNow.ToString("yyyyMMdd");
            var screen = phone.Do("push alert={\"title\":\"Gate change\",\"body\":\"SK1415 now at F34\",\"appurl\":\"talsario://flight/ARN_D_SK1415_" + day + "\"}");
            Phone.Shows(screen, "[notification] Gate change / SK1415 now at F34");
            // Waits at most five half-second rounds for the Copenhagen flight to show before
            // tapping the notification by its title.
            screen = phone.WaitFor("Copenhagen", 5) + phone.Do("tap Gate change");
            screen = phone.WaitFor("FlightDetailsPage");
            Phone.Shows(screen, "SK1415");
            Phone.Shows(screen, "Copenhagen");
        }

        [Fact]
        public void DeepLinksReachTheirTabsAndPages()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            // A bare host link selects its tab; the tab's name followed by an asterisk is the text
            // the test looks for.
            Phone.Shows(phone.Do("open talsario://map"), "Map*");
            Phone.Shows(phone.Do("open talsario://more"), "More*");
            // an info-screen link without its language still opens the info screen
            Phone.Shows(phone.Do("open talsario://infoscreen?iata=ARN&id=1001"), "InfoScreenPage");
            var screen = phone.Do("open talsario://importantinfo/true?newsGuid=a3c4e1f0-1b2d-4c5e-8f90-aa0000000001");
            Phone.Shows(screen, "ImportantInfoPage");
            Phone.Shows(screen, "Roadworks on the road to Arlanda");
        }

        [Fact]
        public void BadPushesShowTheirFallbackNotifications()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("tap Flights");
            // Two kinds of broken push: an alert value that is not JSON, and a payload with no
            // alert at all; each still gives a notification, with its own text.
            Phone.Shows(phone.Do("push alert=notjson"), "[notification] Failed to parse Alert object");
            Phone.Shows(phone.Do("push foo=bar"), "[notification] Failed to parse push payload");
            var screen = phone.Do("tap Failed to parse Alert object");
            // Tapping a fallback notification leaves the Flights tab that was open and comes back
            // to the start tab.
            Phone.Shows(phone.WaitFor("Start*"), "Start*");
        }

        [Fact]
        public void APinchPushOpensItsUrl()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("push type=pinch url=https://www.talsario.com/en/news title=News");
            var screen = phone.Do("tap News");
            Phone.Shows(phone.WaitFor("[web] https://www.talsario.com/en/news"), "ViewWebContentPage");
        }

        [Fact]
        public void OpenSettingsStartsTheAppDetailsActivity()
        {
            using var server = new Server();
            // Built directly rather than through Onboarded, so that Onboard can deny
            // notifications; the location is the same one Onboarded uses by default.
            using var phone = new Phone(server.Url, "59.65,17.93");
            phone.Onboard(notifications: false);
            phone.WaitFor("Start*");
            phone.Do("tap More");
            phone.Do("tap Settings");
            // The flight notifications switch, while the device has notifications off
            Phone.Shows(phone.Do("tap 7"), "Open settings");
            // The expected intent is the system's app-details screen, with the app's package as
            // its data.
            Phone.Shows(phone.Do("tap Open settings"), "[activity] android.settings.APPLICATION_DETAILS_SETTINGS package:se.talsario");
        }

        [Fact]
        public void TheFavouriteAnimationFindsTheSwitchAndCountsTheFlight()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("tap Flights");
            phone.Do("tap Got it");
            phone.Do("type 4 Kiru");
            // the dot flies from the switch (LocationFetcher) to the counter, which then counts the flight
            var screen = phone.Do("tap 9");
            // The whitespace after the 1 keeps a count such as 10 or 11 from passing.
            Assert.Matches(@"Saved flights\s+1\s", screen);
        }

        [Fact]
        public void TheParkingPageLoadsTalsarioUrlsWithTheClientHeader()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            var screen = phone.Do("tap Parking");
            Phone.Shows(phone.WaitFor("TalsarioClient header"), "(TalsarioClient header)");
            // Screen is the last screen read, so this checks that no spinner is left once the
            // header line has appeared.
            Phone.Lacks(phone.Screen, "(busy)");
        }
    }
}
