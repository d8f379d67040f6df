using System.Collections.Generic;

namespace FenriNix.Services.IO
{
    /// <summary>
    /// Holds values as object, so the type is only checked on read. Not synchronized for concurrent
    /// use.
    /// </summary>
    public class InMemoryCache : IInMemoryCache
    {
        private readonly Dictionary<string, object> _valueStore;

        public InMemoryCache()
        {
            _valueStore = new Dictionary<string, object>();
        }

        /// <summary>
        /// Puts a value in the cache.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetValue<TValue>(string key, TValue value)
        {
            // Overwrites any existing entry for the key. A null key throws ArgumentNullException.
            _valueStore[key] = value;
        }

        /// <summary>
        /// Gets a value from the cache.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public TValue GetValue<TValue>(string key, TValue defaultValue)
        {
            // Throws InvalidCastException if the stored value is not a TValue.
            return !_valueStore.ContainsKey(key) ? defaultValue : (TValue)_valueStore[key];
        }

        /// <summary>
        /// Removes a value from the cache.
        /// </summary>
        /// <param name="key"></param>
        public void RemoveValue(string key)
        {
            _valueStore.Remove(key);
        }
    }
}
