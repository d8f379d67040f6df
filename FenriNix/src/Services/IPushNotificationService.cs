/*
 * Registers the device and tag lists for push notifications, unregisters them, registers with
 * Azure using a platform token or context, and processes incoming payloads. NotificationReceived
 * announces incoming pushes, and ErrorList collects error strings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

#pragma warning disable CS0067
namespace FenriNix.Services
{
	public interface IPushNotificationService
    {
		/// <summary>
		/// Warning CS0067 (event never used) is suppressed around this file, so implementations
		/// that never raise this event compile without that warning.
		/// </summary>
		event EventHandler<IncomingPushEventArgs> NotificationReceived;
		IList<string> ErrorList { get; }
		
		void RegisterForRemoteNotifications();
		Task<bool> RegisterForNotifications(List<string> tags);
		Task UnregisterAllNotifications();
		void RegisterWithAzure(object deviceTokenOrContext);
		void ProcessNotification(IncomingPushData pushData, bool fromFinishedLaunching);
		void RegisterDeviceDependentImpl(IPushNotificationService service);
	}
}
#pragma warning restore CS0067
