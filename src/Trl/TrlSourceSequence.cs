/*
 * Holds asynchronous trl sources keyed by Guid and remembers which key was set last. SetTrlSource
 * stores a source under a given or newly generated key and makes it the last one, and enumeration
 * walks the stored values. Clear disposes every stored source that implements IDisposable and
 * empties the map; Dispose goes through a disposing helper into Clear and then drops the
 * dictionary. The dictionary is created lazily on first access through TrlSources.
 */
using System;
using System.Collections.Generic;

using Torritix.Common.LiveTime;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl
{
	/// <summary>
	/// <para>Summary description for TrlSourceSequence.</para>
	/// <para>Sequence of trl sources</para>
	/// </summary>
	public sealed class TrlSourceSequence : IEnumerable<ITrlSourceAsynchronous>, IDisposableExt
	{
		#region Constructors
		/// <summary>
		/// Creates a new instance of 'TrlSourceSequence'
		/// </summary>
		public TrlSourceSequence()
		{
			// Guid.Empty marks an empty sequence: while the key is empty, LastSource returns null
			// and Count returns 0.
			_guidLastObjectScriptTrlKey = Guid.Empty;

			// 'TrlSourceSequence' is disposable class, wrapping up disposing infrastructure
			bool bisdisposing = true;
			Action<TrlSourceSequence, bool> actiondispose = Dispose;
			
			// The helper gets a static delegate that forwards to the instance Dispose(bool); the
			// true flag passed from Dispose() selects the branch that clears the sources.
			_idisposingHelper = DisposingHelper<TrlSourceSequence>.CreateInstance(bisdisposing, actiondispose);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns last trl source from entire sequence
		/// </summary>
		public ITrlSourceAsynchronous LastSource
		{
			get
			{
				return (_guidLastObjectScriptTrlKey == Guid.Empty) ? null : TrlSources[_guidLastObjectScriptTrlKey];
			}
			private set
			{
				TrlSources[_guidLastObjectScriptTrlKey] = value;
			}
		}

		/// <summary>
		/// Number of sources accumulated in sequence
		/// </summary>
		public int Count
		{
			get
			{
				return (_guidLastObjectScriptTrlKey == Guid.Empty) ? 0 : TrlSources.Count;
			}
		}
		#endregion

		#region Methods
		public void SetTrlSource(ITrlSourceAsynchronous itrlSourceAsynchronous, Guid guidId)
		{
			// An empty guid gets a new random key, so such sources never replace one another; an
			// existing key replaces that entry, and the replaced source is not disposed here.
			_guidLastObjectScriptTrlKey = (guidId == Guid.Empty) ? Guid.NewGuid() : guidId;
			LastSource = itrlSourceAsynchronous;
		}
		/// <summary>
		/// Clears current instance of object
		/// </summary>
		public void Clear()
		{
			if (_dicTrlSources != null)
			{
				// The key is reset first so LastSource and Count report empty at once; the null
				// check skips all work when nothing was ever stored.
				_guidLastObjectScriptTrlKey = Guid.Empty;

				// dispose all collected trl sources
				foreach (ITrlSourceAsynchronous source in this)
				{
					IDisposable disposableObj = source as IDisposable;
					if (null != disposableObj)
					{
						disposableObj.Dispose();
					}
				}

				_dicTrlSources.Clear();
			}
		}
		#endregion

		#region IEnumerable<ITrlSourceAsynchronous> implementation
		public IEnumerator<ITrlSourceAsynchronous> GetEnumerator()
		{
			IEnumerator<ITrlSourceAsynchronous> ienmrtrSourceAsc = new ItemValueListEnumerator<ITrlSourceAsynchronous>(TrlSources);
			return ienmrtrSourceAsc;
		}
		#endregion

		#region IEnumerable implementation
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region IDisposableExt implementation
		public bool IsDisposed
		{
			get { return _idisposingHelper.IsDisposing; }
		}

		public void Dispose()
		{
			_idisposingHelper.Dispose(this, true);
		}

		#endregion

		#region Helper functions
		private static void Dispose(TrlSourceSequence trlSourceSequenceThis, bool bNotFromFinalizer)
		{
			trlSourceSequenceThis.Dispose(bNotFromFinalizer);
		}

		private void Dispose(bool disposing)
		{
			// Normal dispose
			if (disposing)
			{
				// Clearing all fiels inside
				Clear();

				// Collection
				_dicTrlSources = null;
			}
		}

		private Dictionary<Guid, ITrlSourceAsynchronous> TrlSources
		{
			get
			{
				if (_dicTrlSources == null)
				{
					_dicTrlSources = new Dictionary<Guid, ITrlSourceAsynchronous>();
				}
				return _dicTrlSources;
			}
		}
		#endregion

		#region Data
		Guid _guidLastObjectScriptTrlKey;
		Dictionary<Guid, ITrlSourceAsynchronous> _dicTrlSources;
		private readonly IDisposingHelper<TrlSourceSequence> _idisposingHelper;
		#endregion
	}
}
