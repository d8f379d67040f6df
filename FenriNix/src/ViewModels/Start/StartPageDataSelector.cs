/*
 * Chooses the start page template for each StartPageItemViewModel by its ItemType, returning the
 * matching DataTemplate property. Items of another type and item types without a case get null. A
 * template property that was never assigned also comes back as null.
 */
using Xamarin.Forms;

namespace FenriNix.ViewModels.Start
{
    public class StartPageDataSelector : DataTemplateSelector
    {
        public DataTemplate AirportHeader { get; set; }
        public DataTemplate TerminalOverview { get; set; }
        public DataTemplate MyFlights { get; set; }
        public DataTemplate AddFlightsLarge { get; set; }
        public DataTemplate AddFlightsSmall { get; set; }
        public DataTemplate ParkingCard { get; set; }
        public DataTemplate OfferCard { get; set; }
        public DataTemplate ImportantInfo { get; set; }
        public DataTemplate SlotAdviceCard { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
      {
            if (!(item is StartPageItemViewModel startPageItem))
            return null;
         switch (startPageItem.ItemType)
         {
            case StartPageItemType.AddFlightsLarge:
               return AddFlightsLarge;
            case StartPageItemType.AddFlightsSmall:
               return AddFlightsSmall;
            case StartPageItemType.AirportHeader:
               return AirportHeader;
            case StartPageItemType.MyFlights:
               return MyFlights;
            case StartPageItemType.OfferCard:
               return OfferCard;
            case StartPageItemType.ParkingCard:
               return ParkingCard;
            case StartPageItemType.TerminalOverview:
               return TerminalOverview;
            case StartPageItemType.ImportantInfo:
                    return ImportantInfo;
            case StartPageItemType.SlotAdviceCard:
               return SlotAdviceCard;
            default:
               return null;
         }
      }
   }
}
