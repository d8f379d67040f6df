/*
 * Scheduled, estimated and actual times; any absent one reads as DateTime.MinValue.
 */
using System;

namespace FenriNix.WebApi.Models
{
    public class FlightTime
    {
        public DateTime scheduledUtc { get; set; }
        public DateTime estimatedUtc { get; set; }
        public DateTime actualUtc { get; set; }
    }
}
