/*
 * Holds the FileTable settings of a table being created or altered: its directory, its file name
 * collation and the names of its primary key and two unique constraints. Each constraint-name
 * setter also renames the matching entry in the owning table's ConstraintsList, which keeps the
 * two in step. The constructor decides which rows are editable or visible from the table's action
 * type. GetSuggestedConstraintName blanks one of these names for a moment, asks a temporary
 * ConstraintProperties for a suggestion, then puts the old name back.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables.Constraints;

namespace Quest.Toad.SqlServer.Doe.Tables
{
    /// <summary>
    /// Same file table properties
    /// </summary>
    public class FileTableProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// The owning table supplies the action type, the connection and the constraint list used
        /// below.
        /// </summary>
        private TableProperties _tableProperties;
        /// <summary>
        /// Each name starts as an empty string rather than null, so the getters return empty until
        /// a value is set.
        /// </summary>
        private string _prKeyConstraintName = string.Empty;
        private string _streamIdUniqueConstraintName = string.Empty;
        private string _filetableFullpathUniqueConstraintName = string.Empty;
        private string _filetableDirectory = string.Empty;
        private string _filenameCollation = string.Empty;

        public FileTableProperties(TableProperties tableProps)
        {
            _tableProperties = tableProps;
            // In Alter mode every row defaults to read-only, except FiletableDirectory, which
            // stays editable in both modes.
            var isAlter = tableProps.ActionType == EnumActionType.Alter;
            DefaultVisible = true;
            DefaultEditable = !isAlter;
            SetEditable("FiletableDirectory", true); //always set true
            // One collation row shows at a time: the read-only FileNameCollation when altering,
            // and the CollationBrowsable editor when creating. Both rows use order 20 and the same
            // display name.
            SetEditable("FileNameCollation", false);
            SetVisible("FileNameCollation", isAlter);
            SetVisible("CollationBrowsable", !isAlter);
        }

        #region Properties

        [PropertyOrder(10)]
        [GlobalizedCategory("FileTable")]
        [GlobalizedName("FileTable directory")]
        public string FiletableDirectory
        {
            get { return _filetableDirectory; }
            set { _filetableDirectory = value; }
        }

        [PropertyOrder(20)]
        [GlobalizedCategory("FileTable")]
        [GlobalizedName("File name collation")]
        [Editor(typeof(CollationEditor), typeof(UITypeEditor))]
        public EditorData CollationBrowsable
        {
            get
            {
                // The editor gets the current collation as both text and value, the table's
                // connection, and a second EditorData that carries the action type in
                // ExtendedProperties.
                var ed = new EditorData(FileNameCollation);
                var ed2 = new EditorData(_tableProperties.ActionType.ToString());
                ed2.ObjectValue = _tableProperties.ActionType;
                ed.ObjectValue = FileNameCollation;
                ed.Connection = _tableProperties.Connection;
                ed.ExtendedProperties = ed2;
                // BanEdit blocks the editor whenever the row is read-only or hidden. For example,
                // it is always set in Alter mode, because the row is hidden then.
                ed.BanEdit = !GetEditable("CollationBrowsable") ||
                             !GetVisible("CollationBrowsable");
                return ed;
            }
            set
            {
                // A null from the editor leaves the collation unchanged; otherwise the chosen
                // value is stored as trimmed text.
                if (value != null)
                {
                    FileNameCollation = value.ObjectValue.ToString().Trim();
                }
            }
        }

        [PropertyOrder(20)]
        [GlobalizedCategory("FileTable")]
        [GlobalizedName("File name collation")]
        public string FileNameCollation
        {
            get { return _filenameCollation; }
            set { _filenameCollation = value; }
        }

        [PropertyOrder(30)]
        [GlobalizedCategory("FileTable")]
        [GlobalizedName("FileTable primary key constraint name")]
        [Editor(typeof(FileTableConstraintNameEditor), typeof(UITypeEditor))]
        public string PrKeyConstraintName
        {
            get { return _prKeyConstraintName; }
            set
            {
                // Only a real change touches the constraint list. The new name goes to the first
                // PK entry found; if there is none, only this field changes.
                if (_prKeyConstraintName != value)
                {
                    _prKeyConstraintName = value;
                    foreach (var pr in _tableProperties.ConstraintsList)
                    {
                        if (pr.ConstraintType == EnumConstraintType.PK)
                        {
                            pr.ConstraintName = value; //set the constraint name
                            break;
                        }
                    }
                }
            }
        }

        [PropertyOrder(40)]
        [GlobalizedCategory("FileTable")]
        [GlobalizedName("FileTable streamid unique constraint name")]
        [Editor(typeof(FileTableConstraintNameEditor), typeof(UITypeEditor))]
        public string StreamIdUniqueConstraintName
        {
            get { return _streamIdUniqueConstraintName; }
            set
            {
                if (_streamIdUniqueConstraintName != value)
                {
                    _streamIdUniqueConstraintName = value;
                    foreach (var pr in _tableProperties.ConstraintsList)
                    {
                        // The two unique constraints are told apart by FileTableSpecificConstraint
                        // rather than ConstraintType, and only the first match is renamed.
                        if (pr.FileTableSpecificConstraint ==
                            EnumFileTableSpecificConstraintType.FileTablesSreamidUniqC)
                        {
                            pr.ConstraintName = value;
                            break;
                        }
                    }
                }
            }
        }

        [PropertyOrder(50)]
        [Editor(typeof(FileTableConstraintNameEditor), typeof(UITypeEditor))]
        [GlobalizedCategory("FileTable")]
        [GlobalizedName("FileTable fullpath unique constraint name")]
        public string FiletableFullpathUniqueConstraintName
        {
            get { return _filetableFullpathUniqueConstraintName; }
            set
            {
                if (_filetableFullpathUniqueConstraintName != value)
                {
                    _filetableFullpathUniqueConstraintName = value;
                    foreach (var pr in _tableProperties.ConstraintsList)
                    {
                        // Same pattern for the full-path unique constraint: the first entry of
                        // this kind is renamed and any later ones are left alone.
                        if (pr.FileTableSpecificConstraint ==
                            EnumFileTableSpecificConstraintType.FileTableFullpathUniqC)
                        {
                            pr.ConstraintName = value; //set the constraint name
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the suggested name of the constraint.
        /// </summary>
        /// <param name="constraintPropertyName">Name of the constraint property.</param>
        /// <returns></returns>
        public string GetSuggestedConstraintName(string constraintPropertyName)
        {
            // Only the exact, case-sensitive name "PrKeyConstraintName" asks for a PK suggestion;
            // any other name asks for a UK.
            var conType = constraintPropertyName == "PrKeyConstraintName"
                              ? EnumConstraintType.PK
                              : EnumConstraintType.UK;
            // This blanks the current name through its setter, which also blanks the matching list
            // entry, and keeps the old name in cc. The suggestion is therefore computed while this
            // constraint has no name.
            var cc = GetNameAndSetNameConstraint(constraintPropertyName, string.Empty);
            // A temporary ConstraintProperties for the same table supplies ConstraintNameSuggested
            // and is disposed right after the name is read.
            var cp = new ConstraintProperties(_tableProperties);
            cp.ConstraintType = conType;
            var suggName = cp.ConstraintNameSuggested;
            ((GlobalizedObject)cp).Dispose();
            cp = null;
            // The saved name goes back through the same setter, so the field and the table's
            // constraint entry end up as they were before the call.
            GetNameAndSetNameConstraint(constraintPropertyName, cc);
            return suggName;
        }

        private string GetNameAndSetNameConstraint(string propertyName, string newValue)
        {
            var currentConstraintName = string.Empty;
            // Property names are matched case-insensitively here. Each branch returns the old
            // value and assigns newValue through the public setter; an unknown name returns an
            // empty string and changes nothing.
            if (string.Compare(propertyName, "PrKeyConstraintName", true) == 0)
            {
                currentConstraintName = PrKeyConstraintName;
                PrKeyConstraintName = newValue;
            }
            else if (string.Compare(propertyName, "StreamIdUniqueConstraintName", true) == 0)
            {
                currentConstraintName = StreamIdUniqueConstraintName;
                StreamIdUniqueConstraintName = newValue;
            }
            else if (string.Compare(propertyName, "FiletableFullpathUniqueConstraintName", true) == 0)
            {
                currentConstraintName = FiletableFullpathUniqueConstraintName;
                FiletableFullpathUniqueConstraintName = newValue;
            }
            return currentConstraintName;
        }

        #endregion
    }
}
