/*
 * Wraps a single queue time model for a list row. Interval and Name read and write the model
 * directly, while IsRowEnabled and ShowsChevron are row state held here. Setting ShowsChevron also
 * copies its value to IsRowEnabled, so a row shows a chevron exactly when it is enabled.
 */
using System;
using Prism.Mvvm;
using FenriNix.WebApi.Models;

namespace FenriNix.ViewModels.QueueTime
{
    public class QueueTimeViewModel : BindableBase
    {
        public QueueTimeViewModel(WebApi.Models.QueueTime data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public bool IsDisabled => _data.IsDisabled;

        public bool IsRowEnabled
        {
            get => _rowEnabled; set => SetProperty(ref _rowEnabled, value);
        }

        public string Interval
        {
            get => _data.Interval;
            // Writes into the shared model without raising PropertyChanged.
            set => _data.Interval = value;
        }

        public string Name
        {
            get => _data.LocationName;
            set => _data.LocationName = value;
        }

        public string ShortName => _data.ShortName;

        public bool ShowsChevron
        {
            get => _showsChevron;
            set
            {
                SetProperty(ref _showsChevron, value);
                // Example: setting ShowsChevron to true notifies for ShowsChevron and then sets
                // IsRowEnabled to true.
                IsRowEnabled = _showsChevron;
            }
        }

        private readonly WebApi.Models.QueueTime _data;

        private bool _showsChevron;
        private bool _rowEnabled;
    }
}
