/*
 * Check-in status in three text forms, plus a desk range whose numbers read 0 when absent.
 */
namespace FenriNix.WebApi.Models
{
    public class Checkin
    {
        public string checkInStatus { get; set; }
        public string checkInStatusSwedish { get; set; }
        public string checkInStatusEnglish { get; set; }
        public int checkInDeskFrom { get; set; }
        public int checkInDeskTo { get; set; }
    }
}
