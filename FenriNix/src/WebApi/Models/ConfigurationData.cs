/*
 * Key/value configuration entries for one ICAO code, with a long update time and an update flag.
 * ValuePairs starts empty, not null.
 */
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class ValuePair
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ConfigurationData
    {
        public bool DataNeedsToBeUpdated { get; set; }

        public long UpdateTime { get; set; }

        public List<ValuePair> ValuePairs { get; set; } = new List<ValuePair>();

        public string ICAO { get; set; }
    }
}
