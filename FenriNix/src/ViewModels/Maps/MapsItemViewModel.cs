/*
 * One maps-list entry; MapsPageViewModel passes its Id, LongName, ImageUrl and ScaleFactor
 * (default 1.0) on to the map detail page.
 */
namespace FenriNix.ViewModels.Maps
{
    public class MapsItemViewModel
    {
        public int Id { get; set; }
        public string LongName { get; set; }
        public string ImageUrl { get; set; }
        public bool IsSelected { get; set; } = false;
        public double ScaleFactor { get; set; } = 1.0;
    }
}
