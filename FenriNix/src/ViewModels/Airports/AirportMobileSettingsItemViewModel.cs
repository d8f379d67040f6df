/*
 * Presents one airport's settings record to bindings as read-only properties. Each property reads
 * straight from the wrapped AirportSettings, so it reflects whatever that object currently holds.
 */
using Prism.Mvvm;
using FenriNix.WebApi.Models;

namespace FenriNix.ViewModels.Airports
{
    public class AirportMobileSettingsItemViewModel : BindableBase
    {
        private readonly AirportSettings _settings;

        /// <summary>
        /// The argument is stored without a null check, so a null record fails only when a property
        /// is first read.
        /// </summary>
        public AirportMobileSettingsItemViewModel(AirportSettings settings)
        {
            _settings = settings;
        }

        public string Icao => _settings.Icao;

        public bool HasParking => _settings.HasParking;

        public bool HasTerminal => _settings.HasTerminal;

        public string ParkingBookingUrl => _settings.ParkingBookingUrl;

        public string TaxiPageUrl => _settings.TaxiPageUrl;

        public string MapIndoorsUrl => _settings.MapIndoorsUrl;

        public MobileFeatures MobileFeatures => _settings.MobileFeatures;

        public SlotAdviceSettings SlotAdviceSettings => _settings.SlotAdviceSettings;
    }
}
