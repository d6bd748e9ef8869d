using System;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.GenerateDDLScript
{
	/// <summary>
	/// Hash collection.
	/// </summary>
	/// <remarks>This class manage the collections of objects.</remarks>
	public class HashCollection
    {
		/// <summary>
		/// Hash collection.
		/// </summary>
        private Dictionary<string, bool> _internalHash;

		#region Events
		/// <summary>
		/// Event raised when the collection is empty.
		/// </summary>
        public event EventHandler Empty;
		/// <summary>
		/// Event raised when the first item is added to the collection.
		/// </summary>
        public event EventHandler FirstItem;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the HashCollection class.
		/// </summary>
        public HashCollection()
        {
            _internalHash = new Dictionary<string, bool>();
        }
		#endregion

		#region Adding and deleting items
		/// <summary>
		/// Add an item to the collection.
		/// </summary>
		/// <param name="TrlLocator">locator of the TRL to add.</param>
        public void AddItem(string TrlLocator)
        {
	        // The first-item flag is computed under the lock but the event is raised after
	        // releasing it, so handlers run without holding the lock.
	        bool needRaiseFirstItem = false;
	        lock (_internalHash)
	        {
		        if (_internalHash.Count == 0) needRaiseFirstItem = true;
			    // Dictionary.Add throws on a duplicate locator, and on a null one; the count check
			    // above has already run, so a throw here raises no event.
			    _internalHash.Add(TrlLocator, true);
	        }
	        if (needRaiseFirstItem) RaiseFirstItemHandler();
        }

		/// <summary>
		/// Remove an item to the collection.
		/// </summary>
		/// <param name="TrlLocator">locator of the TRL to remove.</param>
        public void RemoveItem(string TrlLocator)
        {
	        lock (_internalHash)
	        {
		        _internalHash.Remove(TrlLocator);
		        // Unlike FirstItem, Empty is raised while the lock is still held, and it fires on
		        // every removal that leaves the set empty, even when the locator was not present.
		        if (_internalHash.Count == 0) RaiseEmptyHandler();
	        }
        }
		#endregion
		
		#region Check Methods
		/// <summary>
		/// Test if the item is present in the collection.
		/// </summary>
		/// <param name="TrlLocator">locator of the TRL to check.</param>
		/// <returns>true if the item is in the collection, false if not.</returns>
        public bool Contains(string TrlLocator)
        {
	        bool contained;
	        lock (_internalHash)
	        {
		        // The lock keeps this read consistent with concurrent adds and removals.
		        contained = _internalHash.ContainsKey(TrlLocator);
	        }
	        return contained;
        }
		#endregion

		#region Private Methods
        private void RaiseEmptyHandler()
        {
            // The handler is read twice here, so a handler detached between the check and the call
            // can still leave a null delegate.
            if (Empty != null)
            {
                Empty(this, new EventArgs());
            }
        }
        private void RaiseFirstItemHandler()
        {
	        if (FirstItem != null)
	        {
		        FirstItem(this, new EventArgs());
	        }
        }
		#endregion
    }
}
