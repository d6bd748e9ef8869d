// Stand-in for the host's Trl capability interfaces (what a Trl can show, drop, alter, list...).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;

namespace Quest.Toad.Trl
{
	public interface ITrlImages
	{
		int ImageIndex { get; }
		int SelectedImageIndex { get; }
		int StateImageIndex { get; }
	}

	public interface ITrlType
	{
		bool InSchema { get; }
		string ParentDescription { get; }
		string SubFolder { get; }
	}

	public interface ITrlTypeExtended : ITrlType
	{
		bool AvailableInSchema(string schema);
		bool SupportsAllSchemas { get; }
		bool SupportsColumnCategories { get; }
	}

	public interface ITrlHelpTopic
	{
		string HelpFile { get; }
		string HelpTopic { get; }
	}

	public interface ITrlSource
	{
		string Source { get; }
		string RecreateSource { get; }
	}

	public interface ITrlSourceAsynchronous : ITrlSource
	{
		bool IsReady { get; }
		event EventHandler SourcesReady;
		void StartSourcesPreparation(EventArgs eventArgs);
	}

	public interface ITrlDrop
	{
		string GetDropSql(object options);
		ITrl[] GetDropExtraTrls(object options);
	}

	public interface ITrlDropOption : ITrlDrop
	{
		object DropOptions { get; }
		object GenerateSqlDropOptions { get; }
	}

	public interface ITrlAlter
	{
		string GetAlterSql(object options);
	}

	public interface ITrlActionOption
	{
		object ActionOptions(string actionName);
	}

	public interface ITrlExtraColumnsAvailable
	{
		List<TrlExtraColumn> ExtraColumnsAvailable { get; }
	}

	public interface ITrlComment
	{
		string Comment { get; }
	}

	public interface ITrlColumnList
	{
		TrlCollection GetColumnTrls();
	}

	public interface ITrlHasColumnList
	{
		bool HasColumnList { get; }
	}

	public interface ITrlExtraNotes
	{
		bool NotesSupported { get; }
		string NotesMenuCaption { get; }
		string NotesDescription(ITrl trl);
		string Read();
		void Write(string note);
	}

	public interface ITrlObject : ITrl
	{
		string DisplayName { get; }
		string FilterName { get; }
		bool SystemObject { get; }
	}

	public interface ITrlDependencies
	{
		TrlCollection GetDependUses();
		TrlCollection GetDependUsedBy();
	}

	public interface ITrlFilter
	{
		Type FilterInfoType { get; }
		TrlCollection GetFilteredTrls(FilterInfo info);
		TrlCollection GetFilteredTrls(FilterInfo info, int offset, int maxCount);
		int GetFilteredTrlCount(FilterInfo info);
	}

	public interface ITrlDetail
	{
		ITrl DetailTrl(FastRow row);
	}

	public interface ITrlObjectLink
	{
		ITrl GetLinkObjectTrl();
	}

	public interface ITrlUpdate : ITrl
	{
		bool BackgroundProcessing { get; set; }
		bool Processing { get; }
	}

	public interface ITrlUpdateExtended : ITrlUpdate
	{
		event EventHandler Updated;
	}

	public interface ITrlCode
	{
		string Language { get; }
		string TextFromServer { get; }
		bool CanDebugInformation();
	}

	public interface ITrlShow
	{
		Control Show(Control previous = null);
	}

	public interface ITrlShowExtended : ITrlShow { }

	public interface ITrlShowDoe
	{
		bool Filtering { get; }
	}

	public interface ITrlListSource
	{
		string Caption { get; }
		string DeeperTrlLocation { get; }
		bool Sources { get; }
	}

	public interface ITrlListExtended : ITrlList { }

	public interface ITrlDatatype
	{
		string Datatype { get; }
		ParameterDirection Direction { get; }
	}

	public interface ITrlDatatypeTemplatable : ITrlDatatype
	{
		/// <summary>A value literal to start from when the user enters a value of this type.</summary>
		string ValueTemplate { get; }
	}

	public interface ITrlColumn
	{
		bool AllowNulls { get; }
		bool PrimaryKey { get; }
		object DefaultValue { get; }
	}

	public interface ITrlFiltered { }

	public interface ITrlExpandable
	{
		bool IsExpandable { get; }
	}

