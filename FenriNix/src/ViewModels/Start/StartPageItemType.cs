/*
 * Identifies the kinds of card on the start page, such as flights, parking, offers, important info
 * and slot advice.
 */
namespace FenriNix.ViewModels.Start
{
    public enum StartPageItemType
    {
        AirportHeader,
        TerminalOverview,
        MyFlights,
        AddFlightsLarge,
        AddFlightsSmall,
        ParkingCard,
        OfferCard,
        ImportantInfo,
        SlotAdviceCard
    }
}
