/*
 * Keeps a per-instance map from message names to callback lists. Subscribe appends, UnSubscribe
 * removes one matching delegate, and Send invokes every callback for a message.
 */
using System;
using System.Collections.Generic;

namespace FenriNix.Shims
{
    public class MessagingCenterShim : FenriNix.Shims.IMessagingCenterShim
    {
        /// <summary>
        /// Static, so all instances share one lock even though each has its own callback map.
        /// </summary>
        private static readonly object CallbacksLock = new object();
        private readonly Dictionary<string, List<Action>> _callbacks = new Dictionary<string, List<Action>>();

        public void Send(string message)
        {
            lock(CallbacksLock)
            {
                if(!_callbacks.ContainsKey(message))
                    return;

                // Callbacks run while the lock is held and inside List.ForEach, so a callback must
                // not subscribe or unsubscribe for the same message during Send.
                _callbacks[message].ForEach(cb =>
                {
                    cb?.Invoke();
                });
            }
        }

        public void Subscribe(string message, Action cb)
        {
            lock(CallbacksLock)
            {
                if(!_callbacks.ContainsKey(message))
                    _callbacks.Add(message, new List<Action>());

                // Duplicates are allowed, so subscribing the same delegate twice makes Send call
                // it twice, and each UnSubscribe removes one copy.
                _callbacks[message].Add(cb);
            }
        }

        public void UnSubscribe(string message, Action cb)
        {
            lock (CallbacksLock)
            {
                if(_callbacks.ContainsKey(message))
                    _callbacks[message].Remove(cb);
            }
        }
    }
}
