// Stand-in for Xamarin.Forms: the device screen as text (render the visible page, dialogs, tabs; tap/type/back). Not the real library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static class TextScreen
    {
        sealed class Dialog { public string Title, Message; public string[] Buttons; public TaskCompletionSource<string> Tcs; }
        sealed class Tappable { public string Text; public Action Tap; public Action<string> Type; public bool Enabled = true; }
        sealed class Notification { public string Text; public Action OnTap; }

        static readonly object gate = new object();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<string> logs = new List<string>();
        static readonly List<Notification> notifications = new List<Notification>();
        static List<Tappable> taps = new List<Tappable>();
        static List<Tappable> building;
        static StringBuilder sb;
        static bool numbering;

        public static bool HasDialog { get { lock (gate) return dialogs.Count > 0; } }

        public static void Log(string line) { lock (gate) logs.Add(line); }

        public static void Notify(string text, Action onTap) { lock (gate) notifications.Add(new Notification { Text = text, OnTap = onTap }); }

        public static Task<string> ShowDialog(string title, string message, params string[] buttons)
        {
            var d = new Dialog { Title = title, Message = message, Buttons = (buttons ?? new string[0]).Where(b => b != null).ToArray(), Tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously) };
            lock (gate) dialogs.Add(d);
            return d.Tcs.Task;
        }

        public static string Render() => Build(true);

        static string Build(bool consume)
        {
            sb = new StringBuilder();
            building = new List<Tappable>();
            Dialog dialog;
            lock (gate) dialog = dialogs.LastOrDefault();
            numbering = dialog == null;
            var app = Application.Current;
            var chain = app?.VisibleChain() ?? new List<Page>();
            var leaf = chain.LastOrDefault();
            if (leaf == null) Line(0, "(no page)");
            else
            {
                Line(0, "== " + leaf.GetType().Name + (string.IsNullOrEmpty(leaf.Title) ? "" : " - " + leaf.Title) + " ==");
                try { foreach (var c in leaf.VisualChildren) RenderElement(c, 1); }
                catch (Exception e) { Line(1, "(cannot show the page: " + e.GetType().Name + ")"); UiLoop.Report(e); }
            }
            if (dialog != null)
            {
                numbering = true;
                Line(0, "## " + (dialog.Title ?? "(dialog)"));
                if (!string.IsNullOrEmpty(dialog.Message)) foreach (var l in dialog.Message.Split('\n')) Line(1, l.TrimEnd());
                foreach (var b in dialog.Buttons) { var text = b; Add(1, text, () => Complete(dialog, text)); }
                numbering = false;
            }
            var shell = chain.OfType<Shell>().FirstOrDefault();
            if (shell != null && leaf != null && (app.modalStack.Count == 0 || chain[0] == shell))
            {
                if (shell.FlyoutIsPresented)
                {
                    Line(0, "-- menu:");
                    foreach (var item in shell.Items.Where(i => i.IsVisible))
                    {
                        var it = item;
                        Add(1, (item.Title ?? item.Route ?? "item") + (item == shell.CurrentItem ? " *" : ""), () => { shell.FlyoutIsPresented = false; if (it.CurrentItem != null) shell.SelectSection(it.CurrentItem); });
                    }
                }
                var sections = shell.CurrentItem?.Items.Where(s => s.IsVisible).ToList();
                if (sections != null && sections.Count > 1 && Shell.GetTabBarIsVisible(leaf))
                {
                    var parts = new List<string>();
                    foreach (var s in sections)
                    {
                        var sec = s;
                        string title = (s.Title ?? s.CurrentItem?.Title ?? s.Route ?? "tab") + (s == shell.CurrentSection ? "*" : "");
                        parts.Add(Register(title, () => shell.SelectSection(sec)) + title);
                    }
                    Line(0, "-- tabs: " + string.Join("  ", parts));
                }
            }
            if (leaf != null && leaf.ToolbarItems.Count > 0)
            {
                var parts = new List<string>();
                foreach (var t in leaf.ToolbarItems.OrderBy(t => t.Priority)) { var ti = t; parts.Add(Register(t.Text, ti.Activate) + t.Text); }
                Line(0, "-- toolbar: " + string.Join("  ", parts));
            }
            lock (gate)
            {
                foreach (var l in logs) Line(0, l);
                if (consume) logs.Clear();
                foreach (var n in notifications.ToList())
                {
                    var note = n;
                    Add(0, "[notification] " + n.Text, () => { lock (gate) notifications.Remove(note); note.OnTap?.Invoke(); });
                }
            }
            taps = building;
            return sb.ToString().TrimEnd('\n');
        }

        static void Complete(Dialog d, string result)
        {
            lock (gate) dialogs.Remove(d);
            d.Tcs.TrySetResult(result);
        }

        static void Line(int depth, string text) => sb.Append(new string(' ', depth * 2)).Append(text).Append('\n');

        // Registers a tappable and returns its "[N] " prefix ("" while a dialog covers the page).
        static string Register(string text, Action tap, Action<string> type = null, bool enabled = true)
        {
            if (!numbering) return "";
            building.Add(new Tappable { Text = text ?? "", Tap = tap, Type = type, Enabled = enabled });
            return "[" + building.Count + "] ";
        }

        static void Add(int depth, string text, Action tap, Action<string> type = null, bool enabled = true)
            => Line(depth, Register(text, tap, type, enabled) + text + (enabled ? "" : " (disabled)"));

        static string LabelText(Label l)
        {
            var t = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
            return t?.Replace("\r", "").Replace("\n", " ").Trim();
        }

        static List<TapGestureRecognizer> Gestures(Element e) => (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();

        static Action TapGestures(View v) => () => { foreach (var g in Gestures(v)) g.SendTapped(v); };

        static bool Enabled(VisualElement v, ICommand cmd = null, object param = null)
        {
            for (Element e = v; e != null; e = e.Parent) if (e is VisualElement ve && !ve.IsEnabled) return false;
            try { return cmd == null || cmd.CanExecute(param); } catch (Exception) { return true; }
        }

        static string ImageName(object source) => source switch
        {
            FileImageSource f => f.File, UriImageSource u => u.Uri?.ToString(), null => null, _ => source.ToString()
        };

        static bool IsInteractive(Element e) => e is Button || e is InputView || e is Switch || e is CheckBox || e is DatePicker || e is ListView
            || e is ItemsView || e is RefreshView || e is WebView || Gestures(e).Count > 0;

        static void RenderElement(Element e, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            switch (e)
            {
                case Button b:
                    Add(depth, b.Text ?? ImageName(b.ImageSource) ?? "(button)", b.SendClicked, null, Enabled(b, b.Command, b.CommandParameter));
                    return;
                case InputView iv:
                    string ph = iv.Placeholder ?? iv.GetType().Name.ToLowerInvariant();
                    Add(depth, "<" + ph + ">: " + (iv is Entry en && en.IsPassword ? new string('*', (iv.Text ?? "").Length) : iv.Text), () => iv.Focus(),
                        s => { if (!iv.IsReadOnly) iv.Text = s; }, Enabled(iv));
                    return;
                case Switch sw:
                    Add(depth, sw.IsToggled ? "(on)" : "(off)", () => sw.IsToggled = !sw.IsToggled, null, Enabled(sw));
                    return;
                case CheckBox cb:
                    Add(depth, cb.IsChecked ? "[x]" : "[ ]", () => cb.IsChecked = !cb.IsChecked, null, Enabled(cb));
                    return;
                case DatePicker dp:
                    Add(depth, "date: " + dp.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), () => dp.Focus(),
                        s => { if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) dp.Date = d.Date; }, Enabled(dp));
                    return;
                case ListView lv:
                    if (lv.IsPullToRefreshEnabled) Add(depth, lv.IsRefreshing ? "(refreshing)" : "(refresh)", lv.Refresh, null, Enabled(lv));
                    bool sel = lv.HasSelectionHandlers;
                    RenderExtra(lv.Header, depth);
                    foreach (var (item, cell) in lv.Realize())
                    {
                        var it = item;
                        RenderItem(cell, depth, sel ? () => { (cell as Cell)?.SendTapped(); (cell as TextCell)?.Command?.Execute((cell as TextCell).CommandParameter); lv.TapItem(it); } : (Action)null,
                            sel && Equals(lv.SelectedItem, item), true);
                    }
                    RenderExtra(lv.Footer, depth);
                    return;
                case SelectableItemsView cv:
                    bool csel = cv.HasSelectionHandlers;
                    var cvItems = cv.Realize();
                    if (cvItems.Count == 0) RenderExtra(cv.EmptyView, depth);
                    foreach (var (item, view) in cvItems)
                    {
                        var it = item;
                        RenderItem(view, depth, csel ? () => cv.SelectedItem = it : (Action)null, csel && Equals(cv.SelectedItem, item), true);
                    }
                    return;
                case ItemsView iv2:
                    foreach (var (item, view) in iv2.Realize()) RenderElement(view, depth);
                    return;
                case RefreshView rv:
                    Add(depth, rv.IsRefreshing ? "(refreshing)" : "(refresh)", rv.Refresh, null, Enabled(rv));
                    break;
                case WebView wv:
                    RenderWeb(wv, depth);
                    return;
                case TextCell tc:
                    Line(depth, tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : "  " + tc.Detail));
                    return;
            }
            if (e is View v && Gestures(v).Count > 0)
            {
                RenderItem(v, depth, TapGestures(v), false);
                return;
            }
            switch (e)
            {
                case Label l:
                    var text = LabelText(l);
                    if (!string.IsNullOrEmpty(text)) Line(depth, text);
                    return;
                case Image img:
                    if (ImageName(img.Source) is string n) Line(depth, "(image " + n + ")");
                    return;
                case FFImageLoading.Forms.CachedImage ci:
                    if (ImageName(ci.Source) is string cn) Line(depth, "(image " + cn + ")");
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning) Line(depth, "(busy)");
                    return;
            }
            bool any = false;
            foreach (var c in e.VisualChildren) { RenderElement(c, depth + 1); any = true; }
            if (!any && e is BindableObject bo)
                foreach (var kv in bo.Extras.Where(x => x.Key.EndsWith("Text") && x.Value is string s && s.Length > 0)) Line(depth, (string)kv.Value);
        }

        static void RenderExtra(object o, int depth)
        {
            if (o is Element el) RenderElement(el, depth);
            else if (o != null && o.ToString().Length > 0) Line(depth, o.ToString());
        }

        // One line for a tappable container or list item (its texts joined), then its own interactive children beneath.
        // A list item whose whole content is one tap target (a gesture on it or on its only child chain) is that target.
        static void RenderItem(Element e, int depth, Action tap, bool selected, bool listItem = false)
        {
            var root = e;
            if (listItem)
                for (var cur = e; cur != null;)
                {
                    if (Gestures(cur).Count > 0) { root = cur; tap = TapGestures((View)cur); break; }
                    var kids = cur.VisualChildren.Where(k => !(k is VisualElement kv) || kv.IsVisible).ToList();
                    if (kids.Count != 1 || IsInteractive(kids[0]) && Gestures(kids[0]).Count == 0) break;
                    cur = kids[0];
                }
            var texts = new List<string>();
            var images = new List<string>();
            var nested = new List<Element>();
            Summarize(root, texts, images, nested, true);
            var line = string.Join("  ", texts.Where(t => !string.IsNullOrEmpty(t)));
            if (line.Length == 0)
            {
                var name = root is BindableObject b ? AutomationProperties.GetName(b) : null;
                var img = images.FirstOrDefault();
                line = img != null && (name == null || img.StartsWith(name)) ? img : string.Join(" ", new[] { name, img }.Where(x => x != null));
                if (line.Length == 0) line = string.Join("  ", nested.Select(FlatText).Where(t => t.Length > 0));
                if (line.Length == 0) line = "(item)";
            }
            if (tap != null) Add(depth, line + (selected ? " *" : ""), tap, null, root is VisualElement ve ? Enabled(ve) : true);
            else Line(depth, line);
            foreach (var n in nested) RenderElement(n, depth + 1);
        }

        static string FlatText(Element e)
        {
            if (e is VisualElement ve && !ve.IsVisible) return "";
            if (e is Label l) return LabelText(l) ?? "";
            return string.Join("  ", e.VisualChildren.Select(FlatText).Where(t => t.Length > 0));
        }

        static void Summarize(Element e, List<string> texts, List<string> images, List<Element> nested, bool root = false)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            if (!root && IsInteractive(e)) { nested.Add(e); return; }
            switch (e)
            {
                case Label l: texts.Add(LabelText(l)); return;
                case TextCell tc: texts.Add(tc.Text); texts.Add(tc.Detail); return;
                case Image i: if (ImageName(i.Source) is string n) images.Add((AutomationProperties.GetName(i) is string an ? an + " " : "") + "(image " + n + ")"); return;
                case FFImageLoading.Forms.CachedImage ci: if (ImageName(ci.Source) is string cn) images.Add("(image " + cn + ")"); return;
                case ActivityIndicator a: if (a.IsRunning) texts.Add("(busy)"); return;
            }
            foreach (var c in e.VisualChildren) Summarize(c, texts, images, nested);
        }

        static readonly Regex linkRx = new Regex("<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        static void RenderWeb(WebView wv, int depth)
        {
            // A URL source shows only the last navigated address, or the source URL if there is
            // none, and no page content is loaded, whereas a real WebView fetches and displays the
            // page.
            if (wv.Source is UrlWebViewSource u) { Line(depth, "[web] " + (wv.history.LastOrDefault() ?? u.Url)); return; }
            if (!(wv.Source is HtmlWebViewSource h) || string.IsNullOrEmpty(h.Html)) return;
            var links = new List<(string href, string text)>();
            // Unlike a browser, the HTML is flattened with regular expressions. Only anchors with
            // a quoted href become numbered links, the tags that close blocks become line breaks,
            // and script and style bodies are dropped.
            string html = linkRx.Replace(h.Html, m => { var t = Regex.Replace(m.Groups[2].Value, "<[^>]+>", ""); links.Add((WebUtility.HtmlDecode(m.Groups[1].Value), t)); return t; });
            html = Regex.Replace(html, "<(br|/p|/div|/li|/h[1-6]|/tr)[^>]*>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", ""));
            foreach (var l in html.Split('\n').Select(x => Regex.Replace(x, "\\s+", " ").Trim()).Where(x => x.Length > 0)) Line(depth, l);
            foreach (var (href, text) in links)
            {
                var url = href;
                Add(depth, "link: " + WebUtility.HtmlDecode(text).Trim() + " (" + href + ")", () => { if (wv.SendNavigation(url)) Log("[web] " + url); });
            }
        }

        public static string Execute(string command)
        {
            command = (command ?? "").Trim();
            if (command.Length == 0) return null;
            if (taps == null || taps.Count == 0) Build(false);
            var parts = command.Split(new[] { ' ' }, 2);
            string verb = parts[0].ToLowerInvariant(), arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (verb)
            {
                case "tap":
                    if (!int.TryParse(arg, out _)) Build(false);
                    var t = Find(arg, out var err);
                    if (t == null) return err;
                    if (!t.Enabled) return "'" + t.Text + "' is disabled";
                    Invoke(t.Tap);
                    return null;
                case "type":
                    var sp = arg.Split(new[] { ' ' }, 2);
                    if (sp.Length == 0 || !int.TryParse(sp[0], out int n) || n < 1 || n > taps.Count) return "usage: type N text";
                    var tt = taps[n - 1];
                    if (tt.Type == null) return "element " + n + " takes no text";
                    if (!tt.Enabled) return "'" + tt.Text + "' is disabled";
                    Invoke(() => tt.Type(sp.Length > 1 ? sp[1] : ""));
                    return null;
                case "back":
                    return Back();
                default:
                    return "unknown command: " + verb;
            }
        }

        static void Invoke(Action a)
        {
            try { a?.Invoke(); }
            catch (Exception e) { UiLoop.Report(e); }
            finally { taps = new List<Tappable>(); }
        }

        static Tappable Find(string arg, out string error)
        {
            error = null;
            if (int.TryParse(arg, out int n))
            {
                if (n >= 1 && n <= taps.Count) return taps[n - 1];
                error = "no element " + n;
                return null;
            }
            var t = taps.FirstOrDefault(x => string.Equals(x.Text, arg, StringComparison.OrdinalIgnoreCase))
                 ?? taps.FirstOrDefault(x => x.Text.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0);
            if (t == null) error = "nothing to tap with text '" + arg + "'";
            return t;
        }

        static string Back()
        {
            Dialog d;
            lock (gate) d = dialogs.LastOrDefault();
            if (d != null) { Complete(d, null); taps = new List<Tappable>(); return null; }
            var app = Application.Current;
            var leaf = app?.VisibleChain().LastOrDefault();
            if (leaf == null) return "no page";
            string result = null;
            Invoke(() =>
            {
                var shell = app.VisibleChain().OfType<Shell>().FirstOrDefault();
                if (shell != null && shell.FlyoutIsPresented) { shell.FlyoutIsPresented = false; return; }
                if (leaf.SendBackButtonPressed()) return;
                if (app.modalStack.Count > 0)
                {
                    var top = app.modalStack[app.modalStack.Count - 1];
                    if (top is NavigationPage np && np.Navigation.NavigationStack.Count > 1) np.Navigation.PopAsync();
                    else app.PopModal();
                    return;
                }
                if (leaf.Navigation.NavigationStack.Count > 1) { leaf.Navigation.PopAsync(); return; }
                result = "nothing to go back to";
            });
            return result;
        }
    }
}
