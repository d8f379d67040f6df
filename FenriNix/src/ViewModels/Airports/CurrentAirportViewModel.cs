/*
 * Holds the airport the app is currently showing and the bindable values derived from it.
 * AirportChangedTo is the entry point. It stores the airport, fills the codes, display name and
 * transport list, picks that airport's entries from AllMobileSettings, and then broadcasts
 * "AirportChanged". AllMobileSettings may arrive before or after an airport is set, because the
 * MobileSettings and SlotAdviceSettings getters retry the lookup while their field is still null.
 * Most pass-through getters dereference the stored airport, so they need an airport to have been
 * set first.
 */
using System;
using System.Globalization;
using Prism.Mvvm;
using FenriNix.Extensions;
using FenriNix.ViewModels.Transportation;
using FenriNix.WebApi.Models;
using FenriNix.Shims;
using FenriNix.Services.Settings;

namespace FenriNix.ViewModels.Airports
{
	public class CurrentAirportViewModel : BindableBase
    {
        readonly IMessagingCenterShim _msgCenter;
        readonly IAppSettings _appSettings;
        Airport _airport = null;
        string _icao;
        string _iata;
        string _displayName;
        TransportationsViewModel _transportations;
        bool _hasMultipleTerminals;
        AirportMobileSettingsViewModel _allMobileSettings;
        AirportMobileSettingsItemViewModel _mobileSettings;
        SlotAdviceSettings _slotAdviceSettings;

		public CurrentAirportViewModel(IMessagingCenterShim msgCenter, IAppSettings appSettings)
        {
            _msgCenter = msgCenter;
            _appSettings = appSettings;
        }

        public void AirportChangedTo(Airport airport)
		{
            // A null airport is rejected before any state is changed.
            _airport = airport ?? throw new ArgumentNullException(nameof(airport), "airport should not be null!");
            ICAO = _airport.ICAO;
            IATA = _airport.IATA;
            // This is an exact, case-sensitive comparison on ICAO. It is separate from
            // HasTerminals, which checks IATA.
            HasMultipleTerminals = ICAO == "ESSA";

            // This finds the space that becomes a line break. "ESNZ" uses the last space and every
            // other airport uses the first, so "A B C" becomes "A\nB C", or "A B\nC" for ESNZ.
            int newlineIndex;
            if(_airport.ICAO.ToUpperInvariant() == "ESNZ"){
                newlineIndex = _airport.LongName.LastIndexOf(' ');
            } else {
                newlineIndex = _airport.LongName.IndexOf(' ');
            }

            // Remembers which of the two Stockholm codes was chosen last, in the persistent app
            // settings.
            if (IsStockholmBasedAirport())
                _appSettings.LastStockholmAirport = _airport.ICAO;

            _transportations = new TransportationsViewModel(_airport.Transportation);

            string s = _airport.LongName;
            // The check is greater than zero, so a name with no space (-1) or a leading space (0)
            // is left as it is. For example, "Foo Bar" has its space at 3 and becomes "Foo\nBar".
            if (newlineIndex > 0)
            {
                s = _airport.LongName.Remove(newlineIndex, 1).Insert(newlineIndex, "\n");
            }
            DisplayName = s;

            // These assignments overwrite values cached for the previous airport. If
            // AllMobileSettings is not yet set, both become null and the getters retry later.
            MobileSettings = _allMobileSettings?.ForAirport(ICAO);
            SlotAdviceSettings = _allMobileSettings?.ForAirport(ICAO)?.SlotAdviceSettings;

            // The message is sent last, so listeners read properties that are already updated.
            _msgCenter.Send("AirportChanged");
		}
        
        public AirportMobileSettingsViewModel AllMobileSettings
        {
            get => _allMobileSettings;
            set => SetProperty(ref _allMobileSettings, value);
        }

        /// <summary>
        /// Looks up any airport's slot advice without touching the current state. Returns null if
        /// settings are not loaded or the code is unknown.
        /// </summary>
        public SlotAdviceSettings SlotAdviceSettingsForICAO(string icao)
        {
            return _allMobileSettings?.ForAirport(icao)?.SlotAdviceSettings;
        }

        public SlotAdviceSettings SlotAdviceSettings
        {
            get
            {
                // While the field is null, every read retries the lookup. Once a value is found it
                // stays until set again, and replacing AllMobileSettings does not refresh it.
                if (_slotAdviceSettings == null)
                {
                    _slotAdviceSettings = _allMobileSettings?.ForAirport(ICAO)?.SlotAdviceSettings;
                }

                return _slotAdviceSettings;
            }
            set => SetProperty(ref _slotAdviceSettings, value);
        }

        public AirportMobileSettingsItemViewModel MobileSettings
        {
            get {
                if (_mobileSettings == null)
                {
                    _mobileSettings = _allMobileSettings?.ForAirport(ICAO);
                }
                return _mobileSettings;
            } 
            set => SetProperty(ref _mobileSettings, value);
        }

        public Airport Airport
        {
			get => _airport;
			// Stores the airport without raising a change notification or recomputing ICAO,
			// DisplayName or the other derived values.
			set { _airport = value; }
        }

        public string ServerEnvironment
		{
			get => string.IsNullOrWhiteSpace("") ? "" : " - ";
        }

        public bool HasMultipleTerminals
        {
            get => _hasMultipleTerminals;
            set => SetProperty(ref _hasMultipleTerminals, value);
        }

        public string ICAO
        {
            get => _icao;
            set => SetProperty(ref _icao, value);
        }

        public string IATA
        {
            get => _iata;
            set => SetProperty(ref _iata, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public string LongName
        {
            get => _airport.LongName;
        }

        public string UrlFriendlyName 
        { 
            // Lower-cases using the current culture and folds å and ä to a and ö to o, so
            // "Västerås" becomes "vasteras". Spaces and all other characters are kept.
            get => _airport.ShortName.ToLower()
                                                .Replace("å", "a")
                                                .Replace("ä", "a")
                                                .Replace("ö", "o");
        }

        public string PhoneNumber => _airport.ContactPhone;
        public string Email => _airport.ContactEmail;
        public string FacebookId => _airport.FacebookID;

        public TransportationsViewModel Transportations
        {
            get => _transportations;
		}

        public bool HasAirportService(Airport.AirportServiceType type) => _airport.Service.Contains(type);
        /// <summary>
        /// Upper-cases with the invariant culture, so "arn" also matches.
        /// </summary>
        public bool HasTerminals => _airport.IATA.ToUpper(CultureInfo.InvariantCulture) == "ARN";

        /// <summary>
        /// This is an exact, case-sensitive match against two codes.
        /// </summary>
        private bool IsStockholmBasedAirport()
        {
            return _airport.ICAO == "ESSA" || _airport.ICAO == "ESSB";
        }
    }
}
