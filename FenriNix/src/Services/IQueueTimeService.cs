/*
 * Loads queue information for an airport or a single flight; AirportData holds the airport result,
 * and IsLoadedAirportIata checks which airport it belongs to.
 */
using System.Threading.Tasks;
using FenriNix.ViewModels.QueueTime;
using FenriNix.ViewModels.Flights;

namespace FenriNix.Services
{
    public interface IQueueTimeService
    {
        QueueInformationViewModel AirportData { get; }
        Task<QueueInformationViewModel> LoadForAirport(string airportIata, bool invalidateCache);
        Task<QueueInformationViewModel> LoadForFlight(FlightItemViewModel flight);
        bool IsLoadedAirportIata(string airportIata);
    }
}
