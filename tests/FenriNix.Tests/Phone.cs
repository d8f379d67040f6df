using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace FenriNix.Tests
{
    // Runs the built examples/Host as its users do: a child process with its own app-data folder,
    // commands typed on stdin, the screen read from stdout up to "=== ready".
    public sealed class Phone : IDisposable
    {
        readonly Process _process;
        public string DataHome { get; }
        public string Screen { get; private set; }

        public Phone(string apiUrl, string location = null, string dataHome = null, IDictionary<string, string> env = null)
        {
            // Each phone gets a new temp folder unless an earlier phone's DataHome is passed,
            // which is how a restart is simulated.
            DataHome = dataHome ?? Directory.CreateTempSubdirectory("fenrinix-").FullName;
            var info = new ProcessStartInfo("dotnet", HostDll())
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
            };
            info.Environment["TALSARIO_API_URL"] = apiUrl;
            // Both variables point at the same folder, so the host's app data lands there
            // whichever one its folder lookup reads.
            info.Environment["XDG_DATA_HOME"] = DataHome;
            info.Environment["HOME"] = DataHome;
            if (location != null)
                info.Environment["FENRINIX_LOCATION"] = location;
            else
                info.Environment.Remove("FENRINIX_LOCATION");
            // Applied last, so these override the variables set above.
            foreach (var kv in env ?? new Dictionary<string, string>())
                info.Environment[kv.Key] = kv.Value;
            _process = Process.Start(info);
            // Stderr is read and thrown away, so that a full pipe cannot block the host.
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginErrorReadLine();
            // The constructor blocks until the host's first screen.
            Screen = ReadScreen();
        }

        public static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output. With no FenriNix.sln in any parent folder, dir
            // becomes null and this throws.
            while (!File.Exists(Path.Combine(dir.FullName, "FenriNix.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        static string HostDll()
        {
            // Uses the tests' own build configuration, e.g. ".../bin/Release/..." gives Release
            // and anything else Debug. The host must be built in the same configuration.
            var configuration = AppContext.BaseDirectory.Contains($"{Path.DirectorySeparatorChar}Release{Path.DirectorySeparatorChar}") ? "Release" : "Debug";
            return Path.Combine(RepoRoot(), "examples", "Host", "bin", configuration, "net10.0", "Host.dll");
        }

        public string Do(string command)
        {
            Send(command);
            // a page still loading shows a spinner: give it time, as a user would
            for (int i = 0; i < 20 && (Screen.Contains("(busy)") || Screen.Contains("(refreshing)")); i++)
                Send("wait 500");
            return Screen;
        }

        void Send(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
            // Every command is answered by exactly one screen, ending at "=== ready".
            Screen = ReadScreen();
        }

        // Types commands until the screen shows the text (or gives up after a few waits).
        public string WaitFor(string text, int tries = 20) => WaitFor(screen => screen.Contains(text), tries);

        public string WaitFor(Func<string, bool> shown, int tries = 20)
        {
            // The default of 20 tries is about ten seconds. The last screen is returned even if
            // the text never showed, so the caller's assertion reports it.
            for (int i = 0; i < tries && !shown(Screen); i++)
                Do("wait 500");
            return Screen;
        }

        string ReadScreen()
        {
            var read = Task.Run(() =>
            {
                var sb = new StringBuilder();
                string line;
                // Stops at the ready marker or at the end of the stream, when the host has exited;
                // in that case the text read so far is returned.
                while ((line = _process.StandardOutput.ReadLine()) != null && line != "=== ready")
                    sb.AppendLine(line);
                return sb.ToString();
            });
            // Sixty seconds per screen. After a timeout the read task keeps running in the
            // background.
            if (!read.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("no screen from the host");
            return read.Result;
        }

        // The four onboarding steps, answering the device's notification and location dialogs.
        public string Onboard(bool notifications = true, bool location = true)
        {
            // "Allow" and "Deny" answer the device dialog that each "Allow ..." button opens.
            foreach (var tap in new[] { "Get started", "Allow notifications", notifications ? "Allow" : "Deny", "Allow location", location ? "Allow" : "Deny" })
                Do("tap " + tap);
            return Do("tap Start using the app");
        }

        // A first start through the onboarding, allowing notifications and location, up to the start page.
        public static Phone Onboarded(string apiUrl, string location = "59.65,17.93")
        {
            var phone = new Phone(apiUrl, location);
            phone.Onboard();
            phone.WaitFor("Start*");
            return phone;
        }

        // Closes the urgent announcement that opens by itself (again, if the start page was still loading when it was closed),
        // until the start page shows its cards.
        public string CloseAnnouncement()
        {
            WaitFor("== ImportantInfoPage");
            // Bounded to three closes, in case the announcement keeps reopening.
            for (int i = 0; i < 3 && Screen.Contains("== ImportantInfoPage"); i++)
            {
                Do("tap Close");
                WaitFor(screen => screen.Contains("My flights") || screen.Contains("== ImportantInfoPage"));
            }
            return Screen;
        }

        public static void Shows(string screen, string text) => Xunit.Assert.True(screen.Contains(text), $"'{text}' is not on the screen:\n{screen}");

        public static void Lacks(string screen, string text) => Xunit.Assert.False(screen.Contains(text), $"'{text}' is on the screen:\n{screen}");

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    // Asks the host to quit, then kills the whole process tree after ten seconds.
                    _process.StandardInput.WriteLine("quit");
                    if (!_process.WaitForExit(10000))
                        _process.Kill(true);
                }
            }
            catch (Exception)
            {
            }
            _process.Dispose();
        }
    }
}
