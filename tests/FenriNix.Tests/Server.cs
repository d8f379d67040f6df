using System;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using TalsarioServer;

namespace FenriNix.Tests
{
    // The replacement of Talsario's web API, in-process on a free loopback port.
    public sealed class Server : IDisposable
    {
        readonly WebApplication _app;
        public string Url { get; }

        public Server()
        {
            // Port 0 lets the operating system pick a free port, so the real address has to be
            // read back from the running app.
            _app = TalsarioServerHost.Start("http://127.0.0.1:0");
            Url = TalsarioServerHost.BaseUrl(_app);
        }

        public string Get(string path) => new HttpClient().GetStringAsync(Url + path).Result;

        /// <summary>
        /// A POST with no body; EnsureSuccessStatusCode throws on a non-success status, which fails
        /// the calling test.
        /// </summary>
        public void Post(string path) => new HttpClient().PostAsync(Url + path, null).Result.EnsureSuccessStatusCode();

        public void Dispose() => _app.StopAsync().Wait();
    }
}
