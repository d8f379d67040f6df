/*
 * Bundles a request's success flag and messages with version, configuration and airport
 * containers. The message list and all three containers start as new instances, so they are
 * non-null unless assigned otherwise.
 */
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class ConfigurationResponse
    {
        public bool RequestSuccess { get; set; }

        public List<string> ResponseMessages { get; set; } = new List<string>();

        public VersionContainer VersionContainer { get; set; } = new VersionContainer();

        public ConfigurationContainer ConfigurationContainer { get; set; } = new ConfigurationContainer();

        public AirportsContainer AirportsContainer { get; set; } = new AirportsContainer();

        public string LatestUpdate { get; set; }
    }
}
