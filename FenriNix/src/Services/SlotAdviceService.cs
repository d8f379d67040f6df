/*
 * Fetches slot advice for flights through the API client reached via ServiceLocator.Instance. The
 * flight search lets only one request run at a time. Calls that arrive while a search runs return
 * null, and their text is searched when the running request ends.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using FenriNix.Helpers;
using FenriNix.ViewModels;
using FenriNix.ViewModels.SlotAdvice;
using FenriNix.WebApi;
using FenriNix.WebApi.Models;

namespace FenriNix.Services
{
    public class SlotAdviceService : ISlotAdviceService
    {
        #region Private Fields
        SlotAdviceItemViewModel _selectedItem;
        #endregion

        #region Private Properties
        /// <summary>
        /// The two properties below form the shared search state: a flag for a running request and
        /// the newest text typed meanwhile.
        /// </summary>
        private bool IsSearching { get; set; }
        private string SearchStringMemory { get; set; }
        #endregion

        #region Interface methods
        public async Task<SlotAdviceItemViewModel> GetSlotAdvice(SlotAdviceItemViewModel slotAdvice, string lang)
        {
            // Sends the date as yyyy-MM-dd in invariant culture. The response is written into the
            // passed item, and that same instance is returned.
            var slotAdviceResponse = await ServiceLocator.Instance.TalsarioApi.GetSlotAdvice(
                    slotAdvice.AirportIata,
                    slotAdvice.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    slotAdvice.FlightNo,
                    lang);
            slotAdvice.SetSlotAdvice(slotAdviceResponse);
            return slotAdvice;
        }

        public async Task<ObservableRangeCollection<SlotAdviceItemViewModel>> GetSlotAdviceFlights(
    string airportIata,
            DateTime date,
            string lang,
            string searchString)
        {
            // Text that is null or shorter than two characters gets an empty collection without an
            // API call.
            if (searchString == null || searchString.Length < 2)
                return new ObservableRangeCollection<SlotAdviceItemViewModel>();
            if (IsSearching)
            {
                // Only the newest text is kept. Example: while "ab" runs, "abc" then "abcd" each
                // return null, and "abcd" is searched once "ab" finishes.
                SearchStringMemory = searchString;
                return null;
            }
            IsSearching = true;
            try
            {
                var response = await ServiceLocator.Instance.TalsarioApi.GetSlotAdviceFlightsBySearchInput(
                    airportIata,
                    date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    lang,
                    searchString
                    );
                var retVal = new ObservableRangeCollection<SlotAdviceItemViewModel>();
                foreach (var flight in response)
                {
                    retVal.Add(new SlotAdviceItemViewModel(flight, airportIata));
                }

                // what was typed while this search ran is searched now, and its flights are the answer
                var pendingSearch = SearchStringMemory;
                SearchStringMemory = null;
                if (pendingSearch != null && pendingSearch != searchString)
                {
                    IsSearching = false;
                    return await GetSlotAdviceFlights(airportIata, date, lang, pendingSearch);
                }

                return retVal;
            }
            finally
            {
                // Clears the flag even when the API call throws, so later searches aren't blocked.
                IsSearching = false;
            }
        }

        public void SelectSlotAdviceFlight(SlotAdviceItemViewModel item)
        {
            _selectedItem = item;
        }

        #endregion

    }


}
