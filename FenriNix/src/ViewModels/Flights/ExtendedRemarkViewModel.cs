/*
 * Turns a flight remark's text and indicator string into a remark type and a coarse remark code.
 * The constructor sets Text and Type first, then calls BindRemarkCode. BindRemarkCode reads both,
 * plus the current Strings.Language, to pick its keyword rules: Swedish keywords when the language
 * is "sv", English keywords otherwise.
 */
using FenriNix.Globalization;

namespace FenriNix.ViewModels.Flights
{
    public class ExtendedRemarkViewModel
    {
        public enum RemarkType
        {
            POSITIVE,
            NEGATIVE,
            NEUTRAL
        }
        public enum RemarkCode
        {
            NONE,
            STARTED,
            LANDED,
            CANCELLED,
            ARRIVES,
            DELAYED,
            OTHER,
            GATE_CLOSED
        }
        public string Text
        {
            get;
            private set;
        }
        public RemarkType Type
        {
            get;
            private set;
        }

        public RemarkCode Code
        {
            get;
            private set;
        }

        public ExtendedRemarkViewModel(string text, string indicator)
        {
            Text = text;
            // Matching is exact and case-sensitive, so an unknown or null indicator, such as
            // "positive" in lower case, falls to NEUTRAL.
            switch (indicator)
            {
                case "NEUTRAL":
                    Type = RemarkType.NEUTRAL;
                    break;
                case "POSITIVE":
                    Type = RemarkType.POSITIVE;
                    break;
                case "NEGATIVE":
                    Type = RemarkType.NEGATIVE;
                    break;
                default:
                    Type = RemarkType.NEUTRAL;
                    break;
            }
            BindRemarkCode();
        }

        /// <summary>
        /// Can be called again to recompute Code from the current Text, Type and language. Every
        /// chain ends in an else, so Code is always assigned and never left at NONE.
        /// </summary>
        public void BindRemarkCode()
        {
            // Lower-casing with the invariant culture makes the matching case-insensitive, so
            // "LANDED 12:05" matches "landed".
            string lowerCaseText = Text.ToLowerInvariant();
            if (Strings.Language == "sv")
            {
                // The first matching keyword wins, so a text containing both "startat" and
                // "landat" becomes STARTED. The arrival keyword is split by Type: "Ankommer 14:30"
                // with a NEGATIVE indicator gives DELAYED, and otherwise ARRIVES. Every keyword
                // after the gate one yields OTHER.
                if (lowerCaseText.Contains("startat"))
                    Code = RemarkCode.STARTED;
                else if (lowerCaseText.Contains("landat"))
                    Code = RemarkCode.LANDED;
                else if (lowerCaseText.Contains("inställd"))
                    Code = RemarkCode.CANCELLED;
                else if (lowerCaseText.Contains("ankomm"))
                    Code = Type == RemarkType.NEGATIVE ? RemarkCode.DELAYED : RemarkCode.ARRIVES;
                else if (lowerCaseText.Contains("stängd"))
                    Code = RemarkCode.GATE_CLOSED;
                else if (lowerCaseText.Contains("försen"))
                    Code = RemarkCode.OTHER;
                else if (lowerCaseText.Contains("beräkna"))
                    Code = RemarkCode.OTHER;
                else if (lowerCaseText.Contains("ny"))
                    Code = RemarkCode.OTHER;
                else
                    Code = RemarkCode.OTHER;
            }
            else
            {
                // Uses the same first-match order as the Swedish chain; "cancel" covers both
                // "cancelled" and "canceled".
                if (lowerCaseText.Contains("departed"))
                    Code = RemarkCode.STARTED;
                else if (lowerCaseText.Contains("landed"))
                    Code = RemarkCode.LANDED;
                else if (lowerCaseText.Contains("cancel"))
                    Code = RemarkCode.CANCELLED;
                else if (lowerCaseText.Contains("arrive"))
                    Code = Type == RemarkType.NEGATIVE ? RemarkCode.DELAYED : RemarkCode.ARRIVES;
                else if (lowerCaseText.Contains("closed"))
                    Code = RemarkCode.GATE_CLOSED;
                else if (lowerCaseText.Contains("dela"))
                    Code = RemarkCode.OTHER;
                else if (lowerCaseText.Contains("est"))
                    Code = RemarkCode.OTHER;
                else if (lowerCaseText.Contains("new"))
                    Code = RemarkCode.OTHER;
                else
                    Code = RemarkCode.OTHER;
            }
        }
    }
}
