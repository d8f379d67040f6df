using Xunit;

namespace FenriNix.Tests
{
    // Issue 5: the Flights tab, flight details and My Flights with push subscriptions.
    public class FlightsTests
    {
        /// <summary>
        /// Opens the Flights tab and dismisses its "Got it" hint. The caller owns the phone and
        /// must dispose it.
        /// </summary>
        static Phone OnFlights(Server server)
        {
            var phone = Phone.Onboarded(server.Url);
            phone.Do("tap Flights");
            phone.Do("tap Got it");
            return phone;
        }

        [Fact]
        public void DeparturesArrivalsAndAnotherDay()
        {
            using var server = new Server();
            using var phone = OnFlights(server);
            Phone.Shows(phone.Screen, "SK1415  Copenhagen");
            var screen = phone.Do("tap Arrivals");
            Phone.Shows(screen, "SK1333  Gothenburg Landvetter");
            Phone.Lacks(screen, "SK1415");
            phone.Do("tap Today");
            screen = phone.Do("tap Tomorrow");
            Phone.Shows(screen, "Tomorrow");
            Phone.Shows(screen, "SK1333  Gothenburg Landvetter");
        }

        [Fact]
        public void SearchNeedsMoreThanOneCharacterAndTheTerminalFilterNarrows()
        {
            using var server = new Server();
            using var phone = OnFlights(server);
            // A single letter filters nothing, so a flight without S in its number or city still
            // shows.
            Phone.Shows(phone.Do("type 4 S"), "BT106  Riga");
            var screen = phone.Do("type 4 Kiru");
            Phone.Shows(screen, "SK1040  Kiruna");
            Phone.Lacks(screen, "BT106");
            // Empty text clears the search, so that only the terminal filter narrows the list
            // below.
            phone.Do("type 4 ");
            phone.Do("tap All terminals");
            phone.Do("tap Terminal 5");
            screen = phone.Do("tap Close");
            Phone.Shows(screen, "SK1415  Copenhagen");
            Phone.Lacks(screen, "SK1040");
            // after the restaurants' filter (terminals and security sides), the flights' filter opens again with Terminal 5 kept
            phone.Do("tap More");
            phone.Do("tap Food & drink");
            phone.Do("tap All terminals");
            phone.Do("tap Close");
            phone.Do("tap Flights");
            // The filter button bears the chosen terminal's name, so "Terminal 5" both opens the
            // filter and picks that entry in it.
            phone.Do("tap Terminal 5");
            phone.Do("tap Terminal 5");
            phone.Do("tap Close");
            phone.Do("tap Terminal 5");
            Phone.Lacks(phone.Do("tap Close"), "SK1040");
        }

        [Fact]
        public void AFlightsDetailsRefreshAndBack()
        {
            using var server = new Server();
            using var phone = OnFlights(server);
            var screen = phone.Do("tap SK1040");
            Phone.Shows(screen, "FlightDetailsPage");
            Phone.Shows(screen, "Via Lulea");
            Phone.Shows(screen, "Terminal 4");
            Phone.Shows(screen, "Gate 12");
            Phone.Shows(phone.Do("tap Refresh"), "SK1040");
            Phone.Shows(phone.Do("back"), "FlightsPage");
        }

        [Fact]
        public void MyFlightIsSubscribedKeptOverARestartAndRemoved()
        {
            using var server = new Server();
            string data;
            using (var phone = OnFlights(server))
            {
                // Kept so that the second phone restarts on the same stored state.
                data = phone.DataHome;
                phone.Do("type 4 Kiru");
                // Controls are tapped by the bracketed index the screen gives them, so a change in
                // layout shifts these numbers.
                phone.Do("tap 9");
                phone.Do("tap Start");
                Phone.Shows(phone.WaitFor("SK1040"), "SK1040");
                phone.Do("wait 3000"); // the subscriptions are sent two seconds after the last change
                // The tag is the flight key followed by its date, so only the prefix is checked.
                Phone.Shows(server.Get("/_test/subscriptions"), "ARN_D_SK1040_");
            }
            // Passing the stored data folder skips the onboarding, as on a real restart.
            using (var phone = new Phone(server.Url, "59.65,17.93", data))
            {
                Phone.Shows(phone.WaitFor("SK1040"), "SK1040");
                phone.Do("tap More");
                phone.Do("tap Settings");
                phone.Do("tap (off)");
                phone.Do("tap Save");
                phone.Do("tap Flights");
                phone.Do("type 4 Kiru");
                phone.Do("tap 9");
                phone.Do("tap Start");
                // An empty My flights list shows "Add flight", so waiting for that text proves the
                // flight is gone.
                Phone.Lacks(phone.WaitFor("Add flight"), "SK1040");
                phone.Do("wait 3000");
                // with important information on, its tag alone stays registered when the last flight goes
                Assert.EndsWith("\"Tags\":[\"ARN_EN\"]}]", server.Get("/_test/subscriptions"));
            }
        }

        [Fact]
        public void ADayWithoutFlightsSaysSo()
        {
            using var server = new Server();
            using var phone = OnFlights(server);
            // Today opens the day picker.
            phone.Do("tap Today");
            // the list's last day is four Stockholm days ahead; the boards are out three Stockholm days ahead,
            // also in the hour after Stockholm's midnight, when the UTC date is still the day before
            Phone.Shows(phone.Do("tap 7"), "No flights found");
        }
    }
}
