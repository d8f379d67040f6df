/*
 * Loads app and per-airport configuration, looks up URLs by key, switches the current airport by
 * ICAO code, and exposes mobile settings. NeedsUpdate and SetLastUpdate track when the
 * configuration is due for reloading.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenriNix.ViewModels.Airports;
using FenriNix.WebApi.Models;

namespace FenriNix.Services
{
    /// <summary>
    /// Outcome of a configuration load: forced upgrade, no data, cached data, or success.
    /// </summary>
    public enum ConfigurationManagerResult
    {
        ForceUpgrade,
        NoData,
        CachedData,
        Success
    }

    // Keys of an airport's ConfigurationData value pairs (parsed by name)
    public enum ConfigurationManagerKey
    {
    }

    public interface IConfigurationService
    {
        Task<ConfigurationResponse> LoadConfigurations();
        string GetUrl(ConfigurationManagerKey key);
        ConfigurationResponse ConfigurationData { get; }
        Dictionary<string, Dictionary<ConfigurationManagerKey, string>> AirportConfigurations { get; }
        AirportMobileSettingsViewModel MobileSettings { get; }
        void ChangeAirport(string newICAO);
        bool NeedsUpdate { get; }
        void SetLastUpdate();
    }
}
