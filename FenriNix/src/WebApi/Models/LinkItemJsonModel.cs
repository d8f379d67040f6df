/*
 * Link with href, text and target, used as a flight's destination page.
 */
using Newtonsoft.Json;

namespace FenriNix.WebApi.Models
{
    public class LinkItemJsonModel
    {
        public string Href { get; set; }
        public string Text { get; set; }
        public string Target { get; set; }
    }
}
