using System;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Services.Settings;

namespace FenriNix.ViewModels.Debug
{
    public class DebugPageViewModel : TalsarioBaseViewModel
    {
        private readonly IAppSettings _appSettings;

        public DebugPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, IAppSettings appSettings)
            : base(dispatcher, navigation)
        {
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            ShowBackButton = true;
        }

        /// <summary>
        /// Shows and edits the DeviceId setting under the name PushToken.
        /// </summary>
        public string PushToken
        {
            get => _appSettings.DeviceId;
            set
            {
                _appSettings.DeviceId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Raised on every appearance so that the shown value is read again from the settings.
        /// </summary>
        public override void OnAppearing() => RaisePropertyChanged(nameof(PushToken));
    }
}
