/*
 * Shape of a user-feedback record: language, current airport code, platform and its version, a
 * positive-or-not flag, and free text that starts empty rather than null. It also carries a crash
 * id and date; the result model carries a report id.
 */
using System;
using Newtonsoft.Json;

namespace FenriNix.WebApi.Models
{
    public class UserFeedbackModel
    {
        public string Language { get; set; }

        public string CurrentAirportIata { get; set; }

        public string Platform { get; set; }

        public string PlatformVersion { get; set; }

        public bool IsPositiveFeedback { get; set; }

        public string AdditionalFeedback { get; set; } = "";

        /// <summary>
        /// Remote report id
        /// </summary>
#pragma warning disable 3003
        public string CrashId { get; set; }
#pragma warning restore 3003

        public DateTime CrashDate { get; set; }
    }
    
    public class UserFeedbackResultModel
    {
        public string ReportId { get; set; }
    }
}
