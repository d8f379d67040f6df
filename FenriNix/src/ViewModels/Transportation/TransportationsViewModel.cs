/*
 * Picks one of the airport's transport entries by testing its name: the bus type matches names
 * containing "buss", and any other known type takes the first entry without it.
 */
using FenriNix.WebApi.Models;
using System.Collections.Generic;
using System.Linq;

namespace FenriNix.ViewModels.Transportation
{
    public class TransportationsViewModel
    {
        List<AirportTransportation> _transportations;

        public TransportationsViewModel(List<AirportTransportation> transportations)
        {
            _transportations = transportations;
        }

        public AirportTransportation GetAirportTransportation(AirportTransportation.TransportationType transporterType)
        {
            // Example: with entries named "City Buss" and "Rail Link", Bus gives the first entry
            // and any other type gives the second. Unknown gives null, as does a null or empty
            // list.
            if (_transportations == null || !_transportations.Any() || transporterType == AirportTransportation.TransportationType.Unknown)
                return null;

            else if (transporterType == AirportTransportation.TransportationType.Bus)
                return _transportations.FirstOrDefault(t => t.Name.ToLower().Contains("buss"));
            else
                return _transportations.FirstOrDefault(t => !t.Name.ToLower().Contains("buss"));
        }

        public bool HasTransportation(AirportTransportation.TransportationType transporterType)
        {
            return GetAirportTransportation(transporterType) != null;
        }
    }
}
