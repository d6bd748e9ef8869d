// Stand-in for the host IDE's document windows and the edit commands (cut, copy, print, refresh...) a window offers the main menu.
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Notification;

namespace Quest.Toad.Gui
{
	/// <summary>The edit commands a window offers the main menu, and whether each is available.</summary>
	public interface IEditControl
	{
		event EventHandler StatusChanged;
		bool CanCut { get; }
		bool CanCopy { get; }
		bool CanPaste { get; }
		bool CanDelete { get; }
		bool CanSaveFile { get; }
		bool CanSaveFileAs { get; }
		bool CanClose { get; }
		bool CanUndo { get; }
		bool CanRedo { get; }
		bool CanFind { get; }
		bool CanRefresh { get; }
		bool CanSelectAll { get; }
		bool CanPrint { get; }
		bool CanRename { get; }
		bool IsModified { get; }
		bool Passthrough { get; }
		string FilterForSave { get; }
		string FileName { get; }
		void UpdateStatus();
		void DoCut();
		void DoCopy();
		void DoPaste();
		void DoDelete();
		void DoRename();
		void DoFileSave(string file);
		void DoFileSaveAs(string file);
		void DoUndo();
		void DoRedo();
		void DoFind();
		void DoFindNext();
		void DoRefresh();
		void DoSelectAll();
		void DoPrint(bool prompt);
		void DoPrintPreview();
		PrintDocument GetPrintDocument();
	}

	/// <summary>A window that can open a file.</summary>
	public interface IEditControlOpen
	{
		void DoFileOpen(string file);
	}

	/// <summary>Something bound to a connection, that tells when the connection changes.</summary>
	public interface IConnectionControl
	{
		IConnection Connection { get; set; }
		event ConnectionChangingEventHandler ConnectionChanging;
		event ConnectionChangedEventHandler ConnectionChanged;
	}

	/// <summary>A document window of the host (an editor, a browser, a tool document) on a connection.</summary>
	public class DocumentForm : BaseForm, IEditControl
	{
		private IConnection _connection;
		private string _documentAlias;

		public event EventHandler StatusChanged;

		/// <summary>Raised after the document's connection changes.</summary>
		public event EventHandler ConnectionChanged;

		/// <summary>Opens a document window of the given type (a DocumentForm with a parameterless constructor) on the connection.</summary>
		public static DocumentForm CreateDocument(Type documentType, IConnection connection)
		{
			DocumentForm form = (DocumentForm)Activator.CreateInstance(documentType);
			form.Connection = connection;
			Form main = Quest.Toad.Util.Global.MainForm;
			if (main != null && main.IsMdiContainer)
			{
				form.MdiParent = main;
			}
			form.Show();
			return form;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual IConnection Connection
		{
			get { return _connection; }
			set
			{
				if (_connection == value) return;
				_connection = value;
				UpdateCaption();
				if (ConnectionChanged != null) ConnectionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>The document's caption.</summary>
		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>The document's name shown in its caption.</summary>
		public string DocumentAlias
		{
			get { return _documentAlias; }
			set
			{
				_documentAlias = value;
				UpdateCaption();
			}
		}

		private void UpdateCaption()
		{
			if (!string.IsNullOrEmpty(_documentAlias))
			{
				Text = _connection == null ? _documentAlias : _documentAlias + " (" + _connection.Description + ")";
			}
		}

		protected virtual void OnStatusChanged(EventArgs e)
		{
			if (StatusChanged != null) StatusChanged(this, e);
		}

		public virtual bool CanCut { get { return false; } }
		public virtual bool CanCopy { get { return false; } }
		public virtual bool CanPaste { get { return false; } }
		public virtual bool CanDelete { get { return false; } }
		public virtual bool CanSaveFile { get { return false; } }
		public virtual bool CanSaveFileAs { get { return false; } }
		public virtual bool CanClose { get { return true; } }
		public virtual bool CanUndo { get { return false; } }
		public virtual bool CanRedo { get { return false; } }
		public virtual bool CanFind { get { return false; } }
		private bool _canRefresh;
		/// <summary>Whether the document can be refreshed; false until set.</summary>
		public virtual bool CanRefresh { get { return _canRefresh; } set { _canRefresh = value; } }
		public virtual bool CanSelectAll { get { return false; } }
		public virtual bool CanPrint { get { return GetPrintDocument() != null; } }
		public virtual bool CanRename { get { return false; } }
		public virtual bool IsModified { get { return false; } }
		public virtual bool Passthrough { get { return false; } }
		public virtual string FilterForSave { get { return string.Empty; } }
		public virtual string FileName { get { return string.Empty; } }

		public virtual void UpdateStatus()
		{
			OnStatusChanged(EventArgs.Empty);
		}

		public virtual void DoCut() { }
		public virtual void DoCopy() { }
		public virtual void DoPaste() { }
		public virtual void DoDelete() { }
		public virtual void DoRename() { }
		public virtual void DoFileSave(string file) { }
		public virtual void DoFileSaveAs(string file) { }
		public virtual void DoUndo() { }
		public virtual void DoRedo() { }
		public virtual void DoFind() { }
		public virtual void DoFindNext() { }
		public virtual void DoRefresh() { }
		public virtual void DoSelectAll() { }

		/// <summary>Prints the document's print document, asking for a printer first when prompt is set.</summary>
		public virtual void DoPrint(bool prompt)
		{
			PrintDocument document = GetPrintDocument();
			if (document == null) return;
			if (prompt)
			{
				using (PrintDialog dialog = new PrintDialog())
				{
					dialog.Document = document;
					if (dialog.ShowDialog(this) != DialogResult.OK) return;
				}
			}
			document.Print();
		}

		public virtual void DoPrintPreview()
		{
			PrintDocument document = GetPrintDocument();
			if (document == null) return;
			using (PrintPreviewDialog dialog = new PrintPreviewDialog())
			{
				dialog.Document = document;
				dialog.ShowDialog(this);
			}
		}

		public virtual PrintDocument GetPrintDocument()
		{
			return null;
		}

		/// <summary>Opens a file in the document (documents that hold files override it).</summary>
		public virtual void DoFileOpen(string file)
		{
		}
	}
}

namespace Quest.Toad.Gui
{
	/// <summary>A document window opened by an action (a tool document on a connection).</summary>
	public class ActionDocument : DocumentForm
	{
	}
}
