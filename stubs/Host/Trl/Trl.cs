// Stand-in for the host's Trl object model: locations that stand for database objects and lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;

namespace Quest.Toad.Trl
{
	public interface ITrl
	{
		string Location { get; }
		ITrlParser Parser { get; }
		IConnection Connection { get; }
		string Name { get; }
		string Description { get; set; }
		bool Disposed { get; }
	}

	public interface ITrlList : ITrl
	{
		TrlCollection GetTrls();
	}

	public delegate ITrl CreateTrlCallback(ITrl parent, FastRow row);

	/// <summary>Positions of the parts in a location's Extra.</summary>
	public enum TrlPos { Type = 0, Owner = 1, ParentOwner = 2, ParentName = 3 }
	public delegate Control ShowTrlCallback(ShowTrl trl, Control oldControl);

	/// <summary>A list of Trls.</summary>
	public class TrlCollection : List<ITrl>
	{
		public TrlCollection() { }
		public TrlCollection(IEnumerable<ITrl> trls) : base(trls) { }
		public TrlCollection(int capacity) : base(capacity) { }
		public TrlCollection(params ITrl[] trls) : base(trls) { }

		public new void Add(ITrl trl) { base.Add(trl); }
		public void AddRange(TrlCollection trls) { base.AddRange(trls); }

		public ITrl Find(string location) { return this.FirstOrDefault(t => t.Location == location); }

		/// <summary>The index of the Trl at the location, or -1.</summary>
		public int IndexOf(string location) { return FindIndex(t => t.Location == location); }
	}

	/// <summary>
	/// The plain Trl: a location on a connection with its parsed parts, a name (the object part
	/// of the location unless set) and a description.
	/// </summary>
	public class BaseTrl : ITrl, IDisposable
	{
		private string location;
		private ITrlParser parser;
		private string name;
		private string description;
		private bool disposed;

		public BaseTrl(string trl) : this(trl, null) { }

		public BaseTrl(ITrlParser parser) : this(parser == null ? null : parser.Trl, null) { }

		public BaseTrl(ITrlParser parser, IConnection conn) : this(parser == null ? null : parser.Trl, conn) { }

		public BaseTrl(ITrl contextTrl, IConnection conn) : this(contextTrl == null ? null : contextTrl.Location, conn) { }

		public BaseTrl(string trl, IConnection conn)
		{
			location = trl ?? string.Empty;
			Connection = conn;
			parser = new TrlReadOnlyParser(location);
		}

		public string Location { get { return location; } }
		public ITrlParser Parser { get { return parser; } }
		public IConnection Connection { get; private set; }

		public virtual string Name
		{
			get
			{
				if (name != null) return name;
				return parser.DatabaseObject ?? parser.Schema ?? parser.Type;
			}
			set { name = value; }
		}

		public virtual string Description
		{
			get { return description ?? Name; }
			set { description = value; }
		}

		public virtual string Type { get { return parser.Type; } set { } }
		public virtual ToadObjectType ObjectType { get { return ToadObjectType.Unknown; } }
		public virtual string DatabaseName { get { return parser.Schema; } }
		public virtual string ObjectName { get { return parser.DatabaseObject; } }
		public virtual string ObjectOwner { get { return OwnerOf(parser); } }
		public virtual bool? IsCLR { get { return null; } }
		public virtual bool? IsEncrypted { get { return null; } }

		/// <summary>The owner (schema) part of a location, or null when it has none.</summary>
		internal static string OwnerOf(ITrlParser parser)
		{
			return parser.Extra != null && parser.Extra.Length > (int)TrlPos.Owner ? parser.Extra[(int)TrlPos.Owner] : null;
		}

		public virtual bool SystemObject { get; set; }
		public virtual bool InSchema { get { return !string.IsNullOrEmpty(parser.Schema); } }
		public virtual object Data { get { return null; } }
		public virtual string HelpFile { get; set; }
		public virtual string HelpTopic { get; set; }
		public object Tag { get; set; }

		private int? imageIndex;

		/// <summary>The object's image; GetImageIndex's answer unless set.</summary>
		public virtual int ImageIndex { get { return imageIndex ?? GetImageIndex(); } set { imageIndex = value; } }

		private System.ComponentModel.EventHandlerList events;

		/// <summary>The handlers of the events subclasses keep by key.</summary>
		protected System.ComponentModel.EventHandlerList Events { get { return events ?? (events = new System.ComponentModel.EventHandlerList()); } }
		public virtual int SelectedImageIndex { get { return ImageIndex; } }
		protected virtual int GetImageIndex() { return -1; }

		public event EventHandler Updated;

		/// <summary>Tells listeners the object changed.</summary>
		public virtual void OnUpdated()
		{
			Updated?.Invoke(this, EventArgs.Empty);
		}

		public virtual void InvalidateCache() { OnUpdated(); }

		/// <summary>The Trls under this one; a plain Trl has none.</summary>
		public virtual TrlCollection GetTrls() { return new TrlCollection(); }

		public bool Disposed { get { return disposed; } }

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) { }

		public override string ToString() { return location; }

		public override bool Equals(object obj)
		{
			ITrl t = obj as ITrl;
			return t != null && t.Location == location && Equals(t.Connection, Connection);
		}

		public override int GetHashCode() { return location.GetHashCode(); }
	}
}

namespace Quest.Toad.Trl
{
	/// <summary>What the capability interfaces give, asked of any Trl.</summary>
	public static class TrlExtensions
	{
		public static TrlCollection GetTrls(this ITrl trl)
		{
			ITrlList list = trl as ITrlList;
			if (list != null) return list.GetTrls();
			BaseTrl b = trl as BaseTrl;
			return b != null ? b.GetTrls() : new TrlCollection();
		}

		public static int ImageIndex(this ITrl trl)
		{
			ITrlImages images = trl as ITrlImages;
			if (images != null) return images.ImageIndex;
			BaseTrl b = trl as BaseTrl;
			return b != null ? b.ImageIndex : -1;
		}

		public static bool InSchema(this ITrl trl)
		{
			ITrlType type = trl as ITrlType;
			if (type != null) return type.InSchema;
			BaseTrl b = trl as BaseTrl;
			return b != null && b.InSchema;
		}
	}
}
