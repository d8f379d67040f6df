/*
 * Caches crowd levels for airport terminals. Refresh asks the API for the airport's levels at the
 * shim's current time and replaces the whole cache only when the answer has at least one entry.
 * GetCrowdLevelsFor then looks up one airport and terminal pair in that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenriNix.WebApi;
using FenriNix.WebApi.Models;
using FenriNix.Shims;

namespace FenriNix.Services
{
    public class CrowdLevelsService : ICrowdLevelsService
    {
        private readonly ITalsarioApi _api;
        private readonly IDateTimeShim _dateTimeShim;
        private readonly List<CrowdLevelModel> _data;

        public CrowdLevelsService(ITalsarioApi api, IDateTimeShim dateTimeShim = null)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
            // The shim is optional so tests can inject a fixed clock, and the default uses the
            // real time.
            _dateTimeShim = dateTimeShim ?? new DateTimeShim();
            _data = new List<CrowdLevelModel>();
        }

        public async Task Refresh(string airportIata)
        {
            var now = _dateTimeShim.Now;
            var result = await _api.GetCrowdLevels(airportIata, now);

            // A null or empty answer keeps the previous data instead of wiping it.
            if(result is null || result.Count < 1)
                return;

            // Replaces entries for every airport, not just airportIata, so the cache holds only
            // the last refreshed airport's list.
            _data.Clear();
            _data.AddRange(result);
        }

        public (int crowdLevel, int crowLevelMax, DateTime lastUpdated) GetCrowdLevelsFor(string airportIata, string terminal)
        {
            // The first match wins if the list holds duplicates for one airport and terminal.
            var item = _data.FirstOrDefault(x => x.AirportIata == airportIata && x.TerminalCode == terminal);

            // Zeros plus DateTime.MinValue mean no data, which callers can test through
            // lastUpdated.
            if(item is null) return (0, 0, DateTime.MinValue);

            return (item.CrowdLevel, item.CrowdLevelMax, item.LastUpdated);
        }
    }
}
