// The example that plays the phone: launches the app on the Android stand-in, prints its screen as text and feeds it the user's commands from stdin.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Xamarin.Forms;

// Load the app's assemblies before DeviceHost.Launch looks for its [Activity(MainLauncher = true)].
GC.KeepAlive(typeof(FenriNix.Droid.SplashActivity));

DeviceHost.Launch();
UiLoop.RunUntilIdle();

while (true)
{
    Console.WriteLine(TextScreen.Render());
    Console.WriteLine("=== ready");
    Console.Out.Flush();

    var line = Console.ReadLine();
    if (line == null) break;
    line = line.Trim();
    if (line.Length == 0) { UiLoop.RunUntilIdle(); continue; }
    if (line == "quit") break;

    var space = line.IndexOf(' ');
    var verb = space < 0 ? line : line.Substring(0, space);
    var rest = space < 0 ? "" : line.Substring(space + 1).Trim();

    switch (verb)
    {
        case "push":
            // push k=v k=v ... (a value runs to the next " key=", so JSON with spaces works)
            DeviceHost.Push(ParsePairs(rest));
            break;
        case "token":
            DeviceHost.NewToken(rest);
            break;
        case "open":
            DeviceHost.OpenUrl(rest);
            break;
        case "resume":
            DeviceHost.Resume();
            break;
        case "wait":
            if (int.TryParse(rest, out var ms))
            {
                var end = DateTime.UtcNow.AddMilliseconds(ms);
                while (DateTime.UtcNow < end)
                {
                    UiLoop.RunUntilIdle(settleMs: 50, maxMs: Math.Max(1, (int)(end - DateTime.UtcNow).TotalMilliseconds));
                    Thread.Sleep(10);
                }
            }
            else
                Console.WriteLine("error: wait MS");
            break;
        default:
            var error = TextScreen.Execute(line);
            if (error != null) Console.WriteLine("error: " + error);
            break;
    }
    UiLoop.RunUntilIdle();
}
return 0;

// k=v pairs: a value is a JSON object/array (braces balanced, strings respected), a "quoted string", or runs to the next space.
static Dictionary<string, string> ParsePairs(string text)
{
    var data = new Dictionary<string, string>();
    var i = 0;
    while (i < text.Length)
    {
        while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
        var eq = text.IndexOf('=', i);
        if (i >= text.Length || eq < 0) break;
        var key = text.Substring(i, eq - i);
        i = eq + 1;
        var start = i;
        string value;
        if (i < text.Length && (text[i] == '{' || text[i] == '['))
        {
            int depth = 0; bool inString = false;
            for (; i < text.Length; i++)
            {
                var c = text[i];
                if (inString) { if (c == '\\') i++; else if (c == '"') inString = false; }
                else if (c == '"') inString = true;
                else if (c == '{' || c == '[') depth++;
                else if ((c == '}' || c == ']') && --depth == 0) { i++; break; }
            }
            value = text.Substring(start, Math.Min(i, text.Length) - start);
        }
        else if (i < text.Length && text[i] == '"')
        {
            var sb = new System.Text.StringBuilder();
            for (i++; i < text.Length && text[i] != '"'; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length) i++;
                sb.Append(text[i]);
            }
            i++;
            value = sb.ToString();
        }
        else
        {
            while (i < text.Length && !char.IsWhiteSpace(text[i])) i++;
            value = text.Substring(start, i - start);
        }
        data[key] = value;
    }
    return data;
}
