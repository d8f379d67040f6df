using System;
using System.Collections.Generic;
using System.Linq;
using FenriNix.Models;
using FenriNix.Services;
using FenriNix.Utils;
using FenriNix.ViewModels.Flights;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Flights
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightsPage : ContentPage
    {
        private string scheduledSearchFilter = "";
        private string flightIDSearchFilter = "";
        private string remoteAirportSearchStarts = "";
        private string departureOrArrivalIATASearch = "";
        private string viaStartsSearch = "";
        private readonly FlightsViewModel viewModel;

        public FlightsPage()
        {
            InitializeComponent();
            
            BindingContext = viewModel = DIContainer.Resolve<FlightsViewModel>();
            MapTypeImage.Source = viewModel.MapTypeImageSource;
            BackImage.Source = viewModel.BackImageSource;
            SettingsImage.Source = viewModel.SettingsImageSource;
            
            StarsCountSlider.ValueChanged += (sender, args) =>
            {
                viewModel.FilterRemarkStarSettings.StarsSliderValueChanged(sender, args);
            };

            StarsCountSlider.ValueSelecting += (sender, args) =>
            {
                viewModel.FilterRemarkStarSettings.StarsSliderValueSelecting(sender, args);
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.FilterRemarkStarSettings.StarsCountText.Text = viewModel.MinStars.ToString();
        }

        private SortingFilterSettings SortFilterSettings
        {
            get => viewModel.SortFilterSettings;
        }

        private static DataTemplate CreateFlightItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var scheduledLabel = new Label();
                scheduledLabel.SetBinding(Label.TextProperty, nameof(FlightItemViewModel.ScheduledTimeString));

                var flightIdLabel = new Label();
                flightIdLabel.SetBinding(Label.TextProperty, nameof(FlightItemViewModel.FlightId), BindingMode.TwoWay);

                var remoteAirportLabel = new Label();
                remoteAirportLabel.SetBinding(Label.TextProperty, nameof(FlightItemViewModel.RemoteAirport));

                var viaLabel = new Label();
                viaLabel.SetBinding(Label.TextProperty, nameof(FlightItemViewModel.ViaDestinationsString));

                var viaDetailLabel = new Label();
                viaDetailLabel.SetBinding(Label.TextProperty, nameof(FlightItemViewModel.ViaDestinationsString));

                var remarksLabel = new Label();
                remarksLabel.SetBinding(Label.TextProperty, nameof(FlightItemViewModel.CurrentActiveRemarksString));

                var favoriteCheckBox = new CheckBox();
                favoriteCheckBox.SetBinding(BindableObject.BindingContextProperty, ".");
                favoriteCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(FlightItemViewModel.IsFavorite), BindingMode.TwoWay);

                var layout = new StackLayout
                {
                    Children =
                    {
                        scheduledLabel,
                        flightIdLabel,
                        remoteAirportLabel,
                        viaLabel,
                        viaDetailLabel,
                        remarksLabel,
                        favoriteCheckBox
                    }
                };

                return new ViewCell { View = layout };
            });
        }

        private void ApplyTypeSorting(FlightSortType type)
        {
            if(viewModel.SortFilterSettings.CurrentSortingInstructions.SortOptions.GetValue(type, out bool value))
            {
                viewModel.SortFilterSettings.CurrentSortingInstructions.SortOptions.Remove(type);
            }
            else
            {
                viewModel.SortFilterSettings.CurrentSortingInstructions.SortOptions.Add(type, false);
            }
            
            PerformSort();
        }

        private void ApplyTypeFilter(FlightFilterType type)
        {
            if (viewModel.SortFilterSettings.CurrentFilteringInstructions.FilterOptions.GetValue(type, out bool value))
            {
                viewModel.SortFilterSettings.CurrentFilteringInstructions.FilterOptions.Remove(type);
            }
            else
            {
                if (type == FlightFilterType.HIDE_CANCELLED_FLIGHTS)
                    viewModel.SortFilterSettings.CurrentFilteringInstructions.FilterOptions.Add(FlightFilterType.SHOW_ONLY_CANCELLED_FLIGHTS, false);
                if (type == FlightFilterType.SHOW_ONLY_CANCELLED_FLIGHTS)
                    viewModel.SortFilterSettings.CurrentFilteringInstructions.FilterOptions.Add(FlightFilterType.HIDE_CANCELLED_FLIGHTS, false);
                if (type == FlightFilterType.HIDE_ARRIVING_AND_TERMINAL_FLIGHTS)
                {
                    viewModel.SortFilterSettings.CurrentFilteringInstructions.FilterOptions.Remove(FlightFilterType.FILTER_WITH_VIA);
                    viewModel.SortFilterSettings.CurrentFilteringInstructions.FilterOptions.Remove(FlightFilterType.NO_VIA_ONLY);
                }
                viewModel.SortFilterSettings.CurrentFilteringInstructions.FilterOptions.Add(type, false);
            }
            
            PerformFilter();
        }

        async void SortingTap_Tapped(System.Object sender, System.EventArgs e)
        {
            if (!double.TryParse(viewModel.FilterRemarkStarSettings.StarsCountText.Text, out double stars))
                stars = 0;
            viewModel.MinStars = stars;

            var sort = SortFilterSettings.CurrentSortingInstructions;
            var filter = SortFilterSettings.CurrentFilteringInstructions;

            viewModel.ArrDep = sort.ArrDep;
            viewModel.SortScheduled = sort.SortOptions.GetValue((sort.SortOptions.Count > 0) ? sort.SortOptions.Keys.ElementAt(0) : FlightSortType.NONE, out bool value) ? value : null;
            viewModel.SortFlightID = sort.SortOptions.GetValue((sort.SortOptions.Count > 1) ? sort.SortOptions.Keys.ElementAt(1) : FlightSortType.NONE, out bool value1) ? value1 : null;
            viewModel.SortRemoteAirport = sort.SortOptions.GetValue((sort.SortOptions.Count > 2) ? sort.SortOptions.Keys.ElementAt(2) : FlightSortType.NONE, out bool value2) ? value2 : null;
            viewModel.SortViaDestinations = sort.SortOptions.GetValue((sort.SortOptions.Count > 3) ? sort.SortOptions.Keys.ElementAt(3) : FlightSortType.NONE, out bool value3) ? value3 : null;
            viewModel.SortRemark = sort.SortOptions.GetValue((sort.SortOptions.Count > 4) ? sort.SortOptions.Keys.ElementAt(4) : FlightSortType.NONE, out bool value4) ? value4 : null;
            viewModel.SortFavorite = sort.SortOptions.GetValue((sort.SortOptions.Count > 5) ? sort.SortOptions.Keys.ElementAt(5) : FlightSortType.NONE, out bool value5) ? value5 : null;

            viewModel.HideCancelled = filter.FilterOptions.GetValue(FlightFilterType.HIDE_CANCELLED_FLIGHTS, out bool value6) ? value6 : null;
            viewModel.ShowOnlyCancelled = filter.FilterOptions.GetValue(FlightFilterType.SHOW_ONLY_CANCELLED_FLIGHTS, out bool value7) ? value7 : null;
            viewModel.HideStarFlights = filter.FilterOptions.GetValue(FlightFilterType.SHOW_ONLY_LOW_STAR_FLIGHTS, out bool value8) ? value8 : null;
            viewModel.HideNotFavorites = filter.FilterOptions.GetValue(FlightFilterType.SHOW_ONLY_FAVORITES, out bool value9) ? value9 : null;
            viewModel.HideTerminal = filter.FilterOptions.GetValue(FlightFilterType.HIDE_ARRIVING_AND_TERMINAL_FLIGHTS, out bool value10) ? value10 : null;
            viewModel.HideWithVia = filter.FilterOptions.GetValue(FlightFilterType.FILTER_WITH_VIA, out bool value11) ? value11 : null;
            viewModel.OnlyWithVia = filter.FilterOptions.GetValue(FlightFilterType.NO_VIA_ONLY, out bool value12) ? value12 : null;
            viewModel.OnlyFlightId = string.IsNullOrEmpty(flightIDSearchFilter) ? null : flightIDSearchFilter;
            viewModel.StartIDSearch = string.IsNullOrEmpty(scheduledSearchFilter) ? null : scheduledSearchFilter;
            viewModel.SearchStartsRemoteAirport = string.IsNullOrEmpty(remoteAirportSearchStarts) ? null : remoteAirportSearchStarts;
            viewModel.SearchDepOrArrIATA = string.IsNullOrEmpty(departureOrArrivalIATASearch) ? null : departureOrArrivalIATASearch;
            viewModel.SearchViaAirPortName = string.IsNullOrEmpty(viaStartsSearch) ? null : viaStartsSearch;

            SortingFilterPageX sortingListFilterOverlay = new SortingFilterPageX(this);
            sortingListFilterOverlay.ArrDepType = sort.ArrDep;
            sortingListFilterOverlay.SetSortOptions(sortOptions: new FlightSortType[]
            {
                FlightSortType.SCHEDULED_TIME,
                FlightSortType.REMOTE_AIRPORT_NAME,
                FlightSortType.FLIGHT_NUMBER,
                FlightSortType.FLIGHT_STATUS,
                FlightSortType.VIA_DESTINATIONS,
                FlightSortType.FLIGHT_FAVORITE
            }, filterOptions: new FlightFilterType[]
            {
                FlightFilterType.HIDE_CANCELLED_FLIGHTS,
                FlightFilterType.SHOW_ONLY_CANCELLED_FLIGHTS,
                FlightFilterType.HIDE_ARRIVING_AND_TERMINAL_FLIGHTS,
                FlightFilterType.FILTER_WITH_VIA,
                FlightFilterType.NO_VIA_ONLY,
                FlightFilterType.SHOW_ONLY_LOW_STAR_FLIGHTS,
                FlightFilterType.SHOW_ONLY_FAVORITES
            });
            
            await App.Current.MainPage.Navigation.PushModalAsync(sortingListFilterOverlay);
        }

        void PerformSort()
        {
            viewModel.FilterRemarkStarSettings.ChangeActiveRemark(false);
            
            if (!double.TryParse(viewModel.FilterRemarkStarSettings.StarsCountText.Text, out double stars))
                stars = 0;
            viewModel.MinStars = stars;

            SortAndFilterFlights();
        }

        void PerformFilter()
        {
            if (!double.TryParse(viewModel.FilterRemarkStarSettings.StarsCountText.Text, out double stars))
                stars = 0;
            viewModel.MinStars = stars;

            SortAndFilterFlights();
        }

        void SortAndFilterFlights()
        {
            var sort = SortFilterSettings.CurrentSortingInstructions;
            var filter = SortFilterSettings.CurrentFilteringInstructions;

            viewModel.ArrDep = sort.ArrDep;
            viewModel.SortScheduled = sort.SortOptions.GetValue((sort.SortOptions.Count > 0) ? sort.SortOptions.Keys.ElementAt(0) : FlightSortType.NONE, out bool value) ? value : null;
            viewModel.SortFlightID = sort.SortOptions.GetValue((sort.SortOptions.Count > 1) ? sort.SortOptions.Keys.ElementAt(1) : FlightSortType.NONE, out bool value1) ? value1 : null;
            viewModel.SortRemoteAirport = sort.SortOptions.GetValue((sort.SortOptions.Count > 2) ? sort.SortOptions.Keys.ElementAt(2) : FlightSortType.NONE, out bool value2) ? value2 : null;
            viewModel.SortViaDestinations = sort.SortOptions.GetValue((sort.SortOptions.Count > 3) ? sort.SortOptions.Keys.ElementAt(3) : FlightSortType.NONE, out bool value3) ? value3 : null;
            viewModel.SortRemark = sort.SortOptions.GetValue((sort.SortOptions.Count > 4) ? sort.SortOptions.Keys.ElementAt(4) : FlightSortType.NONE, out bool value4) ? value4 : null;
            viewModel.SortFavorite = sort.SortOptions.GetValue((sort.SortOptions.Count > 5) ? sort.SortOptions.Keys.ElementAt(5) : FlightSortType.NONE, out bool value5) ? value5 : null;

            viewModel.HideCancelled = filter.FilterOptions.GetValue(FlightFilterType.HIDE_CANCELLED_FLIGHTS, out bool value6) ? value6 : null;
            viewModel.ShowOnlyCancelled = filter.FilterOptions.GetValue(FlightFilterType.SHOW_ONLY_CANCELLED_FLIGHTS, out bool value7) ? value7 : null;
            viewModel.HideStarFlights = filter.FilterOptions.GetValue(FlightFilterType.SHOW_ONLY_LOW_STAR_FLIGHTS, out bool value8) ? value8 : null;
            viewModel.HideNotFavorites = filter.FilterOptions.GetValue(FlightFilterType.SHOW_ONLY_FAVORITES, out bool value9) ? value9 : null;
            viewModel.HideTerminal = filter.FilterOptions.GetValue(FlightFilterType.HIDE_ARRIVING_AND_TERMINAL_FLIGHTS, out bool value10) ? value10 : null;
            viewModel.HideWithVia = filter.FilterOptions.GetValue(FlightFilterType.FILTER_WITH_VIA, out bool value11) ? value11 : null;
            viewModel.OnlyWithVia = filter.FilterOptions.GetValue(FlightFilterType.NO_VIA_ONLY, out bool value12) ? value12 : null;
            viewModel.OnlyFlightId = string.IsNullOrEmpty(flightIDSearchFilter) ? null : flightIDSearchFilter;
            viewModel.StartIDSearch = string.IsNullOrEmpty(scheduledSearchFilter) ? null : scheduledSearchFilter;
            viewModel.SearchStartsRemoteAirport = string.IsNullOrEmpty(remoteAirportSearchStarts) ? null : remoteAirportSearchStarts;
            viewModel.SearchDepOrArrIATA = string.IsNullOrEmpty(departureOrArrivalIATASearch) ? null : departureOrArrivalIATASearch;
            viewModel.SearchViaAirPortName = string.IsNullOrEmpty(viaStartsSearch) ? null : viaStartsSearch;
        }

        void TrySearch(object o, EventArgs e)
        {
            var entry = o as Entry;
            switch (entry.ClassId)
            {
                case "search1":
                    scheduledSearchFilter = entry.Text.Trim();
                    break;
                case "search2":
                    flightIDSearchFilter = entry.Text;
                    break;
                case "search3":
                    remoteAirportSearchStarts = entry.Text;
                    break;
                case "search4":
                    departureOrArrivalIATASearch = entry.Text;
                    break;
                case "search5":
                    viaStartsSearch = entry.Text;
                    break;
            }

            PerformSearch();
        }

        void PerformSearch()
        {
            if (!double.TryParse(viewModel.FilterRemarkStarSettings.StarsCountText.Text, out double stars))
                stars = 0;
            viewModel.MinStars = stars;

            SortAndFilterFlights();
        }

        void SearchImage_Tapped(System.Object sender, System.EventArgs e)
        {

        }

        public void OnBackImage_Tapped(System.Object sender, System.EventArgs e)
        {
            App.Current.MainPage.Navigation.PopModalAsync();
        }

        public void OnSettingsImage_Tapped(System.Object sender, System.EventArgs e)
        {
            viewModel.FilterRemarkStarSettings.OpenSettingsSlider();
        }

        public void OnApplyButton_Tapped(System.Object sender, System.EventArgs e)
        {
            viewModel.FilterRemarkStarSettings.ApplyAndClose();
        }

        public void OnMapTypeChange(System.Object sender, System.EventArgs e)
        {
            viewModel.SetMapTypeToNextAndReload();
            MapTypeImage.Source = viewModel.MapTypeImageSource;
        }

        public void OnMapTypeImage_Tapped(System.Object sender, System.EventArgs e)
        {
            viewModel.SetMapTypeToNextAndReload();
            MapTypeImage.Source = viewModel.MapTypeImageSource;
        }

        public void ReloadMap()
        {
            viewModel.Reload();
        }
    }
}
