using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.Databases
{
   /// <summary>
   /// Test whether file exists.
   /// </summary>
   /// <remarks>
   /// There is no Path property because the path is not informational.
   /// </remarks>
   public sealed class CheckFileTrl : SqlTrl
      {
      /// <summary>
      /// This Sql instance is static and shared by every CheckFileTrl, so Init adds to it once for
      /// all instances.
      /// </summary>
      private static Sql sqlStatement = new Sql(typeof(CheckFileTrl), "CheckFileExists", "Check if file exists.");

      /// <summary>
      /// Trl for file test.
      /// </summary>
      /// <param name="uri">TRI to the file.  Note that the file content is not informational.</param>
      /// <param name="path">The directory part of the file name.</param>
      /// <param name="fileName">The name of the file to test.</param>
      /// <param name="conn">The Toad connection.</param>
      public CheckFileTrl(string uri, string path, string fileName, IConnection conn) : base(uri, conn)
         {
         Sql = sqlStatement;
         // The names @Path and @Name must match the parameters used in the registered CheckFile
         // query text; renaming either here alone breaks the binding.
         Parameters = new object[]{new System.Data.SqlClient.SqlParameter("@Path", path), 
                               new System.Data.SqlClient.SqlParameter("@Name", fileName)}; 
         }

      /// <summary>
      /// Only the 8.0 query is registered, so the statement has no text of its own for any other
      /// server version.
      /// </summary>
      public static void Init()
         {
         //2000 version
         sqlStatement.Add(Quest.Toad.SqlServer.Query.Databases.CheckFile, "SqlServer", "8.0");
         }

      protected override object EncapsulateData(object data)
         {
         return new DBObjectLiveCache(this, data);
         }
      }
   }
