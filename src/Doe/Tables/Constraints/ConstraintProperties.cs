/*
 * Models one table constraint (primary key, unique, foreign key or check) as a property-grid
 * object bound to its owning TableProperties, and renders it as a T-SQL constraint clause.
 * Editor-facing "Browsable" properties wrap plain state in long-lived EditorData instances. Their
 * getters refresh these on each read, often from database lookups, and their setters write back
 * through the plain properties. Effective changes end in notifyAboutChanges. While the constraint
 * is clustered, storage, partitioning and compression read and write the table's values instead of
 * local fields. CalculateVisible and CalculateEditable gate the grid; SqlScript, IsDifferent and
 * Copy build on the same state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Text;

using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.Doe.Testing.Changes;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.Storage;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
    /// <summary>
    /// Each instance is bound for life to the TableProperties given to its constructor; moving a
    /// constraint to another table goes through Copy. Several reads change state as a side effect:
    /// ConstraintName may regenerate a suggestion, IsFileTableSystemDefinedConstraint caches a
    /// server lookup, DefaultFG fills lazily, and the Browsable getters refill shared EditorData.
    /// </summary>
    public sealed class ConstraintProperties:BaseGlobalizedObject,IObjectStorage,ITableOrViewGeneral,IToadObjectTyped
    {
        /// <summary>
        /// Storage used only while the constraint is not clustered; created on first read of
        /// StorageProperties.
        /// </summary>
        private StorageProperties _storage;
        /// <summary>
        /// Throws for a null table because nearly every member dereferences it. Construction also
        /// fetches the database's filegroup list through prepare_fileGroupEData, so the table must
        /// already have a usable connection and database.
        /// </summary>
        public ConstraintProperties(TableProperties tableProperties)
        {
            if (tableProperties == null)
            {
                throw new Exception("Constraint constructor: TableProperties is null.");
            }
            _tableProperties = tableProperties;
            // Starts with an empty referenced table tied to the same owning table;
            // ForeignTableNameBrowsable and Copy replace this object later.
            _foreignTable=new ForeignTableProperties(_tableProperties);

            // Dialog captions are localized once here; the getters for these EditorData instances
            // refresh only values and selections, never these titles.
            _dstColumnListEData.CommonTitle = Global.GetString(typeof(ConstraintProperties), "Specify Constraint Columns");
            _dstColumnListEData.Title1 = Global.GetString(typeof(ConstraintProperties), "Table Columns:");
            _dstColumnListEData.Title2 = Global.GetString(typeof(ConstraintProperties), "Constraint Columns:");

            _foreignColumnsListEData.CommonTitle = Global.GetString(typeof(ConstraintProperties), "Specify Referenced Columns");
            _foreignColumnsListEData.Title1 = Global.GetString(typeof(ConstraintProperties), "Foreign Table Columns:");
            _foreignColumnsListEData.Title2 = Global.GetString(typeof(ConstraintProperties), "Referenced Columns:");

            prepare_fileGroupEData(false);
        }

        /// <summary>
        /// Saved counterpart of this constraint, consulted by IsPartitionedEditable,
        /// OriginalObjectIsPartitioned and CanChangeConstraintType; null when no saved version is
        /// attached.
        /// </summary>
        private ConstraintProperties _originalConstraintProperties;
        #region Properties
        /// <summary>
        /// Passes through the table's connection; since the constructor rejects a null table and
        /// the field is readonly, the null branch is not reached on a constructed instance.
        /// </summary>
        [Browsable(false)]
        public IConnection Connection
        {
            get
            {
                if (_tableProperties != null)
                {
                    return _tableProperties.Connection;
                }
                else
                {
                    return null ;
                }
            }
        }

        /// <summary>
        /// Alter only when ItIsOldConstraint holds, so a constraint added to an existing table is
        /// still treated as Create, for example when DoeUtils.CheckFillfactorString validates the
        /// fill factor.
        /// </summary>
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get
            {
                if (ItIsOldConstraint)
                {
                    return EnumActionType.Alter;
                }
                return EnumActionType.Create;
            }
        }
        [Browsable(false)]
        public TableProperties TableProperties
        {
            get
            {
                return _tableProperties;
            }
        }

        /// <summary>
        /// Raw flag set by whoever loads existing constraints; ItIsOldConstraint additionally
        /// requires the table itself to be in Alter mode, so on a table being created every
        /// constraint counts as new.
        /// </summary>
        bool _itIsOldConstraint;
        [Browsable(false)]
        public bool ItIsOldConstraint
        {
            get
            {
                return _tableProperties.ActionType == EnumActionType.Alter && _itIsOldConstraint;
            }
            set { _itIsOldConstraint = value; }
        }

        /// <summary>
        /// Filegroup for a non-clustered, non-partitioned constraint; empty means StorageFG falls
        /// back to DefaultFG.
        /// </summary>
        private string _filegroup;
        /// <summary>
        /// Partitioned flag for the non-clustered case; while clustered, IsPartitioned reads the
        /// table instead, although its setter still writes this field.
        /// </summary>
        private bool _isPartitioned;

        private ForeignTableProperties _foreignTable;

        #region basic properties
        private readonly TableProperties _tableProperties;

        /// <summary>
        /// Raw stored name. The ConstraintName getter may hide it behind a generated suggestion,
        /// and checkConstraintNameForUnique reads this field directly on the table's other
        /// constraints.
        /// </summary>
        string _constraintName = "";
        private string _constraintNameSave = "";
        /// <summary>
        /// Name as loaded from the server; drives the file-table system-object lookup and
        /// IndexNameOriginal.
        /// </summary>
        private string _constraintNameOriginal = "";

        #region General

        /// <summary>
        /// While auto-naming is on and the constraint is not an existing one, reads return a
        /// freshly generated name, so changing the type from Check to PK turns a suggested
        /// C_dbo_T_1 into PK_dbo_T_1 without any assignment. Every such read reruns the generation
        /// and its uniqueness scan.
        /// </summary>
        [RequiredAttribute("Missing Constraint Name", "You must specify table constraint name")]
        [GlobalizedCategoryAttribute(" General")]
        [PropertyOrderAttribute(10)]
        [Testing(true)]
        [GlobalizedName("Constraint name")]
        [Browsable(false)]
        [Editor(typeof (ConstraintNameEditor), typeof (UITypeEditor))]
        public string ConstraintName
        {
            get
            {
                if (_autoNameIndicator && !ItIsOldConstraint)
                {
                    return ConstraintNameSuggested;
                }
                return _constraintName;
            }
            set
            {
                // Only real changes proceed, so reassigning the current raw name neither notifies
                // nor re-evaluates auto-naming.
                if (value != _constraintName)
                {
                    _constraintName = value;
                    if (_tableProperties != null)
                    {
                        // Names assigned while the table loads are treated as fixed. Otherwise
                        // auto-naming switches on exactly when the assigned text equals the
                        // current suggestion, and off for any other text.
                        if (_tableProperties.LoadingIndicator)
                        {
                            _autoNameIndicator = false;
                        }
                        else
                        {
                            _autoNameIndicator = _constraintName == ConstraintNameSuggested;
                        }

                        // For file tables, the three system constraints mirror their names into
                        // FileTableProps, which checkConstraintNameForUniqueFileTableConstraints
                        // also consults; other constraints leave the switch untouched.
                        EnumFileTableSpecificConstraintType constrType = FileTableSpecificConstraint;
                        switch (constrType)
                        {
                            case EnumFileTableSpecificConstraintType.FileTablePK:
                                _tableProperties.FileTableProps.PrKeyConstraintName = value;
                                break;
                            case EnumFileTableSpecificConstraintType.FileTablesSreamidUniqC:
                                _tableProperties.FileTableProps.StreamIdUniqueConstraintName = value;
                                break;
                            case EnumFileTableSpecificConstraintType.FileTableFullpathUniqC:
                                _tableProperties.FileTableProps.FiletableFullpathUniqueConstraintName = value;
                                break;
                        }
                    }
                    notifyAboutChanges();
                }
            }
        }

        [Browsable(false)]
        public string ConstraintNameSave
        {
            get { return _constraintNameSave; }
            set { _constraintNameSave = value; }
        }

        [Browsable(false)]
        public string ConstraintNameSuggested
        {
            // Clears the raw name during generation so that, if this instance is in the table's
            // ConstraintsList, its own current name and numeric suffix cannot block the candidate;
            // the stored name is put back before returning.
            get
            {
                string s = _constraintName;
                _constraintName = "";
                string result = generateConstraintName();
                _constraintName = s;
                return result;

            }
        }

        [Browsable(false)]
        public string ConstraintNameOriginal
        {
            get { return _constraintNameOriginal; }
            set { _constraintNameOriginal = value; }
        }

        /// <summary>
        /// Tri-state cache: -1 not yet checked, 0 not system-defined, 1 system-defined. The lookup
        /// only happens for file tables with an original name, so new constraints stay at -1 and
        /// report false.
        /// </summary>
        private int _isFileTableSystemDefinedConstraint = -1;
        [Browsable(false)]
        public bool IsFileTableSystemDefinedConstraint
        {
            get
            {
                // The server lookup runs at most once per instance; later renames or table changes
                // do not refresh the cached answer.
                if (_tableProperties.IsFileTable && _isFileTableSystemDefinedConstraint < 0 && !string.IsNullOrEmpty(ConstraintNameOriginal))
                {
                    bool r;
                    // Without an original table snapshot the current database, owner and table
                    // name are used; otherwise the original ones are passed, so a renamed table is
                    // looked up under its saved identity.
                    if (_tableProperties.TablePropertiesOriginal == null)
                        r=FileTableSystemDefinedObjectsTrl.IsSystemDefinedObject(_tableProperties.Trl.Connection, _tableProperties.Database, _tableProperties.TableOwner, _tableProperties.TableName, string.IsNullOrEmpty(ConstraintNameOriginal) ? ConstraintName : ConstraintNameOriginal);
                    else
                        r = FileTableSystemDefinedObjectsTrl.IsSystemDefinedObject(_tableProperties.Trl.Connection, _tableProperties.DatabaseOriginal, _tableProperties.TablePropertiesOriginal.TableOwner, _tableProperties.TableNameOriginal, ConstraintNameOriginal);
                    _isFileTableSystemDefinedConstraint = r ? 1 : 0;
                }
                return _tableProperties.IsFileTable && _isFileTableSystemDefinedConstraint > 0;
            }
        }

        /// <summary>
        /// Defaults to Check, so a fresh instance scripts as a check constraint until a type is
        /// assigned.
        /// </summary>
        private EnumConstraintType _constraintType = EnumConstraintType.Check;
        [Browsable(false)]
        public EnumConstraintType ConstraintType
        {
            get
            {
                return _constraintType;
            }
            set
            {
                if (value != _constraintType)
                {
                    _constraintType = value;
                    // Switching to PK outside loading forces Clustered to True through the field,
                    // so Clustered's own setter, its event and its notification do not run; the
                    // event and notification below cover the change.
                    if (_constraintType == EnumConstraintType.PK && !_tableProperties.LoadingIndicator)
                    {
                        _clustered = EnumBoolTriplicate.True;
                    }
                    // The table's event is raised before this object's own notification.
                    _tableProperties.RiseEvent_ConstraintTypeChanged();
                    notifyAboutChanges();
                }
            }
        }

        [Browsable(false)]
        public ConstraintTypeClass ConstraintTypeClass
        {
            // Pairs the type with the table's AllowableConstraintTypesList method rather than a
            // fixed list; assigning only takes the contained type and goes through
            // ConstraintType's setter.
            get
            {
                return new ConstraintTypeClass(ConstraintType, _tableProperties.AllowableConstraintTypesList);
            }
            set
            {
                ConstraintType = value.ConstraintType;
            }
        }

        [GlobalizedCategoryAttribute(" General")]
        [GlobalizedName("Constraint type")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [Browsable(false)]
        [PropertyOrderAttribute(20)]
        public EditorData ConstraintTypeBrowsable
        {
            // The offered types come from the table and depend on whether this constraint is
            // currently the PK; the selected value is a fresh ConstraintTypeClass for the current
            // type.
            get
            {
                EditorData eData = new EditorData(ConstraintTypeClass.ToString());
                eData.ObjectValue = ConstraintTypeClass;
                eData.ValuesList = new ArrayList();
                bool isPrimaryKey = ConstraintType == EnumConstraintType.PK;
                foreach (ConstraintTypeClass ctc in _tableProperties.AllowableConstraintTypesList(isPrimaryKey))
                {
                    eData.ValuesList.Add(ctc);
                }
                return eData;
            }
            set
            {
                ConstraintTypeClass = (ConstraintTypeClass)value.ObjectValue;
            }
        }

        /// <summary>
        /// Own (referencing) columns as entries keyed by column ID; entries may refer to columns
        /// that no longer resolve on the table.
        /// </summary>
        List<ConstraintColumnClass> _columnListOwn = new List<ConstraintColumnClass>();
        [Browsable(false)]
        public List<ConstraintColumnClass> ConstrColumnsListOwn
        {
            get { return _columnListOwn; }
        }
        [Browsable(false)]
        public List<ConstraintColumnClass> ConstrColumnsListOwnReal
        {
            // Keeps only entries whose column ID still resolves on the table, in their stored
            // order; scripting and editors use this view, while GetConstraintColumnListIndexByID
            // searches the raw list.
            get
            {
                List<ConstraintColumnClass> list = new List<ConstraintColumnClass>();
                foreach (ConstraintColumnClass ccc in ConstrColumnsListOwn)
                {
                    TableColumnProperties tcp = _tableProperties.GetColumnByID(ccc.ColumnID);
                    if (tcp != null)
                    {
                        list.Add(ccc);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Joins the resolvable columns with ", ". browsable true keeps raw names for display;
        /// false passes each through br for SQL. withSortOrder appends each column's
        /// SortDirectionStr after a space, as PK and UNIQUE lists use; FK lists omit it. For
        /// columns A and B without sort order the result is br(A) + ", " + br(B); with no columns
        /// it is empty.
        /// </summary>
        public string GetColumnListOwnStr(bool browsable, bool withSortOrder)
        {
            StringBuilder sb = new StringBuilder();
            List<ConstraintColumnClass> constraintColumnClasses = this.ConstrColumnsListOwnReal;
            for (int i = 0; i < constraintColumnClasses.Count; i++)
            {
                string str = (browsable ? constraintColumnClasses[i].ColumnName : br(constraintColumnClasses[i].ColumnName));
                if (withSortOrder)
                {
                    sb.AppendFormat("{0} {1}", str, constraintColumnClasses[i].SortDirectionStr);
                }
                else
                {
                    sb.AppendFormat("{0}", str);
                }
                // The separator is written between items only, never after the last one.
                if (i < constraintColumnClasses.Count - 1)
                {
                    sb.Append(", ");
                }
            }
            return sb.ToString();
        }

        [Browsable(false)]
        [PropertyOrderAttribute(30)]
        [Editor(typeof(ConstraintColumnsEnrolmentEditor), typeof(UITypeEditor))]
        [GlobalizedCategoryAttribute(" General")]
        [GlobalizedName("Constraint columns list")]
        public EditorData ColumnListDstBrowsable
        {
            // Offers every table column as a new ConstraintColumnClass and preselects the
            // resolvable own columns. FK column lists are marked BanEdit. The same EditorData
            // instance is overwritten and returned on every read.
            get
            {
                ArrayList list = new ArrayList();
                ArrayList values = new ArrayList();
                foreach (TableColumnProperties tcp in _tableProperties.ColumnsList)
                {
                    ConstraintColumnClass ccc = new ConstraintColumnClass(_tableProperties, tcp.Id);
                    list.Add(ccc);
                }
                values.AddRange(ConstrColumnsListOwnReal);
                _dstColumnListEData.BanEdit = ConstraintType == EnumConstraintType.FK;
                _dstColumnListEData.ToStringValue = GetColumnListOwnStr(true, true);
                _dstColumnListEData.ObjectValue = values;
                _dstColumnListEData.ValuesList = list;

                return _dstColumnListEData;
            }
            // An ObjectValue that is not an ArrayList leaves the list untouched. Each selected
            // column ID is expected to resolve on the table.
            set
            {
                bool constraintColumnChanged = true;
                bool mustTest = false;
                List<ConstraintColumnClass> list =
                    new List<ConstraintColumnClass>();
                ArrayList valuesList = value.ObjectValue as ArrayList;
                if (valuesList != null)
                {
                    foreach (ConstraintColumnClass ccc in valuesList)
                    {
                        TableColumnProperties tableColumnProperties
                            = _tableProperties.GetColumnByID(ccc.ColumnID);
                        // Putting a nullable, already existing column into a PK on an altered
                        // table is gated by the table's AwfulTest; when it returns false the
                        // previous column list is kept and nothing is notified.
                        if (!tableColumnProperties.NotNull &&
                            _tableProperties.ActionType == EnumActionType.Alter
                            && tableColumnProperties.OriginalColumnProp != null && ConstraintType==EnumConstraintType.PK)
                        {
                            mustTest = true;
                        }
                        
                        list.Add(ccc);
                    }
                    if (mustTest)
                    {
                        constraintColumnChanged = _tableProperties.AwfulTest();
                    }
                    if (constraintColumnChanged)
                    {
                        // Replaced in place rather than reassigned, so anyone holding
                        // ConstrColumnsListOwn sees the new contents.
                        ConstrColumnsListOwn.Clear();
                        ConstrColumnsListOwn.AddRange(list);
                        notifyAboutChanges();
                    }
                }
            }
        }
        #endregion

        #region foreign

        /// <summary>
        /// Direct pass-throughs to the current ForeignTableProperties; setting them edits that
        /// object without clearing referenced columns or notifying.
        /// </summary>
        [Browsable(false)]
        public string ForeignTableOwnerReal
        {
            get { return _foreignTable.ForeignTableOwner;}
            set { _foreignTable.ForeignTableOwner = value;}
        }

        [Browsable(false)]
        public string ForeignTableNameReal
        {
            get { return _foreignTable.ForeignTableName;}
            set { _foreignTable.ForeignTableName = value;}
        }

        [Browsable(false)]
        public bool FKToSelf
        {
            // When true, ForeignColumnsList stores column IDs of this same table instead of column
            // names.
            get { return _foreignTable.SelfTableIndicator; }
            set { _foreignTable.SelfTableIndicator = value;}
        }

        [GlobalizedCategoryAttribute(" General")]
        [GlobalizedName("Referenced table")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [PropertyOrderAttribute(50)]
        [Browsable(false)]
        public EditorData ForeignTableNameBrowsable
        {
            // Only FK constraints refresh this editor data; for other types the shared instance is
            // returned as last filled. Each FK read reloads the database's table list through
            // DoeUtils.LoadTables.
            get
            {
                if (ConstraintType == EnumConstraintType.FK)//this is FK
                {
                    string fstr = "";
                    // The display text is owner.table only when both parts are known; otherwise it
                    // stays empty.
                    if (!string.IsNullOrEmpty(_foreignTable.ForeignTableName) && !string.IsNullOrEmpty(_foreignTable.ForeignTableOwner))
                    {
                        fstr = string.Format("{0}.{1}", _foreignTable.ForeignTableOwner, _foreignTable.ForeignTableName);
                    }
                    _foreignTableNameEData.ToStringValue = fstr;
                    if (_foreignTableNameEData.ValuesList == null)
                    {
                        _foreignTableNameEData.ValuesList = new ArrayList();
                    }
                    if (_foreignTableNameEData.ValuesList.Count > 0)
                    {
                        _foreignTableNameEData.ValuesList.Clear();
                    }

                    List<DBObjectIDStruct> tableList
                        = DoeUtils.LoadTables(_tableProperties.Connection, _tableProperties.TableDatabase, null);

                    bool ownTableIsInList = false;
                    foreach (DBObjectIDStruct dbObject in tableList)
                    {
                        // Entries lacking a schema or name are skipped. Each candidate gets its
                        // own ForeignTableProperties, and the chosen one becomes _foreignTable
                        // through the setter.
                        if (!string.IsNullOrEmpty(dbObject.SchemaName) && !string.IsNullOrEmpty(dbObject.ObjectName))
                        {
                            EditorData edata = new EditorData(string.Format("{0}.{1}", dbObject.SchemaName, dbObject.ObjectName));
                            ForeignTableProperties foreignTablePropertiesLocal = new ForeignTableProperties(_tableProperties);
                            foreignTablePropertiesLocal.ForeignTableName = dbObject.ObjectName;
                            foreignTablePropertiesLocal.ForeignTableOwner = dbObject.SchemaName;
                            edata.ObjectValue = foreignTablePropertiesLocal;
                            _foreignTableNameEData.ValuesList.Add(edata);

                            if (_tableProperties.TableName == foreignTablePropertiesLocal.ForeignTableName && _tableProperties.TableOwner == foreignTablePropertiesLocal.ForeignTableOwner)
                            {
                                ownTableIsInList = true;
                            }
                        }
                    }
                    // When the edited table is absent from the database list, for instance a table
                    // not yet saved under its current name, a self-referencing entry is added so
                    // an FK can still target it; it is skipped if that entry has no table name.
                    if (!ownTableIsInList)
                    {
                        ForeignTableProperties ftpSelf = new ForeignTableProperties(_tableProperties);
                        ftpSelf.SelfTableIndicator = true;
                        EditorData edataSelf
                            = new EditorData(string.Format("{0}.{1}", ftpSelf.ForeignTableOwner,
                            ftpSelf.ForeignTableName));
                        edataSelf.ObjectValue = ftpSelf;
                        if (!string.IsNullOrEmpty(ftpSelf.ForeignTableName))
                        {
                            _foreignTableNameEData.ValuesList.Insert(0, edataSelf);
                        }
                    }

                        // Sorting runs after the insert, so the self entry's final position comes
                        // from the sort rather than from index 0.
                        DoeUtils.SortArrayList(_foreignTableNameEData.ValuesList);

                    

                    // The current selection is wrapped one level deep: ObjectValue holds an
                    // EditorData whose ObjectValue is _foreignTable itself, the shape the setter
                    // unwraps.
                    EditorData  edataFT=new EditorData(fstr);
                    edataFT.ObjectValue = _foreignTable;

                    _foreignTableNameEData.ObjectValue = edataFT;
                }
                return _foreignTableNameEData;
            }
            // Expects that same two-level wrapping; any other shape fails the casts. Picking a
            // table with the same owner and name as the current one changes nothing.
            set
            {
                EditorData eData = (EditorData)value.ObjectValue;
                ForeignTableProperties foreignTable = (ForeignTableProperties)eData.ObjectValue;
                if (foreignTable.ForeignTableName != ForeignTableNameReal 
                    || foreignTable.ForeignTableOwner != ForeignTableOwnerReal)
                {
                    // Referenced columns belonged to the previous table, so they are cleared
                    // before switching. A choice matching the edited table's owner and name is
                    // marked self-referencing even when it came from the database list.
                    _columnListForeign.Clear();
                    _foreignTable = foreignTable;
                    if (_foreignTable.ForeignTableName == _tableProperties.TableName 
                        && _foreignTable.ForeignTableOwner == _tableProperties.TableOwner)
                    {
                        _foreignTable.SelfTableIndicator = true;
                    }
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Builds the two-level EditorData wrapper that ForeignTableNameBrowsable's setter expects,
        /// so code-driven assignment follows the editor's path, including clearing referenced
        /// columns when the table changes.
        /// </summary>
        public void SetForeignTable(string foreignTableName, string foreignTableSchema)
        {
            ForeignTableProperties foreignTableProperties = new ForeignTableProperties(_tableProperties);
            foreignTableProperties.ForeignTableName = foreignTableName;
            foreignTableProperties.ForeignTableOwner = foreignTableSchema;
            EditorData eData = new EditorData();
            eData.ObjectValue = foreignTableProperties;
            EditorData eData1 = new EditorData();
            eData1.ObjectValue = eData;
            ForeignTableNameBrowsable = eData1;
        }


        /// <summary>
        /// Holds column IDs for a self-referencing FK and column names otherwise;
        /// ForeignColumnsList translates IDs to names, ForeignColumnsListAsIs exposes the raw form.
        /// </summary>
        private List<string> _columnListForeign = new List<string>();
        [Browsable(false)]
        public List<string> ForeignColumnsList
        {
            get
            {
                // IDs with no current column are dropped, so a renamed column shows its new name
                // and a removed one disappears; the result is a new list each time.
                if (_foreignTable.SelfTableIndicator)
                {
                    List<string> l = new List<string>();
                    foreach (string colID in _columnListForeign)
                    {
                        TableColumnProperties tcp = _tableProperties.GetColumnByID(colID);
                        if (tcp != null)
                        {
                            l.Add(tcp.ColumnName);
                        }
                    }
                    return l;
                }
                // For other tables the stored list itself is returned, so callers that mutate it
                // change this constraint without a notification.
                return _columnListForeign;
            }
            set
            {
                // Takes the caller's list object as the new storage rather than copying it.
                _columnListForeign = value;
                notifyAboutChanges();
            }
        }

        /// <summary>
        /// Same storage as ForeignColumnsList without the ID-to-name translation.
        /// </summary>
        [Browsable(false)]
        public List<string> ForeignColumnsListAsIs
        {
            get { return _columnListForeign; }
            set { _columnListForeign = value; notifyAboutChanges(); }
        }

        /// <summary>
        /// Read-only text form of the referenced columns; CalculateVisible shows it when no column
        /// picker can be offered, that is with no foreign table chosen or a self-reference on a
        /// table without columns.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [PropertyOrderAttribute(60)]
        [GlobalizedCategoryAttribute(" General")]
        [GlobalizedName("Referenced columns list")]
        public string ForeignColumnsListBrowsable2
        {
            get { return ForeignColumnsListBrowsable.ToString(); }
        }

        [Browsable(false)]
        [GlobalizedName("Referenced columns list")]
        [Editor(typeof(ObjectEnrolmentEditorWithSetter), typeof(UITypeEditor))]
        [PropertyOrderAttribute(60)]
        [GlobalizedCategoryAttribute(" General")]
        public EditorData ForeignColumnsListBrowsable
        {
            // For a self-reference the candidates are this table's in-memory columns keyed by
            // column ID; otherwise the column names of ForeignTableOwnerReal.ForeignTableNameReal
            // are fetched from the database on every read.
            get
            {
                if (ConstraintType == EnumConstraintType.FK)//this is FK
                {
                    ArrayList valsAl = new ArrayList();
                    ArrayList listAl = new ArrayList();
                    if (_foreignTable.SelfTableIndicator)
                    {
                        foreach (TableColumnProperties tcp in _tableProperties.ColumnsList)
                        {
                            var edata = new EditorData(tcp.ColumnName);
                            edata.ObjectValue = tcp.Id;
                            valsAl.Add(edata);
                        }
                        // The selection follows the stored order; stored values not found among
                        // the candidates are left out of the selection but remain in
                        // _columnListForeign.
                        foreach (string colID in _columnListForeign)
                        {
                            foreach (EditorData edata in valsAl)
                            {
                                if (edata.ObjectValue.ToString() == colID)
                                {
                                    listAl.Add(edata);
                                }
                            }
                        }
                    }
                    else
                    {
                        var colList = TableProperties.GetColumnsList(_tableProperties.Connection, _tableProperties.TableDatabase, ForeignTableOwnerReal, ForeignTableNameReal);
                        foreach (string colName in colList)
                        {
                            var edata = new EditorData(colName);
                            edata.ObjectValue = colName;
                            valsAl.Add(edata);
                        }
                        foreach (string colName in _columnListForeign)
                        {
                            foreach (EditorData edata in valsAl)
                            {
                                if (edata.ObjectValue.ToString() == colName)
                                {
                                    listAl.Add(edata);
                                }
                            }
                        }
                    }
                    _foreignColumnsListEData.ObjectValue = listAl;
                    // The display text uses the translated names, so self-referencing IDs appear
                    // as column names.
                    _foreignColumnsListEData.ToStringValue = DoeUtils.ArrayListToString(ForeignColumnsList);
                    if (_foreignColumnsListEData.ValuesList == null)
                    {
                        _foreignColumnsListEData.ValuesList = new ArrayList();
                    }
                    _foreignColumnsListEData.ValuesList.Clear();
                    foreach (object o in valsAl)
                    {
                        _foreignColumnsListEData.ValuesList.Add(o);
                    }
                    
                }
                return _foreignColumnsListEData;
            }
            // Clears the current list object in place before refilling, so a list handed in
            // earlier through ForeignColumnsList is emptied as well. EditorData items contribute
            // their ObjectValue (an ID or a name, matching the getter); other items contribute
            // ToString(). An empty or missing selection leaves the list empty and still notifies.
            set
            {
                _columnListForeign.Clear();
                ArrayList valuesList = value.ObjectValue as ArrayList;
                if (valuesList != null && valuesList.Count > 0)
                {
                    foreach (object o in valuesList)
                    {
                        EditorData edata = o as EditorData;
                        if (edata != null)
                        {
                           _columnListForeign.Add(edata.ObjectValue.ToString());
                        }
                        else
                        {
                            _columnListForeign.Add(o.ToString());
                        }
                    }
                }
                notifyAboutChanges();
            }
        }
        #endregion

        /// <summary>
        /// Inserted verbatim into the CHECK clause by SqlScript; the setter notifies on every
        /// assignment, even an unchanged one.
        /// </summary>
        private string _checkExpression = string.Empty;
        [GlobalizedCategoryAttribute(" General")]
        [GlobalizedName("Check clause")]
        [Browsable(false)]
        [PropertyOrderAttribute(90)]
        public string CheckExpression
        {
            get
            {
                return _checkExpression;
            }
            set
            {
                _checkExpression = value;
                notifyAboutChanges();
            }
        }
        private EnumOnDeleteOrUpdate _onDelete = EnumOnDeleteOrUpdate.NoAction;
        [GlobalizedCategoryAttribute(" General")]
        [PropertyOrderAttribute(120)]
        [GlobalizedName("On delete")]
        [Editor(typeof(OnDeleteEditor), typeof(UITypeEditor))]

        public EnumOnDeleteOrUpdate OnDelete
        {
            get
            {
                return _onDelete;
            }

            set
            {
                if (_onDelete != value)
                {
                    // Below server major version 9 only NoAction and Cascade are accepted; any
                    // other value is stored as NoAction and a notification is still raised.
                    // Example: SetNull on major version 8 leaves NoAction.
                    if (Connection.Version.Major >= 9 || value == EnumOnDeleteOrUpdate.NoAction || value == EnumOnDeleteOrUpdate.Cascade)
                    {
                        _onDelete = value;
                    }
                    else
                    {
                        _onDelete = EnumOnDeleteOrUpdate.NoAction;                        
                    }
                    notifyAboutChanges();
                }
            }
        }


        private EnumOnDeleteOrUpdate _onUpdate = EnumOnDeleteOrUpdate.NoAction;
        [GlobalizedCategoryAttribute(" General")]
        [Editor(typeof(OnDeleteEditor), typeof(UITypeEditor))]
        [PropertyOrderAttribute(130)]
        [GlobalizedName("On update")]
        public EnumOnDeleteOrUpdate OnUpdate
        {
            get
            {
                return _onUpdate;
            }

            set
            {
                if (_onUpdate != value)
                {
                    // Same version rule as OnDelete; SqlScript writes no ON UPDATE line for
                    // NoAction.
                    if (Connection.Version.Major >= 9 || value == EnumOnDeleteOrUpdate.NoAction || value == EnumOnDeleteOrUpdate.Cascade)
                    {
                        _onUpdate = value;
                    }
                    else
                    {
                        _onUpdate = EnumOnDeleteOrUpdate.NoAction;
                    }
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Defaults to true; SqlScript writes NOT FOR REPLICATION only when this is false, for both
        /// FK and check constraints.
        /// </summary>
        private bool _applyForReplication = true;
        [PropertyOrderAttribute(140)]
        [GlobalizedName("Apply for replication")]
        [GlobalizedCategoryAttribute(" General")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool ApplyForReplication
        {
            get
            {
                return _applyForReplication;
            }
            set
            {
                _applyForReplication = value;
                notifyAboutChanges();
            }
        }

        /// <summary>
        /// Stored, copied and shown for FK and check constraints, but SqlScript does not read it.
        /// </summary>
        private bool _isEnabled = true;
        [GlobalizedCategoryAttribute(" General")]
        [PropertyOrderAttribute(140)]
        [GlobalizedName("Enabled")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                notifyAboutChanges();
            }
        }

        /// <summary>
        /// Like IsEnabled, stored and copied but not read by SqlScript.
        /// </summary>
        private bool _isTrusted = true;
        [GlobalizedCategoryAttribute(" General")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrderAttribute(141)]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedName("Trusted")]
        public bool IsTrusted
        {
            get
            {
                return _isTrusted;
            }
            set
            {
                _isTrusted = value;
                notifyAboutChanges();
            }
        }
        
        /// <summary>
        /// One extended-properties list per constraint; the getter only updates its comparison
        /// style.
        /// </summary>
        private readonly ExtendedPropertiesPL _extProperties = new ExtendedPropertiesPL();
        /// <summary>
        /// Database name seen by the last ExtendedProperties read, so the comparison style is
        /// reloaded only when the name changes.
        /// </summary>
        private string _sDatabaseNamePrevious;
        [PropertyOrderAttribute(1024)]
        [TypeConverter(typeof(ExtendedPropertiesTypeConverter))]
        [Editor(typeof(ExtendedPropertiesEditor), typeof(UITypeEditor))]
        [GlobalizedCategoryAttribute(" General")]
        [GlobalizedName("Extended properties")]
        public ExtendedPropertiesPL ExtendedProperties
        {
            get
            {
                // Azure connections get no extended properties at all, so callers must handle
                // null.
                if (Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
                {
                    return null;
                }
                string databaseName = this.TableProperties.TableDatabase;
                // An empty database name falls back to the default comparison style; a changed
                // name reloads the database's style through the table's Trl. The name is
                // remembered in both cases.
                if (string.IsNullOrEmpty(databaseName))
                {
                    _extProperties.ComparisonStyle = EnumCollationComparisonStyle.Default;
                }
                else if (DoeUtils.CompareDatabaseNames(databaseName, _sDatabaseNamePrevious) != 0)
                {
                    _extProperties.ComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(this.TableProperties.Trl);
                }
                _sDatabaseNamePrevious = databaseName;
                return _extProperties;
            }
        }

        #region index storage
        /// <summary>
        /// True and False are scripted as CLUSTERED and NONCLUSTERED; any other value omits the
        /// keyword. True also makes storage, partitioning and compression delegate to the table.
        /// </summary>
        EnumBoolTriplicate _clustered = EnumBoolTriplicate.False;
        [PropertyOrderAttribute(21)]
        [GlobalizedName("Clustered")]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        [GlobalizedCategoryAttribute(" General")]
        public EnumBoolTriplicate Clustered
        {
            get
            {
                return _clustered;
            }

            // Notification precedes the table event here, the reverse of ConstraintType's setter.
            set
            {
                if (_clustered != value)
                {
                    _clustered = value;
                    notifyAboutChanges();
                    _tableProperties.RiseEvent_ConstraintTypeChanged();
                }
            }
        }

        [Browsable(false)]
        public bool IsFilestreamObject
        {
            // Only a clustered constraint on a filestream table counts; it gates the filestream
            // storage options and FILESTREAM_ON clauses.
            get
            {
                return Clustered == EnumBoolTriplicate.True && _tableProperties.IsFilestreamObject;
            }
        }

        [TypeConverter(typeof(BoolConverter))]
        [Browsable(false)]
        [PropertyOrderAttribute(810)]
        [GlobalizedCategoryAttribute(" Storage")]
        [GlobalizedName("Partitioned")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool IsPartitioned
        {
            // A clustered constraint is partitioned exactly when the table is.
            get
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    return _tableProperties.IsPartitioned;
                }
                else
                {
                    return _isPartitioned;
                }
            }
            // When clustered, the table's flag changes only if AwfulTest passes; the local flag is
            // set and a notification raised regardless, and that flag takes effect if Clustered
            // later turns off.
            set
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    if (_tableProperties.AwfulTest())
                    {
                        _tableProperties.IsPartitioned = value;
                    }
                }
                _isPartitioned = value;
                notifyAboutChanges();
            }
        }



        [GlobalizedName("Filegroup")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [Browsable(false)]
        [PropertyOrderAttribute(820)]
        [GlobalizedCategoryAttribute(" Storage")]
        public EditorData FilegroupBrowsable
        {
            // Refills the shared _fileGroupEData with non-filestream filegroups from the database
            // on every read; FilestreamFGBrowsable reuses the same instance for filestream ones,
            // so reading one replaces the other's choices.
            get
            {
                prepare_fileGroupEData(false);
                _fileGroupEData.ToStringValue = StorageFG;
                _fileGroupEData.ObjectValue = StorageFG;
                return _fileGroupEData;
            }

            // A null editor value or selection is ignored.
            set
            {
                if (value != null && value.ObjectValue != null)
                {
                    StorageFG = value.ObjectValue.ToString();
                }
            }
        }

        [Browsable(false)]
        public string StorageFG
        {
            // Resolution order: clustered uses the table's filegroup; partitioned uses none, since
            // the scheme applies; otherwise the chosen filegroup or DefaultFG. Example:
            // non-clustered, unpartitioned, nothing chosen, table not partitioned gives the
            // table's StorageFG through SetDefaultFG.
            get
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    return _tableProperties.StorageFG;
                }
                else if (IsPartitioned)
                {
                    return string.Empty;
                }
                else
                {
                    if (!string.IsNullOrEmpty(_filegroup))
                    {
                        return _filegroup;
                    }
                    return DefaultFG;
                }
            }
            // Every change is gated by the table's AwfulTest; a clustered constraint writes the
            // table's filegroup instead of its own.
            set
            {
                if (_tableProperties.AwfulTest())
                {
                    if (Clustered == EnumBoolTriplicate.True)
                    {
                        _tableProperties.StorageFG = value;
                    }
                    else
                    {
                        _filegroup = value;
                    }
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Empty until SetDefaultFG fills them. Because emptiness triggers the fill, an Azure
        /// connection or a database without a matching default filegroup repeats the work on every
        /// read.
        /// </summary>
        private string _defaultFG = string.Empty;
        private string _defaultFilestreamFG = string.Empty;

        [Browsable(false)]
        public string DefaultFG
        {
            get
            {
                if (string.IsNullOrEmpty(_defaultFG))
                {
                    SetDefaultFG();
                }
                return _defaultFG;
            }
        }

        [Browsable(false)]
        public string DefaultFilestreamFG
        {
            get
            {
                if (string.IsNullOrEmpty(_defaultFilestreamFG))
                {
                    SetDefaultFG();
                }
                return _defaultFilestreamFG;
            }
        }

        /// <summary>
        /// For a non-partitioned table the table's own filegroups serve as defaults; for a
        /// partitioned one the database's filegroups flagged Default are used, split by their
        /// filestream flag. Azure connections leave both values empty.
        /// </summary>
        private void SetDefaultFG()
        {
            if (Quest.Toad.SqlServer.Common.Utils.IsAzure(_tableProperties.Connection))
            {
                return;
            }
            if (!_tableProperties.IsPartitioned)
            {
                _defaultFG = _tableProperties.StorageFG;
                _defaultFilestreamFG = _tableProperties.StorageFGFilestream;
            }
            else
            {
                DatabaseFilegroupsTrl dfg 
                    = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(_tableProperties.Connection, _tableProperties.TableDatabase);
                foreach (FilegroupProperties fp in dfg.Filegroups)
                {
                    if (fp.Default)
                    {
                        if (fp.Filestream)
                        {
                            _defaultFilestreamFG = fp.Name;
                        }
                        else
                        {
                            _defaultFG = fp.Name;
                        }
                    }
                }
            }
        }

        [GlobalizedName("Filestream filegroup")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [GlobalizedCategoryAttribute(" Storage")]
        [PropertyOrderAttribute(830)]
        [Browsable(false)]
        public EditorData FilestreamFGBrowsable
        {
            get
            {
                prepare_fileGroupEData(true);
                _fileGroupEData.ToStringValue = StorageFGFilestream;
                _fileGroupEData.ObjectValue = StorageFGFilestream;
                return _fileGroupEData;
            }

            set
            {
                if (value != null && value.ObjectValue != null)
                {
                    StorageFGFilestream = value.ObjectValue.ToString();
                }
            }
        }

        [Browsable(false)]
        public string StorageFGFilestream
        {
            // Only a clustered constraint reports a filestream filegroup; otherwise the value is
            // empty.
            get
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    return _tableProperties.StorageFGFilestream;
                }
                return string.Empty;
            }
            // Writes the table's filestream filegroup whatever Clustered is, gated by AwfulTest.
            set
            {
                if (_tableProperties.AwfulTest())
                {
                    _tableProperties.StorageFGFilestream = value;
                    notifyAboutChanges();
                }
            }
        }

        private string _partitionScheme = string.Empty;
        [PropertyOrderAttribute(840)]
        [GlobalizedName("Partition scheme")]
        [Browsable(false)]
        [GlobalizedCategoryAttribute(" Storage")]
        public string StoragePS
        {
            // Clustered reads the table's scheme; otherwise the local scheme counts only while
            // partitioned.
            get
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    return _tableProperties.StoragePS;
                }
                if (!IsPartitioned)
                {
                    return string.Empty;
                }
                return _partitionScheme;
            }
            // Unlike StorageFG, no AwfulTest gate applies here.
            set
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    _tableProperties.StoragePS = value;
                }
                else
                {
                    _partitionScheme = value;
                }
                notifyAboutChanges();
            }
        }

        private string _partitionColumnID = string.Empty;
        private string _partitionColumnName = string.Empty;
        [GlobalizedCategoryAttribute(" Storage")]
        [GlobalizedName("Partition column")]
        [Browsable(false)]
        [PropertyOrderAttribute(850)]
        public string PartitionColumn
        {
            // Non-clustered constraints keep both a column ID and a name; reads prefer the ID's
            // current column name so renames follow, and fall back to the stored name when the ID
            // no longer resolves. Not partitioned gives an empty string.
            get
            {
                if (IsPartitioned)
                {
                    if (Clustered == EnumBoolTriplicate.True)
                    {
                        return _tableProperties.PartitionColumn;
                    }
                    else
                    {
                        TableColumnProperties tcp
                            = _tableProperties.GetColumnByID(_partitionColumnID);
                        if (tcp == null)
                        {
                            return _partitionColumnName;
                        }
                        return tcp.ColumnName;
                    }
                }
                return string.Empty;
            }

            // Raises no notification, unlike the other storage setters.
            set
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    _tableProperties.PartitionColumn = value;
                }
                else
                {
                    _partitionColumnName = value;
                    _partitionColumnID = _tableProperties.GetColumnIDByName(value);
                }
            }
        }

        private string _filestreamFG = string.Empty;
        private string _filestreamPS = string.Empty;
        [PropertyOrderAttribute(860)]
        [GlobalizedCategoryAttribute(" Storage")]
        [GlobalizedName("Filestream partition scheme")]
        [Browsable(false)]
        public string StoragePSFilestream
        {
            get
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    return _tableProperties.StoragePSFilestream;
                }
                return string.Empty;
            }
            // Writes the table's filestream scheme regardless of Clustered, without an AwfulTest
            // gate.
            set
            {
                _tableProperties.StoragePSFilestream = value;
                notifyAboutChanges();
            }
        }


        #endregion

        #region index options
        /// <summary>
        /// Index option defaults: the _H100 fill factor, row and page locks on, the other options
        /// off.
        /// </summary>
        private EnumFillfactor _fillfactor = EnumFillfactor._H100;
        private EnumBoolTriplicate _padIndex = EnumBoolTriplicate.False;
        private EnumBoolTriplicate _ignoreDupKey = EnumBoolTriplicate.False;
        private EnumBoolTriplicate _statisticsNorecompute = EnumBoolTriplicate.False;
        private EnumBoolTriplicate _allowRowLocks = EnumBoolTriplicate.True;
        private EnumBoolTriplicate _allowPageLocks = EnumBoolTriplicate.True;

        [PropertyOrderAttribute(200)]
        [GlobalizedCategoryAttribute("Index Options")]
        [GlobalizedName("Pad index")]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        public EnumBoolTriplicate PadIndex
        {
            get
            {
                return _padIndex;
            }

            set
            {
                if (value != _padIndex)
                {
                    _padIndex = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Hidden enum value; FillfactorBrowsable is its editable text form.
        /// </summary>
        [Testing(false)]
        [Browsable(false)]
        public EnumFillfactor Fillfactor
        {
            get
            {
                return _fillfactor;
            }

            set
            {
                if (value != _fillfactor)
                {
                    _fillfactor = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrderAttribute(210)]
        [GlobalizedCategoryAttribute("Index Options")]
        [GlobalizedName("Fill factor")]
        [Editor(typeof(FillFactorEditor), typeof(UITypeEditor))]
        public string FillfactorBrowsable
        {
            get
            {
                return DoeUtils.GetGlobalizedName(Fillfactor);
            }

            // Text is converted by DoeUtils.CheckFillfactorString from the new text, the current
            // value and ActionType; unchanged text is ignored.
            set
            {
                if (value != FillfactorBrowsable)
                {
                    Fillfactor = DoeUtils.CheckFillfactorString(value, Fillfactor, ActionType);
                }
            }
        }


        [PropertyOrderAttribute(220)]
        [GlobalizedCategoryAttribute("Index Options")]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        [GlobalizedName("Ignore dup key")]
        public EnumBoolTriplicate IgnoreDupKey
        {
            get
            {
                return _ignoreDupKey;
            }

            set
            {
                if (value != _ignoreDupKey)
                {
                    _ignoreDupKey = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrderAttribute(230)]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        [GlobalizedName("Statistics norecompute")]
        [GlobalizedCategoryAttribute("Index Options")]
        public EnumBoolTriplicate StatisticsNorecompute
        {
            get
            {
                return _statisticsNorecompute;
            }

            set
            {
                if (value != _statisticsNorecompute)
                {
                    _statisticsNorecompute = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrderAttribute(240)]
        [GlobalizedName("Allow row locks")]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        [GlobalizedCategoryAttribute("Index Options")]
        public EnumBoolTriplicate AllowRowLocks
        {
            get
            {
                return _allowRowLocks;
            }

            set
            {
                if (value != _allowRowLocks)
                {
                    _allowRowLocks = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrderAttribute(250)]
        [GlobalizedCategoryAttribute("Index Options")]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        [GlobalizedName("Allow page locks")]
        public EnumBoolTriplicate AllowPageLocks
        {
            get
            {
                return _allowPageLocks;
            }

            set
            {
                if (value != _allowPageLocks)
                {
                    _allowPageLocks = value;
                    notifyAboutChanges();
                }
            }
        }
        #endregion

        #endregion

        readonly List<string> _dependColumnsList = new List<string>();

        /// <summary>
        /// These EditorData instances live as long as the constraint and are refilled by their
        /// getters, so an editor holding one sees later refills.
        /// </summary>
        readonly EditorData _dstColumnListEData = new EditorData();
        readonly EditorData _foreignTableNameEData 
            = new EditorData();
        readonly EditorData _foreignColumnsListEData = new EditorData();
        /// <summary>
        /// Created on first use by prepare_fileGroupEData and shared by both filegroup editors.
        /// </summary>
        EditorData _fileGroupEData;



        /// <summary>
        /// New random identity per constructed instance; Copy carries it over, so a copy and its
        /// source share Id.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        [Browsable(false)]
        public string Id
        {
            get { return _id; }
        }


        /// <summary>
        /// False by default, so constraints keep their stored names until ConstraintName's setter
        /// turns auto-naming on.
        /// </summary>
        private bool _autoNameIndicator;


        [Browsable(false)]
        public ConstraintProperties ConstraintPropertiesOriginal
        {
            get { return _originalConstraintProperties; }
            set { _originalConstraintProperties = value; }
        }
        #endregion

        [Browsable(false)]
        public StorageProperties StorageProperties
        {
            // A clustered constraint shares the table's storage object; otherwise one is created
            // on first read with this constraint passed for both constructor arguments. The setter
            // writes the local field, which is only used while not clustered.
            get
            {
                if (Clustered==EnumBoolTriplicate.True)
                {
                    return _tableProperties.StorageProperties;
                }
                else
                {
                    if (_storage == null)
                    {
                        _storage = new StorageProperties(this, this);
                    }
                    return _storage;
                }
            }
            set { _storage = value; }
        }

        private List<PartitionCompressionRecord> _compression = new List<PartitionCompressionRecord>();
        private List<PartitionCompressionRecord> _compressionByPartition = new List<PartitionCompressionRecord>();

        [Browsable(false)]
        public EnumFileTableSpecificConstraintType FileTableSpecificConstraint
        {
            // Classifies a file table's system constraints. Any PK counts as the file-table PK. A
            // UNIQUE constraint identified as system-defined is matched by its columns,
            // case-insensitively: stream_id alone gives the stream-id case, name plus
            // parent_path_locator in either order gives the full-path case. Everything else is
            // None.
            get
            {
                if (_tableProperties == null || !_tableProperties.IsFileTable)
                {
                    return EnumFileTableSpecificConstraintType.None;
                }
                if (ConstraintType == EnumConstraintType.PK)
                {
                    return EnumFileTableSpecificConstraintType.FileTablePK;
                }
                if (ConstraintType == EnumConstraintType.Uniq && IsFileTableSystemDefinedConstraint)
                {
                    List<ConstraintColumnClass> ccccl = ConstrColumnsListOwnReal;
                    if (ccccl != null)
                    {
                        if (ccccl.Count == 1 && string.Compare(ccccl[0].ColumnName, "stream_id", true) == 0)
                        {
                            return EnumFileTableSpecificConstraintType.FileTablesSreamidUniqC;
                        }
                        if (ccccl.Count == 2)
                        {
                            if ((string.Compare(ccccl[0].ColumnName, "name", true) == 0
                                 && string.Compare(ccccl[1].ColumnName, "parent_path_locator", true) == 0)
                                || (string.Compare(ccccl[1].ColumnName, "name", true) == 0
                                    && string.Compare(ccccl[0].ColumnName, "parent_path_locator", true) == 0))
                            {
                                return EnumFileTableSpecificConstraintType.FileTableFullpathUniqC;
                            }
                        }
                    }
                }

                return EnumFileTableSpecificConstraintType.None;
            }
        }

        /// <summary>
        /// System-defined file-table constraints are fully read-only. Otherwise partition scheme
        /// and column are never editable here, the filegroup only when not partitioned, and the
        /// filestream filegroup only for unpartitioned filestream objects.
        /// </summary>
        protected override void CalculateEditable()
        {
            if (IsFileTableSystemDefinedConstraint)
            {
                SetEditableAll(false);
                return;
            }
            SetEditable("ConstraintName", true);

            SetEditable("ConstraintTypeBrowsable", true);

            SetEditable("ColumnListDstBrowsable", true);

            SetEditable("ForeignTableOwnerBrowsable", true);

            SetEditable("ForeignTableNameBrowsable", true);

            SetEditable("ForeignColumnsListBrowsable", true);

            SetEditable("Clustered", true);

            SetEditable("CheckExpression", true);

            SetEditable("ApplyForReplication", true);

            SetEditable("IsEnabled", true);

            SetEditable("IsTrusted", true);

            SetEditable("OnDelete", true);

            SetEditable("OnUpdate", true);

            SetEditable("PadIndex", true);

            SetEditable("FillfactorBrowsable", true);

            SetEditable("IgnoreDupKey", true);

            SetEditable("StatisticsNorecompute", true);

            SetEditable("AllowRowLocks", true);

            SetEditable("AllowPageLocks", true);

            SetEditable("FilegroupBrowsable", !IsPartitioned);

            SetEditable("IsPartitioned", IsPartitionedEditable);

            SetEditable("StoragePS", false);

            SetEditable("PartitionColumn", false);

            SetEditable("StoragePSFilestream", false);

            SetEditable("FilestreamFGBrowsable", !IsPartitioned && IsFilestreamObject);
        }

        /// <summary>
        /// Later calls override earlier ones for the same property, so order matters: defaults
        /// first, then per-type choices, then the old-server, UDT/Azure and UDT restrictions, which
        /// only hide.
        /// </summary>
        protected override void CalculateVisible()
        {
            // Without a connection both flags stay false. Partitioning options need major version
            // 9 or later; filestream storage options need 10 or later.
            bool isPartitioningEnabled = false;
            bool azureIsEnabled = false;
            if (_tableProperties != null && _tableProperties.Connection !=null)
            {
                isPartitioningEnabled = _tableProperties.Connection.Version.Major >= 9;
                azureIsEnabled = _tableProperties.Connection.Version.Major >= 10;
            }

            SetVisible("ConstraintName", !_tableProperties.IsUdt);

            SetVisible("ConstraintTypeBrowsable", true);

            SetVisible("ColumnListDstBrowsable", true);

            SetVisible("FilegroupBrowsable", false);

            SetVisible("IsPartitioned", false);

            SetVisible("StoragePS", false);

            SetVisible("PartitionColumn", false);

            SetVisible("StoragePSFilestream", false);

            SetVisible("FilestreamFGBrowsable", false);

            // PK and UNIQUE show index and storage options and hide the foreign-key and check
            // options.
            if (ConstraintType == EnumConstraintType.PK || ConstraintType == EnumConstraintType.Uniq)
            {
                SetVisible("ForeignTableOwnerBrowsable", false);

                SetVisible("ForeignTableNameBrowsable", false);

                SetVisible("ForeignColumnsListBrowsable", false);

                SetVisible("ForeignColumnsListBrowsable2", false);

                SetVisible("Clustered", true);

                SetVisible("CheckExpression", false);

                SetVisible("FilegroupBrowsable", true);

                SetVisible("ApplyForReplication", false);

                SetVisible("IsEnabled", false);

                SetVisible("IsTrusted", false);

                SetVisible("OnDelete", false);

                SetVisible("OnUpdate", false);

                SetVisible("PadIndex", true);

                SetVisible("FillfactorBrowsable", true);

                SetVisible("IgnoreDupKey", true);

                SetVisible("StatisticsNorecompute", true);

                SetVisible("AllowRowLocks", true);

                SetVisible("AllowPageLocks", true);

                SetVisible("FilegroupBrowsable", true);

                SetVisible("IsPartitioned", isPartitioningEnabled);

                SetVisible("StoragePS", isPartitioningEnabled);

                SetVisible("PartitionColumn", isPartitioningEnabled);

                SetVisible("StoragePSFilestream", azureIsEnabled && IsFilestreamObject);

                SetVisible("FilestreamFGBrowsable", azureIsEnabled && IsFilestreamObject);

            }
            else if (ConstraintType == EnumConstraintType.FK)
            {
                SetVisible("ForeignTableOwnerBrowsable", true);

                SetVisible("ForeignTableNameBrowsable", true);

                // The referenced-column picker needs candidates: this table's columns for a
                // self-reference, otherwise a chosen foreign table. When it cannot be shown, the
                // read-only text form appears instead.
                bool columnListVisibleAdd;
                if (_foreignTable.SelfTableIndicator)
                {
                    columnListVisibleAdd = _tableProperties.ColumnsList.Count > 0 ;
                }
                else
                {
                    columnListVisibleAdd = !string.IsNullOrEmpty(ForeignTableNameReal);
                }
                SetVisible("ForeignColumnsListBrowsable", columnListVisibleAdd);

                SetVisible("ForeignColumnsListBrowsable2", !columnListVisibleAdd);

                SetVisible("Clustered", false);

                SetVisible("CheckExpression", false);

                SetVisible("FilegroupBrowsable", false);

                SetVisible("ApplyForReplication", true);

                SetVisible("IsEnabled", true);

                SetVisible("IsTrusted", true);

                SetVisible("OnDelete", true);

                SetVisible("OnUpdate", true);

                SetVisible("PadIndex", false);

                SetVisible("FillfactorBrowsable", false);

                SetVisible("IgnoreDupKey", false);

                SetVisible("StatisticsNorecompute", false);

                SetVisible("AllowRowLocks", false);

                SetVisible("AllowPageLocks", false);
            }
            else if (ConstraintType == EnumConstraintType.Check)
            {
                // Check constraints have no column list; only the expression and the replication,
                // enabled and trusted flags show.
                SetVisible("ColumnListDstBrowsable", false);

                SetVisible("ForeignTableOwnerBrowsable", false);

                SetVisible("ForeignTableNameBrowsable", false);

                SetVisible("ForeignColumnsListBrowsable", false);

                SetVisible("ForeignColumnsListBrowsable2", false);

                SetVisible("Clustered", false);

                SetVisible("CheckExpression", true);

                SetVisible("FilegroupBrowsable", false);

                SetVisible("ApplyForReplication", true);

                SetVisible("IsEnabled", true);

                SetVisible("IsTrusted", true);

                SetVisible("OnDelete", false);

                SetVisible("OnUpdate", false);

                SetVisible("PadIndex", false);

                SetVisible("FillfactorBrowsable", false);

                SetVisible("IgnoreDupKey", false);

                SetVisible("StatisticsNorecompute", false);

                SetVisible("AllowRowLocks", false);

                SetVisible("AllowPageLocks", false);
            }

            // Below major version 9 these index options are hidden for every type, matching
            // generateIndexOptionsStr, which then scripts only FILLFACTOR.
            if (_tableProperties.Connection.Version.Major<9)
            {
                SetVisible("PadIndex", false);

                SetVisible("IgnoreDupKey", false);

                SetVisible("StatisticsNorecompute", false);

                SetVisible("AllowRowLocks", false);

                SetVisible("AllowPageLocks", false);

            }

            // UDT and Azure tables hide fill factor, replication and all storage and partitioning
            // choices.
            if (_tableProperties.IsUdt || _tableProperties.IsAzure)
            {
                SetVisible("FillfactorBrowsable", false);

                SetVisible("FilegroupBrowsable", false);

                SetVisible("IsPartitioned", false);

                SetVisible("StoragePS", false);

                SetVisible("PartitionColumn", false);

                SetVisible("StoragePSFilestream", false);

                SetVisible("FilestreamFGBrowsable", false);

                SetVisible("ApplyForReplication", false);

                SetVisible("PadIndex", false);

                SetVisible("AllowRowLocks", false);

                SetVisible("AllowPageLocks", false);
            }
            // UDT tables additionally lose every foreign-key option and statistics recompute.
            if (_tableProperties.IsUdt)
            {
                SetVisible("ForeignTableOwnerBrowsable", false);

                SetVisible("ForeignTableNameBrowsable", false);

                SetVisible("ForeignColumnsListBrowsable", false);

                SetVisible("StatisticsNorecompute", false);

                SetVisible("OnDelete", false);

                SetVisible("OnUpdate", false);
            }
            // Hidden wherever ExtendedProperties would be unusable: UDT tables, and Azure, where
            // the getter returns null.
            SetVisible("ExtendedProperties", !_tableProperties.IsUdt && !_tableProperties.IsAzure);
        }

        #region Methods

        /// <summary>
        /// Every effective property change ends here, raising the base class's update event with
        /// this instance as sender.
        /// </summary>
        private void notifyAboutChanges()
        {
            OnPropertiesUpdated(this, null);
        }

        /// <summary>
        /// Builds prefix + owner_table + "_n" for the first n from 1 to 1999 that
        /// checkConstraintNameForUnique accepts. Example: a PK on dbo.Orders with no conflicting
        /// names gives PK_dbo_Orders_1. Missing table or owner names get fixed placeholders.
        /// </summary>
        private string generateConstraintName()
        {
            string constraintName = "";
            string tableName = _tableProperties.TableName;
            string owner = _tableProperties.TableOwner;
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = "EmptyTableName";
            }
            if (string.IsNullOrEmpty(owner))
            {
                owner = "EmptyTableOwner";
            }
            string ownTable = owner + "_" + tableName;
            
            // A type outside these four leaves the prefix empty.
            switch (ConstraintType)
            {
                case EnumConstraintType.Check:
                    constraintName = "C_";
                    break;
                case EnumConstraintType.FK:
                    constraintName = "FK_";
                    break;
                case EnumConstraintType.PK:
                    constraintName = "PK_";
                    break;
                case EnumConstraintType.Uniq:
                    constraintName = "U_";
                    break;
            }

            for (int i = 1; i < 2000; i++)
            {
                string s = constraintName + ownTable + "_" + i;
                if (checkConstraintNameForUnique(s))
                {
                    return s;
                }
            }
            // When every numbered candidate is rejected, a time-seeded random number after a
            // double underscore is used without a further uniqueness check.
            Random r = new Random((int)DateTime.Now.Ticks);
            return constraintName + ownTable + "__" + r.Next();
        }

        /// <summary>
        /// Rejects empty names, names already used by another constraint of the table
        /// (case-insensitive), and any candidate whose numeric suffix after the last underscore
        /// equals such a suffix on an existing name, whatever the prefix. With PK_dbo_T_1 present,
        /// FK_dbo_T_1 is refused because both end in 1, so the FK gets FK_dbo_T_2. File-table
        /// system names are checked last.
        /// </summary>
        private bool checkConstraintNameForUnique(string constraintName)
        {
            if (string.IsNullOrEmpty(constraintName))
            {
                return false;
            }
            // Without other constraints only the file-table system names can clash.
            if (_tableProperties.ConstraintsList == null)
            {
                return checkConstraintNameForUniqueFileTableConstraints(constraintName);
            }
            if (_tableProperties.ConstraintsList.Count < 1)
            {
                return checkConstraintNameForUniqueFileTableConstraints(constraintName);
            }
            // -1 means no underscore or a non-numeric suffix, which disables the suffix rule for
            // that side.
            int icn = -1;
            if (constraintName.Contains("_"))
            {
                string s =constraintName.Substring(constraintName.LastIndexOf('_') + 1);
                icn = DoeUtils.ConvertToInt(s, -1);
            }
            foreach (ConstraintProperties consProp in _tableProperties.ConstraintsList)
            {
                if (string.Compare(consProp._constraintName, constraintName,true) == 0)
                {
                    return false;
                }
                int inm = -1;
                string iname = consProp._constraintName;
                if (iname.Contains("_"))
                {
                    string s = iname.Substring(iname.LastIndexOf('_') + 1);
                    inm = DoeUtils.ConvertToInt(s, -1);
                }

                if (icn >= 0 && inm >= 0 && icn == inm)
                {
                    return false;
                }
            }
            return checkConstraintNameForUniqueFileTableConstraints(constraintName);
        }

        /// <summary>
        /// Compares case-insensitively against the three file-table system constraint names when
        /// FileTableProps exists; otherwise every name passes.
        /// </summary>
        bool checkConstraintNameForUniqueFileTableConstraints(string constraintName)
        {
            if (_tableProperties.FileTableProps != null)
            {
                if (string.Compare(_tableProperties.FileTableProps.PrKeyConstraintName, constraintName, true) == 0)
                {
                    return false;
                }
                if (string.Compare(_tableProperties.FileTableProps.StreamIdUniqueConstraintName, constraintName, true) == 0)
                {
                    return false;
                }
                if (string.Compare(_tableProperties.FileTableProps.FiletableFullpathUniqueConstraintName, constraintName, true) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shared bracketing helper for names written into SQL.
        /// </summary>
        private static string br(string str)
        {
            return DoeUtils.EncloseInSquareBrackets(str);
        }

        /// <summary>
        /// Reuses one EditorData and its list, clearing rather than replacing the list, and fetches
        /// the filegroups of the table's database on each call; filestream true keeps only
        /// filestream filegroups, false only the others.
        /// </summary>
        private void prepare_fileGroupEData(bool filestream)
        {
            if (_fileGroupEData == null)
            {
                _fileGroupEData = new EditorData();
            }
            if (_fileGroupEData.ValuesList == null)
            {
                _fileGroupEData.ValuesList = new ArrayList();
            }
            else
            {
                _fileGroupEData.ValuesList.Clear();
            }
            DatabaseFilegroupsTrl dfg 
                = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(_tableProperties.Connection, _tableProperties.TableDatabase);
            foreach (FilegroupProperties fp in dfg.Filegroups)
            {
                if (filestream && fp.Filestream || !filestream && !fp.Filestream)
                {
                    _fileGroupEData.ValuesList.Add(fp.Name);
                }
            }
        }

        /// <summary>
        /// Produces the constraint clause used inside table scripts. The options are stored in
        /// ScriptOptions first, and IsDifferent reuses that stored value. System-defined file-table
        /// constraints, and types disabled by the options, give an empty string, discarding any
        /// CONSTRAINT line already built.
        /// </summary>
        public string SqlScript(ScriptOptions scriptOptions)
        {
            if (IsFileTableSystemDefinedConstraint)
            {
                return string.Empty;
            }
            ScriptOptions=scriptOptions;
            StringBuilder sBuilder = new StringBuilder();
            bool haveResult = false;
            // UDT tables never get a CONSTRAINT name line.
            if (!string.IsNullOrEmpty(ConstraintName) && !_tableProperties.IsUdt)
            {
                sBuilder.AppendFormat("CONSTRAINT {0}", br(ConstraintName));
                sBuilder.AppendLine();
            }
            if (ConstraintType == EnumConstraintType.PK && ScriptOptions.PrimaryKeysEnabled 
                || ConstraintType == EnumConstraintType.Uniq && ScriptOptions.UniqueKeysEnabled)
            {
                haveResult = true;
                if (ConstraintType == EnumConstraintType.Uniq)
                {
                    sBuilder.Append("UNIQUE");
                }
                else if (ConstraintType == EnumConstraintType.PK)
                {
                    sBuilder.Append("PRIMARY KEY");
                }
                
                if (Clustered == EnumBoolTriplicate.True)
                {
                    sBuilder.Append(" CLUSTERED");
                }
                else if (Clustered == EnumBoolTriplicate.False)
                {
                    sBuilder.Append(" NONCLUSTERED");
                }

                // Own columns with sort order. For a clustered PK named PK_dbo_T_1 on column Id
                // the script starts CONSTRAINT br(PK_dbo_T_1), a line break, then PRIMARY KEY
                // CLUSTERED followed by br(Id) and its sort direction in parentheses.
                sBuilder.AppendFormat(" ({0})", GetColumnListOwnStr(false, true));

                string sWith = generateIndexOptionsStr();
                // Length above 3 skips an empty option string, so no bare WITH is written.
                if (sWith.Length> 3)
                {
                    sBuilder.AppendLine();
                    sBuilder.AppendFormat("WITH {0}", sWith);
                }
                
                if (!_tableProperties.IsUdt && !_tableProperties.IsAzure)
                {
                    // A partitioned placement needs both scheme and column, or no ON clause is
                    // written; closing brackets inside names are doubled so they stay valid within
                    // the literal brackets.
                    if (IsPartitioned)
                    {
                        if (!string.IsNullOrEmpty(StoragePS) && !string.IsNullOrEmpty(PartitionColumn))
                        {
                            sBuilder.AppendLine();
                            sBuilder.AppendFormat("ON [{0}]([{1}])", StoragePS.Replace("]", "]]"), PartitionColumn.Replace("]", "]]"));
                            if (IsFilestreamObject && !string.IsNullOrEmpty(StoragePSFilestream))
                            {
                                sBuilder.AppendLine();
                                sBuilder.AppendFormat("FILESTREAM_ON [{0}]", StoragePSFilestream.Replace("]", "]]"));
                            }

                        }
                    }
                    else
                    {
                        // Unpartitioned placement uses the filegroup from StorageFG, which may be
                        // the table's, the chosen one or the default.
                        if (!string.IsNullOrEmpty(StorageFG))
                        {
                            sBuilder.AppendLine();
                            sBuilder.AppendFormat(" ON {0}", br(StorageFG));
                            if (IsFilestreamObject && !string.IsNullOrEmpty(StorageFGFilestream))
                            {
                                sBuilder.AppendLine();
                                sBuilder.AppendFormat("FILESTREAM_ON [{0}]", StorageFGFilestream.Replace("]", "]]"));
                            }
                        }
                    }
                }
                
            }
            else if (ConstraintType == EnumConstraintType.FK && ScriptOptions.ForeignKeysEnabled)
            {
                haveResult = true;
                // FK column lists carry no sort order.
                sBuilder.AppendFormat("FOREIGN KEY ({0})", GetColumnListOwnStr(false, false));
                sBuilder.AppendLine();

                string s = string.Empty;
                // With no referenced columns the list is left out, so REFERENCES names only the
                // target table and its primary key is used.
                if (!string.IsNullOrEmpty(ColumnListToString(ForeignColumnsList)))
                {
                    s = string.Format(" ( {0} )", ColumnListToString(ForeignColumnsList));
                }
                sBuilder.AppendFormat("REFERENCES {0}.{1}{2}", br(ForeignTableOwnerReal), br(ForeignTableNameReal), s);
                // ON DELETE and ON UPDATE lines appear only for values other than NoAction.
                string onDelete = onDeleteAction("ON DELETE", OnDelete);
                if (!string.IsNullOrEmpty(onDelete))
                {
                    sBuilder.AppendLine();
                    sBuilder.AppendLine(onDelete);
                }
                string onUpdate = onDeleteAction("ON UPDATE", OnUpdate);
                if (!string.IsNullOrEmpty(onUpdate))
                {
                    sBuilder.AppendLine();
                    sBuilder.AppendLine(onUpdate);
                }
                if (!ApplyForReplication)
                {
                    sBuilder.AppendLine();
                    sBuilder.Append("NOT FOR REPLICATION");
                }
            }
            else if (ConstraintType == EnumConstraintType.Check && ScriptOptions.ChecksEnabled)
            {
                haveResult = true;
                sBuilder.AppendLine();
                // ApplyForReplication false puts NOT FOR REPLICATION between CHECK and the
                // expression; the expression itself is written unbracketed and unescaped.
                sBuilder.AppendFormat("{0} ( {1} ", ApplyForReplication ? "CHECK" : "CHECK NOT FOR REPLICATION", CheckExpression);
                sBuilder.AppendLine();
                sBuilder.Append(")");
            }

            // Only a generated clause is passed through ScriptUtils.SqueezeScript.
            if (haveResult)
            {
                return ScriptUtils.SqueezeScript(sBuilder.ToString());
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Brackets each name with br and joins them with ", "; null or empty input gives an empty
        /// string.
        /// </summary>
        private static string ColumnListToString(List<string> arr)
        {
            if (arr == null || arr.Count < 1)
            {
                return string.Empty;
            }
            if (arr.Count == 1)
            {
                return br(arr[0]);
            }
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append(br(arr[0]));
            for (int i = 1; i < arr.Count; i++)
            {
                sBuilder.AppendFormat(", {0}", br(arr[i]));
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Cascade, SetDefault and SetNull become their clause after headStr; NoAction and any
        /// other value give an empty string, so the caller writes nothing.
        /// </summary>
        private string onDeleteAction(string headStr, EnumOnDeleteOrUpdate onDeleteEnum)
        {
            string result = "";
            if (onDeleteEnum == EnumOnDeleteOrUpdate.Cascade)
            {
                result = string.Format("{0} CASCADE", headStr);
            }
            else if (onDeleteEnum == EnumOnDeleteOrUpdate.SetDefault)
            {
                result = string.Format("{0} SET DEFAULT", headStr);
            }
            else if (onDeleteEnum == EnumOnDeleteOrUpdate.SetNull)
            {
                result = string.Format("{0} SET NULL", headStr);
            }
            return result;
        }

        /// <summary>
        /// UDT tables get only IGNORE_DUP_KEY; Azure adds STATISTICS_NORECOMPUTE; servers below
        /// major version 9 get only an unparenthesized FILLFACTOR. Otherwise all six options, plus
        /// the storage script from major version 10 on non-sparse tables, are joined by a comma and
        /// line break inside parentheses.
        /// </summary>
        private string generateIndexOptionsStr()
        {
            if (_tableProperties.IsUdt)
            {
                return "( " + strOnOff("IGNORE_DUP_KEY", IgnoreDupKey) + " )";
            }
            if (_tableProperties.IsAzure)
            {
                StringBuilder sBuilder1 = new StringBuilder();
                sBuilder1.AppendFormat("( {0},", strOnOff("IGNORE_DUP_KEY", IgnoreDupKey));
                sBuilder1.AppendLine();
                sBuilder1.AppendFormat(" {0} )", strOnOff("STATISTICS_NORECOMPUTE", StatisticsNorecompute));

                return sBuilder1.ToString();
            }
            if (_tableProperties.Connection.Version.Major < 9)
            {
                return "FILLFACTOR = " + Torritix.Common.Attributes.AttributeUtils.GetScriptString(Fillfactor);
            }
            else
            {
                StringBuilder sBuilder = new StringBuilder();
                appendSBuilder(sBuilder, strOnOff("PAD_INDEX", PadIndex));
                appendSBuilder(sBuilder, "FILLFACTOR = " + Torritix.Common.Attributes.AttributeUtils.GetScriptString(Fillfactor));
                appendSBuilder(sBuilder, strOnOff("IGNORE_DUP_KEY", IgnoreDupKey));
                appendSBuilder(sBuilder, strOnOff("STATISTICS_NORECOMPUTE", StatisticsNorecompute));
                appendSBuilder(sBuilder, strOnOff("ALLOW_ROW_LOCKS", AllowRowLocks));
                appendSBuilder(sBuilder, strOnOff("ALLOW_PAGE_LOCKS", AllowPageLocks));
                // For a clustered constraint this is the table's storage script, since
                // StorageProperties delegates to the table.
                if (_tableProperties.Connection.Version.Major >= 10 && !_tableProperties.IsSparseTable)
                {
                    if (StorageProperties != null )
                    {
                        appendSBuilder(sBuilder, StorageProperties.GetScript());
                    }
                }
                // Nothing gathered gives an empty string, so SqlScript writes no WITH clause.
                if (sBuilder.Length > 3)
                {
                    return string.Format("( {0} )", sBuilder);
                }
                else
                {
                    return string.Empty;
                }
            } 
            
        }

        /// <summary>
        /// Skips empty pieces, so undetermined triplicate values vanish without leaving a stray
        /// comma; a separator comes only after text already in the builder.
        /// </summary>
        private void appendSBuilder(StringBuilder sBuilder, string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            if (sBuilder.Length < 2)
            {
                sBuilder.Append(str);
            }
            else
            {
                sBuilder.AppendLine(",");
                sBuilder.Append(str);
            }
        }

        /// <summary>
        /// True gives ON, False gives OFF, and any other value gives an empty string that
        /// appendSBuilder drops.
        /// </summary>
        private string strOnOff(string headStr, EnumBoolTriplicate yesNoValue)
        {
            if (yesNoValue == EnumBoolTriplicate.False)
            {
                return headStr + " = OFF";
            }
            if (yesNoValue == EnumBoolTriplicate.True)
            {
                return headStr + " = ON";
            }
            return "";
        }

        /// <summary>
        /// Creates an equivalent constraint bound to another table by copying fields directly,
        /// bypassing setters, so no notifications or table events fire. The auto-name flag, the
        /// original-constraint link and ItIsOldConstraint are not carried over, so the copy reports
        /// its stored raw name.
        /// </summary>
        public ConstraintProperties Copy(TableProperties tableProperties)
        {
            ConstraintProperties cnstr = new ConstraintProperties(tableProperties);
            cnstr._constraintName = _constraintName;
            cnstr._clustered = _clustered;
            cnstr._filegroup = _filegroup;
            cnstr._checkExpression = _checkExpression;
            cnstr._constraintType = _constraintType;
            cnstr._applyForReplication = _applyForReplication;
            cnstr._isEnabled = _isEnabled;
            cnstr._isTrusted = _isTrusted;
            cnstr._onDelete = _onDelete;
            cnstr._onUpdate = _onUpdate;
            cnstr._fillfactor = _fillfactor;
            cnstr._padIndex = _padIndex;
            cnstr._ignoreDupKey = _ignoreDupKey;
            cnstr._statisticsNorecompute = _statisticsNorecompute;
            cnstr._allowRowLocks = _allowRowLocks;
            cnstr._allowPageLocks = _allowPageLocks;
            // Keeps the same Id, so the copy and its source identify as the same constraint.
            cnstr._id = _id;
            // The referenced table is rebuilt against the target table rather than shared with the
            // source.
            cnstr._foreignTable = new ForeignTableProperties(tableProperties);
            cnstr._foreignTable.ForeignTableOwner = _foreignTable.ForeignTableOwner;
            cnstr._foreignTable.ForeignTableName = _foreignTable.ForeignTableName;
            cnstr._foreignTable.SelfTableIndicator = _foreignTable.SelfTableIndicator;
            cnstr._isPartitioned = _isPartitioned;
            // Takes the resolved PartitionColumn, which is empty unless partitioned and comes from
            // the table when clustered; the column ID is not copied.
            cnstr._partitionColumnName = PartitionColumn;
            cnstr._filegroup = _filegroup;
            cnstr._partitionScheme = _partitionScheme;
            cnstr._filestreamFG = _filestreamFG;
            cnstr._filestreamPS = _filestreamPS;
            // Each own column is recreated against the target table by ID with its sort direction;
            // the target must contain the same IDs for ConstrColumnsListOwnReal to keep them.
            cnstr._columnListOwn = new List<ConstraintColumnClass>();
            foreach (ConstraintColumnClass ccc in _columnListOwn)
            {
                ConstraintColumnClass c 
                    = new ConstraintColumnClass(tableProperties, ccc.ColumnID);
                c.SortDirectionEnum = ccc.SortDirectionEnum;

                cnstr._columnListOwn.Add(c);
            }
            // Referenced columns are copied as plain strings, IDs or names alike.
            cnstr._columnListForeign = new List<string>();
            foreach (string col in _columnListForeign)
            {
                cnstr._columnListForeign.Add(col);
            }

            cnstr._dependColumnsList.Clear();
            foreach (string col in _dependColumnsList)
            {
                cnstr._dependColumnsList.Add(col);
            }

            // Only PK and UNIQUE carry compression; records are deep-cloned from
            // StorageProperties, which for a clustered source holds the table's lists.
            if (ConstraintType == EnumConstraintType.PK || ConstraintType == EnumConstraintType.Uniq)
            {
                cnstr._compression = new List<PartitionCompressionRecord>();
                cnstr._compressionByPartition = new List<PartitionCompressionRecord>();
                foreach (PartitionCompressionRecord pcr in StorageProperties.Compression)
                {
                    cnstr._compression.Add(pcr.CloneDeep(this,this));
                }
                foreach (PartitionCompressionRecord pcr in StorageProperties.CompressionByPartitions)
                {
                    cnstr._compressionByPartition.Add(pcr.CloneDeep(this,this));
                }
            }
            return cnstr;
        }

        /// <summary>
        /// Constraints offer no free-text filegroup: the text is always empty, assignments are
        /// ignored, and AllowFGTxt is false.
        /// </summary>
        [Browsable(false)]
        public string StorageFGTxt
        {
            get
            {
                return string.Empty;
            }
            set
            {
                
            }
        }

        [Browsable(false)]
        public bool AllowFGTxt
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A clustered PK or UNIQUE defers to the table; otherwise partitioning can be edited only
        /// on an existing table whose original constraint was partitioned.
        /// </summary>
        [Browsable(false)]
        public bool IsPartitionedEditable
        {
            get
            {
                if (ConstraintType.ContainsAny(EnumConstraintType.PK, EnumConstraintType.Uniq)
                    && Clustered == EnumBoolTriplicate.True)
                {
                    return _tableProperties.IsPartitionedEditable;
                }
                else
                {
                    return _tableProperties.ActionType != EnumActionType.Create && ConstraintPropertiesOriginal != null
                           && ConstraintPropertiesOriginal.IsPartitioned;
                }
            }
        }

        [Browsable(false)]
        public bool OriginalObjectIsPartitioned
        {
            get
            {
                return ConstraintPropertiesOriginal != null && ConstraintPropertiesOriginal.IsPartitioned;
            }
        }

        /// <summary>
        /// Clustered constraints read and write the table's compression lists; others use their
        /// own.
        /// </summary>
        public List<PartitionCompressionRecord> Compression
        {
            get
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    return _tableProperties.Compression;
                }
                else
                {
                    return _compression;
                }
            }
            set
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    _tableProperties.Compression = value;
                }
                else
                {
                    _compression = value;
                }
            }
        }

        /// <summary>
        /// Same delegation rule as Compression, for per-partition records.
        /// </summary>
        public List<PartitionCompressionRecord> CompressionByPartitions
        {
            get
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    return _tableProperties.CompressionByPartitions;
                }
                else
                {
                    return _compressionByPartition;
                }
            }
            set
            {
                if (Clustered == EnumBoolTriplicate.True)
                {
                    _tableProperties.CompressionByPartitions = value;
                }
                else
                {
                    _compressionByPartition = value;
                }
            }
        }

        /// <summary>
        /// Counts rows through StorageProperties.CountRows over the current compression lists,
        /// which come from the table when clustered.
        /// </summary>
        public long TotalRows
        {
            get
            {
                return StorageProperties.CountRows(Compression, CompressionByPartitions);
            }
        }

        #region Sparse
        public bool IsSparseTable
        {
            get
            {
                return _tableProperties.IsSparseTable;
            }
        }
        #endregion

        #region ITableOrViewGeneral

        /// <summary>
        /// Describe the owning table to code that takes an ITableOrViewGeneral, such as
        /// StorageProperties; ObjectType is always Table and the index name is the constraint name.
        /// </summary>
        [Browsable(false)]
        public ToadObjectType ObjectType
        {
            get { return ToadObjectType.Table; }
        }

        [Browsable(false)]
        public string ObjectSchema
        {
            get { return _tableProperties.TableOwner; }
        }

        [Browsable(false)]
        public string ObjectName
        {
            get { return _tableProperties.TableName; }
        }

        [Browsable(false)]
        public string IndexName
        {
            get { return ConstraintName; }
        }

        [Browsable(false)]
        public string Database
        {
            get { return _tableProperties.TableDatabase; }
        }

        [Browsable(false)]
        public EnumActionType ActionTypeObject
        {
            get { return _tableProperties.ActionType; }
        }

        [Browsable(false)]
        public string ObjectSchemaOriginal
        {
            get { return _tableProperties.ObjectSchemaOriginal; }
        }

        [Browsable(false)]
        public string ObjectNameOriginal
        {
            get { return _tableProperties.ObjectNameOriginal; }
        }

        [Browsable(false)]
        public string IndexNameOriginal
        {
            get { return ConstraintNameOriginal; }
        }

        [Browsable(false)]
        public string DatabaseOriginal
        {
            get { return _tableProperties.DatabaseOriginal; }
        }

        #endregion

        /// <summary>
        /// Compares the generated scripts. Both sides use this instance's ScriptOptions, as set by
        /// its last SqlScript call, and the call also overwrites constraintRecord's ScriptOptions.
        /// </summary>
        public bool IsDifferent(ConstraintProperties constraintRecord)
        {
            return SqlScript(ScriptOptions) != constraintRecord.SqlScript(ScriptOptions);
        }


        /// <summary>
        /// Temporarily neutralizes the name and/or compression on both sides, compares the scripts,
        /// then restores the saved values.
        /// </summary>
        public bool IsDifferent(ConstraintProperties constraintRecord, bool ignoreName, bool ignoreCompression)
        {
            bool oldTableLoading = _tableProperties.LoadingIndicator;
            bool newTableLoading = constraintRecord._tableProperties.LoadingIndicator;
            string oldConstraintName = ConstraintName;
            string newConstraintName = constraintRecord.ConstraintName;
            List<PartitionCompressionRecord> oldCompression = this.Compression;
            List<PartitionCompressionRecord> newCompression = constraintRecord.Compression;
            List<PartitionCompressionRecord> oldCompressionByPartitions = this.CompressionByPartitions;
            List<PartitionCompressionRecord> newCompressionByPartitions = constraintRecord.CompressionByPartitions;
            if (ignoreName)
            {
                // Raising LoadingIndicator makes the name setter store FakeName with auto-naming
                // off, so both getters return FakeName rather than a generated suggestion.
                _tableProperties.LoadingIndicator = true;
                constraintRecord._tableProperties.LoadingIndicator = true;
                ConstraintName = "FakeName";
                constraintRecord.ConstraintName = "FakeName";
            }
            // While clustered, these assignments clear the table's own compression lists until
            // they are restored below.
            if (ignoreCompression)
            {  
                _tableProperties.LoadingIndicator = true;
                constraintRecord._tableProperties.LoadingIndicator = true;
                this.Compression = null;
                this.CompressionByPartitions = null;
                constraintRecord.Compression = null;
                constraintRecord.CompressionByPartitions = null;
            }
            bool result = IsDifferent(constraintRecord);
            // Restoring goes through the setters while the loading flags may still be raised, so
            // when either option is set the auto-name flag ends false on both sides; the loading
            // flags are put back last.
            ConstraintName = oldConstraintName;
            newConstraintName = constraintRecord.ConstraintName = newConstraintName;
            this.Compression = oldCompression;
            constraintRecord.Compression = newCompression;
            this.CompressionByPartitions = oldCompressionByPartitions;
            constraintRecord.CompressionByPartitions = newCompressionByPartitions;
            constraintRecord._tableProperties.LoadingIndicator = newTableLoading;
            _tableProperties.LoadingIndicator = oldTableLoading;
            return result;
        }

        public bool IsDifferentExtendedProperties(ConstraintProperties constraintProperties)
        {
            return true;
        }

        /// <summary>
        /// Without an original there is nothing to compare with, so the answer is no. Keeping the
        /// type is allowed, and so is swapping between PK and UNIQUE: original UNIQUE now PK
        /// passes, original check now FK does not.
        /// </summary>
        public bool CanChangeConstraintType()
        {
            if (ConstraintPropertiesOriginal == null)
            {
                return false;
            }
            if (ConstraintType == ConstraintPropertiesOriginal.ConstraintType)
            {
                return true;
            }
            if (!ConstraintType.ContainsAny(EnumConstraintType.PK, EnumConstraintType.Uniq))
            {
                return false;
            }
            if (!ConstraintPropertiesOriginal.ConstraintType.ContainsAny(EnumConstraintType.PK, EnumConstraintType.Uniq))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Searches the raw own list, unresolved entries included, and returns the position of the
        /// first matching column ID or -1.
        /// </summary>
        public int GetConstraintColumnListIndexByID(string id)
        {
            if (ConstrColumnsListOwn != null && ConstrColumnsListOwn.Count > 0)
            {
                for (int i = 0; i < ConstrColumnsListOwn.Count; i++)
                {
                    if (ConstrColumnsListOwn[i].ColumnID == id)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        #endregion
    }
}
