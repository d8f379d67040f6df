/*
 * Map entries, each with a title, image URL and id, grouped in a collection whose list starts
 * empty and which also holds an update time as a long and a needs-update flag.
 */
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class TerminalMap
    {
        public string Title { get; set; }
        public string ImageUrl { get; set; }
        public int MapId { get; set; }
    }

    public class TerminalMapCollection
    {
        public List<TerminalMap> TerminalMaps { get; set; } = new List<TerminalMap>();
        public long UpdateTime { get; set; }
        public bool DataNeedsToBeUpdated { get; set; }
    }
}
