using System.Net;
using System.Text.RegularExpressions;

namespace FenriNix.Extensions
{
    public static class StringExtension
    {
        public static string CleanHtml(this string html)
        {
            if (html == null)
                return null;

            // Line breaks and paragraph ends become newlines before every other tag is stripped,
            // so the text keeps its breaks.
            var text = Regex.Replace(html, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }
    }
}
