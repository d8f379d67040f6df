/*
 * Exposes the device platform name and version as strings.
 */
using System;

namespace FenriNix.Shims
{
	public interface IDeviceInfoShim
	{
		string Platform { get; }
		string Version { get; }

	}
}
