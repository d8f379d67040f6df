using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Extensions;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using FenriNix.Globalization;

namespace FenriNix.ViewModels.Flights
{
    /// <summary>
    /// Flight item view model class.
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    public class FlightItemViewModel : Prism.Mvvm.BindableBase
    {
        #region Fields

        /// <summary>
        /// Properties read this flight without a null check. An instance made with the
        /// parameterless constructor therefore supports none of them.
        /// </summary>
        private readonly WebApi.Models.Flight _flight;
        private bool _isFavorite;
        private bool _isDetailPage;

        private List<ExtendedRemarkViewModel> _remarks = new List<ExtendedRemarkViewModel>();

        // Index showing which remark will be visible later on in the remark text
        private int _currentActiveRemarksStringIndex = 0;
        private QueueTime.QueueInformationViewModel _queueInformation;
        private bool _showDestinationInfo;
        private string _destinationImageUrl;
        private string _destinationPageUrl;
        private string _destinationTemperature;
        private string _destinationLocalTime;
        private bool _queueTimesDisabled;
        private string _queueTimesReplacementMessage;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Flight destination information
        /// </summary>
        public DestinationInfo FlightDestinationInfo { get; set; }

        /// <summary>
        /// Gets the flight selected command.
        /// </summary>
        public DelegateCommand<object> FlightSelectedCommand { get; }

        /// <summary>
        /// Gets a command to call the airline company for detailed information about a flight
        /// </summary>
        public DelegateCommand CallAirlineCommand { get; }

        /// <summary>
        /// Gets a command to open either a destination page in the app or to navigate to an external page.
        /// </summary>
        public DelegateCommand ShowDestinationCommand { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightItemViewModel"/> class.
        /// </summary>
        public FlightItemViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightItemViewModel"/> class with the specified flight.
        /// </summary>
        /// <param name="flight">The flight.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="flight"/> is <see langword="null" />.</exception>
        public FlightItemViewModel(WebApi.Models.Flight flight)
        {
            _flight = flight ?? throw new ArgumentNullException(nameof(flight));

            FlightSelectedCommand = new DelegateCommand<object>(FlightSelected);
            CallAirlineCommand = new DelegateCommand(CallAirline);
            ShowDestinationCommand = new DelegateCommand(OpenDestinationPage);

            // Remarks are bound here and again on every read of Remarks.
            BindRemarks();
        }

        #endregion Constructors

        #region Methods

        private void FlightSelected(object obj)
        {
            // Subscribers identify the flight by UniqueKey, not by the instance.
            MessagingCenter.Send(this, "FlightSelected", UniqueKey);
        }



        /// <summary>
        /// Gets or sets a value indicating whether to show destination info.
        /// </summary>
        /// <value>
        /// <c>true</c> if show destination info; otherwise, <c>false</c>.
        /// </value>
        public bool ShowDestinationInfo
        {
            get { return _showDestinationInfo; }
            set { SetProperty(ref _showDestinationInfo, value); }
        }

        /// <summary>
        /// Open page for destinations
        /// </summary>
        private void OpenDestinationPage()
        {
            // Pull navigation parameters
            NavigationParameters parameters = new NavigationParameters();

            parameters.Add("url", DestinationPageUrl);
            // Opens the destination page in the app's web view. DestinationPageUrl stays null
            // until BindDestinationInfo has set it.
            ServiceLocator.Instance.NavigationManager.PushAsync(KnownPage.ViewWebContent, parameters, true);
        }

        /// <summary>
        /// Open a phone call screen or make a phone call to the airline selling the flight
        /// </summary>
        private void CallAirline()
        {
            // The call is not awaited, so the command returns before the dialer opens.
            MakePhoneCall();
        }

        private async Task MakePhoneCall()
        {
            IAnalyticsRecorder ga = ServiceLocator.Instance.AnalyticsRecorder;

            ga.RecordTapOrClick("CallAirline", "");
            // Checks first that the device handles tel: links at all. A missing phone number
            // leaves only the scheme.
            if (await Launcher.CanOpenAsync(new Uri("Tel:")))
            {
                await Launcher.OpenAsync(new Uri("Tel:" + _flight.epiAirline?.Contact?.PhoneNumber));
            }
        }

        /// <summary>
        /// Show the next string in remark list when shown in list view
        /// </summary>
        public void MoveToNextRemarkString()
        {
            // Only need to rotate if there are more than one remark
            if (Remarks.Count < 2)
            {
                return;
            }

            // The index wraps to the first remark after the last. With three remarks it goes 0, 1,
            // 2, 0.
            _currentActiveRemarksStringIndex++;

            if (!(_currentActiveRemarksStringIndex < Remarks.Count))
            {
                _currentActiveRemarksStringIndex = 0;
            }

            RaisePropertyChanged(nameof(CurrentActiveRemarksString));
        }

        /// <summary>
        /// Synchronize if this flight has been set as own favorite
        /// </summary>
        public void SyncFavoriteStatus()
        {
            // Setting IsFavorite from the service's state runs FavoriteChanged whenever the value
            // differs. That subscribes or unsubscribes again to match.
            IsFavorite = ServiceLocator.Instance.MyFlightsService.IsSubscribedToFlight(this);
        }

        #endregion Methods

        #region Event Handlers

        // Show airplane icon only if flight has no remarks shown
        public bool IsAirplaneIconVisible
        {
            get
            {
                // Reading Remarks rebuilds the list, so this follows the current language.
                return Remarks.Count < 1;
            }
        }

        /// <summary>
        /// Height of the security wait item
        /// </summary>
        public int SecurityHeight => IsDeparting ? 70 : 0;

        public bool IsDetailPage
        {
            get => _isDetailPage;
            set => SetProperty(ref _isDetailPage, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this flight is favorite.
        /// </summary>
        /// <value><c>true</c> if this instance is favorite; otherwise, <c>false</c>.</value>
        public bool IsFavorite
        {
            get
            {
                return _isFavorite;
            }
            set
            {
                // FavoriteChanged runs only when the value actually changes. Setting the same
                // value twice subscribes once.
                var favoritStatusChanged = SetProperty(ref _isFavorite, value);

                if (favoritStatusChanged)
                {
                    FavoriteChanged();
                }
            }
        }

        /// <summary>
        /// Executed when favorite status has changed for this flight
        /// </summary>
        protected void FavoriteChanged()
        {
            if (_isFavorite)
            {
                ServiceLocator.Instance.MyFlightsService.SubscribeToFlight(this);
            }
            else
            {
                ServiceLocator.Instance.MyFlightsService.UnsubscribeToFlight(this);
            }

            // The sender is the string "App", so subscribers must register for string senders to
            // receive this.
            MessagingCenter.Send("App", "FavoritesUpdated");
        }

        /// <summary>
        /// Gets the underlying flight from API.
        /// </summary>
        /// <value>The underlying flight from API.</value>
        public WebApi.Models.Flight Raw
        {
            get { return _flight; }
        }

        /// <summary>
        /// Gets or sets the status that is shown to user.
        /// </summary>
        /// <value>The current update status message.</value>
        public FlightUpdateStatus UpdateStatus { get; set; }

        /// <summary>
        /// Gets a value indicating whether this flight is arriving.
        /// </summary>
        /// <value><c>true</c> if this instance is arriving; otherwise, <c>false</c>.</value>
        public bool IsArriving
        {
            // A flight counts as arriving whenever arrivalTime is set. Every other flight counts
            // as departing.
            get { return _flight.arrivalTime != null; }
        }

        /// <summary>
        /// Gets a value indicating whether this flight is departing.
        /// </summary>
        /// <value><c>true</c> if this instance is departing; otherwise, <c>false</c>.</value>
        public bool IsDeparting
        {
            get { return !IsArriving; }
        }

        /// <summary>
        /// Gets flight type icon name (if arrival is departure or vice versa).
        /// </summary>
        /// <value>The flight type icon name.</value>
        public string FlightTypeIconName
        {
            get
            {
                if (IsArriving)
                {
                    return "arrivals_blue";
                }
                else
                {
                    return "departures_blue";
                }
            }
        }

        /// <summary>
        /// Gets the flight identifier.
        /// </summary>
        /// <value>The flight identifier.</value>
        public string FlightId
        {
            get { return _flight.flightId; }
            // The setter writes straight through to the raw flight.
            set { _flight.flightId = value; }
        }

        /// <summary>
        /// Gets the apriport label (Arlanda terminal no, 1, 2 and 5).
        /// </summary>
        /// <value>The terminal label.</value>
        public string TerminalLabel
        {
            // Queue names are matched against this label, so the security properties depend on its
            // wording.
            get { return Strings.TerminalLabel + " " + TerminalNo; }
        }

        /// <summary>
        /// Image URL for the destination shown, typically the "world view" is fetched
        /// </summary>
        public string DestinationImageUrl
        {
            get { return _destinationImageUrl; }
            set { SetProperty(ref _destinationImageUrl, value); }
        }

        /// <summary>
        /// Page URL opened when a destination image is tapped (user wants to get more info about a destination)
        /// </summary>
        public string DestinationPageUrl
        {
            get { return _destinationPageUrl; }
            set { SetProperty(ref _destinationPageUrl, value); }
        }

        /// <summary>
        /// Shows the current temperature for the destination
        /// </summary>
        public string DestinationTemperature
        {
            get { return _destinationTemperature; }
            set { SetProperty(ref _destinationTemperature, value); }
        }

        /// <summary>
        /// Local time for the destination city
        /// </summary>
        public string DestinationLocalTime
        {
            get { return _destinationLocalTime; }
            set { SetProperty(ref _destinationLocalTime, value); }
        }

        /// <summary>
        /// Header for the bag drop column in list view
        /// </summary>
        public string BagDropHeaderText
        {
            get
            {
                if (IsDeparting)
                {
                    return Strings.Bagdrop;
                }
                else
                {
                    return Strings.Bagbelt;
                }
            }
        }

        /// <summary>
        /// The with of the column displaying bag drop info (depends on departure/arrival and language)
        /// </summary>
        public int BagDropHeaderWidth
        {
            get
            {
                if (IsDeparting)
                {
                    return 80;
                }
                else
                {
                    return 85;
                }
            }
        }

        /// <summary>
        /// Gets the width of the gate header.
        /// </summary>
        /// <value>The width of the gate header.</value>
        public int GateHeaderWidth
        {
            get
            {
                return 55;
            }
        }

        /// <summary>
        /// Get security terminal first letter
        /// </summary>
        public string SecurityTerminalFirstLetter
        {
            get
            {
                if (IsDeparting)
                {
                    // Letters show only when there is more than one queue and at least two of them
                    // belong to this terminal. With a single queue, only its time is shown.
                    if (_queueInformation?.QueueTimes?.Count > 1)
                    {
                        QueueTime.QueueTimeViewModel[] terminalQueueTimes = _queueInformation?.QueueTimes
                            .Where(x => x.Name.StartsWith(TerminalLabel, StringComparison.OrdinalIgnoreCase)).ToArray();
                        if (terminalQueueTimes.Length > 0)
                        {
                            if (terminalQueueTimes.Length > 1)
                            {
                                return terminalQueueTimes[0].ShortName + " ";
                            }
                        }
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Get security terminal first queue time
        /// </summary>
        public string SecurityTerminalFirstTime
        {
            get
            {
                if (IsDeparting)
                {
                    if (_queueInformation?.QueueTimes?.Count > 1)
                    {
                        // With more than one queue, the first one named for this terminal is used,
                        // and "" is returned if none matches. With one queue or none, the first
                        // queue's time is used whatever its name, or null.
                        QueueTime.QueueTimeViewModel[] terminalQueueTimes = _queueInformation?.QueueTimes?.Where(x =>
                            x.Name.StartsWith(TerminalLabel, StringComparison.OrdinalIgnoreCase)).ToArray();

                        if (terminalQueueTimes != null && terminalQueueTimes.Length > 0)
                        {
                            return terminalQueueTimes[0].Interval;
                        }
                    }
                    else
                    {
                        return _queueInformation?.QueueTimes?.FirstOrDefault()?.Interval;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Get security terminal second letter
        /// </summary>
        public string SecurityTerminalSecondLetter
        {
            get
            {
                if (IsDeparting)
                {
                    // Two matches for this terminal are needed, which also means at least two
                    // queues exist.
                    QueueTime.QueueTimeViewModel[] terminalQueueTimes = _queueInformation?.QueueTimes?.Where(x =>
                        x.Name.StartsWith(TerminalLabel, StringComparison.OrdinalIgnoreCase)).ToArray();

                    if (terminalQueueTimes != null && terminalQueueTimes.Length > 1)
                    {
                        return terminalQueueTimes[1].ShortName + " ";
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Get security terminal second queue time
        /// </summary>
        public string SecurityTerminalSecondTime
        {
            get
            {
                if (IsDeparting)
                {
                    QueueTime.QueueTimeViewModel[] terminalQueueTimes = _queueInformation?.QueueTimes?.Where(x =>
                        x.Name.StartsWith(TerminalLabel, StringComparison.OrdinalIgnoreCase)).ToArray();

                    if (terminalQueueTimes != null && terminalQueueTimes.Length > 1)
                    {
                        return terminalQueueTimes[1].Interval;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Gets the flight airport IATA
        /// </summary>
        /// <value>The airport IATA for the current airport used.</value>
        public string AirportIata
        {
            get { return IsArriving ? _flight.flightLegIdentifier?.arrivalAirportIata : _flight.flightLegIdentifier?.departureAirportIata; }
        }

        /// <summary>
        /// Gets the flight airport ICAO
        /// </summary>
        /// <value>The airport ICAO for the current airport used.</value>
        public string AirportIcao
        {
            get { return IsArriving ? _flight.flightLegIdentifier?.arrivalAirportIcao : _flight.flightLegIdentifier?.departureAirportIcao; }
        }

        /// <summary>
        /// Gets the IATA code of the airport where the flight departed from.
        /// </summary>
        /// <value>From airport IATA code</value>
        public string FromAirportIata
        {
            get { return _flight.flightLegIdentifier?.departureAirportIata; }
        }

        /// <summary>
        /// Gets the IATA code of the airport where the flight is going to.
        /// </summary>
        /// <value>To airport IATA code.</value>
        public string ToAirportIata
        {
            get { return _flight.flightLegIdentifier?.arrivalAirportIata; }
        }

        /// <summary>
        /// Name of the airline operating the flight.
        /// </summary>
        /// <value>The name of the operator.</value>
        public string FlightOperator
        {
            get { return _flight.epiAirline?.Name ?? ""; }
        }

        /// <summary>
        /// IATA code of airline operating the flight.
        /// </summary>
        /// <value>The name of the operator.</value>
        public string FlightOperatorIata
        {
            get { return _flight.epiAirline?.AirlineIata ?? ""; }
        }

        /// <summary>
        /// Flights cheking in at ground
        /// </summary>
        /// <returns></returns>
        public bool HasAutomatCheckin
        {
            get { return _flight.epiAirline?.CheckInOptions?.HasAutomatCheckIn == true; }
        }

        /// <summary>
        /// Flights checking in with Arlanda Express
        /// </summary>
        public bool HasArlandaExpressCheckin
        {
            get { return _flight.epiAirline?.CheckInOptions?.HasArlandaExpressCheckIn == true; }
        }

        /// <summary>
        /// Flight checking in at check in disk
        /// </summary>
        public bool HasDiskCheckin
        {
            get { return _flight.epiAirline?.CheckInOptions?.HasDiskCheckIn == true; }
        }

        /// <summary>
        /// Flight checckin info text
        /// </summary>
        public string CheckInText
        {
            get { return _flight.epiAirline?.CheckInOptions?.CheckInText?.CleanHtml() ?? string.Empty; }
        }

        /// <summary>
        /// Gets the departure/arrival airport name in English or Swedish.
        /// </summary>
        /// <value>The airport name.</value>
        public string FromAirportName
        {
            // Any language other than "sv" gets the English name.
            get { return Strings.Language == "sv" ? _flight.departureAirportSwedish : _flight.departureAirportEnglish;  }
        }
        
        /// <summary>
        /// Gets the departure/arrival airport name in English or Swedish.
        /// </summary>
        /// <value>The airport name.</value>
        public string ToAirportName
        {
            get { return Strings.Language == "sv" ? _flight.arrivalAirportSwedish : _flight.arrivalAirportEnglish; }
        }

        /// <summary>
        /// Gets the scheduled flight time.
        /// </summary>
        /// <value>The scheduled flight time.</value>
        public string ScheduledTimeString
        {
            get { return ScheduledDateTime.ToTime(); }
        }

        /// <summary>
        /// Scheduled date and time in Swedish local time
        /// </summary>
        public DateTime ScheduledDateTime
        {
            // The time object for the flight's own direction is read without a null check, so it
            // must be set.
            get { return IsArriving ? _flight.arrivalTime.scheduledUtc.ToSwedishDateTime() : _flight.departureTime.scheduledUtc.ToSwedishDateTime(); }
        }

        /// <summary>
        /// Scheduled date and time in original UTC format
        /// </summary>
        public DateTime ScheduledUTCDateTime
        {
            get { return IsArriving ? _flight.arrivalTime.scheduledUtc : _flight.departureTime.scheduledUtc; }
        }

        /// <summary>
        /// Estimated date and time in Swedish local time.
        /// </summary>
        public DateTime EstimatedDateTime
        {
            get { return IsArriving ? _flight.arrivalTime.estimatedUtc.ToSwedishDateTime() : _flight.departureTime.estimatedUtc.ToSwedishDateTime(); }
        }

        /// <summary>
        /// Gets the scheduled flight date.
        /// </summary>
        /// <value>The scheduled flight date.</value>
        public string ScheduledDate
        {
            get
            {
                // MinValue means there is no scheduled time, and it yields an empty string.
                if (ScheduledDateTime == DateTime.MinValue)
                {
                    return "";
                }

                string date = "";

                if (Strings.Language == "sv")
                {
                    // Swedish day names are lower case, so the first letter is raised. "fredag
                    // 03/05" becomes "Fredag 03/05".
                    date = ScheduledDateTime.ToString("dddd ", new CultureInfo("sv-SE")) + ScheduledDateTime.ToString("dd/MM", CultureInfo.InvariantCulture);

                    if (!string.IsNullOrWhiteSpace(date) && date.Length > 1)
                    {
                        date = date.First().ToString().ToUpper(CultureInfo.InvariantCulture) + date.Substring(1);
                    }
                }
                else
                {
                    // English day names come from the invariant culture.
                    date = ScheduledDateTime.ToString("dddd dd/MM", CultureInfo.InvariantCulture);
                }

                return date;
            }
        }

        /// <summary>
        /// Gets the airport name for the flights start/end point.
        /// </summary>
        /// <value>The remote airport.</value>
        public string RemoteAirport
        {
            get
            {
                if (IsArriving)
                {
                    return Strings.Language == "sv" ? _flight.departureAirportSwedish : _flight.departureAirportEnglish;
                }
                else
                {
                    return Strings.Language == "sv" ? _flight.arrivalAirportSwedish : _flight.arrivalAirportEnglish;
                }
            }
        }

        /// <summary>
        /// Gets the internal airport short name.
        /// </summary>
        /// <value>The airport short name.</value>
        public string FromAirportShortName
        {
            get { return _flight.flightLegIdentifier.departureAirportIata; }
        }

        /// <summary>
        /// Gets the internal airport short name.
        /// </summary>
        /// <value>The airport short name.</value>
        public string ToAirportShortName
        {
            get { return _flight.flightLegIdentifier.arrivalAirportIata; }
        }

        /// <summary>
        /// Gets the terminal number (or empty if flight is not touching Arlanda).
        /// </summary>
        /// <value>The terminal number.</value>
        public string TerminalNo
        {
            get
            {
                // Terminal numbers exist only when the flight's own airport is ARN. Elsewhere the
                // value is empty.
                if ((IsArriving && _flight.flightLegIdentifier.arrivalAirportIata == "ARN")
                    || (!IsArriving && _flight.flightLegIdentifier.departureAirportIata == "ARN"))
                {
                    return _flight.epiTerminal?.ShortName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the terminal identifier (an enum to sync data across page), same as terminal no
        /// </summary>
        /// <value>The terminal identifier.</value>
        public Generic.TerminalSelectionIdentifier TerminalIdentifier
        {
            get
            {
                // A numeric terminal maps straight to the enum value, so "5" gives value 5. An
                // empty or non-numeric terminal falls back to NotUsed1.
                if (int.TryParse(TerminalNo, out var terminalSelectionIdentifier))
                {
                    return (Generic.TerminalSelectionIdentifier)terminalSelectionIdentifier;
                }

                return Generic.TerminalSelectionIdentifier.NotUsed1;
            }
        }

        /// <summary>
        /// Gets terminal.
        /// </summary>
        /// <value>The terminal.</value>
        public string Terminal
        {
            get
            {
                // "5" becomes "T5", and an empty terminal stays empty.
                return !string.IsNullOrWhiteSpace(TerminalNo) ? "T" + TerminalNo : string.Empty;
            }
        }

        /// <summary>
        /// Gets the gate.
        /// </summary>
        /// <value>The gate.</value>
        public string Gate
        {
            get { return _flight.locationAndStatus?.gate; }
        }

        /// <summary>
        /// Codeshared flight numbers
        /// </summary>
        public string CodesharesString
        {
            get
            {
                string codeSharesString = string.Empty;

                if (_flight.codeShareData != null)
                {
                    foreach (var code in _flight.codeShareData)
                    {
                        // Exclude own flight number
                        if (code != _flight.flightId)
                        {
                            codeSharesString += code + "\n";
                        }
                    }

                    // Removes the trailing newline. Codes X and Y plus the flight's own id give
                    // "X\nY".
                    codeSharesString = codeSharesString.TrimEnd();
                }

                return codeSharesString;
            }
        }

        public string CodesharesStringFull => CodesharesString;

        /// <summary>
        /// String representation of any viadestinations for the flight
        /// </summary>
        /// <value>The viadestination string.</value>
        public string ViaDestinationsString
        {
            get
            {
                string viaDestinationsString = string.Empty;

                if (_flight.viaDestinations != null)
                {
                    foreach (var viaDestination in _flight.viaDestinations)
                    {
                        viaDestinationsString += (Strings.Language == "sv" ? viaDestination.airportSwedish : viaDestination.airportEnglish) + ", ";
                    }

                    // Drops the final ", " so that two stops read "A, B".
                    viaDestinationsString = viaDestinationsString.TrimEnd(new char[] { ',', ' ' });
                }

                return viaDestinationsString;
            }
        }

        /// <summary>
        /// Gets the remarks.
        /// </summary>
        /// <value>The remarks.</value>
        public List<ExtendedRemarkViewModel> Remarks
        {
            get
            {
                // Rebuilt from the raw flight on every read so the current language applies. Each
                // read returns a new list.
                BindRemarks();
                return _remarks;
            }
        }

        /// <summary>
        /// Gets the current active remarks string (it rotates between all values).
        /// </summary>
        /// <value>The current active remarks string.</value>
        public string CurrentActiveRemarksString
        {
            get
            {
                if (Remarks.Count < 1)
                {
                    // The index is reset so that a later non-empty list starts at its first
                    // remark.
                    _currentActiveRemarksStringIndex = 0;
                    return "";
                }

                return Remarks[_currentActiveRemarksStringIndex].Text;
            }
        }

        
        /// <summary>
        /// Gets the remarks as a single string.
        /// </summary>
        /// <value>The remarks string.</value>
        public string RemarksString
        {
            get
            {
                if (Remarks == null || !Remarks.Any())
                {
                    return "";
                }

                string remarksString = "";

                foreach (ExtendedRemarkViewModel remark in Remarks)
                {
                    remarksString += remark.Text + ", ";
                }

                // Drops the final ", " so that two remarks read "A, B".
                return remarksString.TrimEnd().TrimEnd(new[] { ',', ' ' });
            }
        }

        /// <summary>
        /// Gets the remarks as a single string (only first remark returned to prevent flooding screen).
        /// </summary>
        /// <value>The remarks string.</value>
        public string RemarksStringShort
        {
            get { return Remarks?.FirstOrDefault()?.Text ?? ""; }
        }

        /// <summary>
        /// Gets the time before passengers on flight can retrieve their baggage.
        /// </summary>
        /// <value>The time before bag belt has bags.</value>
        public string TimeToBag
        {
            get { return _flight.baggage?.estimatedFirstBagUtc; }
        }

        /// <summary>
        /// Gets the specific baggage claim unit (terminal unit number)
        /// </summary>
        /// <value>The baggage claim unit.</value>
        public string BaggageClaimUnit
        {
            get { return _flight.baggage?.baggageClaimUnit ?? ""; }
        }

        /// <summary>
        /// Gets the check in desk with intervals, for example A1 - B2 for multiple check in, or just B2 if only for one.
        /// </summary>
        /// <value>Check in desk.</value>
        public string CheckInDesk
        {
            get
            {
                if (HasAutomatCheckin)
                {
                    return Strings.CheckinKiosk;
                }

                // Empty parts and separators are trimmed. From "A1" to "B2" gives "A1-B2", only
                // "B2" gives "B2", and no desks give "".
                return string.Format("{0}-{1}", _flight.checkIn?.checkInDeskFrom, _flight.checkIn?.checkInDeskTo).Trim(new char[] { ' ', '-' });
            }
        }

        /// <summary>
        /// Returns the check in desk if departure, bag belt otherwise
        /// </summary>
        /// <value>The bag drop.</value>
        public string BagDrop
        {
            get
            {
                if (IsDeparting)
                {
                    // Only '-' is trimmed here, not spaces.
                    return string.Format("{0}-{1}", _flight.checkIn?.checkInDeskFrom, _flight.checkIn?.checkInDeskTo).Trim(new char[]{'-'});
                }
                else
                {
                    return BaggageClaimUnit;
                }
            }
        }

        /// <summary>
        /// Negative status flag for flight
        /// </summary>
        public bool HasNegativeStatus
        {
            get
            {
                return Remarks?.FirstOrDefault(rm => rm.Type == ExtendedRemarkViewModel.RemarkType.NEGATIVE) != null;
            }
        }

        /// <summary>
        /// Airline text is shown when status is negative and a recommendation to call a airline is flight
        /// </summary>
        /// <value>The contact airline.</value>
        public string ContactAirline
        {
            get
            {
                if (HasNegativeStatus)
                {
                    // The text and the phone number are separated by a carriage return. The number
                    // may be missing.
                    return Strings.ContactAirline + "\r" + _flight.epiAirline?.Contact?.PhoneNumber;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Flight is late
        /// </summary>
        public bool IsLate
        {
            get
            {
                return Remarks.FirstOrDefault(rm => rm.Code == ExtendedRemarkViewModel.RemarkCode.DELAYED) != null;
            }
        }


        /// <summary>
        /// Temporary close down of security checks at this time
        /// </summary>
        public bool QueueTimesDisabled
        {
            get { return _queueTimesDisabled; }
            set { SetProperty(ref _queueTimesDisabled, value); }
        }

        /// <summary>
        /// Replacement text when security queuetimes are disabled
        /// </summary>
        public string QueueTimesReplacementMessage
        {
            get { return _queueTimesReplacementMessage; }
            set { SetProperty(ref _queueTimesReplacementMessage, value); }
        }


        /// <summary>
        /// Gets the unique key used for selecting this flight in a list
        /// </summary>
        /// <value>The unique key.</value>
        public string UniqueKey
        {
            get
            {
                // Built from the airport, flight id, direction letter and UTC scheduled date.
                // Flights that agree on all four get the same key.
                return AirportIata + "_" + FlightId + "_" + (IsArriving ? "A" : "D") + "_" + ScheduledUTCDateTime.ToFlightSearchDate();
            }
        }

        private void BindRemarks()
        {
            // Remarks come from the Swedish list when the language is "sv" and from the English
            // list otherwise. A missing list gives no remarks.
            if (Strings.Language == "sv" ? _flight.remarksSwedish != null : _flight.remarksEnglish != null)
            {
                _remarks = (Strings.Language == "sv" ? _flight.remarksSwedish : _flight.remarksEnglish).Select(remark => new ExtendedRemarkViewModel(remark.text, remark.indicator)).ToList();
            }
            else
            {
                _remarks = new List<ExtendedRemarkViewModel>();
            }
        }

        /// <summary>
        /// Load queue times for the current flight (if flight in the future)
        /// </summary>
        /// <returns>Task info</returns>
        public async Task<bool> LoadQueueTimes()
        {
            // Only departing flights load queue times. Arrivals return false.
            if (IsDeparting)
            {
                _queueInformation = await ServiceLocator.Instance.QueueTimeService.LoadForFlight(this);
                // The service's result is used directly, so it must not be null.
                QueueTimesDisabled = _queueInformation.QueueTimesDisabled;

                if (!QueueTimesDisabled && (_queueInformation.QueueTimes == null || _queueInformation.QueueTimes.Count() == 0))
                {
                    // Do not set as QueueTimesDisabled if no time intervals exist but there still is no error for that
                    return false;
                }

                // Sometimes there are gate A and B but only gate A is returned (when the A gate is shut down)
                // In that case we should just show the queue time info for Gate B by default
                if (!QueueTimesDisabled && (_queueInformation.QueueTimes == null || _queueInformation.QueueTimes.Where(q => !q.IsDisabled).Count() == 0))
                {
                    QueueTimesDisabled = true;
                }

                QueueTimesReplacementMessage = _queueInformation.QueueTimesReplacementMessage;

                // The security properties are computed from _queueInformation on each read, so
                // these events make bindings read them again.
                RaisePropertyChanged(nameof(SecurityTerminalFirstLetter));
                RaisePropertyChanged(nameof(SecurityTerminalFirstTime));

                RaisePropertyChanged(nameof(SecurityTerminalSecondLetter));
                RaisePropertyChanged(nameof(SecurityTerminalSecondTime));
                RaisePropertyChanged(nameof(QueueTimesReplacementMessage));
                RaisePropertyChanged(nameof(QueueTimesDisabled));

                // Returns true when queue times are disabled or loaded. It returns false only for
                // arrivals, or for an empty list that is not marked disabled.
                if (QueueTimesDisabled)
                {
                    return true; // Allow for retries if queue info is disabled
                }
                else
                {
                    return !QueueTimesDisabled;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the destination information.
        /// </summary>
        /// <returns><c>true</c> if data loaded</returns>
        public async Task<bool> LoadDestinationInfo()
        {
            // Uses the departure airport and epiAirport's city code, and epiAirport must be set.
            // The result is true only when an image URL came back.
            FlightDestinationInfo = await ServiceLocator.Instance.TalsarioApi.GetDestinationInfo(_flight.flightLegIdentifier.departureAirportIata, _flight.epiAirport.CityCode, Strings.Language);
            BindDestinationInfo();

            return FlightDestinationInfo != null && FlightDestinationInfo.ImageUrl != null;
        }

        /// <summary>
        /// Binds the destination info.
        /// </summary>
        public void BindDestinationInfo()
        {
            // Nothing changes when the info or its image is missing, so ShowDestinationInfo keeps
            // its previous value.
            if (FlightDestinationInfo != null && !string.IsNullOrWhiteSpace(FlightDestinationInfo.ImageUrl))
            {
                DestinationImageUrl = "https://www.airportguide.example" + FlightDestinationInfo.ImageUrl;
                if (Strings.Language == "sv")
                {
                    // Swedish gets the se host. Both languages use the current airport's name, not
                    // the flight's.
                    DestinationPageUrl = "https://se.airportguide.example/" + ViewModelLocator.Instance.CurrentAirportViewModel.UrlFriendlyName + "/destinationer/" + FlightDestinationInfo.PageNameUrl + "?appcontext=1";
                }
                else
                {
                    DestinationPageUrl = "https://www.airportguide.example/" + ViewModelLocator.Instance.CurrentAirportViewModel.UrlFriendlyName + "/destinationer/" + FlightDestinationInfo.PageNameUrl + "?appcontext=1";
                }
                DestinationLocalTime = FlightDestinationInfo.LocalTime;
                DestinationTemperature = FlightDestinationInfo.LocalTemp;

                ShowDestinationInfo = true;
            }
        }

        /// <summary>
        /// Gets the URL to the checkin page at the airlines website
        /// Is only visible when the user is close to the departure
        /// </summary>
        /// <returns>Mobile checkin URL, or null if checkin is not open</returns>
        public virtual string GetCheckinUrl()
        {
            if (IsArriving)
            {
                return null;
            }

            DateTime fTime = ScheduledDateTime;

            // The URL is returned only from 24 hours to 1 hour before scheduled departure. A
            // flight at 12:00 gets it from 12:00 the day before until 11:00.
            var checkinDeadline = DateExtension.ToSwedishDateTime(DateTime.Now).AddDays(1) >= fTime;
            var checkinStart = DateExtension.ToSwedishDateTime(DateTime.Now).AddHours(1) <= fTime;

            if (checkinDeadline && checkinStart)
            {
                return _flight.epiAirline?.CheckInOptions?.MobileUrl;
            }

            return null;
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="flightViewModel">The flight view model.</param>
        /// <returns>Comparison result</returns>
        public int CompareTo(FlightItemViewModel flightViewModel)
        {
            // Orders by scheduled Swedish time. The argument must not be null.
            return this.ScheduledDateTime.CompareTo(flightViewModel.ScheduledDateTime);
        }

        /// <summary>
        /// Determines if the flight matches a specific filter (or 
        /// absence of filter).
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns><c>true</c> if matching; otherwise, <c>false</c></returns>
        public bool Contains(string filter)
        {
            // An empty filter matches every flight. The filter itself must not be null.
            if (filter.Length == 0)
            {
                return true;
            }

            // Both sides are upper-cased, so matching ignores case.
            filter = filter.ToUpperInvariant();

            return RemoteAirport.ToUpperInvariant().Contains(filter) ||
                FlightId.ToUpperInvariant().Contains(filter) ||
                FlightOperator.ToUpperInvariant().Contains(filter);
        }

        public bool MatchesViaDestinations(string filter)
        {
             filter = filter.ToUpperInvariant();

             // Both the English and the Swedish stop names are searched, whatever the app
             // language.
             return _flight.viaDestinations != null && _flight.viaDestinations.Any(vd => 
                    vd.airportEnglish.ToUpperInvariant().Contains(filter) ||
                    vd.airportSwedish.ToUpperInvariant().Contains(filter));
        }

        internal bool IsPartialMatch(string searchForText)
        {
            return MatchesViaDestinations(searchForText) || Contains(searchForText);
        }


        #endregion Event Handlers

    }
}
