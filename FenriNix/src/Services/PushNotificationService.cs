using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenriNix.Helpers;
using FenriNix.ViewModels;
using Xamarin.Essentials;

namespace FenriNix.Services
{
    /// <summary>
    /// Platform-neutral facade. Every member forwards to the implementation supplied through
    /// RegisterDeviceDependentImpl, so that call must come first or members throw
    /// NullReferenceException.
    /// </summary>
    public class PushNotificationService : IPushNotificationService
    {
        #region Private Fields
        private IPushNotificationService _deviceDependentImpl;

        #endregion
        #region Public Events
        public event EventHandler<IncomingPushEventArgs> NotificationReceived;

        #endregion

        #region Public Properties
        public IList<string> ErrorList => _deviceDependentImpl.ErrorList;
        #endregion

        #region Public Methods
        // Registers for notifications with the central notification entity (Apple, Google, etc);
        public void RegisterForRemoteNotifications() { _deviceDependentImpl.RegisterForRemoteNotifications(); }

        // Register device with azure notifications using specified tags.
        public Task<bool> RegisterForNotifications(List<string> tags) { return _deviceDependentImpl.RegisterForNotifications(tags); }

        public Task UnregisterAllNotifications() { return _deviceDependentImpl.UnregisterAllNotifications(); }

        // Completes the registration process with Azure after OS has completed registration
        // Pass the device token as deviceTokenOrContext
        public void RegisterWithAzure(object deviceTokenOrContext) { _deviceDependentImpl.RegisterWithAzure(deviceTokenOrContext); }

        // When a notification is received, it will be passed to this method for handling
        public void ProcessNotification(IncomingPushData pushData, bool fromFinishedLaunching)
        {
            _deviceDependentImpl.ProcessNotification(pushData, fromFinishedLaunching);
        }
        #endregion

        #region RegisterDeviceDependentImpl
        public void RegisterDeviceDependentImpl(IPushNotificationService service)
        {
            // Null is rejected here, so the forwarding members need no checks. A second
            // registration subscribes to the new implementation without unsubscribing from the old
            // one, so both keep raising NotificationReceived here.
            _deviceDependentImpl = service ?? throw new ArgumentNullException(nameof(service));

            // Linking events
            _deviceDependentImpl.NotificationReceived += OnNotificationReceived;
        }

        private void OnNotificationReceived(object sender, IncomingPushEventArgs e)
        {
            // Re-raises the event with this facade as sender, so subscribers never receive the
            // platform object.
            NotificationReceived?.Invoke(this, e);
        }
        #endregion

    }
}
