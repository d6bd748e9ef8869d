// Stand-in for the maker's named-pipe call library: the error raised when a call over the pipe fails.
using System;

namespace Torritix.NamedPipeRPC
{
	[Serializable]
	public class MessagePumpException : Exception
	{
		public MessagePumpException()
		{
		}

		public MessagePumpException(string message)
			: base(message)
		{
		}

		public MessagePumpException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
