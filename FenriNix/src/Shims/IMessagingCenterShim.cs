/*
 * Sends and subscribes to parameterless messages identified by a string name.
 */
namespace FenriNix.Shims
{
	using System;

	public interface IMessagingCenterShim
	{
        void Send(string message);
		void Subscribe(string message, Action cb);
		void UnSubscribe(string message, Action cb);
	}
}
