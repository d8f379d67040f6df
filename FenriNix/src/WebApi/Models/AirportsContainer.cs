/*
 * Airport list with an update flag; Airports starts empty, not null.
 */
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class AirportsContainer
    {
        public bool DataNeedsToBeUpdated { get; set; }

        public List<Airport> Airports { get; set; } = new List<Airport>();
    }
}
