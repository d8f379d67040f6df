/*
 * Configuration keys with an update flag; ConfigKeys starts as an empty list.
 */
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class ConfigurationContainer
    {
        public bool DataNeedsToBeUpdated { get; set; }

        public List<string> ConfigKeys { get; set; } = new List<string>();
    }
}
