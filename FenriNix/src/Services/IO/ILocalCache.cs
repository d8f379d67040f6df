/*
 * Reads and writes named files asynchronously as plain text or JSON-serialized objects, and checks
 * synchronously whether a file exists.
 */
using System.Threading.Tasks;

namespace FenriNix.Services.IO
{
	public interface ILocalCache
	{
		Task<string> ReadFileAsync(string filename);
		Task WriteFileAsync(string filename, string data);
		bool FileExists(string filename);

		Task WriteJsonFileAsync<T>(string filename, T data);
		Task<T> ReadJsonFileAsync<T>(string filename);
	}
}
