// Stand-in for the host IDE's "notes" list column: the user's own note on each object.
using System;
using System.Collections.Generic;
using Quest.FastData;
using Quest.Toad.Trl;

namespace Quest.Toad.Gui.Dialogs
{
	/// <summary>An extra list column that shows the note the user keeps on each object (by its Trl location).</summary>
	public class NotesExtraColumn : TrlExtraColumn
	{
		private static readonly Dictionary<string, string> s_notes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly string _sqlColumn;
		private readonly string _emptyText;

		/// <summary>A notes column; sqlColumn (when not empty) is added to the list's query, emptyText shows for objects without a note.</summary>
		public NotesExtraColumn(string caption, string sqlColumn, bool showByDefault, string emptyText)
			: base(caption, showByDefault)
		{
			_sqlColumn = sqlColumn;
			_emptyText = emptyText;
		}

		public override string GetSqlColumn()
		{
			return string.IsNullOrEmpty(_sqlColumn) ? null : _sqlColumn;
		}

		/// <summary>Keeps (or, with an empty note, removes) the note on an object.</summary>
		public static void SetNote(ITrl trl, string note)
		{
			if (trl == null || trl.Location == null) return;
			lock (s_notes)
			{
				if (string.IsNullOrEmpty(note)) s_notes.Remove(trl.Location);
				else s_notes[trl.Location] = note;
			}
		}

		public override object GetColumnValue(ITrl trl, FastRow row, int currentExtraColumnIndex)
		{
			string note = null;
			if (trl != null && trl.Location != null)
			{
				lock (s_notes) s_notes.TryGetValue(trl.Location, out note);
			}
			return note ?? _emptyText;
		}
	}
}