	public interface ITrlSynonym
	{
		ITrl GetRealTrl();
	}

	public interface ITrlData
	{
		object Data { get; }
	}

	public interface ITrlRelation { }

	public interface ITrlBased { }

	public interface ITrlAccess { }
}

namespace Quest.Toad.Trl
{
	/// <summary>A relation (such as a foreign key) between columns of one object and columns of another.</summary>
	public class TrlRelation
	{
		public TrlRelation(string name, ITrl thisTrl, ITrl[] thisColumns, ITrl otherTrl, ITrl[] otherColumns)
		{
			Name = name;
			ThisTrl = thisTrl;
			ThisColumns = thisColumns;
			OtherTrl = otherTrl;
			OtherColumns = otherColumns;
		}

		public string Name { get; private set; }
		public ITrl ThisTrl { get; private set; }
		public ITrl[] ThisColumns { get; private set; }
		public ITrl OtherTrl { get; private set; }
		public ITrl[] OtherColumns { get; private set; }
	}
}

namespace Quest.Toad.Trl
{
	/// <summary>A value kept per Trl location (such as the filter a list shows), with a change event.</summary>
	public class TrlContextCollection
	{
		public delegate void TrlContextChangedHandler(object sender, TrlContextChangedArgs args);

		public class TrlContextChangedArgs : EventArgs
		{
			public TrlContextChangedArgs(ITrl trl, object oldContext, object newContext)
			{
				Trl = trl;
				OldContext = oldContext;
				NewContext = newContext;
			}

			public ITrl Trl { get; private set; }
			public object OldContext { get; private set; }
			public object NewContext { get; private set; }
		}

		private readonly Dictionary<string, object> contexts = new Dictionary<string, object>();

		public event TrlContextChangedHandler ContextChanged;

		public object this[ITrl trl]
		{
			get
			{
				if (trl == null) return null;
				lock (contexts)
				{
					object o;
					return contexts.TryGetValue(trl.Location, out o) ? o : null;
				}
			}
			set
			{
				if (trl == null) return;
				object old;
				lock (contexts)
				{
					contexts.TryGetValue(trl.Location, out old);
					if (value == null) contexts.Remove(trl.Location);
					else contexts[trl.Location] = value;
				}
				ContextChanged?.Invoke(this, new TrlContextChangedArgs(trl, old, value));
			}
		}

		public void Clear()
		{
			lock (contexts) contexts.Clear();
			ContextChanged?.Invoke(this, new TrlContextChangedArgs(null, null, null));
		}
	}
}

namespace Quest.Toad.Trl
{
	/// <summary>Arguments of an asynchronous source preparation: an id and the object that started it.</summary>
	public class TrlAsynchronousEventArgs : EventArgs
	{
		public TrlAsynchronousEventArgs() : this(Guid.NewGuid()) { }
		public TrlAsynchronousEventArgs(Guid id) { Id = id; }

		public Guid Id { get; private set; }
		public object OriginalSource { get; set; }
	}

	/// <summary>A Trl with the table it loaded.</summary>
	public class TrlDataHolder<TTrl> where TTrl : ITrl
	{
		public TrlDataHolder(TTrl trl) { Trl = trl; }
		public TTrl Trl { get; private set; }
		public Quest.FastData.FastTable Table { get; set; }
	}

	public class TrlDataEventArgs<TTrl> : EventArgs where TTrl : ITrl
	{
		public TrlDataEventArgs(TrlDataHolder<TTrl> data) { Data = data; }
		public TrlDataHolder<TTrl> Data { get; private set; }
	}

	/// <summary>
	/// Waits for a query-backed Trl's table and hands it to a handler with the host object and a
	/// tag: at once when the table is already filled, otherwise when the Trl reports an update.
	/// The handler runs once; on a control host it runs on the control's thread.
	/// </summary>
	public class TrlUpdateAndDataHolder<THost, TTrl, TData, TTag> where TTrl : BaseSqlTrl where TData : Quest.FastData.FastTable
	{
		public delegate void TrlUpdated(THost host, TData data, TTrl trl, TTag tag);

		public TrlUpdateAndDataHolder(TTrl trl) { Trl = trl; }

