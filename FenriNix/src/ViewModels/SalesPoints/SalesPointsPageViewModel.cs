/*
 * Lists the current airport's sales points of one type, with text, security-side and terminal
 * filters. The type arrives as the "targetSource" navigation parameter. Data is fetched again when
 * the type or the airport changes, or when the list is empty. Choosing terminals pushes a modal
 * filter page. When this page reappears, it reads the selection from the shared
 * TerminalFilterPageViewModel and reloads. LoadSalesPoints fetches from the service, applies the
 * active filters in turn, and replaces the bound collection. An "AirportChanged" message also
 * triggers a reload.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Shims;
using FenriNix.ViewModels.Airports;
using FenriNix.ViewModels.Generic;
using FenriNix.ViewModels.Terminals;
using FenriNix.WebApi.Models;
using Strings = FenriNix.Globalization.Strings;

namespace FenriNix.ViewModels.SalesPoints
{
    public class SalesPointsPageViewModel : TalsarioBaseViewModel
    {
        private readonly ISalesPointsService _salesPointsService;
        private IMessagingCenterShim _msgCenter;
        private readonly IAnalyticsRecorder _analyticsRecorder;
        /// <summary>
        /// Null means no security-side filter; true keeps only points before security, and false
        /// keeps only points after it.
        /// </summary>
        private bool? _isBeforeSecurity;
        /// <summary>
        /// Null means every terminal; otherwise only points whose Terminal is in this list are
        /// kept.
        /// </summary>
        private System.Collections.Generic.List<System.String> _terminalFilter;
        private string _terminalFilterString;
        private string _targetSource;
        private SalesPointItemViewModel _selectedItem;
        private bool _showTerminalView;
        private double _terminalMenuScale;
        /// <summary>
        /// Set before the filter page is pushed, then read and cleared in OnAppearing so the
        /// selection is applied once on return.
        /// </summary>
        public bool IsShowingTerminalFilter { get; set; } = false;

        /// <summary>
        /// ICAO of the airport whose data was last loaded; OnNavigatedTo compares it to decide
        /// whether to reset filters and reload.
        /// </summary>
        string loadedAirportICAO;

        public SalesPointsPageViewModel(
            IUIDispatcher dispatcher,
            ITalsarioNavigation navigation,
            ISalesPointsService salespointsservice,
            IAnalyticsRecorder analyticsRecorder,
            IMessagingCenterShim msgCenter = null)
            : base(dispatcher, navigation)
        {
            if (salespointsservice == null)
                throw new ArgumentNullException("salespointsservice");

            // May be null, in which case no airport-change subscription is made.
            _msgCenter = msgCenter;
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));

            _salesPointsService = salespointsservice;

            SalesPoints = new ObservableCollection<SalesPointItemViewModel>();

            SalesPointSelectedCommand = new DelegateCommand<SalesPointItemViewModel>(SalesPointSelected);
            SelectTerminalCommand = new DelegateCommand(ShowTerminalFilter);
            SearchForTextCommand = new DelegateCommand(SearchFor);
            OnBackTapped = new DelegateCommand(() => Navigation.PopAsync(true));
            TerminalSelectedCommand = new DelegateCommand(TerminalSelected);

            UpdateTerminalFilterUI();

            _msgCenter?.Subscribe("AirportChanged", OnAirportChanged);
        }

        void UpdateTerminalFilterUI()
        {
            // Null shows the localized "all terminals" text. Otherwise the names are joined, so
            // ["A", "B"] becomes "A, B".
            if (_terminalFilter == null)
                TerminalFilterString = Strings.AllTerminals ?? "";
            else
                TerminalFilterString = string.Join(", ", (from x in _terminalFilter select x).ToArray());
        }

        void OnAirportChanged()
        {
            // The load is started without awaiting it and uses the current type and filters, which
            // are not cleared here.
            LoadSalesPoints();
            loadedAirportICAO = ViewModelLocator.Instance.CurrentAirportViewModel.ICAO;

            UpdateTerminalFilterUI();
        }

        public override void OnAppearing()
        {
            // True only when returning from the terminal filter page.
            if (IsShowingTerminalFilter)
            {
                IsShowingTerminalFilter = false;
                FilterOnTerminals();
            }

            UpdateTerminalFilterUI();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing parameter becomes "", which fails to parse and throws below.
            TargetSource = parameters["targetSource"]?.ToString() ?? "";

            var spTypeParsingWorked = Enum.TryParse(TargetSource, out SalesPointType spType);
            if (spTypeParsingWorked == false || spType == SalesPointType.Unknown)
                throw new Exception("Unknown salespointtype passed to ctor: " + TargetSource);


            var airport = ViewModelLocator.Instance.CurrentAirportViewModel;

            _analyticsRecorder.ViewItemList("salespoints", spType.ToString(), "", null, null);

            // A new airport or sales point type drops both the terminal and the security-side
            // filters.
            if (loadedAirportICAO != airport.ICAO || this.spType != spType)
            {
                // Clear terminal filter upon different airport
                _isBeforeSecurity = null;
                _terminalFilter = null;
                UpdateTerminalFilterUI();
            }

            // if we already have loaded sales points (that are the same type as the one's we're about to load)
            // and it's the same Airport then there's no need to fetch any data again
            if (!(this.SalesPoints.Any() && this.spType == spType) || loadedAirportICAO != airport.ICAO)
            {
                this.spType = spType;
                // If the field held text, this assignment already starts a load through the
                // setter, before the explicit call below.
                SearchForText = ""; // reset search field, and therefore also trigger search
                LoadSalesPoints();
            }

            loadedAirportICAO = airport.ICAO;
        }

        void SalesPointSelected(SalesPointItemViewModel selectedItem)
        {
            // A null selection does nothing.
            if (selectedItem == null)
                return;

            var id = selectedItem.Id;
            var type = selectedItem.SalesPointType;
            var parameters = new NavigationParameters();
            parameters.Add("SalesPointId", id);
            parameters.Add("SalesPointType", type);
            Navigation.PushAsync(KnownPage.SalesPointDetails, parameters, true);
        }

        private void FilterOnTerminals()
        {
            var termViewModel = ViewModelLocator.Instance.TerminalFilterPageViewModel;
            var filter = termViewModel.GetSelectedTerminalNames();
            var secSides = termViewModel.GetSelectedSecuritySides();

            // A null or empty selection, or one of exactly five names, clears the terminal filter.
            if (filter != null && filter.Any() && filter.Count != 5)
                _terminalFilter = filter;
            else
                _terminalFilter = null;

            if (secSides != null && secSides.Any() && secSides.Count != 2)
                _isBeforeSecurity = (secSides[0] == TerminalSelectionIdentifier.BeforeSecurity) ? true : false;
            else
                _isBeforeSecurity = null;

            // Not awaited; the reload runs in the background.
            LoadSalesPoints();
        }

        public string TerminalFilterString
        {
            get => _terminalFilterString;
            set => SetProperty(ref _terminalFilterString, value);
        }

        public string TargetSource
        {
            get => _targetSource;
            set => SetProperty(ref _targetSource, value);
        }

        SalesPointType spType = SalesPointType.Unknown;
        public ObservableCollection<SalesPointItemViewModel> SalesPoints { get; private set; }

        string _searchForText = "";

        public string SearchForText
        {
            get { return _searchForText; }
            set
            {
                // if the searchtext has changed and
                // if the string is 0 (to load initially) or bigger than 2 (next lookups)
                if (SetProperty(ref _searchForText, value) && (String.IsNullOrEmpty(value) || value.Length > 2))
                    SearchFor();
            }
        }

        public DelegateCommand<SalesPointItemViewModel> SalesPointSelectedCommand { get; }

        public DelegateCommand SelectTerminalCommand { get; }

        public DelegateCommand SearchForTextCommand { get; }

        public DelegateCommand OnBackTapped { get; }

        private void SearchFor()
        {
            LoadSalesPoints();
        }

        private void TerminalSelected()
        {
            FilterOnTerminals();
            UpdateTerminalFilterUI();
        }

        /// <summary>
        /// Every caller starts this without awaiting it. The filters run on the fetched array in
        /// order: text (IsPartialMatch), then security side, then terminals.
        /// </summary>
        private async Task LoadSalesPoints()
        {
            IsBusy = true;

            // Empties the visible list right away while the service call is pending.
            SalesPoints.Clear();

            var salespoints = await _salesPointsService.LoadSalesPoints(spType, true);

            // filter text
            if (!string.IsNullOrWhiteSpace(SearchForText))
                salespoints = salespoints.Where(x => x.IsPartialMatch(SearchForText)).ToArray();

            // filter on before/after security
            if (_isBeforeSecurity != null)
                salespoints = salespoints.Where(x => x.IsBeforeSecurity == _isBeforeSecurity).ToArray();

            // filter on terminals
            if (_terminalFilter != null && _terminalFilter.Any())
                salespoints = salespoints.Where(x => _terminalFilter.Contains(x.Terminal)).ToArray();

            // The collection is replaced rather than refilled, and its auto-property does not
            // notify, so the change is raised by hand on the next line.
            SalesPoints = new ObservableCollection<SalesPointItemViewModel>(salespoints);

            RaisePropertyChanged(nameof(SalesPoints));

            IsBusy = false;
        }

        private async void ShowTerminalFilter()
        {
            _analyticsRecorder.RecordTapOrClick("select_terminal", "");
            IsShowingTerminalFilter = true;
            NavigationParameters navParams = new NavigationParameters();
            // Passes TerminalSelectedCommand to the filter page, so the page can apply the
            // selection by invoking it.
            navParams.Add("selectedCommand", TerminalSelectedCommand);
            // Tells the filter page to start with no selection when no terminal filter is active.
            if (_terminalFilter == null)
                navParams.Add("clearFilter", true);
            await Navigation.PushModalAsync(KnownPage.TerminalFilter, navParams, true);
        }

        /// <summary>
        /// Read live from the current airport each time it is accessed, without change
        /// notification.
        /// </summary>
        public bool HasTerminals => ViewModelLocator.Instance.CurrentAirportViewModel.HasTerminals;

        public DelegateCommand TerminalSelectedCommand { get; }

        public bool ShowTerminalView
        {
            get => this._showTerminalView;
            set => SetProperty(ref this._showTerminalView, value);
        }

        public double TerminalMenuScale
        {
            get => this._terminalMenuScale;
            set => SetProperty(ref this._terminalMenuScale, value);
        }

        public SalesPointItemViewModel SelectedItem
        {
            get => this._selectedItem;
            set => SetProperty(ref this._selectedItem, value);
        }
    }
}
