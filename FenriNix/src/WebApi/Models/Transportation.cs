/*
 * Data shapes for a transport lookup: stations, a search response with departure times, travel
 * time and messages, and a container that lists airport and remote stations and resolves station
 * ids against them. Ids are matched exactly, case-sensitively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using FenriNix.Services;
using Xamarin.Essentials;

namespace FenriNix.WebApi.Models
{
    public class Station
    {
        public string Id { get; set; }
        public string FriendlyName { get; set; }

        /// <summary>
        /// With Populate and DefaultValue(true), a station whose JSON lacks ShowInFrom gets true
        /// instead of the bool default false.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool ShowInFrom { get; set; }
    }

    public class SearchResponse
    {
        public int TravelTime { get; set; }
        public List<DateTime> DepartureTimes { get; set; }
        public string FromStationId { get; set; }
        public string ToStationId { get; set; }
        public int MinutesToNextDeparture { get; set; }
        public bool TraficStop { get; set; }
        public List<TransporterMessage> CriticalMessages { get; set; }
    }

    public class TransporterMessage
    {
        public short Priority { get; set; }
        public string Message { get; set; }
    }

    public class TransportationData
    {
        public TransportationData()
        {
            EmptyResult = false;
        }

        public string TransporterId { get; set; }
        public List<Station> AirportStations { get; set; }
        public List<Station> RemoteStations { get; set; }
        public SearchResponse Response { get; set; }
        public DateTime ResponseTimeStamp { get; set; }
        public bool EmptyResult { get; set; }

        [SuppressMessage("ReSharper", "SimplifyLinqExpression")]
        public string GetStationFriendlyName(string stationId)
        {
            // A null, empty or whitespace id returns an empty string without searching.
            if (string.IsNullOrWhiteSpace(stationId))
            {
                return string.Empty;
            }
            // Airport stations are searched first, so when an id appears in both lists the airport
            // entry's name wins. A null list is skipped, and an id found in neither list gives an
            // empty string.
            var friendlyName = AirportStations?.FirstOrDefault(a => a.Id == stationId) ?? RemoteStations?.FirstOrDefault(a => a.Id == stationId);
            return friendlyName == null ? string.Empty : friendlyName.FriendlyName;
        }
        
        public bool IsAirportStation(string stationId)
        {
            // Only airport stations are checked. A null list or an unknown id gives false.
            return AirportStations?.FirstOrDefault(a => a.Id == stationId) != null;
        }
    }
}
