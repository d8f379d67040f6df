/*
 * Records analytics events by building a string-to-string parameter dictionary for each user
 * action and passing it, with an event name from KnownAnalyticEvents, to SendEvent. Every
 * SendEvent overload forwards to the device-specific implementation held in _native.
 * RegisterDeviceDependentImpl must run before any recording call, because the forwarding methods
 * dereference _native without a check. Taps, deep links and push-notification deep links share one
 * event name and are told apart only by their content_type parameter.
 */
using System;
using System.Collections.Generic;

namespace FenriNix.Services
{
    /// <summary>
    /// Event names sent to the native analytics implementation. Several constants share the same
    /// value, so the receiving side sees one event for all three kinds of selection.
    /// </summary>
    internal class KnownAnalyticEvents
    {
        internal const string UserTapsOrClickedEvent = "select_content";
        internal const string DeepLinkEvent = "select_content";
        internal const string PushNotificationDeepLinkEvent= "select_content";
        internal const string BeginsTutorial = "tutorial_begin";
        internal const string EndsTutorial = "tutorial_complete";
        internal const string ViewItem = "view_item";
        internal const string Search = "search";
        internal const string ViewItemList = "view_item_list";
    }

    /// <summary>
    /// Records events for callers that hold either interface; both routes end in the same native
    /// implementation.
    /// </summary>
    public class AppAnalyticsService : IAppAnalyticsService, IAnalyticsRecorder
    {
        /// <summary>
        /// Device-specific sink for every event; stays null until RegisterDeviceDependentImpl is
        /// called.
        /// </summary>
        private IAppAnalyticsService _native;

        /// <summary>
        /// Only item_category is always present; empty destination or origin and null dates are
        /// left out instead of being sent blank.
        /// </summary>
        public void ViewItemList(string itemCategory, string destination = "", string origin = "", DateTime? startDate = null, DateTime? endDate = null)
        {
            var parameters = new Dictionary<string,string>();
            parameters["item_category"] = itemCategory;
            if(!string.IsNullOrEmpty(destination))
                parameters["destination"] = destination;
            if(!string.IsNullOrEmpty(origin))
                parameters["origin"] = origin;
            if(startDate.HasValue)
                parameters["start_date"] = startDate.ToString();
            if(endDate.HasValue)
                parameters["end_date"] = endDate.ToString();
            SendEvent(KnownAnalyticEvents.ViewItemList, parameters);
        }

        public void Search(string searchQuery) {
            var parameters = new Dictionary<string, string>();
            parameters["search_term"] = searchQuery;
            SendEvent(KnownAnalyticEvents.Search, parameters);
        }

        public void BeginsTutorial(string tutorialType)
        {
            var parameters = new Dictionary<string, string>();
            parameters["content_type"] = tutorialType;
            SendEvent(KnownAnalyticEvents.BeginsTutorial, parameters);
        }

        public void CompletesTutorial(string tutorialType)
        {
            var parameters = new Dictionary<string, string>();
            parameters["content_type"] = tutorialType;
            SendEvent(KnownAnalyticEvents.EndsTutorial, parameters);
        }

        /// <summary>
        /// Every argument is optional, and any that is null, empty or whitespace is dropped. If all
        /// of them are blank, the event is sent with an empty dictionary.
        /// </summary>
        public void ViewItem(
            string flightId = "",
            string itemId = "",
            string itemName = "", 
            string itemCategory = "", 
            string searchTerm = "", 
            string destination = "")
        {
            var parameters = new Dictionary<string, string>();
            if(!string.IsNullOrWhiteSpace(flightId))
                parameters["flight_number"] = flightId;

            if(!string.IsNullOrWhiteSpace(itemId))
                parameters["item_id"] = itemId;

            if(!string.IsNullOrWhiteSpace(itemName))
                parameters["item_name"] = itemName;

            if(!string.IsNullOrWhiteSpace(itemCategory))
                parameters["item_category"] = itemCategory;

            if(!string.IsNullOrWhiteSpace(searchTerm))
                parameters["search_term"] = searchTerm;

            if(!string.IsNullOrWhiteSpace(destination))
                parameters["destination"] = destination;

            SendEvent(KnownAnalyticEvents.ViewItem, parameters);
        }

        /// <summary>
        /// Sends content_type alone when itemId is blank, and adds item_id when it is not, so an
        /// empty item id never shows up as a parameter.
        /// </summary>
        public void RecordTapOrClick(string clickOrTapType, string itemId = "")
        {
            if (!string.IsNullOrWhiteSpace(itemId))
            {
                var eventParameters = new Dictionary<string, string> {
                    { "content_type", clickOrTapType },
                    { "item_id", itemId }
                };
                SendEvent(KnownAnalyticEvents.UserTapsOrClickedEvent, eventParameters);
            }
            else
            {
                var eventParameters = new Dictionary<string, string> {
                    { "content_type", clickOrTapType }
                };
                SendEvent(KnownAnalyticEvents.UserTapsOrClickedEvent, eventParameters);
            }
        }

        /// <summary>
        /// Marks the select_content event as a deep link, carrying the full URL as item_id.
        /// </summary>
        public void RecordDeepLink(string appUrl)
        {
            var eventParameters = new Dictionary<string, string> {
                    { "content_type", "deep_link" },
                    { "item_id", appUrl }
                };
            SendEvent(KnownAnalyticEvents.DeepLinkEvent, eventParameters);
        }

        /// <summary>
        /// Same shape as RecordDeepLink, but content_type push_notification separates links that
        /// arrive through notifications.
        /// </summary>
        public void RecordPushNotificationDeepLink(string appUrl)
        {
            var eventParameters = new Dictionary<string, string> {
                    { "content_type", "push_notification" },
                    { "item_id", appUrl }
                };
            SendEvent(KnownAnalyticEvents.PushNotificationDeepLinkEvent, eventParameters);
        }

        public void RegisterDeviceDependentImpl(IAppAnalyticsService native)
        {
            // Rejects null so that a later SendEvent never fails on an unregistered sink.
            _native = native ?? throw new ArgumentNullException(nameof(native));
        }

        public void SendEvent(string eventId)
        {
            _native.SendEvent(eventId);
        }

        public void SendEvent(string eventId, string paramName, string value)
        {
            _native.SendEvent(eventId, paramName, value);
        }

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
        {
            _native.SendEvent(eventId, parameters);
        }
    }
}
