/*
 * Caches column lists per trl location for one table editor. Nothing is stored or returned for the
 * location given at construction. The first non-empty list saved for a location is kept and later
 * saves for that key are ignored. GetColumnList returns null both for the initial location and for
 * locations never saved.
 */
using System.Collections.Generic;
using System.Collections;

namespace Quest.Toad.SqlServer.Doe.Tables
{
	public class ColumnsIndexer
	{
        private string _initialTrlLocation = string.Empty;
        private Dictionary<string, ArrayList> _columns = new Dictionary<string, ArrayList>();

        public ColumnsIndexer(string initialTrlLocation)
        {
            _initialTrlLocation = initialTrlLocation;
        }

        public string InitialTrlLocation
        {
            get { return _initialTrlLocation; }
        }

        public ArrayList GetColumnList(string currentTrlLocation)
        {
            if (this._initialTrlLocation == currentTrlLocation)
            {
                return null;
            }

            if (_columns.ContainsKey(currentTrlLocation))
            {
                return _columns[currentTrlLocation];
            }
            else 
            {
                return null;
            }
        }
        

        public void SaveColumns(string currentTrlLocation, ArrayList columns)
        {
            if (currentTrlLocation == _initialTrlLocation)
            {
                return;
            }


            // Null or empty lists are not stored, so a later save can still fill that key.
            if (columns != null && columns.Count > 0 && !_columns.ContainsKey(currentTrlLocation))
            {
                _columns.Add(currentTrlLocation, columns);
            }
        }



	}
}
