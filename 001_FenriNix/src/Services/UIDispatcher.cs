using System;
using Xamarin.Forms;

namespace FenriNix.Services
{
    public class UIDispatcher : IUIDispatcher
    {
        public void InvokeOnMainThread(Action a) => Application.Current.Dispatcher.BeginInvokeOnMainThread(a);
    }
}
