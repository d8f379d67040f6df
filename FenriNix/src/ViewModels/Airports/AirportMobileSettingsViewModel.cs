/*
 * Wraps a list of airport settings records in item view models and finds one by airport code.
 */
using System.Collections.Generic;
using System.Linq;
using FenriNix.WebApi.Models;

namespace FenriNix.ViewModels.Airports
{
    public class AirportMobileSettingsViewModel
    {
        readonly List<AirportMobileSettingsItemViewModel> _settings;

        public AirportMobileSettingsViewModel(List<AirportSettings> settings)
        {
            _settings = new List<AirportMobileSettingsItemViewModel>(settings.Select(x => new AirportMobileSettingsItemViewModel(x)));
        }

        /// <summary>
        /// Uses case-sensitive ordinal string equality and returns the first match, so later
        /// duplicates are never returned. Returns null when no code matches.
        /// </summary>
        public AirportMobileSettingsItemViewModel ForAirport(string icao)
        {
            return _settings.FirstOrDefault(x => x.Icao == icao);
        }

        public List<AirportMobileSettingsItemViewModel> Settings => _settings;
    }
}
