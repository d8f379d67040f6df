/*
 * Shapes for queue-time data: a container holding a disabled flag, a replacement message and an
 * observable list of entries. Each entry carries ids, terminal ids, names, an interval string, a
 * projected queue time as an int, and fast-track and disabled flags.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FenriNix.WebApi.Models
{
    public class QueueInformation
    {
        public bool QueueTimesDisabled { get; set; }
        public string QueueTimesReplacementMessage { get; set; }

        public ObservableCollection<QueueTime> QueueTimesList { get; set; }
    }

    public class QueueTime
    {
        public int Id { get; set; }
        public string LongId { get; set; }
        public List<string> TerminalId { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string TerminalName { get; set; }
        public string LocationName { get; set; }
        public string Interval { get; set; }
        public int CurrentProjectedQueueTime { get; set; }
        public bool IsFastTrack { get; set; }
        public bool IsDisabled { get; set; }
    }
}
