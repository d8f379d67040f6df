/*
 * Queues actions on the UI thread without waiting for them to run.
 */
using System;
using Xamarin.Forms;

namespace FenriNix.Services
{
    public class UIDispatcher : IUIDispatcher
    {
        public void InvokeOnMainThread(Action action) => Application.Current.Dispatcher.BeginInvokeOnMainThread(action);
    }
}
