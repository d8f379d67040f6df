/*
 * Supplies the current time: UtcNow is plain system UTC, while Now passes local time through
 * ToSwedishDateTime.
 */
using System;
using FenriNix.Extensions;

namespace FenriNix.Shims
{
    public sealed class DateTimeShim : IDateTimeShim
    {
        public DateTime UtcNow => DateTime.UtcNow;

        DateTime FenriNix.Shims.IDateTimeShim.Now => global::System.DateTime.Now.ToSwedishDateTime();
    }
}
