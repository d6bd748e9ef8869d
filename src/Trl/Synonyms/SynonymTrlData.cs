/*
 * Serializable holder for three strings: base database name, base object name and base object
 * owner. Each is a plain property with no checks, so any may be null.
 */
using System;

namespace Quest.Toad.SqlServer.Trl.Synonyms
{
    [Serializable]
    public sealed class SynonymTrlData
    {
        private string baseDatabaseName;
        public string BaseDatabaseName
        {
            get { return baseDatabaseName; }
            set { baseDatabaseName = value; }
        }

        private string baseObjectName;
        public string BaseObjectName
        {
            get { return baseObjectName; }
            set { baseObjectName = value; }
        }

        private string baseObjectOwner;
        public string BaseObjectOwner
        {
            get { return baseObjectOwner; }
            set { baseObjectOwner = value; }
        }

    }
}
