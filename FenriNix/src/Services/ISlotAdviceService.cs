/*
 * Searches slot-advice flights by airport, date, language and search text into an observable
 * collection, records a selected item, and fetches the advice for a chosen item.
 */
using System;
using System.Threading.Tasks;
using FenriNix.Helpers;
using FenriNix.ViewModels.SlotAdvice;

namespace FenriNix.Services
{
    public interface ISlotAdviceService
    {
        Task<ObservableRangeCollection<SlotAdviceItemViewModel>> GetSlotAdviceFlights(string airportIata, DateTime date, string lang, string searchString);
        void SelectSlotAdviceFlight(SlotAdviceItemViewModel item);
        Task<SlotAdviceItemViewModel> GetSlotAdvice(SlotAdviceItemViewModel slotAdvice, string lang);
    }
}
