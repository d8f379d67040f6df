/*
 * Supplies local and UTC current time through an interface, so callers can substitute the clock.
 */
using System;

namespace FenriNix.Shims
{
	public interface IDateTimeShim
	{
		DateTime Now { get; }
		DateTime UtcNow { get; }
		
	}
}
