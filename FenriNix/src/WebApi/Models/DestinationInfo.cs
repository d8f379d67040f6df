/*
 * Destination page URL, image, local temperature and local time, all kept as strings.
 */
namespace FenriNix.WebApi.Models
{
    public class DestinationInfo
    {
        public string PageNameUrl { get; set; }

        public string ImageUrl { get; set; }

        public string LocalTemp { get; set; }

        public string LocalTime { get; set; }
    }
}
