// Stand-in for the host's exception types.
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Quest.Toad.Exceptions
{
	[Serializable]
	public class BaseException : Exception
	{
		public BaseException() { }
		public BaseException(string message) : base(message) { }
		public BaseException(string message, Exception inner) : base(message, inner) { }
		protected BaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>An error shown to the user as information, with an icon.</summary>
	[Serializable]
	public class InformationException : BaseException
	{
		public InformationException(MessageBoxIcon icon, string message) : base(message) { MessageBoxIcon = icon; }
		public InformationException(string message) : this(MessageBoxIcon.Information, message) { }
		public InformationException(System.Drawing.Icon icon, string message) : this(icon, message, null) { }

		public InformationException(System.Drawing.Icon icon, string message, string helpTopic) : base(message)
		{
			Icon = icon;
			HelpTopic = helpTopic;
			MessageBoxIcon = MessageBoxIcon.Information;
		}

		public MessageBoxIcon MessageBoxIcon { get; private set; }
		public System.Drawing.Icon Icon { get; private set; }
		public string HelpTopic { get; private set; }
	}
}
