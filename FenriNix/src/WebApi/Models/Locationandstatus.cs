/*
 * Terminal, gate, gate action and flight leg status, the last two each in three text forms. The
 * gate open and close times are kept as strings rather than DateTime.
 */
namespace FenriNix.WebApi.Models
{
    public class Locationandstatus
    {
        public string terminal { get; set; }
        public string gate { get; set; }
        public string gateAction { get; set; }
        public string gateActionSwedish { get; set; }
        public string gateActionEnglish { get; set; }
        public string gateOpenUtc { get; set; }
        public string gateCloseUtc { get; set; }
        public string flightLegStatus { get; set; }
        public string flightLegStatusSwedish { get; set; }
        public string flightLegStatusEnglish { get; set; }
    }
}
