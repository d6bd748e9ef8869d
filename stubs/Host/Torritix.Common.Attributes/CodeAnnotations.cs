// Stand-in for the maker's common library: marker attributes that annotate code for readers and checkers.
using System;

namespace Torritix.Common.Attributes
{
	/// <summary>Marks a parameter, return value or member that is never null.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class NotNullAttribute : Attribute
	{
	}

	/// <summary>Marks a parameter, return value or member that may be null.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class CanBeNullAttribute : Attribute
	{
	}

	/// <summary>Marks a method that changes no state.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class PureAttribute : Attribute
	{
	}

	/// <summary>Marks code that is safe to call from several threads, with an optional note.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class ThreadSafeAttribute : Attribute
	{
		public ThreadSafeAttribute()
		{
		}

		public ThreadSafeAttribute(string comment)
		{
			Comment = comment;
		}

		public string Comment { get; private set; }
	}

	/// <summary>Marks code that may be called from a thread other than the main one, with a note why.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class UsableFromNonMainThreadAttribute : Attribute
	{
		public UsableFromNonMainThreadAttribute()
		{
		}

		public UsableFromNonMainThreadAttribute(string comment)
		{
			Comment = comment;
		}

		public string Comment { get; private set; }
	}
}
