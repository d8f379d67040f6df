/*
 * Parking map image URL with a long update time and an update flag.
 */
namespace FenriNix.WebApi.Models
{
    public class ParkingMapData 
    {       
        public long UpdateTime { get; set; }

        public bool DataNeedsToBeUpdated { get; set; }

        public string ImageUrl { get; set; }
    }
}
