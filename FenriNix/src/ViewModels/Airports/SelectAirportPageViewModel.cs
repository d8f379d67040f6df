/*
 * Backs the airport picker page. Each time the page appears, it rebuilds the list from the
 * configured airports and marks the current one. Choosing an item marks only that item, logs a
 * manual selection, switches the configured airport and closes the picker.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using FenriNix.Services;
using FenriNix.Services.Location;
using FenriNix.Services.Navigation;
using Xamarin.Forms;

namespace FenriNix.ViewModels.Airports
{
    /// <summary>
    /// A plain row with no change notification, so setting IsSelected does not by itself update a
    /// bound view.
    /// </summary>
    public class SelectAirportItemViewModel
    {
        public string ICAO { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; } = false;
    }

	public class SelectAirportPageViewModel : TalsarioBaseViewModel
    {
        private readonly IConfigurationService _configService;
        private readonly ILocationManager _locationManager;
        bool _showCloseButton = true;

        public SelectAirportPageViewModel(
            IUIDispatcher dispatcher,
            ITalsarioNavigation navigation,
            IConfigurationService configService,
            ILocationManager locationManager)
			: base(dispatcher, navigation)

		{
            // Missing dependencies fail at construction rather than on first use.
            _configService = configService ?? throw new ArgumentNullException(nameof(configService));
            _locationManager = locationManager ?? throw new ArgumentNullException(nameof(locationManager));
			Airports = new ObservableCollection<SelectAirportItemViewModel>();
			AirportSelectedCommand = new DelegateCommand<SelectAirportItemViewModel>(AirportSelected);
		}

        public bool ShowCloseButton {
            get => _showCloseButton;
            set => SetProperty(ref _showCloseButton, value);
        }

        public ObservableCollection<SelectAirportItemViewModel> Airports { get; }

        public DelegateCommand<SelectAirportItemViewModel> AirportSelectedCommand { get; }

        public override void OnAppearing()
		{
			// The list is cleared first so that repeated appearances do not duplicate rows.
			Airports.Clear();
            // Reads the shared current airport. Before any airport is set, this is null and no row
            // with a code is marked.
            var current = ViewModelLocator.Instance.CurrentAirportViewModel.ICAO;
			foreach (var item in _configService.ConfigurationData.AirportsContainer.Airports)
			{
				Airports.Add(new SelectAirportItemViewModel
                {
                    ICAO = item.ICAO,
                    Name = item.LongName,
                    IsSelected = current == item.ICAO
				});
			}
		}

		/// <summary>
		/// The steps run in order: all flags are cleared, the chosen one is set, the selection is
		/// logged, the airport is changed, and the picker is dismissed last. A null item throws
		/// after the flags are already cleared.
		/// </summary>
		void AirportSelected(SelectAirportItemViewModel selectedAirport)
		{
            foreach (var item in Airports)
                item.IsSelected = false;
            selectedAirport.IsSelected = true;

            _locationManager.LogManualAirportSelect();

            _configService.ChangeAirport(selectedAirport.ICAO);
            DismissChangeAirport();
		}
	}
}
