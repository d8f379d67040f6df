/*
 * Wraps one info screen item with its main body text; the item is null until set.
 */
namespace FenriNix.WebApi.Models
{
    public class InfoScreenData
    {
        public InfoScreenItem InfoScreenItem { get; set; } = null;
    }

    public class InfoScreenItem
    {
        public string MainBody { get; set; }
    }
}
