/*
 * A checklist of databases built from the shared database list. It copies the list's table, hides
 * every column but a few, and adds an editable check column and a status-enum column. The list TRL
 * and the generated table are created lazily and swapped with Interlocked, and a counter raised by
 * Dispose makes any later use throw ObjectDisposedException. Execute regenerates the table and
 * raises the schema and done events. CreateChildTrl turns a row back into a database TRL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Torritix.Common.Attributes;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	[UsableFromNonMainThread("Can be use in non main thread because it is TRL")]
	public sealed class DatabaseShowListTrl
		: ShowListTrl,
		  ITrlImages
	{
		/// <summary>
		/// Nonzero once Dispose has started. Dispose increments it and ThrowIfDisposing checks it.
		/// </summary>
		private int _nDisposingStartCount;
		/// <summary>
		/// Need dispose because it is cached trl.
		/// </summary>
		private DatabaseListTrl _databaseListTrl;

		private FastTable _fastTable;

		public DatabaseShowListTrl( string trl, IConnection connection )
			: base( trl, connection, CreateControl, CreateChildTrl )
		{
			this.HelpFile = @"TS20.chm";
			this.HelpTopic = @"Databases\Databases.htm";
			this.Name = Strings.GetLocalizedName( "Databases" );
		}

		/// <summary>
		/// The cached table is cleared first, so GenerateData does not hand out the old one while a
		/// new one is built. SchemaReady fires only for a non-null table, Done always fires, and
		/// any exception also calls CompletelyDone before it is rethrown.
		/// </summary>
		protected override void Execute()
		{
			try
			{
				ThrowIfDisposing();
				try
				{
					Interlocked.Exchange( ref _fastTable, null );
					FastTable resultsTable = GenerateFastTable();
					Interlocked.Exchange( ref _fastTable, resultsTable );
					if( resultsTable != null )
					{
						SchemaReady( this, new FastTableArgs( resultsTable ) );
					}
				}
				finally
				{
					Done( this, null );
				}
			}
			catch( Exception )
			{
				CompletelyDone();
				throw;
			}
		}

		/// <summary>
		/// Subset the Database list and add 'checked' column
		/// </summary>
		/// <returns>A new Table, or null</returns>
		private FastTable GenerateFastTable()
		{
			// Returns null while the database list is still processing. A list table with no
			// columns is returned as it is, without copying or changes.
			FastTable sqlTable = null;

			DatabaseListTrl databases = Databases;
			if( !databases.Processing )
			{
				sqlTable = databases.FastTable;
				if( sqlTable.Columns.Count > 0 )
				{
					// Works on a copy, so hiding and inserting columns leaves the shared list's
					// table untouched.
					sqlTable = sqlTable.Copy();
				}
			}

			if( sqlTable != null && sqlTable.Columns.Count > 0 )
			{
				System.Collections.Specialized.StringCollection keepList= new System.Collections.Specialized.StringCollection();
				keepList.AddRange( new string[]{
					ConstStrings.SqlTrlColumnName_Name,
					"Owner", "HasAccess", "ReadOnly", "InStandBy", "IsSystemDatabase", "AccessMode" });

				sqlTable.BeginLoadData();
				try
				{
					// Columns outside the keep list are hidden rather than removed. Kept ones
					// become read-only, which leaves the inserted check column as the only
					// editable one.
					foreach( FastColumn col in sqlTable.Columns )
					{
						if( !keepList.Contains(col.ColumnName) )
						{
							FastUtil.HideColumn(sqlTable, col.ColumnName);
						}
						else
						{
							col.ReadOnly = true;
						}
					}

					int curCol = 0;
					sqlTable.Columns.Insert( curCol, new FastData.FastColumn( ConstStrings.SqlTrlColumnName_Checked, typeof( bool ) )
							{
								Caption = Global.GetString( typeof( DatabaseShowListTrl ), "Use" ),
								ReadOnly = false,
								AllowDBNull = false
							} );

					int statusIndex = sqlTable.Columns.IndexOf(
						ConstStrings.SqlTrlColumnName_Status );
					// Inserting at the Status column's index puts the enum column just before
					// Status. For example, if Status is at 5, it moves to 6 and StatusEnum takes
					// 5.
					sqlTable.Columns.Insert( statusIndex, new FastData.FastColumn(
						ConstStrings.SqlTrlColumnName_StatusEnum, typeof( DatabaseStatus ) )
					{
						Caption = Global.GetString( typeof( DatabaseShowListTrl ), "Status" ),
						ReadOnly = true
					} );

					sqlTable.AcceptChanges();

					// Every row starts unchecked, and its status enum is derived from the Status
					// text together with the InStandBy flag.
					foreach( FastRow row in sqlTable.Rows)
					{
						row[ ConstStrings.SqlTrlColumnName_Checked ] = false;

						DatabaseStatus status = Utils.GetStatus( (string) row[ ConstStrings.SqlTrlColumnName_Status ],
							Doe.Utils.DoeUtils.ReadSqlBooleanField( row, "InStandBy" ) );
						row[ ConstStrings.SqlTrlColumnName_StatusEnum ] = status;
					}
				}
				finally
				{
					sqlTable.EndLoadData();
				}
			}

			return sqlTable;
		}

		override protected object		GenerateData
		{
			get
			{
				ThrowIfDisposing();
				// If two threads build the table at once, CompareExchange keeps only the first
				// table stored, and the other result is dropped.
				if( _fastTable == null )
				{
					Interlocked.CompareExchange(
						ref _fastTable, GenerateFastTable(), null );

				}
				return _fastTable;
			}
		}

		override protected object		EncapsulateData(object data)
		{
			string databaseListTrlPath = DatabaseListTrl.GetDatabaseListTrlLocation( Connection );
			// The cache follows child additions under the database list's location.
			return new FollowChildAddsConstCache( this, data, new string[]{ databaseListTrlPath } );
		}

        public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
        {
            // The checklist control is given CreateChildTrl, so rows can be turned into database
            // TRLs, and the control is then bound to trl.
            Doe.RestoreDatabase.ChooseDBControl control = Doe.RestoreDatabase.ChooseDBControl.CheckControl(trl, oldControl, CreateChildTrl);

            control.Trl = trl;
			return control;
		}

		/// <summary>
		/// The child location keeps the parent's path, with the database name as Schema and no
		/// object part. The parent must be a DatabaseShowListTrl, or the cast throws.
		/// </summary>
		private static ITrl	CreateChildTrl( ITrl parent, FastRow row )
		{
			string dbName = (string) row[ ConstStrings.SqlTrlColumnName_Name ];
			TrlParser childParser = new TrlParser( parent );
			childParser.DatabaseObject = null;
			childParser.Schema = dbName;
			IConnection conn = parent.Connection;

			ITrl trl = DatabaseListTrl.CreateTrl( row, conn, childParser.Trl,
				((DatabaseShowListTrl) parent).Databases.ShowAll );

			return trl;
		}

		#region ITrlImages Members
		int	ITrlImages.	ImageIndex
		{
			get
			{
				return 0x00CE;
			}
		}
		int	ITrlImages.	SelectedImageIndex
		{
			get
			{
				return 0x00CE;
			}
		}
		int	ITrlImages.	StateImageIndex
		{
			get
			{
				return (-1);
			}
		}
		#endregion

		private DatabaseListTrl Databases
		{
			get
			{
				ThrowIfDisposing();
				if( _databaseListTrl == null )
				{
					DatabaseListTrl databasesListTrl = DatabaseListTrl.GetDatabaseListTrl( Connection );
					// As with the table, only the first list TRL stored is kept if two threads
					// race here.
					Interlocked.CompareExchange( ref _databaseListTrl, databasesListTrl, null );
				}
				return _databaseListTrl;
			}
		}

		private void ThrowIfDisposing()
		{
			if( _nDisposingStartCount != 0 )
			{
				throw new ObjectDisposedException( GetType().FullName );
			}
		}
		protected override void Dispose( bool disposing )
		{
			// Only the first call cleans up. Later calls see a count above one and go straight to
			// the base, and from the first call on ThrowIfDisposing throws.
			if( Interlocked.Increment( ref _nDisposingStartCount ) <= 1 )
			{
				if( disposing )
				{
					if( _fastTable != null )
					{
						_fastTable.Dispose();
					}
					Interlocked.Exchange( ref _fastTable, null );

					if( _databaseListTrl != null )
					{
						_databaseListTrl.Dispose();
					}
					Interlocked.Exchange( ref _databaseListTrl, null );

				}
			}
			base.Dispose( disposing );
		}

		public static string GetTrlLocation( IConnection connection )
		{
			TrlParser  childParser = new TrlParser( DatabaseListTrl.GetDatabaseListTrlLocation( connection ) );
			// A fresh GUID in "N" form (32 hex digits) as Schema gives each call a distinct
			// location under the database list.
			childParser.Schema = Guid.NewGuid().ToString( "N" );
			childParser.DatabaseObject = "DATABASESSHOW";
			return childParser.Trl;
		}

		public static DatabaseShowListTrl GetTrl( IConnection conn )
		{
			// Builds a new instance on every call, each at its own location.
			DatabaseShowListTrl rv = new DatabaseShowListTrl( GetTrlLocation( conn ), conn );
			return rv;
		}
	}
}
