/*
 * Holds the app's remote configuration. It fetches the configuration and the airport mobile
 * settings from the API, caches both as JSON files through ILocalCache, and falls back to those
 * files when the fetch gives nothing usable. LoadConfigurations fills ConfigurationData and
 * MobileSettings, and ChangeAirport then reads them to switch the selected airport and push the
 * settings into the current airport view model. NeedsUpdate tells callers when the data is more
 * than fifteen minutes old. Every disk helper swallows exceptions and returns an empty object, so
 * a missing or corrupt cache file never stops startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenriNix.WebApi;
using FenriNix.Services.IO;
using FenriNix.WebApi.Models;
using FenriNix.Services.Settings;
using FenriNix.ViewModels;
using FenriNix.ViewModels.Airports;

namespace FenriNix.Services
{
	public class ConfigurationService : IConfigurationService
	{
	    public const string ConfigCacheFilename = "sys-config.json";
        public const string AppConfigCacheFilename = "app-config.json";
		public const string AirportMobileSettingsFilename = "mobile-settings.json";
	    
        private readonly ITalsarioApi _api; 
		private readonly ILocalCache _cache;
		private readonly IAppSettings _appSettings;
		/// <summary>
		/// Per-airport URL table keyed by ICAO code and then by ConfigurationManagerKey. GetUrl
		/// reads it.
		/// </summary>
		private readonly Dictionary<string, Dictionary<ConfigurationManagerKey, string>> _airportConfiguration;
        /// <summary>
        /// Starts as an empty response so readers never see null before the first load.
        /// </summary>
        private ConfigurationResponse _configurationData;
		private AirportMobileSettingsViewModel _mobileSettings;
        /// <summary>
        /// Default DateTime.MinValue until set, so NeedsUpdate is true until the first successful
        /// load or SetLastUpdate call.
        /// </summary>
        private DateTime _lastUpdate;

		public ConfigurationService(ITalsarioApi api, ILocalCache cache, IAppSettings appSettings)
        {
			// Only appSettings is checked here; api and cache are stored as given.
			if (appSettings == null)
				throw new ArgumentNullException(nameof(appSettings), "appSettings should not be null");
			
			_api = api;
			_cache = cache;
			_appSettings = appSettings;
			_airportConfiguration = new Dictionary<string, Dictionary<ConfigurationManagerKey, string>>();
		    _configurationData = new ConfigurationResponse();
        }
        
	    public void SetLastUpdate() => _lastUpdate = DateTime.Now;

	    public bool NeedsUpdate
	    {
	        get
	        {
	            // For example, a load at 10:00 reports true from just after 10:15 onward.
	            return DateTime.Now - _lastUpdate > TimeSpan.FromMinutes(15);
	        }
	    }
        
        public ConfigurationResponse ConfigurationData => _configurationData;
        
	    public Dictionary<string, Dictionary<ConfigurationManagerKey, string>> AirportConfigurations => _airportConfiguration;

        public AirportMobileSettingsViewModel MobileSettings => _mobileSettings;

	    public async Task<ConfigurationResponse> LoadConfigurations()
	    {
	        var result = await _api.LoadAppConfiguration();

            // The API result is used when it forces an upgrade, or when it succeeded and has at
            // least one airport. Otherwise the disk copy is used. For example, a failed request
            // with ForceUpgrade true is still kept and saved, while a successful one with zero
            // airports and no forced upgrade falls back to disk.
            if ((result?.VersionContainer == null || !result.VersionContainer.ForceUpgrade)
                && (result is null || !result.RequestSuccess || result.AirportsContainer is null || result.AirportsContainer.Airports.Count < 1))
            {
                // The fallback returns early, so mobile settings are not refreshed and _lastUpdate
                // stays unchanged, which keeps NeedsUpdate true.
                _configurationData = await LoadAppConfigurationFromDisk() ?? new ConfigurationResponse();
                return _configurationData;
            }
            _configurationData = result;
            await SaveAppConfigurationToDisk(result);

            // Load Mobile Settings
            var mobileSettings = await _api.LoadAirportMobileSettings();
            // Fresh settings are cached and wrapped. If the fetch returns null, the cached file is
            // tried, and if that also gives nothing, the previous _mobileSettings stays.
            if (mobileSettings is { })
            {
                await SaveAirportMobileSettingsToDisk(mobileSettings);
                _mobileSettings = new AirportMobileSettingsViewModel(mobileSettings);
            }
            else
            {
                var cachedMobileSettings = await LoadAirportMobileSettingsFromDisk();
                if (cachedMobileSettings is { })
                    _mobileSettings = new AirportMobileSettingsViewModel(cachedMobileSettings);
            }

            _lastUpdate = DateTime.Now;
            return _configurationData;
        }

	    public string GetUrl(ConfigurationManagerKey key)
	    {
            // The airport comes from the global view model locator, not from a parameter, so the
            // result changes with the selected airport.
            var currentAirport = ViewModelLocator.Instance.CurrentAirportViewModel;
            var airport = currentAirport.ICAO;
            // A blank ICAO, an unknown airport or a missing key all give an empty string instead
            // of throwing.
            if(string.IsNullOrWhiteSpace(airport))
                return string.Empty;

            if (!_airportConfiguration.ContainsKey(airport))
                return string.Empty;

            var config = _airportConfiguration[airport];
            if(config.ContainsKey(key))
                return config[key];

            return string.Empty;
        }

        public void ChangeAirport(string newICAO)
        {
            // Relies on AirportsContainer being set. An ICAO that matches no loaded airport leaves
            // the settings and view model unchanged.
            var airport = _configurationData.AirportsContainer.Airports.FirstOrDefault(x => x.ICAO == newICAO);
            if (airport is { })
            {
                // change current airport
                _appSettings.SelectedAirport = airport.ICAO;

                var currentAirport = ViewModelLocator.Instance.CurrentAirportViewModel;
                currentAirport.AirportChangedTo(airport);
                // Hands over whatever mobile settings are loaded at this moment, which may still
                // be null if LoadConfigurations has not stored any.
                currentAirport.AllMobileSettings = _mobileSettings;
            }
        }

        private async Task<ConfigurationResponse> LoadAppConfigurationFromDisk()
        {
            try
            {
                // A read that returns null reaches the caller, where LoadConfigurations replaces
                // it with an empty response.
                return await _cache.ReadJsonFileAsync<ConfigurationResponse>(AppConfigCacheFilename);
            }
            catch (Exception)
            {
                // ignore
            }

            return new ConfigurationResponse();
        }

        private async Task SaveAppConfigurationToDisk(ConfigurationResponse res)
        {
            try
            {
                await _cache.WriteJsonFileAsync(AppConfigCacheFilename, res);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        private async Task<List<ConfigurationData>> LoadConfigurationFromDisk()
        {
            try
            {
                return await _cache.ReadJsonFileAsync<List<ConfigurationData>>(ConfigCacheFilename);
            }
            catch (Exception)
            {
                // ignore
            }

            return new List<ConfigurationData>();
        }

        private async Task SaveAirportMobileSettingsToDisk(List<AirportSettings> res)
        {
            try
            {
                await _cache.WriteJsonFileAsync(AirportMobileSettingsFilename, res);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        private async Task<List<AirportSettings>> LoadAirportMobileSettingsFromDisk()
        {
            try
            {
                return await _cache.ReadJsonFileAsync<List<AirportSettings>>(AirportMobileSettingsFilename);
            }
            catch (Exception)
            {
                // ignore
            }
            return new List<AirportSettings>();
        }

        private async Task SaveConfigurationToDisk(List<ConfigurationData> res)
        {
            try
            {
                await _cache.WriteJsonFileAsync(ConfigCacheFilename, res);
            }
            catch (Exception)
            {
                // ignore
            }
        }
    }
}
