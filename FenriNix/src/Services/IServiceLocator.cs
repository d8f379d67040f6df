/*
 * Single access point that exposes each app service as a read-only property, so consumers take
 * their dependencies from one object. The first group covers infrastructure: crash handling, the
 * web API, caches, navigation, main-thread dispatch, messaging, settings, configuration and
 * popups. The second covers feature services such as flights, sales points, location, deep links,
 * push, analytics, queue times, crowd levels and slot advice.
 */
using FenriNix.Services.Popup;
using FenriNix.Shims;
using FenriNix.WebApi;
using FenriNix.Services.IO;
using FenriNix.Services.Location;
using FenriNix.Services.Navigation;
using FenriNix.Services.Permission;
using FenriNix.Services.Settings;

namespace FenriNix.Services
{
	public interface IServiceLocator
	{
		ICrashHandlerService CrashHandler { get; }
		ITalsarioApi TalsarioApi { get; }
		IInMemoryCache InMemoryCache { get; }
		ITalsarioNavigation NavigationManager { get; }
		IUIDispatcher UIDispatcher { get; }
		ILocalCache LocalCache { get; }
		IMessagingCenterShim MessageCenter { get; }
		IAppSettings AppSettings { get; }
		IConfigurationService ConfigurationService { get; }
		IPopupService PopupService { get; }

		IFlightsService FlightsService { get; }
		ISalesPointsService SalesPointsService { get; }
		IMyFlightsService MyFlightsService { get; }
		ITransportationService TransportationService { get; }
		IDevicePermissionsService DevicePermissionsService { get; }
		/// <summary>
		/// There are two location members: ILocationService starts and stops raw device updates,
		/// while ILocationManager adds last-known location, airport lookups and airport-switch
		/// checks.
		/// </summary>
		ILocationService LocationService { get; }
		ILocationManager LocationManager { get; } 
		IDeepLinkingService DeepLinkingService { get; }
		IPushNotificationService PushNotificationService { get; }
		IImportantInfoService ImportantInfoService { get; }
		IQueueTimeService QueueTimeService { get; }
		/// <summary>
		/// AppAnalyticsService sends raw events by id, while AnalyticsRecorder exposes named user
		/// actions.
		/// </summary>
		IAppAnalyticsService AppAnalyticsService { get; }
		IAnalyticsRecorder AnalyticsRecorder { get; }
		ICrowdLevelsService CrowdLevelsService { get; }
		ISlotAdviceService SlotAdviceService { get; }
	}
}
