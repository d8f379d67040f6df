/*
 * Terminal id with full and short names, attached to a flight.
 */
namespace FenriNix.WebApi.Models
{
    public class LocalizedTerminalModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }
}
