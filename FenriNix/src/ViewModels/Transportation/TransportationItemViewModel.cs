/*
 * Keeps one transport search result ready for binding: the chosen from and to stations with their
 * names, the station lists to pick from, the first critical message, and formatted departure and
 * travel times. The constructor stores the data and calls BindTransportationResult. That method
 * sets SearchingFromAirport, selects both stations and then builds the station lists, which depend
 * on that flag. Later picks go through SetFromStation and SetToStation. The time properties are
 * worked out from the response each time they are read.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;
using FenriNix.Extensions;
using FenriNix.Globalization;
using FenriNix.WebApi.Models;

namespace FenriNix.ViewModels.Transportation
{
    public class TransportationItemViewModel : BindableBase
    {
        TransportationData _transportationData;

        string _selectedFromStationId;
        string _selectedToStationId;

        string _fromStationName;
        public string _toStationName;
        string _criticalMessage;

        /// <summary>
        /// True when the origin is an airport station; the list builders and SetFromStation decide
        /// which station group goes where from this. As a plain auto-property it raises no change
        /// notification.
        /// </summary>
        public bool SearchingFromAirport { get; set; }

        public string PressToChangeStation => Strings.PressToChange;

        /// <summary>
        /// Replacing the data does not rebuild selections or lists; BindTransportationResult has to
        /// be called for that.
        /// </summary>
        public TransportationData TransportationData
        {
            get { return _transportationData; }
            set { SetProperty(ref _transportationData, value); }
        }

        /// <summary>
        /// The bind methods swap in whole new collections instead of editing them, so they raise
        /// the notification by hand; the private setter notifies nothing.
        /// </summary>
        public ObservableCollection<Station> FromStations { get; private set; } = new ObservableCollection<Station>();
        public ObservableCollection<Station> ToStations { get; private set; } = new ObservableCollection<Station>();

        public TransportationItemViewModel(TransportationData data)
        {
            _transportationData = data;
            BindTransportationResult();
        }

        public string SelectedFromStationId
        {
            get { return _selectedFromStationId; }
            set
            {
                // Null is ignored, so the previous station and its name stay.
                if (value == null)
                    return;
                // The name is set before the id, so FromStationName notifies first.
                FromStationName = TransportationData?.GetStationFriendlyName(value);
                SetProperty(ref _selectedFromStationId, value);
            }
        }

        public string SelectedToStationId
        {
            get { return _selectedToStationId; }
            set
            {
                if (value == null)
                    return;
                ToStationName = TransportationData?.GetStationFriendlyName(value);
                SetProperty(ref _selectedToStationId, value);
            }
        }

        public string FromStationName
        {
            get { return _fromStationName; }
            set { SetProperty(ref _fromStationName, value); }
        }

        public string ToStationName
        {
            get { return _toStationName; }
            set { SetProperty(ref _toStationName, value); }
        }

        public string CriticalMessage
        {
            get { return _criticalMessage; }
            // HasCriticalMessage is only notified when the text really changes, because
            // SetProperty returns false for an equal value.
            set { if (SetProperty(ref _criticalMessage, value)) RaisePropertyChanged(nameof(HasCriticalMessage)); }
        }

        public bool HasCriticalMessage => !string.IsNullOrEmpty(CriticalMessage);

        public string NextDeparture
        {
            get
            {
                if (TransportationData?.Response == null || !TransportationData.Response.DepartureTimes.Any())
                    return "";

                // Time left until the first departure, measured against the current time as
                // returned by ToSwedishDateTime.
                var timeToLeave = TransportationData == null ? new System.TimeSpan(0) : (TransportationData.Response.DepartureTimes[0] - System.DateTime.Now.ToSwedishDateTime());
                // A span whose minutes part is negative is shown as zero.
                if (timeToLeave.Minutes < 0)
                {
                    timeToLeave = new System.TimeSpan(0);
                }
                // Rounds to the nearest minute: 4 min 45 s becomes 5 min 45 s and shows 5, while 4
                // min 20 s shows 4.
                if (timeToLeave.Seconds > 30)
                {
                    timeToLeave = timeToLeave.Add(new System.TimeSpan(0, 1, 0));
                }

                // Only the Hours and Minutes parts are used, so 1 h 5 min gives "1h 5 m"; under an
                // hour the minutes get the localized Min suffix.
                if (timeToLeave.Hours > 0)
                    return timeToLeave.Hours.ToString() + "h " + timeToLeave.Minutes.ToString() + " m";
                else
                    return timeToLeave.Minutes.ToString() + " " + Strings.Min;
            }
        }

        public string NextDepartureTime
        {
            get
            {
                if (TransportationData?.Response == null || !TransportationData.Response.DepartureTimes.Any())
                    return "";

                return TransportationData?.Response.DepartureTimes[0].ToTime();
            }
        }

        public string TravelTime
        {
            get
            {
                // Travel time is in minutes; zero, negative or missing gives empty text.
                if (TransportationData != null && TransportationData.Response?.TravelTime > 0)
                {
                    // Above 60 it is split, so 95 gives 1 hour 35 min; exactly 60 stays in the
                    // minutes branch and shows 60.
                    if (TransportationData.Response.TravelTime > 60)
                    {
                        var ts = System.TimeSpan.FromMinutes(TransportationData?.Response?.TravelTime ?? 0);
                        return Strings.TravelTime + ": " + ((int)ts.TotalHours) + " " + Strings.Hours + " " + ts.Minutes + " " + Strings.Min;
                    }
                    else
                        return Strings.TravelTime + ": " + (TransportationData?.Response?.TravelTime ?? 0) + " " + Strings.Min;
                }
                else
                    return "";
            }
        }

        public string UpcomingDepartures
        {
            get
            {
                string s = "";
                if (TransportationData?.Response?.DepartureTimes.Count > 1)
                {
                    // Shows at most indexes 1 and 2, because index 0 is already shown by the
                    // next-departure properties; entries are joined by three spaces and the
                    // trailing ones are trimmed.
                    for (int i = 1; i < TransportationData.Response.DepartureTimes.Count && i < 3; i++)
                    {
                        s += TransportationData.Response.DepartureTimes[i].ToTime() + "   ";
                    }
                    s = s.TrimEnd(' ');
                }
                return s;
            }
        }

        public bool IsAirportStation(string stationId)
        {
            return TransportationData != null && TransportationData.IsAirportStation(stationId);
        }

        /// <summary>
        /// Returns without changes when there are no airport stations or no from station in the
        /// response, so earlier selections and lists stay.
        /// </summary>
        public void BindTransportationResult()
        {
            if (!(_transportationData != null && _transportationData.AirportStations != null))
                return;

            if (_transportationData.Response?.FromStationId == null)
                return;

            SearchingFromAirport = (_transportationData?.AirportStations.FirstOrDefault(a => a.Id == _transportationData.Response.FromStationId) != null);

            SelectedFromStationId = _transportationData.Response.FromStationId;
            SelectedToStationId = _transportationData.Response.ToStationId;

            // Only the first critical message is shown; with none, the empty string clears
            // HasCriticalMessage.
            if (_transportationData.Response.CriticalMessages.Any())
            {
                CriticalMessage = _transportationData.Response.CriticalMessages.First().Message;
            }
            else
            {
                CriticalMessage = string.Empty;
            }

            BindFromStations();
            BindToStations();
        }

        /// <summary>
        /// Puts the stations of the current side first and the other side after them, both filtered
        /// by ShowInFrom.
        /// </summary>
        void BindFromStations()
        {
            if (SearchingFromAirport == true)
            {
                var list = _transportationData?.AirportStations.Where(s => s.ShowInFrom).ToList();
                var listWithLocals = list?.ToList() ?? null;
                listWithLocals.AddRange(_transportationData?.RemoteStations.Where(s => s.ShowInFrom) ?? null);
                FromStations = new ObservableCollection<Station>(listWithLocals);
                RaisePropertyChanged("FromStations");
            }
            else
            {
                var list = _transportationData?.RemoteStations.Where(s => s.ShowInFrom).ToList();
                var listWithLocals = list?.ToList() ?? null;
                listWithLocals.AddRange(_transportationData?.AirportStations.Where(s => s.ShowInFrom) ?? null);
                FromStations = new ObservableCollection<Station>(listWithLocals);
                RaisePropertyChanged("FromStations");
            }
        }

        /// <summary>
        /// The destination list is the opposite side only, with no filter: remote stations when
        /// leaving the airport, airport stations otherwise.
        /// </summary>
        void BindToStations()
        {
            ToStations = new ObservableCollection<Station>(SearchingFromAirport ? _transportationData?.RemoteStations : _transportationData?.AirportStations);
            RaisePropertyChanged("ToStations");
        }

        /// <summary>
        /// A from station on the other side flips the direction, picks the first station of the new
        /// opposite side as destination (empty if there is none) and rebuilds ToStations. Example:
        /// when searching from the airport, picking a remote station selects AirportStations[0] and
        /// returns true. FromStations is left as it is.
        /// </summary>
        public bool SetFromStation(string stationId)
        {
            bool needUpdateToStations = false;
            if (IsAirportStation(stationId) != SearchingFromAirport)
            {
                SearchingFromAirport = !SearchingFromAirport;
                needUpdateToStations = true;

                if (SearchingFromAirport)
                    SelectedToStationId = _transportationData?.RemoteStations.Count > 0 ? _transportationData?.RemoteStations[0].Id : string.Empty;
                else
                    SelectedToStationId = _transportationData?.AirportStations.Count > 0 ? _transportationData?.AirportStations[0].Id : string.Empty;

                BindToStations();
            }
            SelectedFromStationId = stationId;
            return needUpdateToStations;
        }

        public bool SetToStation(string stationId)
        {
            SelectedToStationId = stationId;
            return false;
        }

        /// <summary>
        /// Empties the lists in place and keeps the same collection objects; TransportationData
        /// stays set.
        /// </summary>
        public void ClearAllData()
        {
            FromStations.Clear();
            ToStations.Clear();
            SelectedFromStationId = string.Empty;
            SelectedToStationId = string.Empty;
            SearchingFromAirport = false;
            CriticalMessage = string.Empty;
        }

        /// <summary>
        /// Applies the same checks as BindTransportationResult and also needs both lists to be
        /// non-empty, so after ClearAllData it returns false.
        /// </summary>
        public bool ValidateResult()
        {
            if (_transportationData == null || _transportationData.AirportStations == null || _transportationData.Response?.FromStationId == null || !FromStations.Any() || !ToStations.Any())
            {
                return false;
            }
            return true;
        }
    }
}
