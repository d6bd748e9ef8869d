// Stand-in for the host IDE's view that stands in for a view that failed to open: it shows the error.
using System;
using System.Windows.Forms;

namespace Quest.Toad.Exceptions
{
	/// <summary>Shows an exception's message and details in place of a view.</summary>
	public class ExceptionControl : UserControl
	{
		private readonly TextBox _text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

		public ExceptionControl(Exception exception)
		{
			Exception = exception;
			Controls.Add(_text);
			_text.Text = exception == null ? string.Empty : exception.Message + Environment.NewLine + Environment.NewLine + exception;
		}

		/// <summary>The exception shown.</summary>
		public Exception Exception { get; private set; }
	}
}
