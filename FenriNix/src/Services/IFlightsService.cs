/*
 * Loads departure and arrival lists for a date, optionally from cache, and single flights by id
 * with an optional airport override. It also looks up flights already held, and LastUpdated keeps
 * one timestamp per flight direction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenriNix.ViewModels.Flights;

namespace FenriNix.Services
{
	/// <summary>
	/// None is the zero value, so an uninitialised FlightsType means neither departure nor arrival.
	/// </summary>
	public enum FlightsType
    { 
		None,
		Departure, 
		Arrival
    }

	public interface IFlightsService
	{
        Dictionary<FlightsType, DateTime> LastUpdated { get; }
		FlightItemViewModel GetFlight(FlightsType type, string flightId, DateTime utcDateTime);
        /// <summary>
        /// Unlike GetFlight, which takes a UTC date-time, this lookup takes a plain date and only
        /// consults the cache.
        /// </summary>
        FlightItemViewModel TryGetFlightFromCache(FlightsType type, string flightId, DateTime date);
        Task<FlightItemViewModel[]> LoadDepartures(DateTime searchDate, bool useCache);
		Task<FlightItemViewModel[]> LoadArrivals(DateTime searchDate, bool useCache);

      /// <summary>
      /// airportOverride defaults to null, meaning no override is passed.
      /// </summary>
      Task<FlightItemViewModel> LoadDepartureFlight(
            DateTime searchDate, string flightId, string airportOverride = null);

      Task<FlightItemViewModel> LoadArrivingFlight(
            DateTime searchDate, string flightId, string airportOverride = null);
	}
}
