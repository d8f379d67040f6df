/*
 * Checks and requests tracking permission, passing the resulting Xamarin.Essentials
 * PermissionStatus to a callback, plus one initialization hook.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenriNix.Services.Permission
{
    public interface IAppTrackingTransparencyService
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task RequestAsync(Action<PermissionStatus> completionAction);
        void InitializeFacebook();
    }
}
