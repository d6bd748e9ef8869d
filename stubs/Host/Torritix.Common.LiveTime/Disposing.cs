// Stand-in for the maker's common library: the disposing helpers that objects wrap their Dispose in.
using System;
using System.Threading;

namespace Torritix.Common.LiveTime
{
	/// <summary>A disposable object that tells whether it has been disposed.</summary>
	public interface IDisposableExt : IDisposable
	{
		bool IsDisposed { get; }
	}

	/// <summary>Runs an owner's dispose routine once and remembers that it ran.</summary>
	public interface IDisposingHelper<T>
	{
		/// <summary>True from the moment disposing starts.</summary>
		bool IsDisposing { get; }

		/// <summary>Runs the dispose routine on the owner the first time only.</summary>
		void Dispose(T owner, bool notFromFinalizer);
	}

	public static class DisposingHelper<T>
	{
		public static IDisposingHelper<T> CreateInstance(bool threadSafe, Action<T, bool> dispose)
		{
			return new Helper(threadSafe, dispose);
		}

		private sealed class Helper : IDisposingHelper<T>
		{
			private readonly bool _threadSafe;
			private readonly Action<T, bool> _dispose;
			private int _disposing;

			public Helper(bool threadSafe, Action<T, bool> dispose)
			{
				_threadSafe = threadSafe;
				_dispose = dispose;
			}

			public bool IsDisposing
			{
				get { return _disposing != 0; }
			}

			public void Dispose(T owner, bool notFromFinalizer)
			{
				if (_threadSafe)
				{
					if (Interlocked.Exchange(ref _disposing, 1) != 0)
						return;
				}
				else
				{
					if (_disposing != 0)
						return;
					_disposing = 1;
				}
				if (_dispose != null)
					_dispose(owner, notFromFinalizer);
				if (notFromFinalizer)
					GC.SuppressFinalize(owner);
			}
		}
	}
}
