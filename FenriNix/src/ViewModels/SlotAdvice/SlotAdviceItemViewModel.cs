/*
 * Display model for one flight's slot advice. It is built either from a SlotAdviceFlight or from
 * an id and departure time, and it exposes formatted flight fields. The advice itself is attached
 * later through SetSlotAdvice, and the Slot* properties and result-text methods need it set.
 * Result texts come from the current airport's exact-time or timespan template; any failure while
 * reading or splitting a template falls back to the raw times.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FenriNix.Extensions;
using FenriNix.Globalization;
using FenriNix.WebApi.Models;

namespace FenriNix.ViewModels.SlotAdvice
{
    public class SlotAdviceItemViewModel
    {
        FenriNix.WebApi.Models.SlotAdviceFlight _flight = new FenriNix.WebApi.Models.SlotAdviceFlight();

        public SlotAdviceItemViewModel(FenriNix.WebApi.Models.SlotAdviceFlight flight, string departureAirport)
        {
            _flight = flight;
            _flight.DepartureAirport = departureAirport;
        }

        /// <summary>
        /// Fills the default SlotAdviceFlight created by the field initializer; arrival airport
        /// stays unset, so Route is empty here.
        /// </summary>
        public SlotAdviceItemViewModel(string flightId, DateTime date, string departureAirport)
        {
            _flight.FlightId = flightId;
            _flight.DepartureTime = date;
            _flight.DepartureAirport = departureAirport;
        }

        /// <summary>
        /// Null until SetSlotAdvice is called; SlotStartTime, SlotEndTime and FlightTakeofTime read
        /// it without a null check.
        /// </summary>
        FenriNix.WebApi.Models.SlotAdvice SlotAdvice { get; set; }

        public string AirportIata => _flight.DepartureAirport;
        public DateTime Date => _flight.DepartureTime.Date;
        /// <summary>
        /// 24-hour invariant time, e.g. 14:05.
        /// </summary>
        public string DepartureTime => _flight.DepartureTime.ToString("HH:mm", CultureInfo.InvariantCulture);
        public DateTime DepartureDateTime => _flight.DepartureTime;
        public string FlightNo => _flight.FlightId;
        public string Route => _flight.ArrivalAirport;
        /// <summary>
        /// Departure time, arrival airport and flight id with single spaces, e.g. "14:05 " followed
        /// by the route, a space and the flight id.
        /// </summary>
        public string SlotAdviceText => DepartureTime + " " + Route + " " + FlightNo;
        public string SlotStartTime => SlotAdvice.startTime;
        public string SlotEndTime => SlotAdvice.endTime;
        public string FlightTakeofTime => SlotAdvice.scheduledDepartureDate;

        public void SetSlotAdvice(FenriNix.WebApi.Models.SlotAdvice slotAdvice)
        {
            SlotAdvice = slotAdvice;
        }

        public bool IsValidSlotAdvice
        {
            // The end time is not checked, so advice with a start time but no end time still
            // counts as valid.
            get => // Check for Slot Advice has been returned from backend
            (SlotAdvice != null
                && //FlightId is not null
                !string.IsNullOrWhiteSpace(FlightNo)
                && //StartTime has been defined
                !string.IsNullOrWhiteSpace(SlotAdvice.startTime));
        }

        /// <summary>
        /// Equal start and end use the exact-time template, otherwise the timespan template. Its
        /// placeholders are replaced with the localized single-time format before string.Format
        /// runs with the times. Missing settings, a null template or a bad format string all land
        /// in the catch blocks.
        /// </summary>
        public string GetSlotAdviceResultText()
        {
            if (SlotStartTime == SlotEndTime)
            {
                try
                {
                    string text = ViewModelLocator.Instance.CurrentAirportViewModel.SlotAdviceSettings.ResultTextExactTime;
                    text = text.CleanHtml().Replace("{0}", Strings.SlotAdviceSingleTimeFormat);
                    return string.Format(CultureInfo.CurrentCulture, text, SlotStartTime);
                }
                catch
                {
                    return SlotStartTime;
                }
            }
            else
            {
                try
                {
                    string text = ViewModelLocator.Instance.CurrentAirportViewModel.SlotAdviceSettings.ResultTextTimespan;
                    text = text.CleanHtml().Replace("{0}", Strings.SlotAdviceSingleTimeFormat).Replace("{1}", Strings.SlotAdviceSingleTimeFormat);
                    return string.Format(CultureInfo.CurrentCulture, text, SlotStartTime, SlotEndTime);
                }
                catch
                {
                    return SlotStartTime + " - " + SlotEndTime;
                }
            }
        }

        /// <summary>
        /// Always returns five strings. For exact time they are text before {0}, the start time,
        /// text after {0}, "", "". For a span they are text before {0}, start, text between, end,
        /// text after {1}.
        /// </summary>
        public List<string> PopulateSlotAdviceTexts()
        {
            var resultList = new List<string>();

            //Check if start and endtime are the same
            if (SlotStartTime == SlotEndTime)
            {
                try
                {
                    string text = ViewModelLocator.Instance.CurrentAirportViewModel.SlotAdviceSettings.ResultTextExactTime;
                    text = text.CleanHtml();
                    // If {0} is missing, IndexOf gives -1 and Substring throws, which moves to the
                    // fallback.
                    var firstPlaceHolderPosition = text.IndexOf("{0}", 0, StringComparison.InvariantCulture);

                    resultList.Add(text.Substring(0, firstPlaceHolderPosition));
                    resultList.Add(SlotStartTime);
                    resultList.Add(text.Substring(firstPlaceHolderPosition + 3));        //{0} means first index, we want to move 3 steps to get to start (length of {0})
                    resultList.Add("");
                    resultList.Add("");

                    return resultList;
                }
                catch
                {
                    // Clears anything added before the failure, so the list still holds exactly
                    // five entries.
                    resultList.Clear();
                    resultList.Add(SlotStartTime);
                    resultList.Add("");
                    resultList.Add("");
                    resultList.Add("");
                    resultList.Add("");
                    return resultList;
                }
            }
            else
            {
                try
                {
                    string text = ViewModelLocator.Instance.CurrentAirportViewModel.SlotAdviceSettings.ResultTextTimespan;
                    text = text.CleanHtml();
                    var firstPlaceHolderPosition = text.IndexOf("{0}", 0, StringComparison.InvariantCulture);
                    resultList.Add(text.Substring(0, firstPlaceHolderPosition));
                    resultList.Add(SlotStartTime);

                    var secondPlaceHolderPosition = text.IndexOf("{1}", 0, StringComparison.InvariantCulture);
                    // Length of the text between the placeholders. For "Between {0} and {1}.",
                    // first is 8 and second is 16, so it takes 5 characters from index 11: " and
                    // ". If {1} comes before {0}, the length is negative and the fallback runs.
                    resultList.Add(text.Substring(firstPlaceHolderPosition + 3, secondPlaceHolderPosition - firstPlaceHolderPosition - 3));
                    resultList.Add(SlotEndTime);
                    resultList.Add(text.Substring(secondPlaceHolderPosition + 3));
                    return resultList;
                }
                catch
                {
                    resultList.Clear();
                    // The whole range goes in the first entry and the other four stay empty,
                    // keeping the five-entry shape.
                    resultList.Add(SlotStartTime + " - " + SlotEndTime);
                    resultList.Add("");
                    resultList.Add("");
                    resultList.Add("");
                    resultList.Add("");

                    return resultList;
                }
            }
        }
    }
}
