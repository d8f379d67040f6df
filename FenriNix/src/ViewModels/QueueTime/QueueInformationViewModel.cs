/*
 * Wraps a queue information model for binding. The disabled flag and replacement message read
 * through to the model, returning false and null when it is absent. QueueTimes is built once, in
 * the constructor, by wrapping each entry in a QueueTimeViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using FenriNix.WebApi.Models;

namespace FenriNix.ViewModels.QueueTime
{
    public class QueueInformationViewModel : BindableBase
    {
        public List<QueueTimeViewModel> QueueTimes { get; private set; }

        public bool QueueTimesDisabled => _queueInformation?.QueueTimesDisabled ?? false;

        public string QueueTimesReplacementMessage => _queueInformation?.QueueTimesReplacementMessage;

        private WebApi.Models.QueueInformation _queueInformation;

        public QueueInformationViewModel(WebApi.Models.QueueInformation queueInformation)
        {
            _queueInformation = queueInformation;

            // QueueTimes stays null when the model or its list is null, and later changes to the
            // model's list are not reflected.
            if (_queueInformation != null)
                QueueTimes = _queueInformation.QueueTimesList?.Select(x => new QueueTimeViewModel(x)).ToList();
        }
    }
}
