// Stand-in for the host IDE's schema object description: what holds an object and its source text, for an editor's controls to bind to.
using System;
using System.ComponentModel;
using Quest.Toad.Trl;

namespace Quest.Toad.DependencyOnObject
{
	/// <summary>Describes the object of a Trl: Container and Source follow Trl, and bindings to them are told when it changes.</summary>
	public class SchemaObjectControl : Component
	{
		private ITrl _trl;

		public event EventHandler ContainerChanged;
		public event EventHandler SourceChanged;

		/// <summary>The object described.</summary>
		public ITrl Trl
		{
			get { return _trl; }
			set
			{
				_trl = value;
				if (ContainerChanged != null) ContainerChanged(this, EventArgs.Empty);
				if (SourceChanged != null) SourceChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>What holds the object, as its location names it: the owner and name of its parent object, else its database, else (for a server's object) the server.</summary>
		public string Container
		{
			get
			{
				if (_trl == null) return null;
				ITrlParser parser = _trl.Parser;
				string[] extra = parser.Extra;
				if (extra != null && extra.Length > (int)TrlPos.ParentName && !string.IsNullOrEmpty(extra[(int)TrlPos.ParentName]))
				{
					string owner = extra[(int)TrlPos.ParentOwner];
					return string.IsNullOrEmpty(owner) ? extra[(int)TrlPos.ParentName] : owner + "." + extra[(int)TrlPos.ParentName];
				}
				if (!string.IsNullOrEmpty(parser.DatabaseObject)) return parser.Schema;
				return _trl.Connection == null ? null : _trl.Connection.Name;
			}
		}

		/// <summary>The object's source text, when it has one.</summary>
		public string Source
		{
			get
			{
				ITrlSource source = _trl as ITrlSource;
				return source == null ? null : source.Source;
			}
		}
	}
}
