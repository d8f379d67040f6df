/*
 * Checks the Start tab of an onboarded phone: the cards for Arlanda, crowd levels, reload and a
 * switch to Landvetter, the pages that an announcement and an offer open, the slot-advice search,
 * and an airport whose Start tab has no queue card.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace FenriNix.Tests
{
    // Issue 4: the Start tab, its cards, important info, queue times and slot advice.
    public class StartPageTests
    {
        [Fact]
        public void TheStartTabShowsTheAirportsCardsAndReloadsThem()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            // the queue card, open ("Waiting times at security") or closed ("Waiting time at security  The security check is closed")
            foreach (var card in new[] { "Stockholm Arlanda Airport", "Waiting time", "When should I be at the airport?",
                                         "You have not added any flights", "Parking  From SEK 109/day", "Shop tax free in terminal 5", "Roadworks on the road to Arlanda" })
                Phone.Shows(phone.Screen, card);
            // Matches T5, a level out of 5 and an Updated time in hours and minutes.
            const string crowdLevels = @"T5  \d/5 .*Updated \d\d:\d\d"; // crowd levels per terminal
            // Crowd levels arrive after the first screen, so the test waits for the pattern to
            // appear.
            Assert.Matches(crowdLevels, phone.WaitFor(screen => Regex.IsMatch(screen, crowdLevels)));
            Phone.Shows(phone.Do("tap (refresh)"), "Waiting time");
            phone.Do("tap 4");
            phone.Do("tap Landvetter");
            var screen = phone.CloseAnnouncement();
            Phone.Shows(screen, "Gothenburg Landvetter Airport");
            Phone.Shows(screen, "The new security check");
            // The roadworks card belongs to Arlanda only and must be gone after the switch.
            Phone.Lacks(screen, "Roadworks");
        }

        [Fact]
        public void AnAnnouncementAndAnOfferOpenTheirPages()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            var screen = phone.Do("tap Roadworks");
            Phone.Shows(screen, "ImportantInfoPage");
            Phone.Shows(screen, "Allow extra time when driving");
            Phone.Shows(screen, "Traffic information");
            Phone.Shows(phone.Do("back"), "Start*");
            screen = phone.Do("tap Shop tax free");
            Phone.Shows(screen, "ViewWebContentPage");
            // The offer opens in the in-app web view, and appcontext=1 has been added to its
            // address.
            Phone.Shows(screen, "[web] https://www.talsario.com/en/arlanda/shopping/tax-free-offer?appcontext=1");
        }

        [Fact]
        public void SlotAdviceSearchesPicksAndClears()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("tap Search for your flight");
            // tomorrow in the date dialog: SK1044 (20:35) has not left then, whatever the hour
            phone.Do("tap Today");
            phone.Do("tap 2");
            // One character searches nothing: the code wants two or more
            Phone.Lacks(phone.Do("type 2 S"), "SK1044");
            phone.Do("type 2 SK1044");
            var screen = phone.WaitFor("Kiruna  SK1044");
            Phone.Shows(screen, "Kiruna  SK1044");
            screen = phone.Do("tap 3");
            Phone.Shows(screen, "We recommend that you pass the security check at");
            Phone.Shows(screen, "SK1044");
            // Searching another flight clears the advice.
            screen = phone.Do("tap Search another flight");
            Phone.Lacks(screen, "We recommend");
        }

        [Fact]
        public void AnAirportWithoutQueueDataHasNoQueueCard()
        {
            using var server = new Server();
            // Onboarding without location leaves the airport unchosen, so the list of airports is
            // shown.
            using var phone = new Phone(server.Url);
            phone.Onboard(location: false);
            phone.WaitFor("Kiruna");
            var screen = phone.Do("tap Kiruna");
            Phone.Shows(phone.WaitFor("Start*"), "Kiruna Airport");
            Phone.Lacks(phone.Screen, "Waiting time");
        }
    }
}
