/*
 * Identifies terminal and security-area choices.
 */
namespace FenriNix.ViewModels.Generic
{
    public enum TerminalSelectionIdentifier
    {
        SkyCity,
        NotUsed1,
        Terminal2,
        Terminal3,
        Terminal4,
        Terminal5,
        AllTerminals,
        /// <summary>
        /// Set to 10 explicitly, leaving a gap: the members above take 0 to 6, and AfterSecurity
        /// and AllSecurity follow as 11 and 12.
        /// </summary>
        BeforeSecurity = 10,
        AfterSecurity,
        AllSecurity
    }
}
