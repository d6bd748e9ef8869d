/*
 * Shows the partitions of a table. Technical columns are hidden, version-specific columns are
 * dropped on older servers, and each partition's raw boundary values are rewritten as a readable
 * range. The static Init registers one query text for SqlServer version 9.0 and a second for
 * version 10.0. Init must run before construction, because the constructor copies that static
 * query.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

using Quest.FastData;

using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	/// <summary>
	/// Summary description for TablePartitionsTrl.
	/// </summary>
	internal sealed class TablePartitionsTrl : ShowTrl
	{
		public TablePartitionsTrl( string trl, IConnection conn ) : base( trl, conn, CreateControl )
		{
			HelpFile	= "TS20.chm";
			HelpTopic	= @"Partitioning/Partition_Tables.htm";

			Name		= Strings.GetLocalizedName( "Partitions" );

			Sql			= tablePartitionsSql;
			// The database name comes from Parser.Schema, the table name from DatabaseObject and
			// the owner from Extra[1].
			Parameters	= new object[]
				{
					new SqlParameter( "@DatabaseName", Parser.Schema ),
					new SqlParameter( "@Name", Parser.DatabaseObject ),
					new SqlParameter( "@Owner", Parser.Extra[ 1 ]  )
				};
			QueryDone += new EventHandler( QueryDone_EventHandler );
		}

		#region EVENT HANDLERS

		private void QueryDone_EventHandler( object sender, EventArgs e )
		{
			FastTable ft = FastTable;

			if ( ft != null && ft.Columns.Count > 0 )
			{
				ft.BeginLoadData();

				FastUtil.RenameCaption( ft, "ID", Global.GetString( typeof( TablePartitionsTrl ), "Partition Number" ) );
				FastUtil.RenameCaption( ft, "Filegroup", Global.GetString( typeof( TablePartitionsTrl ), "Filegroup" ) );
				FastUtil.RenameCaption( ft, "Range", Global.GetString( typeof( TablePartitionsTrl ), "Range" ) );
				FastUtil.RenameCaption( ft, "FilestreamFilegroup", Global.GetString( typeof( TablePartitionsTrl ), "Filestream Filegroup" ) );
				FastUtil.RenameCaption( ft, "DataCompressionDesc", Global.GetString( typeof( TablePartitionsTrl ), "Compression" ) );

				FastUtil.HideColumn( ft, "DataSpaceID" );
				FastUtil.HideColumn( ft, "BoundaryValueOnRight" );
				FastUtil.HideColumn( ft, "FSDataSpaceID" );
				FastUtil.HideColumn( ft, "PartitionNumber" );

				FastUtil.RenameCaption( ft, "RowsInPartition", Global.GetString( typeof( TablePartitionsTrl ), "Rows" ) );

				// On servers of major version 9 or lower, the compression and filestream columns
				// are hidden.
				if ( Connection.Version.Major <= 9 )
				{
					FastUtil.HideColumn( ft, "DataCompressionDesc" );
					FastUtil.HideColumn( ft, "FilestreamFilegroup" );
				}

				if ( ft.Rows.Count > 0 )
				{
					string leq = Global.GetString( typeof( TablePartitionsTrl ), "<=" );
					string less = Global.GetString( typeof( TablePartitionsTrl ), "<" );
					// The boundary side is read from the first row only and is used for every row.
					bool boundaryValueOnRight =
						( bool )ft.Rows[ 0 ][ "BoundaryValueOnRight" ];

					int i = -1;

					foreach ( FastRow fr in ft.Rows )
					{
						++i;

						// "Range" holds the partition's boundary values separated by a comma. The
						// first and last rows use only pair[0], while middle rows use pair[0] as
						// the lower bound and pair[1] as the upper bound.
						string[] pair = ( ( string )fr[ "Range" ] ).Split( new char[] { ',' } );

						if ( i == 0 )
						{
							// The first partition is open below. With boundaries 10 and 20 and
							// boundaryValueOnRight true, the rows read "-∞ < value < 10", "10 <=
							// value < 20" and "20 <= value < ∞". When it is false they read "-∞ <
							// value <= 10", "10 < value <= 20" and "20 < value < ∞". With a single
							// row, only this branch runs.
							fr[ "Range" ] = Global.GetString( typeof( TablePartitionsTrl ), "{0} {1} value {2} {3}", "-" + '∞', less, boundaryValueOnRight ? less : leq, pair[ 0 ] );
						}
						else if ( i == ft.Rows.Count - 1 )
						{
							// The last partition is open above, so its upper side is always "<"
							// followed by infinity.
							fr[ "Range" ] = Global.GetString( typeof( TablePartitionsTrl ), "{0} {1} value {2} {3}", pair[ 0 ], boundaryValueOnRight ? leq : less, less, '∞' );
						}
						else
						{
							fr[ "Range" ] = Global.GetString( typeof( TablePartitionsTrl ), "{0} {1} value {2} {3}", pair[ 0 ], boundaryValueOnRight ? leq : less, boundaryValueOnRight ? less : leq, pair[ 1 ] );
						}
					}
				}
				ft.EndLoadData();
			}
		}

		#endregion

		#region STATIC HELPERS

		public static Control CreateControl( ShowTrl trl, Control oldControl )
		{
            // Builds a partition view control or reuses oldControl, and then binds it to this trl.
            PartitionViewControl control = PartitionViewControl.CheckControl(trl, oldControl, null);
			control.Trl = trl;

			return ( control );
		}

		public static void Init()
		{
			tablePartitionsSql = new Sql
				(
				typeof( TablePartitionsTrl ),
				"TablePartitions",
				"List Table Partitions",
				Query.Tables.TablePartitions2005,
				"SqlServer", "9.0"
				);
			// Adds a second query text for SqlServer version 10.0 to the same Sql object.
			tablePartitionsSql.Add( Query.Tables.TablePartitions2008, "SqlServer", "10.0" );
		}

		/// <summary>
		/// Shared by every instance and set only by Init.
		/// </summary>
		static Sql tablePartitionsSql;

		#endregion
	}
}
