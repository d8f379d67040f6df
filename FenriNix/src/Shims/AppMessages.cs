/*
 * String constants naming app-wide change messages for the airport and saved flights.
 */
namespace FenriNix.Shims
{
    public static class AppMessages
    {
        public const string AirportChanged = "AirportChanged";
        public const string MyFlightsChanged = "MyFlightsChanged";
    }
}
