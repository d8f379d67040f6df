/*
 * Stores and reads text and JSON files under one base folder, which defaults to the local
 * application data folder. Every method combines the given filename with that folder. The JSON
 * methods serialize with Newtonsoft.Json and delegate to the text read and write methods, so they
 * share the same file handling.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace FenriNix.Services.IO
{
    public class LocalCache : ILocalCache
    {
        private readonly string _basePath;
        private static readonly object CacheInfoLock = new object();

        public LocalCache() : this(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
        {
        }

        public LocalCache(string basePath)
        {
            _basePath = basePath;
        }

        public async Task<string> ReadFileAsync(string filename)
        {
            // FileMode.Open throws if the file is missing, so callers can check FileExists first.
            // FileShare.Read lets other readers open the same file at the same time.
            using (FileStream file = File.Open(Path.Combine(_basePath, filename), FileMode.Open, FileAccess.Read, FileShare.Read))
            using (StreamReader reader = new StreamReader(file))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public async Task WriteFileAsync(string filename, string data)
        {
            try
            {
                // FileMode.Create overwrites any existing file. Errors are swallowed, so a failed
                // write gives the caller no signal.
                using (FileStream file = File.Open(Path.Combine(_basePath, filename), FileMode.Create, FileAccess.Write, FileShare.Read))
                using (StreamWriter writer = new StreamWriter(file))
                {
                    await writer.WriteAsync(data);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Check if a certain file in the cache exist
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>true if file exist</returns>
        public bool FileExists(string filename)
        {
            return File.Exists(Path.Combine(_basePath, filename));
        }

        public Task WriteJsonFileAsync<T>(string filename, T data)
        {
            // Null data writes nothing and leaves any existing file unchanged.
            if (data != null)
            {
                string jsonData = JsonConvert.SerializeObject(data);
                return WriteFileAsync(filename, jsonData);
            }

            return Task.CompletedTask;
        }

        public async Task<T> ReadJsonFileAsync<T>(string filename)
        {
            // A missing file throws from ReadFileAsync before any deserialization happens.
            string jsonData = await ReadFileAsync(filename);
            return JsonConvert.DeserializeObject<T>(jsonData);
        }
    }
}
