/*
 * HTTP client returning parsed results: GET with optional extra headers, typed or as raw bytes;
 * POST returning an untyped or typed JsonResult; PUT returning a typed body; and DELETE returning
 * success.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FenriNix.WebApi.Http
{
    public interface IHttpApi
    {
		Task<JsonResult> Get(string path, IDictionary<string,string> additionalHeaders = null);
		Task<T> Get<T>(string path, IDictionary<string,string> additionalHeaders = null);
		Task<byte[]> GetRaw(string path);
		Task<JsonResult> Post<T>(string path, T data);
		/// <summary>
		/// emptyResponse defaults to false.
		/// </summary>
		Task<JsonResult<T>> Post<T, TParam>(string path, TParam data, bool emptyResponse = false);
		Task<T> Put<T, TParam>(string path, TParam data);
		Task<bool> Delete(string path);
    }
}
