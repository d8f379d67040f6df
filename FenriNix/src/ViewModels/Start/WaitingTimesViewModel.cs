/*
 * Loads queue waiting times for the current airport into Items and sets flags for disabled and
 * multi-queue display. LoadData skips calls made while a load is running. When the load ends, it
 * reloads if the airport's IATA changed in the meantime. An AirportChanged message starts a
 * cache-invalidating reload. ApplyRows then reshapes a lone queue so that its interval is shown in
 * the name.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using FenriNix.Helpers;
using FenriNix.Shims;
using Prism.Mvvm;
using FenriNix.Services;
using FenriNix.ViewModels.QueueTime;

namespace FenriNix.ViewModels.Start
{
    public class WaitingTimesViewModel : BindableBase
    {
        readonly IQueueTimeService _queueTimeService;
        QueueInformationViewModel _allData;
        string _nameLabelWidth;
        /// <summary>
        /// Once an airport change sets this, nothing here clears it, so every later LoadData call
        /// invalidates the cache.
        /// </summary>
        bool _shouldInvalidateCache = false;
        bool _multipleQueues = false;
        bool _queuesDisabled = false;
        string _queueTimesReplacementMessage = null;
        /// <summary>
        /// Guards against overlapping loads: a call made while one runs returns at once and does
        /// nothing.
        /// </summary>
        private bool IsLoading { get; set; }
        public ObservableRangeCollection<QueueTimeViewModel> Items { get; set; }
        public bool MultipleQueues { get => _multipleQueues; set => SetProperty(ref _multipleQueues, value); }
        public bool QueuesDisabled { get => _queuesDisabled; set => SetProperty(ref _queuesDisabled, value); }
        public string QueueTimesReplacementMessage { get => _queueTimesReplacementMessage; set => SetProperty(ref _queueTimesReplacementMessage, value); }
        public string NameLabelWidth { get => _nameLabelWidth; set => SetProperty(ref _nameLabelWidth, value); }

        public WaitingTimesViewModel(IQueueTimeService queueTimeService, IMessagingCenterShim msgCenter)
        {
            _queueTimeService = queueTimeService;
            Items = new ObservableRangeCollection<QueueTimeViewModel>();
            _allData = new QueueInformationViewModel(null);
            // "Auto" or "65", switched in LoadData by whether more than one queue exists.
            _nameLabelWidth = "Auto";
            msgCenter.Subscribe("AirportChanged", OnAirportChanged);
        }

        public async Task LoadData(bool invalidateCache = false)
        {
            if (_shouldInvalidateCache)
                invalidateCache = _shouldInvalidateCache;
            if (IsLoading)
                return;
            IsLoading = true;
            // Cleared before the fetch so rows from an earlier airport never remain, including
            // when the fetch throws.
            Items.Clear();
            var iata = ViewModelLocator.Instance.CurrentAirportViewModel.IATA;
            try
            {
                var data = await _queueTimeService.LoadForAirport(iata, invalidateCache);
                if (data != null)
                {
                    if (!data.QueueTimesDisabled)
                    {
                        _allData = data;
                        QueuesDisabled = false;
                        // Counted before "-" rows are filtered, so two queues with one "-"
                        // interval still count as multiple while only one row shows.
                        MultipleQueues = (data?.QueueTimes?.Count > 1);
                        if (data.QueueTimes != null)
                            Items.AddRange(data.QueueTimes.Where(x => x.Interval != "-").ToList(), NotifyCollectionChangedAction.Add);

                        if (MultipleQueues)
                            NameLabelWidth = "65";
                        else
                            NameLabelWidth = "Auto";
                    }
                    // Also covers the case where every queue had "-" as its interval, which leaves
                    // Items empty.
                    if (data.QueueTimesDisabled || !Items.Any())
                    {
                        Items.Clear();
                        QueuesDisabled = true;
                        QueueTimesReplacementMessage = data.QueueTimesReplacementMessage;
                    }
                }
            }
            catch (Exception)
            {
                // On failure Items stays empty, and the flags and message keep their earlier
                // values.
                _allData = null;
            }
            ApplyRows();
            IsLoading = false;
            // the airport changed while this load ran: load the new airport's queues
            if (iata != ViewModelLocator.Instance.CurrentAirportViewModel.IATA)
                await LoadData(true);
        }

        /// <summary>
        /// With a single queue its interval moves into Name and Interval is blanked, e.g. Interval
        /// "10 min" becomes Name "10 min". Items is raised afterwards for bindings.
        /// </summary>
        void ApplyRows()
        {
            if (Items.Any())
            {
                if (!MultipleQueues)
                {
                    Items[0].Name = Items[0].Interval;
                    Items[0].Interval = "";
                }
            }
            else
            {
                Items.Clear();
            }
            RaisePropertyChanged(nameof(Items));
        }
        /// <summary>
        /// The load runs without being awaited. If one is already running, this call returns at the
        /// guard, and the running load's IATA check starts the reload.
        /// </summary>
        void OnAirportChanged()
        {
            _shouldInvalidateCache = true;
            _ = LoadData(invalidateCache: true);
        }
    }
}
