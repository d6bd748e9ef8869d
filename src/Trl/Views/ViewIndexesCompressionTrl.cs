/*
 * Reads index compression details for a view. Init registers the query for server version 10.0,
 * the locator adds an OBJECTCOMPRESSIONTYPE segment to the view's locator, and the constructor
 * binds database, name and owner parameters from the parsed locator. PartitionCompression then
 * turns each result row into a PartitionCompressionRecord.
 */
using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Storage;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Views
{
   sealed class ViewIndexesCompressionTrl : SqlTrl
   {
      private static Sql viewIndexesCompressionSql;

      public ViewIndexesCompressionTrl(string trl, IConnection conn) : base(trl,conn)
      {
         base.Sql = viewIndexesCompressionSql;
         // The parameters come from the parser: Schema fills @DatabaseName, DatabaseObject fills
         // @Name, and the second Extra entry fills @Owner.
         Parameters = new object[]
         {
             new System.Data.SqlClient.SqlParameter("@DatabaseName",base.Parser.Schema)
            ,new System.Data.SqlClient.SqlParameter("@Name",base.Parser.DatabaseObject)
            ,new System.Data.SqlClient.SqlParameter("@Owner",base.Parser.Extra[1])
         };
      }

      public static void Init()
      {
         viewIndexesCompressionSql = new Sql(
               typeof(ViewIndexesCompressionTrl)
             , "ViewIndexesCompression"
             , "View indexes compression"
             , Quest.Toad.SqlServer.Query.Views.ViewIndexesCompression2008
             , "SqlServer"
             , "10.0"
             );
      }

		public static string GetViewIndexesCompressionTrlLocator(IConnection connection, string database, string owner, string view)
      {
			return ViewTrl.GetViewTrlLocation(connection, database, owner, view) + @"/OBJECTCOMPRESSIONTYPE";
      }

		public static ViewIndexesCompressionTrl GetViewIndexesCompressionTrl(IConnection connection, string database, string owner, string view)
      {
			string l_sLocator = GetViewIndexesCompressionTrlLocator(connection, database, owner, view);

			ViewIndexesCompressionTrl l_ticTableIndexesAllocation = new ViewIndexesCompressionTrl(l_sLocator, connection);
			
         return l_ticTableIndexesAllocation;
      }

      public List<PartitionCompressionRecord> PartitionCompression
      {
         get
         {
            // Each read builds a new list from the current rows; nothing is cached.
            List<PartitionCompressionRecord> l_lst = new List<PartitionCompressionRecord>();
            PartitionCompressionRecord l_pcr;

            int l_nCompression_Type;
            int l_nBoundaryValueOnRight;
            foreach (FastData.FastRow l_frowRow in FastTable.Rows)
            {
               l_pcr = new PartitionCompressionRecord();
               l_pcr.IndexName = (string)l_frowRow["index_name"];
               l_pcr.PartitionNumber = DoeUtils.ReadIntField(l_frowRow, "partition_number", 1);

               l_nCompression_Type = DoeUtils.ReadIntField(l_frowRow, "compression_type", 0);
               // Code 1 maps to Row and code 2 to Page; any other code, including 0, gives None.
               if( l_nCompression_Type ==  1 )
               {
                  l_pcr.CompressionType = Doe.Common.Enums.EnumCompression.Row;
               }
               else if(l_nCompression_Type == 2)
               {
                  l_pcr.CompressionType = Doe.Common.Enums.EnumCompression.Page;
               }
               else
               {
                  l_pcr.CompressionType = Doe.Common.Enums.EnumCompression.None;
               }

               l_pcr.Filegroup = (string)l_frowRow["filegroup"];
               l_pcr.FilegroupFilestream = (string)l_frowRow["filestream_filegroup"];
               l_pcr.RightBoundary = (string)l_frowRow["right_boundary_value"];
               l_pcr.Rows = DoeUtils.ReadLongIntField(l_frowRow["rows"], 0);
               l_nBoundaryValueOnRight = DoeUtils.ReadIntField(l_frowRow, "boundary_value_on_right", 0);
               // A flag of 1 marks a right boundary and a negative flag marks an unpartitioned
               // index, so -1 gives IsPartitioned false and IsRightBoundary false, while 0 gives
               // IsPartitioned true and IsRightBoundary false.
               l_pcr.IsRightBoundary = (l_nBoundaryValueOnRight == 1) ? true : false;
               l_pcr.IsPartitioned = l_nBoundaryValueOnRight < 0 ? false : true;

               l_lst.Add(l_pcr);
            }
            return l_lst;
         }
      }
   }
}
