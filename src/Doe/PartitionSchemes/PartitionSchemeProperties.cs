/*
 * Holds the editable properties of a partition scheme and produces the CREATE or ALTER script for
 * it. For any action other than Create, the constructor loads the stored function name, filegroups
 * and filestream flag, and keeps a separate copy in OriginalProperties as the baseline for
 * comparison. Assigning PartitionFunctionName rebuilds FilegroupsList from the function's range
 * values and raises FunctionChanged. GetScript writes a full CREATE for Create and CreateLike;
 * otherwise it compares against the baseline and writes either DROP plus CREATE or ALTER ... NEXT
 * USED.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.PartitionFunctions;
using Quest.Toad.SqlServer.Trl.PartitionFunctions;
using Quest.Toad.SqlServer.Trl.PartitionSchemes;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
namespace Quest.Toad.SqlServer.Doe.PartitionSchemes
{
    public sealed class PartitionSchemeProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Both handlers are public delegate fields, invoked with null EventArgs by the RiseEvent_
        /// methods.
        /// </summary>
        public EventHandler FunctionChanged;
        public EventHandler DatabaseChanged;
        private ITrl _trl;
        private PartitionSchemeProperties _originalProperties;
        private ITrl _partitionFunctionTrl;
        private PartitionFunctionProperties _functionProps;
        private bool _isFilestream;
        private bool _partitionFunctionReadonly;
        private bool _isFilestreamReadonly;
        private EnumActionType _actionType = EnumActionType.Create;
        private string _database = String.Empty;
      private string _partSchemeName = String.Empty;
        private List<FilegroupRecord> _filegroupsList = new List<FilegroupRecord>();
        private string _functionName = string.Empty;

        public PartitionSchemeProperties(ITrl trl, EnumActionType actionType)
        {
            this._trl = trl;
            this._actionType = actionType;
            // The database name is taken from the Schema part of the item's parser.
            this._database = this._trl.Parser.Schema;
            if (actionType == EnumActionType.Create)
            {
               this._partSchemeName = string.Empty;
            }
            else
            {
                // The baseline is constructed in Create mode so that its constructor loads
                // nothing; its name, database, function name and filegroups are copied in by hand
                // below.
                OriginalProperties = new PartitionSchemeProperties(this._trl, EnumActionType.Create);
                this._partSchemeName = Trl.Parser.DatabaseObject;
                OriginalProperties._partSchemeName = this._partSchemeName;
                OriginalProperties._database = this._database;
                string locator = PartitionSchemeTrl.GetTrlLocator(Trl.Connection, DatabaseName, PartSchemeName);
                // The stored function name is read from the scheme's "/PROPERTIES" child item.
                PartitionSchemePropsTrl partitionSchemePropsTrl = new PartitionSchemePropsTrl(locator + "/PROPERTIES", Trl.Connection);
                this._functionName = partitionSchemePropsTrl.FunctionName;
                this._originalProperties._functionName = partitionSchemePropsTrl.FunctionName;
                // The function name is already set, so the name setter is skipped when the found
                // function has the same name; the next line therefore reloads the filegroups
                // explicitly.
                this.PartitionFunctionTrl = Quest.Toad.SqlServer.Trl.PartitionFunctions.PartitionFunctionTrl.GetTrl(this.Trl.Connection, DatabaseName, partitionSchemePropsTrl.FunctionName);
                // Passing true copies the stored scheme's filegroups into the rows even if the
                // function names differ.
                this.ReloadFilegroupsList(true);
                OriginalProperties.FilegroupsList.Clear();
                foreach (FilegroupRecord record in FilegroupsList)
                {
                  // Each row is copied into a new record owned by the baseline, so later edits to
                  // this list do not change what GetAlterScript compares against.
                  FilegroupRecord orgRecord = new FilegroupRecord(OriginalProperties, record.IsFilestream)
                                                {
                                                      Range = record.Range,
                                                      Filegroup = record.Filegroup,
                                                      IsNextUsed = record.IsNextUsed,
                                                      IsEmpty = record.IsEmpty
                                                  };
                  OriginalProperties.FilegroupsList.Add(orgRecord);
                }
                // The filestream flag is looked up only on major version 10 or later and only when
                // the first row has a filegroup; that first filegroup's flag is then applied to
                // every row.
                if (this.Trl.Connection.Version.Major >= 10 && FilegroupsList.Count > 0 && !String.IsNullOrEmpty(FilegroupsList[0].Filegroup))
                {
                    Quest.Toad.SqlServer.Trl.Databases.DatabaseFilegroupsTrl filegtrl = Quest.Toad.SqlServer.Trl.Databases.DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(this.Trl.Connection, DatabaseName);
                    var filegroup = FilegroupsList[0].Filegroup;
                    foreach (Quest.Toad.SqlServer.Doe.Databases.FilegroupProperties filegProperty in filegtrl.Filegroups)
                    {
                        if (filegProperty.Name == filegroup)
                        {
                            this._isFilestream = filegProperty.Filestream;
                            break;
                        }
                    }
                    foreach (FilegroupRecord record in this.FilegroupsList)
                    {
                        // restore this field as databasefilegroup trl will not return correct data in filegroup creation
                        record.IsFilestream = this._isFilestream;
                    }
                }
            }
        }

        [Browsable(false)]
        public ITrl Trl
        {
            get { return this._trl; }
        }
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return this._actionType; }
        }
        [Browsable(false)]
        public PartitionSchemeProperties OriginalProperties
        {
            get { return this._originalProperties; }
            set { this._originalProperties = value; }
        }
        [Browsable(false)]
        public bool IsFilestream
        {
            get { return this._isFilestream; }
            set { this._isFilestream = value; }
        }

        [Browsable(false)]
        public string DatabaseName
        {
            get { return this._database; }
            set
            {
                // DatabaseChanged fires only when the value actually changes; assigning the same
                // name raises nothing.
                if (value != this._database)
                {
                    this._database = value;
                    RiseEvent_DatabaseChanged();
                }
            }
        }

        [Browsable(false)]
        public string PartSchemeName
        {
            get { return this._partSchemeName; }
            set
            {
                // Unlike DatabaseName, renaming the scheme raises no event.
                if (value != this._partSchemeName)
                {
                    this._partSchemeName = value; ;
                }
            }
        }

        [Browsable(false)]
        public List<FilegroupRecord> FilegroupsList
        {
            get { return this._filegroupsList; }
        }

        [Browsable(false)]
        public bool PartFunctionReadonly
        {
            get { return this._partitionFunctionReadonly; }
            set { this._partitionFunctionReadonly = value; }
        }
        [Browsable(false)]
        public bool IsFilestreamReadonly
        {
            get { return this._isFilestreamReadonly; }
            set { this._isFilestreamReadonly = value; }
        }

        public PartitionFunctionProperties FunctionProperties
        {
            get
            {
                // The cached function properties are rebuilt when they are missing or belong to a
                // different name than PartitionFunctionName, and only if both the database and
                // function names are non-empty.
                if (this._functionProps == null || this._functionProps.PartFuncName != PartitionFunctionName)
                {
                    if (!String.IsNullOrEmpty(DatabaseName) && !String.IsNullOrEmpty(PartitionFunctionName))
                    {
                        PartitionFunctionTrl functionTrl = Quest.Toad.SqlServer.Trl.PartitionFunctions.PartitionFunctionTrl.GetTrl(this.Trl.Connection, DatabaseName, this.PartitionFunctionName);
                        this._functionProps = new PartitionFunctionProperties(functionTrl, EnumActionType.CreateLike);
                    }
                }
                // If the cache could not be rebuilt, a stale entry for another function is
                // dropped; for example, after the function name is cleared, this returns null.
                if (this._functionProps != null)
                    if (this._functionProps.PartFuncName != PartitionFunctionName)
                        this._functionProps = null;
                return this._functionProps;
            }
        }

        [TrlEditor("PartitionFunctionsList", TrlDisplayType.MultiSelect, true, false)]
        [GlobalizedCategory("General")]
        [PropertyOrder(10)]
        [GlobalizedName("Partition function")]
        [Editor(type: typeof(TrlEditor),
            baseType: typeof(UITypeEditor))]
        public ITrl PartitionFunctionTrl
        {
            get { return this._partitionFunctionTrl; }
            set
            {
                this._partitionFunctionTrl = value;
                // A non-null function sets the name only when it differs, while null always clears
                // the name, which triggers a reload.
                if (this._partitionFunctionTrl != null)
                {
                    if (PartitionFunctionName != this._partitionFunctionTrl.Parser.DatabaseObject)
                    {
                        PartitionFunctionName = this._partitionFunctionTrl.Parser.DatabaseObject;
                    }
                }
                else
                {
                    PartitionFunctionName = String.Empty;
                }
            }
        }

        [Browsable(false)]
        public ITrl PartitionFunctionsList
        {
            get
            {
                // Without an item or a database name there is nothing to list, so null is returned
                // and no lookup happens.
                if (this.Trl == null || String.IsNullOrEmpty(DatabaseName))
                    return null;
                else
                    return PartitionFunctionListTrl.GetTrl(this.Trl.Connection, DatabaseName);
            }
        }

        [Browsable(false)]
        public string PartitionFunctionName
        {
            get { return this._functionName; }
            set
            {
                // Every assignment, even of the same name, rebuilds the filegroup rows and raises
                // FunctionChanged.
                this._functionName = value;
                ReloadFilegroupsList();
                RiseEvent_FunctionChanged();
            }
        }

        [GlobalizedName("Partition function type")]
        [GlobalizedCategory("General")]
        [PropertyOrder(20)]
        public string FunctionType
        {
            get
            {
                // The type is shown only when the function's properties could be loaded; otherwise
                // it is an empty string.
                if (FunctionProperties != null)
                    return FunctionProperties.PartFuncType.DataTypeStrBrowsable;
                return string.Empty;
            }
        }

        protected override void CalculateEditable()
        {
            // The function picker is locked while PartFunctionReadonly is set, and the type is
            // never editable because it follows from the chosen function.
            SetEditable("PartitionFunctionTrl", !PartFunctionReadonly);
            SetEditable("FunctionType", false);
        }

        protected override void CalculateVisible()
        {
            SetVisible("PartitionFunctionTrl", true);
            SetVisible("FunctionType", true);
        }

        public string GetScript()
        {
            // Both Create and CreateLike produce a full CREATE; every other action produces an
            // alteration script compared against OriginalProperties.
            if (this.ActionType == EnumActionType.Create ||
                this.ActionType == EnumActionType.CreateLike)
                return GetCreateScript();
            else
                return GetAlterScript();
        }

        private string GetAlterScript()
        {
            // When the current CREATE text equals the baseline's, the scheme is unchanged and the
            // result is an empty string.
            if (OriginalProperties.GetCreateScript() == GetCreateScript())
                return String.Empty;
            StringBuilder sb = new StringBuilder();
            if (ScriptOptions.UseStatementEnabled)
            {
                // Names are bracketed with any "]" doubled; for example, a]b is written as [a]]b].
                sb.AppendFormat("USE [{0}];", DatabaseName.Replace("]", "]]"));
                sb.AppendLine();
            }
            //
            // If You are going to change the Partition function of the partition scheme
            // do the following: 
            //              drop old partition scheme -> create new one
            // If You are going to change the Partition scheme - then use the NEXT USED
            // statement
            //
            // assuming, that both lists are of equal size, jut as they are required to have.
            //
            bool useDropAndCreate = false;
            if (OriginalProperties.PartitionFunctionName != this.PartitionFunctionName)
                useDropAndCreate = true;
            else
            {
                // A changed filegroup in a row not flagged IsNextUsed forces drop and create; a
                // change confined to next-used rows can still be scripted as ALTER.
                for (int i = 0; i < this.FilegroupsList.Count; i++)
                    if (OriginalProperties.FilegroupsList[i].Filegroup != this.FilegroupsList[i].Filegroup)
                    {
                        if (!this.FilegroupsList[i].IsNextUsed)
                        {
                            useDropAndCreate = true;
                            break;
                        }
                    }
            }
            if (useDropAndCreate)
            {
                sb.AppendFormat("DROP PARTITION SCHEME [{0}];", this.PartSchemeName.Replace("]", "]]"));
                sb.AppendLine();
                // The USE statement is switched off for the nested CREATE so it is not written
                // twice, then the option is restored.
                bool orgStatemetEnabled = ScriptOptions.UseStatementEnabled;
                ScriptOptions.UseStatementEnabled = false;
                sb.AppendLine(this.GetCreateScript());
                ScriptOptions.UseStatementEnabled = orgStatemetEnabled;
                return sb.ToString();
            }
            else
            {
                FilegroupRecord nextUsedFileGroup = null;
                // The scan starts at the second row and keeps the last row flagged IsNextUsed.
                for (int i = 1; i < this.FilegroupsList.Count; i++)
                    if (this.FilegroupsList[i].IsNextUsed)
                        nextUsedFileGroup = this.FilegroupsList[i];
                sb.AppendFormat("ALTER PARTITION SCHEME [{0}]", this.PartSchemeName.Replace("]", "]]"));
                sb.AppendLine();
                sb.AppendFormat("NEXT USED");
                // An empty filegroup name produces a bare NEXT USED with no filegroup.
                if (!String.IsNullOrEmpty(nextUsedFileGroup.Filegroup))
                    sb.AppendFormat(" [{0}]", nextUsedFileGroup.Filegroup.Replace("]", "]]"));
                sb.AppendLine(";");
                return sb.ToString();
            }
        }

        private string GetCreateScript()
        {
            // A loaded function always gives at least two rows (one partition plus the trailing
            // row), so this comment line instead of SQL appears only when no function properties
            // were loaded.
            if (this.FilegroupsList == null || this.FilegroupsList.Count < 2)
                return "-- invalid filegroups list";
            StringBuilder sb = new StringBuilder();
            // The ALL TO form is used when every row not flagged next-used names the first
            // filegroup and every next-used row is non-empty and names it too; for example, rows
            // P, P, P plus a non-empty next-used P give ALL TO ( [P] ).
            bool useOneFileGroupString = true;
            string firstFilegroup = string.Empty;
            if (this.FilegroupsList.Count > 0)
            {
                firstFilegroup = this.FilegroupsList[0].Filegroup;
                foreach (FilegroupRecord fgr in this.FilegroupsList)
                {
                    if (fgr.IsNextUsed)
                    {
                        if (!fgr.IsEmpty && fgr.Filegroup == firstFilegroup)
                            continue;
                        useOneFileGroupString = false;
                        break;
                    }
                    else
                    {
                        if (fgr.Filegroup != firstFilegroup)
                        {
                            useOneFileGroupString = false;
                            break;
                        }
                    }
                }
            }
            if (ScriptOptions.UseStatementEnabled)
            {
                sb.AppendFormat("USE [{0}];", DatabaseName.Replace("]", "]]"));
                sb.AppendLine();
            }
            if (ScriptOptions.CheckForExistenceEnabled)
            {
                // The existence test text comes from the shared script helper for this item, so
                // the CREATE runs only if the scheme is absent.
                sb.AppendFormat("IF NOT EXISTS {0}", Quest.Toad.SqlServer.Common.ScriptUtils.GetIfExistsClause(Trl));
                sb.AppendLine();
            }
            sb.AppendFormat("CREATE PARTITION SCHEME [{0}]", this.PartSchemeName.Replace("]", "]]"));
            sb.AppendLine();
            sb.AppendFormat("AS PARTITION [{0}]", PartitionFunctionName.Replace("]", "]]"));
            if (useOneFileGroupString)
            {
                sb.AppendFormat(" ALL TO ( [{0}] );", firstFilegroup.Replace("]", "]]"));
                sb.AppendLine();
                return sb.ToString();
            }
            // The first row is always listed. With exactly two rows the second is always listed;
            // with more rows, each later row is listed unless it is flagged next-used and empty.
            // For example, A, B, C plus an empty next-used row give TO ( [A], [B], [C] ).
            sb.AppendFormat(" TO ( [{0}]", this.FilegroupsList[0].Filegroup.Replace("]", "]]"));
            if (FilegroupsList.Count == 2)
                sb.AppendFormat(", [{0}]", this.FilegroupsList[1].Filegroup.Replace("]", "]]"));
            else if (FilegroupsList.Count > 2)
                for (int i = 1; i < FilegroupsList.Count; i++)
                {
                    FilegroupRecord currEntry = this.FilegroupsList[i];
                    if (!currEntry.IsNextUsed || !currEntry.IsEmpty)
                    {
                        sb.AppendLine(",");
                        sb.AppendFormat("[{0}]", currEntry.Filegroup.Replace("]", "]]"));
                    }
                }
            sb.AppendLine(" );");
            return sb.ToString();
        }


        public void RiseEvent_FunctionChanged()
        {
            if(FunctionChanged != null)
                FunctionChanged(this, null);
        }
        public void RiseEvent_DatabaseChanged()
        {
            if(DatabaseChanged != null)
                DatabaseChanged(this, null);
        }
        public void ReloadFilegroupsList()
        {
            ReloadFilegroupsList(false);
        }
        /// <summary>
        /// The rows are rebuilt from scratch: one row per partition, bounded by consecutive range
        /// values with -∞ and ∞ at the ends, plus one trailing row. For example, range values 10
        /// and 20 give (-∞,10), (10,20), (20,∞) and the trailing row, so four rows.
        /// </summary>
        public void ReloadFilegroupsList(bool forceFilegroups)
        {
            // Range values:
            this.FilegroupsList.Clear();
            // Without function properties the list stays empty, which GetCreateScript reports as
            // invalid.
            if (this.FunctionProperties == null)
            {
                return;
            }
            for (int i = 0; i <= this.FunctionProperties.RangeValuesList.Count; i++)
            {
                string left = "-∞";
                string right = "∞";
                if (i >= 1)
                    left = this.FunctionProperties.RangeValuesList[i - 1].RangeValueBrowsable;
                if (i < this.FunctionProperties.RangeValuesList.Count)
                    right = this.FunctionProperties.RangeValuesList[i].RangeValueBrowsable;
                FilegroupRecord FileGr = new FilegroupRecord(this, left, right);
                this.FilegroupsList.Add(FileGr);
            }
            FilegroupRecord nextExceptedFileGr = new FilegroupRecord(this, false);
            this.FilegroupsList.Add(nextExceptedFileGr);
            // Filegroups: the stored scheme's (a new scheme has none to copy).
            if (this.OriginalProperties != null)
            {
                // Stored filegroups are copied only when there is a baseline and the function is
                // unchanged or the copy is forced, because a different function's partition count
                // need not match.
                if (this.PartitionFunctionName == this.OriginalProperties.PartitionFunctionName || forceFilegroups)
                {
                    // The baseline scheme must still appear in the database's scheme list; if it
                    // is not found, the rows keep the filegroups they were constructed with.
                    PartitionSchemeListTrl partSchemesTrl = PartitionSchemeListTrl.GetTrl(this.Trl.Connection, DatabaseName);
                    bool found = false;
                    foreach (ITrl currTrl in partSchemesTrl.GetTrls())
                        if (currTrl.Parser.DatabaseObject == this.OriginalProperties.PartSchemeName)
                        {
                            found = true;
                            break;
                        }
                    if (found)
                    {
                        PartitionSchemeFilegroupsTrl partSchemeFgTrl = PartitionSchemeFilegroupsTrl.GetTrl(this.Trl.Connection,
                                                                                                    this.OriginalProperties.DatabaseName,
                                                                                                    this.OriginalProperties.PartSchemeName);
                        // Stored filegroups are copied by position, and any beyond the current row
                        // count are ignored.
                        for (int i = 0; i < partSchemeFgTrl.Filegroups.Count; i++)
                            if (i < this.FilegroupsList.Count)
                                this.FilegroupsList[i].Filegroup = partSchemeFgTrl.Filegroups[i];
                    }
                }
            }
        }
    }
}
