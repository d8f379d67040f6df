/*
 * Loads transport information for a transporter and station pair from the API and wraps the result
 * in a view model.
 */
using System;
using System.Threading.Tasks;
using FenriNix.Services;
using FenriNix.ViewModels;
using FenriNix.ViewModels.Transportation;
using FenriNix.WebApi;

namespace FenriNix.Services
{
    public class TransportationService : ITransportationService
    {
        #region Private Fields
        private readonly ITalsarioApi _api;
        #endregion

        #region c-tor
        public TransportationService(ITalsarioApi api)
        {
            // Rejects a missing API client at construction, so the load method can use _api
            // without checks.
            if (api is null)
                throw new ArgumentNullException(nameof(api));

            _api = api;
        }
        #endregion
        #region ITransportationService methods

        public async Task<TransportationItemViewModel> LoadTransportation(string transporterId,
        bool isAtAirport,
        string fromStationId,
        string toStationId,
        double longitude,
        double latitude)
        {
            // Passes every argument to the API unchanged. The coordinates and the at-airport flag
            // go along with the station ids.
            var transportation =
                await _api.LoadTransportation(
                    transporterId,
                    isAtAirport,
                    fromStationId,
                    toStationId,
                    longitude,
                    latitude);

            return new TransportationItemViewModel(transportation);
        }
        #endregion

    }
}
