/*
 * Shows a database's files in a grid and creates a child object for a chosen row. The constructor
 * binds the database name from the locator's schema part and subscribes to QueryDone. That handler
 * reshapes the loaded table: it hides raw columns, inserts display columns beside them, and fills
 * them per row with formatted size, growth and path text. CreateControl and CreateChildTrl are
 * handed to the base as callbacks; the second turns a row's raw values into a DBFileChildTrl. Init
 * registers query texts for versions 8.0, 9.0 and 10.0 and must run before construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Windows.Forms;

using Quest.FastData;
using Quest.Toad;
using Quest.Toad.Cache;
using Quest.Toad.Controls;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Databases {
    public sealed class DBFilesTrl : ShowListTrl {
        static Sql databaseFilesSql;

        /// <summary>
        /// Localised once per instance and used for empty filegroups and for the size, used-space
        /// and autogrowth columns of log files.
        /// </summary>
        private string localizedNA = Global.GetString(typeof(DBFilesTrl), "N/A");

        public DBFilesTrl(string trl, IConnection conn) :
                base(trl, conn, new ShowTrlCallback(CreateControl), new CreateTrlCallback(CreateChildTrl)) {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "Databases\\Databases.htm";
            this.Name = Strings.GetLocalizedName("Files");

            this.Sql = databaseFilesSql;
            this.Parameters = new object[]{
                new SqlParameter("@DatabaseName", this.Parser.Schema)
            };

            this.QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e) {
            FastTable fastTable = FastTable;

            // Nothing is reshaped when no table was loaded or it has no columns.
            if (fastTable == null || fastTable.Columns.Count <= 0)
                return;

            // All column changes happen between BeginLoadData and EndLoadData; the rows are filled
            // only after EndLoadData.
            fastTable.BeginLoadData();
            
            FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof(DBFilesTrl), "Logical Name"));
            FastUtil.HideColumn(fastTable, "FileType");

            int newColumnIndex = fastTable.Columns.IndexOf("FileType");
            // The pre-increment puts the new column right after its hidden source column, e.g.
            // FileType at index 2 puts FileTypeStr at index 3.
            fastTable.Columns.Insert(++newColumnIndex, new FastColumn("FileTypeStr", typeof(string)));
            FastUtil.RenameCaption(fastTable, "FileTypeStr", Global.GetString(typeof(DBFilesTrl), "File Type"));
            FastUtil.RenameCaption(fastTable, "Filegroup", Global.GetString(typeof(DBFilesTrl), "Filegroup"));
            FastUtil.HideColumn(fastTable, "FilegroupID");

            FastUtil.HideColumn(fastTable, "Size");
            newColumnIndex = fastTable.Columns.IndexOf("Size");
            fastTable.Columns.Insert(++newColumnIndex, new FastColumn("SizeInMB", typeof(string)));
            FastUtil.RenameCaption(fastTable, "SizeInMB", Global.GetString(typeof(DBFilesTrl), "Size"));

            FastUtil.HideColumn(fastTable, "UsedSpace");
            newColumnIndex = fastTable.Columns.IndexOf("UsedSpace");
            fastTable.Columns.Insert(++newColumnIndex, new FastColumn("UsedSpaceInMB", typeof(string)));
            FastUtil.RenameCaption(fastTable, "UsedSpaceInMB", Global.GetString(typeof(DBFilesTrl), "Used Space"));

            // newColumnIndex still points at UsedSpaceInMB, so Autogrowth is inserted just after
            // it.
            fastTable.Columns.Insert(++newColumnIndex, new FastColumn("Autogrowth", typeof(string)));
            FastUtil.RenameCaption(fastTable, "Autogrowth", Global.GetString(typeof(DBFilesTrl), "Autogrowth"));

            FastUtil.HideColumn(fastTable, "MaxSize");
            FastUtil.HideColumn(fastTable, "IsPercentGrowth");
            FastUtil.HideColumn(fastTable, "Growth");
            FastUtil.HideColumn(fastTable, "GrowthType");
            FastUtil.HideColumn(fastTable, "IsPrimaryFile");
            FastUtil.HideColumn(fastTable, "FileName");
            newColumnIndex = fastTable.Columns.IndexOf("FileName");
            fastTable.Columns.Insert(++newColumnIndex, new FastColumn("PathOnly", typeof(string)));
            FastUtil.RenameCaption(fastTable, "PathOnly", Global.GetString(typeof(DBFilesTrl), "Path"));
            // The index was moved onto PathOnly, so FileNameOnly follows PathOnly.
            fastTable.Columns.Insert(++newColumnIndex, new FastColumn("FileNameOnly", typeof(string)));
            FastUtil.RenameCaption(fastTable, "FileNameOnly", Global.GetString(typeof(DBFilesTrl), "File Name"));

            fastTable.EndLoadData();

            int fileType;
            double growth;
            string growthSignature;
            double maxSize;

            foreach (FastRow row in fastTable) {
                // An unreadable FileType defaults to 0 here, whereas CreateChildTrl defaults it to
                // -1.
                fileType = DoeUtils.ReadIntField(row, "FileType", 0);
                row["FileTypeStr"] = Utils.GetFileTypeDescription(fileType);
                // A null or empty filegroup is shown as the localised N/A.
                row["Filegroup"] = string.IsNullOrEmpty((string) row["Filegroup"]) ? localizedNA : (string) row["Filegroup"];

                // Log files show N/A for size, used space and autogrowth; all other types get
                // formatted figures.
                if (fileType != (int) FileUtil.Type.Log) {

                    // The raw value is divided by 1024 to give MB and formatted with F, e.g. 2048
                    // shows as 2.00 MB under a two-decimal culture.
                    row["SizeInMB"] = Global.GetString(typeof(DBFilesTrl), "{0:F} MB", ((SqlDouble) row["Size"]).Value / 1024.0);
                    row["UsedSpaceInMB"] = Global.GetString(typeof(DBFilesTrl), "{0:F} MB", ((SqlDouble) row["UsedSpace"]).Value / 1024.0);

                    // Growth is shown as its raw number, labelled KB or percent depending on
                    // IsPercentGrowth.
                    growth = ((SqlDouble) row["Growth"]).Value;
                    growthSignature = Global.GetString(typeof(DBFilesTrl), "KB");
                    if (DoeUtils.ReadSqlBooleanField(row, "IsPercentGrowth")) {
                        growthSignature = Global.GetString(typeof(DBFilesTrl), "percent");
                    }

                    maxSize = ((SqlDouble) row["MaxSize"]).Value / 1024.0;

                    // A MaxSize of 0 means fixed size, a negative value means unrestricted, and
                    // otherwise the limit is shown in MB, e.g. 10240 shows as restricted growth to
                    // 10 MB.
                    if (maxSize == 0) {
                        row["Autogrowth"] = Global.GetString(typeof(DBFilesTrl), "File is fixed size and will not grow");
                    }
                    else if (maxSize < 0) {
                        row["Autogrowth"] = Global.GetString(typeof(DBFilesTrl), "By {0} {1}, unrestricted growth", growth, growthSignature);
                    }
                    else {
                        row["Autogrowth"] = Global.GetString(typeof(DBFilesTrl), "By {0} {1}, restricted growth to {2} MB", growth, growthSignature, maxSize);
                    }
                }
                else {
                    row["SizeInMB"] = localizedNA;
                    row["UsedSpaceInMB"] = localizedNA;
                    row["Autogrowth"] = localizedNA;
                }

                // The directory and the bare file name are split out of the full FileName for the
                // two display columns.
                row["PathOnly"] = Path.GetDirectoryName((string) row["FileName"]);
                row["FileNameOnly"] = Path.GetFileName((string) row["FileName"]);
            }
        }

        /// <summary>
        /// Create a grid view control
        /// </summary>
        /// <param name="trl">Trl</param>
        /// <param name="oldControl">Old Control</param>
        /// <returns>Grid view control</returns>
        public static Control CreateControl(ShowTrl trl, Control oldControl) {
            // Whatever control CheckControl returns is bound to this trl before it is handed back.
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);
            control.Trl = trl;
            return control;
        }

        /// <summary>
        /// Create a child Trl
        /// </summary>
        /// <param name="parent">Parent Trl</param>
        /// <param name="row">Row to make the child from</param>
        /// <returns>Database file Trl</returns>
        public static ITrl CreateChildTrl(ITrl parent, FastRow row) {
            // The child locator is derived from the parent's, with type DATABASE-FILE and the
            // row's logical name as the object part.
            TrlParser extTrl = new TrlParser(parent);
            extTrl.Type = "DATABASE-FILE";
            extTrl.DatabaseObject = (string) row["Name"];

            DBFileChildTrl trl = new DBFileChildTrl(extTrl.Trl, parent.Connection);

            trl.DBFileName = extTrl.DatabaseObject;
            // FileType and GrowthType default to -1 when they cannot be read.
            trl.FileType = DoeUtils.ReadIntField(row, "FileType", -1);
            trl.FileTypeDescr = Utils.GetFileTypeDescription(trl.FileType);
            trl.Filegroup = (string) row["Filegroup"];
            // Sizes and growth are stored raw, without the MB conversion used for display.
            trl.Size = ((SqlDouble) row["Size"]).Value;
            trl.UsedSpace = ((SqlDouble) row["UsedSpace"]).Value;
            trl.MaxSize = ((SqlDouble) row["MaxSize"]).Value;
            trl.IsPercentGrowth = DoeUtils.ReadSqlBooleanField(row, "IsPercentGrowth");
            trl.Growth = ((SqlDouble) row["Growth"]).Value;
            trl.GrowthType = DoeUtils.ReadIntField(row, "GrowthType", -1);
            trl.IsPrimaryFile = DoeUtils.ReadSqlBooleanField(row, "IsPrimaryFile");
            trl.PhysicalName = (string) row["FileName"];
            trl.Path = Path.GetDirectoryName(trl.PhysicalName);
            trl.FileName = Path.GetFileName(trl.PhysicalName);

            return trl;
        }

        public static void Init() {
            // The newest version's text is passed to the constructor, and the older versions are
            // added after it.
            databaseFilesSql = new Sql(typeof(DatabaseFilesTrl), "DatabaseFiles", "List Database Files",
                    Query.Databases.DatabaseFiles2008, "SqlServer", "10.0");
            databaseFilesSql.Add(Query.Databases.DatabaseFiles2005, "SqlServer", "9.0");
            databaseFilesSql.Add(Query.Databases.DatabaseFiles2K, "SqlServer", "8.0");
        }
    }
}
