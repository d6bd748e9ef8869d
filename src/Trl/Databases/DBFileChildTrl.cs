/*
 * Holds the properties of one database file as plain settable values, and offers a lookup that
 * finds such a file by its logical name. GetTrl builds a files TRL under the database's location
 * and scans the child TRLs it returns for a match.
 */
using System.Runtime.CompilerServices;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Cache;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	public sealed class DBFileChildTrl : BaseTrl
	{
		private string dBFileName = null;
		public string DBFileName { 
			get	{	return this.dBFileName; }
			set	{	this.dBFileName = value; }
		}
		
		private int fileType;
		public int FileType	{ 
			get	{	return this.fileType; }
			set {	this.fileType = value;}
		}

		private string fileTypeDescr = null;
		public string FileTypeDescr	{ 
			get	{	return this.fileTypeDescr; }
			set {	this.fileTypeDescr = value;}
		}

		private string filegroup = null;
		public string Filegroup	{ 
			get	{	return this.filegroup; }
			set {	this.filegroup = value;}
		}

		private double size;
		public double Size	{ 
			get	{	return this.size; }
			set {	this.size = value;}
		}

		private double usedSpace;
		public double UsedSpace	{ 
			get	{	return this.usedSpace; }
			set {	this.usedSpace = value;}
		}

		private double maxSize;
		public double MaxSize	{ 
			get	{	return this.maxSize; }
			set {	this.maxSize = value;}
		}

		private bool isPercentGrowth;
		public bool IsPercentGrowth		{ 
			get	{	return this.isPercentGrowth; }
			set {	this.isPercentGrowth = value;}
		}

		private double growth;
		public double Growth	{ 
			get	{	return this.growth; }
			set {	this.growth = value;}
		}

		private int growthType;
		public int GrowthType	{ 
			get	{	return this.growthType; }
			set {	this.growthType = value;}
		}

		private bool isPrimaryFile;
		public bool IsPrimaryFile	{ 
			get	{	return this.isPrimaryFile; }
			set {	this.isPrimaryFile = value;}
		}

		private string physicalName = null;
		public string PhysicalName	{ 
			get	{	return this.physicalName; }
			set	
			{	
				this.physicalName = value;
			}
		}

		private string path = null;
		public string Path	{ 
			get	{	return this.path; }
			set {	this.path = value;}
		}

		private string fileName = null;
		public string FileName	{ 
			get	{	return this.fileName; }
			set {	this.fileName = value;}
		}
		/// <summary>
		/// Sets nothing beyond what the base class takes, so every file property keeps its default
		/// (null strings, zero numbers, false flags) until a caller sets it.
		/// </summary>
		public DBFileChildTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
		}

		/// <summary>
		/// Appends "/FILES" to the database's TRL location and takes the first child whose
		/// DBFileName equals dbFileName. Returns null when no child matches.
		/// </summary>
		public static DBFileChildTrl GetTrl( IConnection connection,
			string databaseName, string dbFileName )
		{
			DBFileChildTrl returnInfo = null;
			//get all database files from location: Databasename\FILES
			string databaseTrlPath = DatabaseTrl.GetDatabaseTrlLocation( connection, databaseName );
			DBFilesTrl filesTrl = new DBFilesTrl( databaseTrlPath + "/FILES", connection );
			// The foreach casts every child to DBFileChildTrl, so a child of any other type would
			// throw an InvalidCastException.
			foreach( DBFileChildTrl info in filesTrl.GetTrls() )
			{
				// The == comparison is ordinal and case-sensitive, so "Data1" does not match
				// "data1". A null dbFileName matches only a file whose name is also null.
				if( info.DBFileName == dbFileName )
				{
					returnInfo = info;
					break;
				}
			}
			return returnInfo;
		}
	}
}
