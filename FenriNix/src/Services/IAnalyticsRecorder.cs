/*
 * Records named analytics events for user actions: item list and item views, searches, tutorial
 * start and completion, taps or clicks, and deep links opened directly or from push notifications.
 */
using System;

namespace FenriNix.Services
{
    public interface IAnalyticsRecorder
    {
        void ViewItemList(string itemCategory, string destination = "", string origin = "", DateTime? startDate = null, DateTime? endDate = null);
        void Search(string searchQuery);
        void BeginsTutorial(string tutorialType);
        void CompletesTutorial(string tutorialType);
        /// <summary>
        /// Every argument defaults to an empty string, so callers can pass only the identifiers
        /// they have.
        /// </summary>
        void ViewItem(string flightId = "", string itemId = "", string itemName = "", string itemCategory = "", string searchTerm = "", string destination = "");
        void RecordTapOrClick(string clickOrTapType, string itemId = "");
        void RecordDeepLink(string appUrl);
        void RecordPushNotificationDeepLink(string appUrl);
    }
}
