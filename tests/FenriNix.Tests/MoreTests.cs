/*
 * Walks through the More tab's pages, the Parking tab and the Map tab in a host process. Each test
 * starts its own server and at least one onboarded Phone, taps and types by visible text or by a
 * control's bracketed number, and checks the screen that comes back. Some tests open a second
 * Phone. It either sits at another location, so the app picks another airport, or reuses the first
 * phone's app-data folder, to see what a restart keeps. One test reads the server's request log to
 * see what the app asked for.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace FenriNix.Tests
{
    // Issue 6: the More tab and what it opens; the Parking and Map tabs.
    public class MoreTests
    {
        /// <summary>
        /// A location given to Onboarded in place of its default; with it the Shopping entry shows
        /// Kiruna's shop.
        /// </summary>
        const string Kiruna = "67.82,20.34";

        [Fact]
        public void RestaurantsSearchFilterAndDetails()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("tap More");
            phone.Do("tap Food & drink");
            var screen = phone.WaitFor("Pier Bar & Kitchen");
            // The search field's number is read off the screen instead of being fixed: a line "[3]
            // <Search>" gives the command prefix "type 3 ".
            var search = "type " + Regex.Match(screen, @"\[(\d+)\] <Search>").Groups[1].Value + " ";
            // One character searches nothing: the code wants three or more
            screen = phone.Do(search + "S");
            Phone.Shows(screen, "Pier Bar & Kitchen");
            Phone.Shows(screen, "O'Learys");
            // Three letters are enough to search, so the list narrows to the sushi bar and drops
            // Pier Bar.
            phone.Do(search + "Sus");
            screen = phone.WaitFor("SkyCity Sushi");
            Phone.Lacks(screen, "Pier Bar");
            // Typing nothing clears the search; waiting for O'Learys confirms that the full list
            // is back before the filter is opened.
            phone.Do(search);
            phone.WaitFor("O'Learys");
            phone.Do("tap All terminals");
            phone.Do("tap Terminal 5");
            phone.Do("tap Close");
            screen = phone.WaitFor("Espresso House");
            // Each list line holds name, terminal and security side separated by two spaces.
            Phone.Shows(screen, "Espresso House  Terminal 5  Before security");
            Phone.Lacks(screen, "O'Learys");
            screen = phone.Do("tap Espresso House");
            Phone.Shows(screen, "SalesPointDetailsPage");
            Phone.Shows(screen, "Every day 04:00–22:00");
            // The details page embeds the airport map at the outlet's location id, in the app's
            // language.
            Phone.Shows(screen, "[web] https://karta.talsario.se/arlanda/?location=arn-t5-espresso-house&lang=en");
            Phone.Shows(phone.Do("back"), "SalesPointsPage");
        }

        [Fact]
        public void ShopsAndServicesAndASingleShopOpensItsDetails()
        {
            using var server = new Server();
            // The first phone quits at the end of this block, before the second one starts against
            // the same server.
            using (var phone = Phone.Onboarded(server.Url))
            {
                phone.Do("tap More");
                phone.Do("tap Shopping");
                Phone.Shows(phone.WaitFor("Arlanda Duty Free"), "Arlanda Duty Free  Terminal 5  After security");
                Phone.Shows(phone.Do("tap Kicks"), "Opening hours");
                phone.Do("back");
                phone.Do("back");
                phone.Do("tap Service");
                Phone.Shows(phone.WaitFor("Forex Bank"), "Forex Bank  Terminal 5  Before security");
            }
            using (var phone = Phone.Onboarded(server.Url, Kiruna))
            {
                phone.Do("tap More");
                phone.Do("tap Shopping");
                var screen = phone.WaitFor("Kiruna Airport Shop");
                // At Kiruna, Shopping goes straight to the details page of the only shop, with no
                // list in between.
                Phone.Shows(screen, "SalesPointDetailsPage");
                Phone.Shows(screen, "Opens one hour before each departure");
            }
        }

        [Fact]
        public void TaxiAndTrainDepartures()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("tap More");
            Phone.Shows(phone.Do("tap Taxi"), "[web] https://www.talsario.com/en/arlanda/to-and-from/taxi?appcontext=1");
            phone.Do("back");
            phone.Do("tap Train");
            var screen = phone.WaitFor("Travel time");
            Phone.Shows(screen, "From  Arlanda Norra (T5)  To");
            Phone.Shows(screen, "Stockholm C");
            Phone.Shows(screen, "Travel time: 20 min");
            phone.Do("tap From");
            // Choosing the old destination as the start swaps the stations, so Arlanda Norra (T5)
            // becomes the destination.
            phone.Do("tap Stockholm C");
            screen = phone.WaitFor("From  Stockholm C  To");
            Phone.Shows(screen, "Arlanda Norra (T5)");
            Phone.Shows(screen, "Departs in");
            // Flygbussarna runs no bus between terminal 2 and Kista
            phone.Do("back");
            phone.Do("tap Bus");
            phone.WaitFor("Travel time");
            phone.Do("tap From");
            phone.Do("tap Arlanda Terminal 2");
            phone.WaitFor("From  Arlanda Terminal 2  To");
            phone.Do("tap Stockholm Cityterminalen");
            phone.Do("tap Kista");
            // With no bus on this route, the page offers Refresh but shows no departure time.
            screen = phone.WaitFor("Refresh");
            Phone.Lacks(screen, "Departs in");
            phone.Do("tap Refresh");
            // After Refresh the start is Arlanda Terminal 5 again, and departures show.
            Phone.Shows(phone.WaitFor("From  Arlanda Terminal 5  To"), "Departs in");
            // away from the airport, the departures are asked for where the phone is
            using (var away = Phone.Onboarded(server.Url, "59.33,18.06"))
            {
                away.Do("tap More");
                away.Do("tap Train");
                away.WaitFor("Travel time");
            }
            // Checked after the away phone has quit. The location "59.33,18.06" appears in the
            // path as 18.06 then 59.33, longitude before latitude.
            Assert.Contains("/arlandaexpress/ARN/false/null/null/18.06/59.33", server.Get("/_test/requests"));
        }

        [Fact]
        public void ContactByMailAndPhoneAndTermsOfUse()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            phone.Do("tap More");
            // Mail, phone and browser links leave the app; each shows up as a bracketed line with
            // its target.
            Phone.Shows(phone.Do("tap info.arlanda@talsario.se"), "[mail] info.arlanda@talsario.se");
            Phone.Shows(phone.Do("tap +46 10 109 10 00"), "[phone] +46 10 109 10 00");
            Phone.Shows(phone.Do("tap Messenger"), "[browser] https://m.me/");
            phone.Do("tap Settings");
            Phone.Shows(phone.Do("tap Terms of use"), "[browser] https://www.airportoperator.example/about-us/terms-and-conditions/");
        }

        [Fact]
        public void ParkingBookingAndNoParkingTabWithoutIt()
        {
            using var server = new Server();
            using var phone = Phone.Onboarded(server.Url);
            var screen = phone.Do("tap Parking");
            Phone.Shows(screen, "ParkingPage");
            Phone.Shows(screen, "[web] https://parkering.talsario.se/en/arlanda?appcontext=1");
            phone.Do("tap Stockholm Arlanda Airport");
            // Switching the airport to Kiruna returns to the start page, and "] Parking" matches a
            // numbered Parking entry, so its absence shows the tab is gone.
            phone.Do("tap Kiruna");
            screen = phone.WaitFor("Kiruna Airport");
            Phone.Shows(screen, "Start*");
            Phone.Lacks(screen, "] Parking");
        }

        [Fact]
        public void MapsListAndAMap()
        {
            using var server = new Server();
            string data;
            using (var phone = Phone.Onboarded(server.Url))
            {
                // Kept so that the second Phone starts on the same app-data folder, after
                // onboarding, instead of a fresh temporary one.
                data = phone.DataHome;
                phone.Do("tap Map");
                var screen = phone.WaitFor("] SkyCity");
                foreach (var map in new[] { "Terminal 2", "Terminal 4", "Terminal 5", "SkyCity" })
                    Phone.Shows(screen, "] " + map);
                Assert.Matches(@"\] Parking\r?\n", screen); // the parking map, besides the tab
                screen = phone.Do("tap Terminal 5");
                Phone.Shows(screen, "ShowMapPage - Terminal 5");
                Phone.Shows(screen, "(image https://www.talsario.se/globalassets/maps/arn/terminal-5.png)");
                Phone.Shows(phone.Do("back"), "MapsPage");
            }
            // a later start, with the maps' timestamps stored, lists them again
            using (var phone = new Phone(server.Url, "59.65,17.93", data))
            {
                // No onboarding is done here: the stored data leads straight to the start page.
                phone.WaitFor("Start*");
                phone.Do("tap Map");
                var screen = phone.WaitFor("] SkyCity");
                Phone.Shows(screen, "MapsPage");
                Phone.Shows(screen, "] Terminal 5");
            }
        }
    }
}
