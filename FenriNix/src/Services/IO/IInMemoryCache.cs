/*
 * Typed in-memory key-value store; GetValue takes a fallback that defaults to the type's default
 * value.
 */
namespace FenriNix.Services.IO
{
	public interface IInMemoryCache
	{
		void SetValue<TValue>(string key, TValue value);
		TValue GetValue<TValue>(string key, TValue defaultValue = default(TValue));
		void RemoveValue(string key);
	}
}
