/*
 * Runs an action on the main UI thread, so shared code can marshal UI work there.
 */
using System;

namespace FenriNix.Services
{
    public interface IUIDispatcher
    {
        void InvokeOnMainThread(Action action);
    }
}
