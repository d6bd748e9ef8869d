/*
 * Holds a key's or index's name, key type, index type and index options as plain settable
 * properties with no validation.
 */
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
	public sealed class KeyIndexProperties
	{
		private string nm;
		private KeyTypes keyType;
		private IndexType indType;

		#region Properties

        public string Name
        {
            get
            {
                return nm;
            }
            set
            {
                nm = value;
            }
        }

		public KeyTypes KeyType 
		{
			get {return keyType;}
			set {keyType = value;}
		}

		public IndexType IndexType 
		{
			get {return indType;}
			set {indType = value;}
		}

		public IndexOptions IndexOptions
		{
			get { return this.indexOptions; }
			set { this.indexOptions = value; }
		}
		/// <summary>
		/// A fresh IndexOptions is created for each instance, so IndexOptions is non-null unless a
		/// caller assigns null.
		/// </summary>
		private IndexOptions indexOptions = new IndexOptions();

		#endregion


		#region Constructors

		public KeyIndexProperties()
		{
		}

		#endregion
	}
}
