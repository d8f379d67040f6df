/*
 * Manages the user's saved flights: loading, saving and refreshing them, subscribing or
 * unsubscribing single flights, and bulk-updating push subscriptions. Subscribe and unsubscribe
 * return a bool; a flight is looked up by id, date, airport and direction.
 */
using System;
using System.Threading.Tasks;
using FenriNix.ViewModels.Flights;

namespace FenriNix.Services
{
    public interface IMyFlightsService
    {
        bool HasFlights { get; }
        bool IsLoadingNotification { get; set; }
        int FlightCount { get; }
        /// <summary>
        /// refresh defaults to true when no argument is given.
        /// </summary>
        Task LoadFlights(bool refresh = true);
        Task SaveFlights();
        bool SubscribeToFlight(FlightItemViewModel flight);
        bool UnsubscribeToFlight(FlightItemViewModel flight);
        Task RefreshFlights();
        FlightItemViewModel[] GetFlights();
        FlightItemViewModel GetFlight(string flightId, DateTime dateOfFlight, string airport, bool isDeparting);
        Task BulkUpdatePushSubscriptions();
        bool IsSubscribedToFlight(FlightItemViewModel flightId);
    }
}
