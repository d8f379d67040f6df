/*
 * Drives a Phone against an in-process Server through the settings area: the default airport,
 * language, theme, the unsaved-changes prompt, feedback, a start-card article and the page with
 * the push token. Each step is a text command to Phone.Do, and the screen text it returns is
 * checked with Phone.Shows and Phone.Lacks. Tests about persistence keep the first phone's
 * DataHome directory and start a second Phone on it, so saved settings must survive that restart.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FenriNix.Tests
{
    // Issue 7: settings, language, theme, feedback, info-screen articles and the debug page.
    public class SettingsTests
    {
        /// <summary>
        /// Passed as the phone's location on restart, so a GPS-based choice resolves to Stockholm
        /// Arlanda.
        /// </summary>
        const string Arlanda = "59.65,17.93";

        /// <summary>
        /// Opens Settings through the More tab and returns the settings screen text, which callers
        /// need in order to find numbered lines.
        /// </summary>
        static string OpenSettings(Phone phone)
        {
            phone.Do("tap More");
            return phone.Do("tap Settings");
        }

        // The number of the last tappable line holding the text.
        static string Number(string screen, string text) =>
            Regex.Matches(screen, @"\[(\d+)\] [^\n]*" + Regex.Escape(text)).Last().Groups[1].Value;

        [Fact]
        public void TheDefaultAirportIsChosenWithoutGpsAfterARestart()
        {
            using var server = new Server();
            string data;
            // The first run turns GPS choice off and saves Landvetter by hand; its DataHome is
            // kept for the restart below.
            using (var phone = Phone.Onboarded(server.Url))
            {
                data = phone.DataHome;
                OpenSettings(phone);
                phone.Do("tap Choose by GPS");
                phone.Do("tap Landvetter");
                Phone.Shows(phone.Do("tap Save"), "Gothenburg Landvetter Airport");
            }
            // The phone now reports the Arlanda location, yet the saved airport must still win
            // over GPS.
            using (var phone = new Phone(server.Url, Arlanda, data))
            {
                // Landvetter's announcement opens by itself at start and has to be closed before
                // the Start tab can be read.
                Phone.Shows(phone.CloseAnnouncement(), "Gothenburg Landvetter Airport");
                OpenSettings(phone);
                phone.Do("tap Gothenburg Landvetter Airport");
                phone.Do("tap Choose by GPS");
                // Turning GPS choice back on and saving switches the airport to the one near the
                // reported location.
                phone.Do("tap Save");
                // The switch does not show up at once, hence WaitFor; the phone stays on the More
                // page.
                Phone.Shows(phone.WaitFor("Stockholm Arlanda Airport"), "MorePage");
            }
        }

        [Fact]
        public void SwedishAfterTheRestartInTextsAndServerData()
        {
            using var server = new Server();
            string data;
            using (var phone = Phone.Onboarded(server.Url))
            {
                data = phone.DataHome;
                OpenSettings(phone);
                // The language row still reads Automatic, and tapping it opens the list that holds
                // Svenska.
                phone.Do("tap Automatic");
                phone.Do("tap Svenska");
                Phone.Shows(phone.Do("tap Save"), "Restart required");
                phone.Do("tap OK");
            }
            // After the restart both the app texts and the data fetched from the server must be in
            // Swedish; the article title and the parking price come from the server.
            using (var phone = new Phone(server.Url, Arlanda, data))
            {
                var screen = phone.WaitFor("Resa med barn via Arlanda");
                Phone.Shows(screen, "Avgångar");
                Phone.Shows(screen, "Från 109 kr/dygn");
                Phone.Lacks(screen, "Departures");
            }
        }

        [Fact]
        public void DarkThemeAndBackToLight()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            var screen = OpenSettings(phone);
            // Automatic also appears on the language row, so Number takes the last matching line,
            // which here is the theme row.
            phone.Do("tap " + Number(screen, "Automatic"));
            phone.Do("tap Dark");
            // Saving writes a log line with the night-mode state; the test reads that line rather
            // than any colours.
            Phone.Shows(phone.Do("tap Save"), "[settings] night mode yes");
            screen = phone.Do("tap Settings");
            // The theme row now reads Dark as a tappable line, so the choice was stored.
            Phone.Shows(screen, "] Dark");
            phone.Do("tap Dark");
            phone.Do("tap Light");
            Phone.Shows(phone.Do("tap Save"), "[settings] night mode no");
        }

        [Fact]
        public void LeavingUnsavedChangesAsksAndCancelStays()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            OpenSettings(phone);
            // Flipping a switch that is on makes the page dirty, which makes Back ask before
            // leaving.
            phone.Do("tap (on)");
            var screen = phone.Do("tap Back");
            Phone.Shows(screen, "Your changes have not been saved");
            screen = phone.Do("tap Cancel");
            Phone.Shows(screen, "UserSettingsPage");
            Phone.Lacks(screen, "Your changes have not been saved");
        }

        [Fact]
        public void FeedbackReachesTheServerAndAFailedSendShowsTheAlert()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("tap feedback_icon");
            var screen = phone.Do("tap sad_face");
            // The input is found through the line that holds its hint text; type takes a line
            // number and the words to enter.
            phone.Do($"type {Number(screen, "Here you can enter")} The queue was long");
            // A successful send closes the feedback page.
            Phone.Lacks(phone.Do("tap Send"), "ProvideFeedbackPage");
            // A test endpoint returns the feedback the server received as JSON, so the sad face
            // and the typed text can be checked.
            var received = server.Get("/_test/feedback");
            Assert.Contains("\"IsPositiveFeedback\":false,\"AdditionalFeedback\":\"The queue was long\"", received);
            phone.Do("tap feedback_icon");
            // With the server stopped, the second send cannot reach it and must show the error
            // alert.
            server.Dispose();
            Phone.Shows(phone.Do("tap Send"), "An error has occurred");
        }

        [Fact]
        public void AStartCardOpensItsArticleAsHtml()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("tap Travelling with children");
            var screen = phone.WaitFor("The family lane");
            Phone.Shows(screen, "InfoScreenPage");
            Phone.Shows(screen, "link: talsario.com (https://www.talsario.com/en/arlanda/travelling-with-children)");
            // The article arrives with Markdown markup; no ** or ## left on screen means it was
            // turned into HTML, and its link is shown with host and address.
            Phone.Lacks(screen, "**");
            Phone.Lacks(screen, "## ");
        }

        [Fact]
        public void TheDebugPageShowsThePushToken()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            // Hands the phone a push token, which the page under Contact must then list.
            phone.Do("token ABC123");
            phone.Do("tap More");
            var screen = phone.Do("tap Contact");
            Phone.Shows(screen, "Push Token");
            Phone.Shows(screen, ": ABC123");
        }
    }
}
