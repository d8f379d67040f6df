/*
 * One announcement returned by LoadImportantInfo: headline, body, link with title, urgency flag,
 * last update as text and a Guid identifier.
 */
using System;

namespace FenriNix.WebApi.Models
{
    public class ImportantInfoItemModel
    {
        public string HeadLine { get; set; }
        public string Body { get; set; }
        public string Link { get; set; }
        public string LinkTitle { get; set; }
        public bool Urgent { get; set; }
        public string LastUpdated { get; set; }
        public Guid NewsGuid { get; set; }
    }
}
