// Stand-in for the host IDE's object-model action handler base: an action run on a Trl, with a prompt and result messages.
using System;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.Util
{
	/// <summary>Base of the action handlers that work on the object model: an action with a prompt and result messages.</summary>
	public abstract class BaseObjectModelActionHandler
	{
		private ITrl _trl;
		private ActionEntry _entry;

		/// <summary>The Trl the action was invoked on.</summary>
		public ITrl Trl
		{
			get { return _trl; }
			set { _trl = value; }
		}

		/// <summary>The action being run.</summary>
		public ActionEntry Entry
		{
			get { return _entry; }
			set { _entry = value; }
		}

		/// <summary>The Trl class the handler works on.</summary>
		protected virtual Type TrlType
		{
			get { return typeof(ITrl); }
		}

		protected virtual string PromptMessage
		{
			get { return string.Empty; }
		}

		protected virtual string SuccessMessage
		{
			get { return string.Empty; }
		}

		protected virtual string ErrorMessage
		{
			get { return string.Empty; }
		}

		/// <summary>Asks the user to confirm the action on the Trl; true when there is no prompt.</summary>
		protected virtual bool ShowConfirmation(ITrl trl)
		{
			string prompt = PromptMessage;
			if (string.IsNullOrEmpty(prompt))
			{
				return true;
			}
			return Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(Quest.Toad.Gui.Confirmations.ConfirmationButtons.YesNo, System.Drawing.SystemIcons.Question, System.Windows.Forms.Application.ProductName, prompt) == System.Windows.Forms.DialogResult.Yes;
		}

		/// <summary>Runs the action on a Trl as the host does: asks the confirmation, runs it and tells its success or error message.</summary>
		internal bool RunConfirmed(ITrl trl)
		{
			if (!ShowConfirmation(trl)) return false;
			bool done = Run(trl);
			string message = done ? SuccessMessage : ErrorMessage;
			if (!string.IsNullOrEmpty(message))
			{
				Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(Quest.Toad.Gui.Confirmations.ConfirmationButtons.OK, done ? System.Drawing.SystemIcons.Information : System.Drawing.SystemIcons.Error, System.Windows.Forms.Application.ProductName, message);
			}
			return done;
		}

		public virtual void SetObjectModelConnection(IConnection connection)
		{
		}

		public abstract bool Run();

		public virtual bool Run(ITrl contextTrl)
		{
			if (contextTrl != null)
			{
				_trl = contextTrl;
			}
			return Run();
		}
	}
}
