// Stand-in for the host IDE's object-editor script results: the script, its notifications and its validation errors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.Trl;

namespace Quest.Toad.Doe
{
	/// <summary>One statement of an editor's script, and the change it makes to one object (told to the host once it runs).</summary>
	public class NotificationInfo
	{
		private readonly StringBuilder _statement = new StringBuilder();
		private readonly TrlCollection _extraTrls = new TrlCollection();
		private ObjectActivity _activity;
		private ITrl _trl;
		private bool _enabled = true;

		public NotificationInfo(ObjectActivity activity, ITrl trl)
		{
			_activity = activity;
			_trl = trl;
		}

		public NotificationInfo(ObjectActivity activity, ITrl trl, string statement)
			: this(activity, trl)
		{
			Append(statement);
		}

		/// <summary>The change made to the object.</summary>
		public ObjectActivity Activity
		{
			get { return _activity; }
			set { _activity = value; }
		}

		/// <summary>The object changed.</summary>
		public ITrl Trl
		{
			get { return _trl; }
			set { _trl = value; }
		}

		/// <summary>Other objects the statement changes too.</summary>
		public TrlCollection ExtraTrls
		{
			get { return _extraTrls; }
		}

		/// <summary>The statement text.</summary>
		public StringBuilder Statement
		{
			get { return _statement; }
		}

		/// <summary>Whether the statement is part of the script.</summary>
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>The object's create statement, told with the notification.</summary>
		public string CreateStatement { get; set; }

		/// <summary>The statement that altered the object, told with the notification.</summary>
		public string AlterStatement
		{
			get { return _statement.ToString(); }
		}

		/// <summary>Extra data passed with the notification.</summary>
		public object Data { get; set; }

		public int Length
		{
			get { return _statement.Length; }
		}

		public NotificationInfo Append(string text)
		{
			_statement.Append(text);
			return this;
		}

		public override string ToString()
		{
			return _statement.ToString();
		}
	}

	/// <summary>The statements of a script, in order.</summary>
	public class NotificationInfoCollection : List<NotificationInfo>
	{
		public NotificationInfoCollection()
		{
		}

		public NotificationInfoCollection(NotificationInfo info)
		{
			if (info != null)
			{
				Add(info);
			}
		}

		public NotificationInfoCollection(IEnumerable<NotificationInfo> infos)
			: base(infos)
		{
		}

		/// <summary>The text of the enabled statements.</summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (NotificationInfo info in this)
			{
				if (info == null || !info.Enabled || info.Statement.Length == 0)
				{
					continue;
				}
				if (sb.Length > 0 && !EndsWithNewLine(sb))
				{
					sb.AppendLine();
				}
				sb.Append(info.Statement.ToString());
			}
			return sb.ToString();
		}

		private static bool EndsWithNewLine(StringBuilder sb)
		{
			return sb.Length > 0 && (sb[sb.Length - 1] == '\n' || sb[sb.Length - 1] == '\r');
		}
	}

	/// <summary>A validation error of an editor: what is wrong, and the page and control to show the user.</summary>
	public class ScriptError
	{
		private string _title;
		private string _description;
		private readonly DoePageControl _page;
		private readonly object _control;
		private readonly object _detail;

		public ScriptError(string title, string description, DoePageControl page, object control)
			: this(title, description, page, control, null)
		{
		}

		/// <param name="detail">A second control, a property name of a property grid, or a position in the control.</param>
		public ScriptError(string title, string description, DoePageControl page, object control, object detail)
		{
			_title = title;
			_description = description;
			_page = page;
			_control = control;
			_detail = detail;
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public DoePageControl Page
		{
			get { return _page; }
		}

		public object Control
		{
			get { return _control; }
		}

		public object Detail
		{
			get { return _detail; }
		}

		public void UpdateDescription(string description)
		{
			_description = description;
		}

		/// <summary>Brings the error's page forward and focuses its control.</summary>
		public void Show()
		{
			if (_page != null)
			{
				_page.Activate();
			}
			Control control = _control as Control;
			if (control == null)
			{
				control = _detail as Control;
			}
			if (control != null && control.CanFocus)
			{
				control.Focus();
			}
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(_title) ? _description : _title + ": " + _description;
		}
	}

	/// <summary>The validation errors of a script.</summary>
	public class ScriptErrorCollection : List<ScriptError>
	{
	}

	/// <summary>What an editor's GetScript returns: the statements and any validation errors.</summary>
	public class ScriptInfo
	{
		private readonly ScriptErrorCollection _errors = new ScriptErrorCollection();
		private NotificationInfoCollection _notificationInfo = new NotificationInfoCollection();

		public ScriptInfo()
		{
		}

		public ScriptErrorCollection Errors
		{
			get { return _errors; }
		}

		public NotificationInfoCollection NotificationInfo
		{
			get { return _notificationInfo; }
			set { _notificationInfo = value ?? new NotificationInfoCollection(); }
		}

		/// <summary>The script text (the enabled statements).</summary>
		public string Script
		{
			get { return _notificationInfo.ToString(); }
		}

		public override string ToString()
		{
			return Script;
		}
	}
}