		public THost Host { get; set; }
		public TTrl Trl { get; private set; }
		public TTag Tag { get; set; }
		public TrlUpdated TrlUpdatedHandler { get; set; }

		/// <summary>Whether the handler stays attached after the first update.</summary>
		protected virtual bool Infinite { get { return false; } }

		/// <summary>Gives the table when already filled (and runs the handler); otherwise starts the load and returns false.</summary>
		public bool InitFastTableFilled(out Quest.FastData.FastTable fastTable)
		{
			Trl.Updated += OnUpdated;
			if (Trl.TryGetFastTableFilled(out fastTable))
			{
				if (!Infinite) Trl.Updated -= OnUpdated;
				Handle(fastTable);
				return true;
			}
			fastTable = Trl.FastTable;
			if (Trl.TryGetFastTableFilled(out fastTable))
			{
				if (!Infinite) Trl.Updated -= OnUpdated;
				Handle(fastTable);
				return true;
			}
			fastTable = null;
			return false;
		}

		/// <summary>Stops waiting: the handler won't run any more.</summary>
		public void Clear()
		{
			Trl.Updated -= OnUpdated;
			TrlUpdatedHandler = null;
		}

		private void OnUpdated(object sender, EventArgs e)
		{
			Quest.FastData.FastTable table;
			if (!Trl.TryGetFastTableFilled(out table)) return;
			if (!Infinite) Trl.Updated -= OnUpdated;
			Handle(table);
		}

		private void Handle(Quest.FastData.FastTable table)
		{
			TrlUpdated handler = TrlUpdatedHandler;
			if (handler == null) return;
			System.Windows.Forms.Control control = Host as System.Windows.Forms.Control;
			if (control != null && control.IsHandleCreated && control.InvokeRequired)
				control.BeginInvoke(handler, Host, (TData)table, Trl, Tag);
			else
				handler(Host, (TData)table, Trl, Tag);
		}
	}

	/// <summary>A holder whose handler runs on every update of the Trl.</summary>
	public class TrlUpdateAndDataInfiniteHolder<THost, TTrl, TData, TTag> : TrlUpdateAndDataHolder<THost, TTrl, TData, TTag> where TTrl : BaseSqlTrl where TData : Quest.FastData.FastTable
	{
		public TrlUpdateAndDataInfiniteHolder(TTrl trl) : base(trl) { }
		protected override bool Infinite { get { return true; } }
	}
}

namespace Quest.Toad.Trl
{
	/// <summary>Enumerates the values of a keyed collection.</summary>
	public class ItemValueListEnumerator<T> : IEnumerator<T>
	{
		private readonly IEnumerator<T> inner;

		public ItemValueListEnumerator(IEnumerable<KeyValuePair<Guid, T>> items) { inner = items.Select(kv => kv.Value).ToList().GetEnumerator(); }

		public T Current { get { return inner.Current; } }
		object System.Collections.IEnumerator.Current { get { return inner.Current; } }
		public bool MoveNext() { return inner.MoveNext(); }
		public void Reset() { inner.Reset(); }
		public void Dispose() { inner.Dispose(); }
	}

	/// <summary>A batch of SQL from the editor, run or debugged as one object.</summary>
	public class BatchSQLTrl : BaseTrl, ITrlCode
	{
		public BatchSQLTrl(string database, Quest.Toad.Db.IConnection connection, uint batchId, string text, object tag)
			: base(BatchLocation(connection, database, batchId), connection)
		{
			BatchId = batchId;
			Block = text;
			Tag = tag;
		}

		private static string BatchLocation(Quest.Toad.Db.IConnection connection, string database, uint batchId)
		{
			TrlParser parser = new TrlParser(connection == null ? string.Empty : connection.TypeTrlPath);
			parser.Type = "BLOCKCODE";
			parser.Schema = database;
			parser.DatabaseObject = batchId.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return parser.Trl;
		}

		public uint BatchId { get; private set; }
		/// <summary>The SQL text of the batch.</summary>
		public string Block { get; private set; }
		/// <summary>What the debugger keeps about the batch.</summary>
		public string ProviderData { get; set; }

		public string Language { get { return "SQL"; } }
		public string TextFromServer { get { return Block; } }
		public bool CanDebugInformation() { return true; }
	}
}
