// Stand-in for the host's Trl capability interfaces (what a Trl can show, drop, alter, list...).
using System;
using System.Collections.Generic;
using System.Data;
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
		Control Show(Control previous);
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

	public interface ITrlPropertyChart { }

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
