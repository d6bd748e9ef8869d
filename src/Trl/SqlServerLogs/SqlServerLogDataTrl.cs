/*
 * Shows the contents of one SQL Server error log archive as rows of LogDate, ProcessInfo and Text.
 * Init registers two query texts, under versions 8.0 and 9.0, in a static Sql that every instance
 * shares. The constructor takes the archive number from the locator's Schema segment and passes it
 * as the archNoParam1 parameter. Each CreateAdapter call replaces the {{Filter}} placeholder in
 * every version, either with a WHERE clause built from the current StringFilterInfo or with
 * nothing, before the connection builds the adapter. The static factories rebuild the locator from
 * the connection, using type SQLSERVERLOGCONTENTS and the archive number.
 */
using System.Data;
using System.Data.SqlClient;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Norlera.SqlServerLogs;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.SqlServerLogs {
    /// <summary>
    /// Trl for SqlServer ErrorLog contents.
    /// Location Type is SQLSERVERLOGCONTENTS
    /// </summary>
    public sealed class SqlServerLogDataTrl : ShowTrl, ITrlFilter {
        /// <summary>
        /// Every instance shares this object through its Sql property. CreateAdapter always
        /// rebuilds each version's Sql from OriginalSql, so a filter from an earlier call never
        /// stays in the text.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(SqlServerLogDataTrl), "SQLSERVERERRORLOG", "SQL Server error Log");

        /// <summary>
        /// Archive 0 is read by calling sp_readerrorlog with no argument; higher archives are read
        /// by number. Continuation rows are merged into the normal row before them. For a normal
        /// row at id 5 followed by continuation rows 6 and 7, the first pass appends row 6 and
        /// deletes it, and the second pass appends row 7 and deletes it. Rows that start with a
        /// timestamp are then split: the first 23 characters become LogDate, characters 24 to 33
        /// (trimmed) become ProcessInfo, and Text starts at character 34. Other rows keep their
        /// whole text, with null date and process info. Results come newest first.
        /// </summary>
        private static string queryText2000 =
@"USE master;
SET NOCOUNT ON;
declare @log_no int
declare @colonSymbol NVARCHAR(1)

set @log_no = CONVERT(int, :archNoParam1)
set @colonSymbol = NCHAR(58)

create table #err_log_tmp(ArchiveNo int, CreateDate nvarchar(24), Size int)
insert #err_log_tmp exec master.dbo.sp_enumerrorlogs
create table #err_log_text_tmp_final(Text nvarchar(3911), ArchiveNo int null, LogDate datetime null, ProcessInfo nvarchar(100) null)
 declare @text_offset int
 declare @process_info_length int
 set @text_offset = 34
 set @process_info_length = 10
create table #err_log_text_tmp(id int IDENTITY(0, 1), Text nvarchar(4000), ContinuationRow bit, ArchiveNo int null)
 declare @ArchiveNo int
 declare crs insensitive
 cursor for ( SELECT er.ArchiveNo AS [ArchiveNo]
 FROM #err_log_tmp er
 WHERE (er.ArchiveNo = @log_no ) )
 for read only open crs fetch crs into @ArchiveNo
 while @@fetch_status >= 0 begin if( @ArchiveNo > 0 )
 insert #err_log_text_tmp (Text, ContinuationRow) exec master.dbo.sp_readerrorlog @ArchiveNo else
 insert #err_log_text_tmp (Text, ContinuationRow) exec master.dbo.sp_readerrorlog
 update #err_log_text_tmp
 set ArchiveNo = @ArchiveNo
 where ArchiveNo is null fetch crs into @ArchiveNo 
 end
 close crs
 deallocate crs
 declare @off
 int select @off = 1 
while exists ( select ContinuationRow from #err_log_text_tmp where ContinuationRow = 1 )
begin
 update #err_log_text_tmp 
 set Text = Text + isnull((select t2.Text from #err_log_text_tmp t2
 where t2.id = #err_log_text_tmp.id + @off and t2.ContinuationRow = 1), '')
 where ContinuationRow = 0 
delete from #err_log_text_tmp
where ContinuationRow = 1 and @off >= id - ( select max(t2.id) 
from #err_log_text_tmp t2 
where t2.ContinuationRow = 0 and t2.id < #err_log_text_tmp.id) 
set @off = @off + 1
end
declare @likeStr NVARCHAR(255)
set @likeStr = '[1-2][0-9][0-9][0-9]-[0-9][0-9]-[0-9][0-9] [0-9][0-9]' + @colonSymbol + '[0-9][0-9]' + @colonSymbol + '[0-9][0-9]%'
insert #err_log_text_tmp_final
select Text = CASE WHEN Text like @likeStr
 then /*structured row: remove date/spid part */
 SUBSTRING(Text, @text_offset, 4000) else /*non structured row*/
 Text end, ArchiveNo, LogDate = CASE WHEN Text like @likeStr 
then /*structured row: get date part */ CONVERT(datetime, LEFT(Text, 23), 121) 
else /*non structured row*/ null 
end, ProcessInfo = CASE WHEN Text like @likeStr
then /*structured row: get spid part */ rtrim(SUBSTRING(Text, 24, @process_info_length)) else /*non structured row*/ null end 
from #err_log_text_tmp 
drop table #err_log_text_tmp 
SELECT *
FROM (
SELECT CAST ( ert.LogDate AS datetime ) AS [LogDate],
 ert.ProcessInfo AS [ProcessInfo],
 ert.Text AS [Text]
 FROM #err_log_tmp er 
INNER JOIN #err_log_text_tmp_final ert
 ON ert.ArchiveNo=er.ArchiveNo
 WHERE (er.ArchiveNo = @log_no) ) t
{{Filter}}
 ORDER BY [LogDate] DESC 
drop table #err_log_text_tmp_final
drop table #err_log_tmp";

        /// <summary>
        /// Reads the archive directly through xp_readerrorlog into a table with LogDate,
        /// ProcessInfo and Text columns. Unlike the 8.0 text, this query has no ORDER BY.
        /// </summary>
        private static string queryText2005 =
@"USE master;
declare @log_no int
set @log_no = CONVERT(int, :archNoParam1)
create table #tmpTable_SqlServerErrorLog ( LogDate datetime,
						   ProcessInfo nvarchar(100),
					       Text nvarchar(4000))
insert into #tmpTable_SqlServerErrorLog EXEC master.dbo.xp_readerrorlog @log_no
SELECT *
FROM ( SELECT LogDate as [LogDate],
       ProcessInfo as [ProcessInfo],
       Text as [Text]
FROM #tmpTable_SqlServerErrorLog ) t
{{Filter}}
drop table #tmpTable_SqlServerErrorLog";

        /// <summary>
        /// Must run once before any instance builds an adapter, because instances use this static
        /// Sql and it holds no query text until these Add calls.
        /// </summary>
        public static void Init()
        {
            sqlStatement.Add(queryText2000, "SqlServer", "8.0");
            sqlStatement.Add(queryText2005, "SqlServer", "9.0");
        }

        /// <summary>
        /// Takes the filter from the FilterInfo property, which reads the global filter context for
        /// this instance. Only a StringFilterInfo that is not marked Unfiltered produces a WHERE
        /// clause. Every other case clears the placeholder, because otherwise the literal
        /// {{Filter}} would be sent to the server.
        /// </summary>
        protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            bool unFiltered = true;

            StringFilterInfo stringFilterInfo = FilterInfo as StringFilterInfo;
            if ((stringFilterInfo != null) && (FilterInfo != null) && !FilterInfo.Unfiltered)
            {
                // The same GetSql condition is applied to LogDate cast to nvarchar and to Text,
                // joined by OR, so a row matches when either its date text or its message matches.
                string filterSql = "WHERE CAST ( [LogDate] AS nvarchar ) " + stringFilterInfo.GetSql() + " OR [Text] " + stringFilterInfo.GetSql();

                foreach (Sql.SqlVersion version in this.Sql.Versions)
                {
                    version.Sql = version.OriginalSql.Replace("{{Filter}}", filterSql);
                }

                unFiltered = false;
            }

            if (unFiltered)
            {
                foreach (Sql.SqlVersion version in this.Sql.Versions)
                {
                    version.Sql = version.OriginalSql.Replace("{{Filter}}", "");
                }
            }

            // The Parameters array built in the constructor carries the archive number into the
            // chosen query.
            return ((Quest.Toad.Db.Connection)Connection).Adapter(connection, this.Sql, (object[])this.Parameters);
        }

        /// <summary>
        /// Looks up the filter from the global context and asks for full rows rather than a count.
        /// </summary>
        internal ToadDataAdapter CreateAdapter(IDbConnection connection)
        {
            return CreateAdapter(connection, Global.Settings.FilterContext[this], false);
        }

        /// <summary>
        /// The locator's Schema segment holds the archive number, and a value ConvertToInt cannot
        /// read becomes -1. The number is passed as text, and both queries convert it with
        /// CONVERT(int, ...).
        /// </summary>
        public SqlServerLogDataTrl(string location, IConnection connection) : base(location, connection, SqlServerLogData.CreateControl)
        {
            HelpFile = "Toad.chm";
            HelpTopic = @"Database_Browser\Object_Explorer.htm";

            ConnectionType = ConnectionType.SqlServer;

            Description = Name = Strings.GetLocalizedName( "Contents" );

            this.ReadRows = Global.Settings.InitialQueryFetch;
            this.OnlyMemory = true;

            this.Sql      = sqlStatement;
            int logNo     = DoeUtils.ConvertToInt(Parser.Schema, -1);
            var parameter = new SqlParameter("@archNoParam1", logNo.ToString());
            this.Parameters = new object[] { parameter };

        }

        public override bool InSchema { get { return false; } }

        protected override object EncapsulateData(object data) {
            return new UncachedCache(this, data);
        }

        #region ITrlFilter Members

        /// <summary>
        /// Matches the cast in CreateAdapter: only a StringFilterInfo can filter these rows.
        /// </summary>
        public System.Type FilterInfoType {
            get { return typeof(StringFilterInfo); }
        }

        /// <summary>
        /// Filtering here narrows log rows, not child Trls, so these ITrlFilter members return
        /// empty collections and a count of zero.
        /// </summary>
        public TrlCollection GetFilteredTrls(FilterInfo info) {
            return new TrlCollection();
        }

        public TrlCollection GetFilteredTrls(FilterInfo info, int offset, int maxCount) {
            return new TrlCollection();
        }

        public int GetFilteredTrlCount(FilterInfo info) {
            return 0;
        }

        #endregion ITrlFilter Members

        #region static

        public static ITrl CreateTrl(string trl, IConnection conn) {
            return GetSqlServerLogDataTrl(trl, conn);
        }

        /// <summary>
        /// Read from the global filter context, keyed by this instance, on every access, so
        /// CreateAdapter always sees the current filter.
        /// </summary>
        public FilterInfo FilterInfo {
            get {
                return Global.Settings.FilterContext[this];
            }
        }

        /// <summary>
        /// Create from a Trl string
        /// </summary>
        /// <param name="trl">Trl string in format: Server/host:port/#/SQLSERVIERERRORLOGS/###</param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static SqlServerLogDataTrl GetSqlServerLogDataTrl(string trl, IConnection connection) {

            // Only the archive number is taken from the given string. A negative or unreadable
            // number returns null, and the returned Trl's locator is rebuilt from the connection
            // rather than copied from trl.
            if( connection == null ) {
                return null;
            }
            
            TrlParser trlParser = new TrlParser(trl);
            int logNo = DoeUtils.ConvertToInt(trlParser.Schema, -1);
            if(logNo >= 0 ) {
                return GetSqlServerLogDataTrl( connection, logNo );
            }

            return null;
        }

        public static SqlServerLogDataTrl GetSqlServerLogDataTrl(IConnection connection, int logNo) {

            if (connection == null) {
                return null;
            }
            
            string trlLocation = GetSqlServerLogDataTrlLocation(connection, logNo);
            SqlServerLogDataTrl trl = new SqlServerLogDataTrl(trlLocation, connection);
            return trl;
        }

        /// <summary>
        /// A null connection yields an empty string instead of a locator. Otherwise the
        /// connection's parser gets type SQLSERVERLOGCONTENTS and the archive number as Schema,
        /// which is the value the constructor reads back.
        /// </summary>
        public static string GetSqlServerLogDataTrlLocation(IConnection connection, int logNo) {

            if (connection == null) {
                return string.Empty;
            }

            TrlParser p = TrlHelper.GetParser(connection);
            p.Type = "SQLSERVERLOGCONTENTS";
            p.Schema = logNo.ToString();
            return p.Trl;
        }
        #endregion //static

    }
}
