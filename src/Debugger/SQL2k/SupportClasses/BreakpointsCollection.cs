using System;
using System.Collections;

namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	/// <summary>
	/// Collection of breakpoints
	/// </summary>
	internal sealed class BreakpointsCollection : DictionaryBase		
	{
		/// <summary>
		/// Retrieves Collection of breakpoints with same BatchIndex
		/// If there's no collection with wanted BatchIndex then method ensures
		/// that new one is created and returned
		/// </summary>
		public ArrayList this[int key] 
		{
			// Reading a missing key adds and returns an empty list, so callers never get null;
			// reading alone therefore changes the collection.
			get						
			{
				// Dictionary returns null for a missing key, and also for a key stored with a null
				// value, which then gets replaced.
				if (Dictionary[key] == null)
				{
					Add(key, new ArrayList());
				}
				return (ArrayList)Dictionary[key];
			}			
			// The setter overwrites or adds without checking, and may store null.
			set{Dictionary[key] = value;}			
		}		
		
		public ICollection Keys{get{return Dictionary.Keys;}}
		
		public ICollection Values{get{return Dictionary.Values;}}
		
		/// <summary>
		/// Adds new ArrayList with given key to collection
		/// </summary>
		/// <param name="key">BatchIndex of this collection</param>
		/// <param name="value">ArrayList with breakpoints with same BatchIndex</param>
		public void Add(int key, ArrayList value)
		{
			// Throws if the key already exists, as the indexer calls Add only after seeing null.
			Dictionary.Add(key, value);
		}
		
		/// <summary>
		/// Checks if there's a collection with given key
		/// </summary>
		/// <param name="key">BatchIndex; key for this collection</param>
		/// <returns>Boolean - weather there's a collection with given BatchIndex</returns>
		public bool Contains(int key)
		{
			return Dictionary.Contains(key);
		}
		
		/// <summary>
		/// Removing a missing key does nothing.
		/// </summary>
		public void Remove(int key)
		{
			Dictionary.Remove(key);
		}

	}
}
