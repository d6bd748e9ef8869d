/*
 * Holds the options for shrinking one database and shows them in a globalized property grid. The
 * database name and size figures are read-only and come from a DatabasePropertiesTrl; the shrink
 * mode, reorganize flag and target free-space percentage are editable. CalculateEditable locks the
 * reorganize and percentage options under TRUNCATEONLY, the same rule GetScriptSrinkDatabase uses
 * when it decides whether to emit the percentage. The script method turns the current state into a
 * DBCC SHRINKDATABASE statement, and RefreshReadonlyOptions re-reads the size figures from the
 * translator.
 */
using System.Drawing.Design;
using System.Text;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Util;

using CommonUtils = Quest.Toad.SqlServer.Common.ScriptUtils;

namespace Quest.Toad.SqlServer.Doe.Databases.Shrink
{
    internal sealed class DatabaseShrinkProperties : BaseGlobalizedObject, System.ICloneable
    {
        private DatabasePropertiesTrl m_databaseTrl;
        private DatabaseShrinkActionEnum shrinkMode = DatabaseShrinkActionEnum.NONE;
        private string databaseName;
        private string allocatedSpace;
        private string availableSpace;
        private bool reorganizeFiles;
        
        /// <summary>
        /// Stored as a whole percentage from 0 to 99; it starts at 0 and is exposed as a string
        /// through MaximumSpace.
        /// </summary>
        private int maximumSpace;

        public DatabaseShrinkProperties(DatabasePropertiesTrl databaseTrl)
            : base()
        {
            this.m_databaseTrl = databaseTrl;
            databaseName = m_databaseTrl.DatabaseName;
            // Both size strings are formatted once here and stay fixed until
            // RefreshReadonlyOptions rebuilds them.
            allocatedSpace = Global.GetString(typeof(DatabaseShrinkProperties), "{0} MB", m_databaseTrl.TotalSize);
            availableSpace = Global.GetString(typeof(DatabaseShrinkProperties), "{0} MB", m_databaseTrl.UnallocatedSpace);
        }

        [GlobalizedCategory(" General")]
        [GlobalizedDescription("Selected database name.")]
        [GlobalizedName("Database name")]
        [PropertyOrder(0)]
        [System.ComponentModel.Browsable(true)]
        public string DatabaseName
        {
            get { return databaseName; }
        }

        [GlobalizedCategory(" General")]
        [GlobalizedDescription("Currently allocated space for database.")]
        [GlobalizedName("Currently allocated space")]
        [PropertyOrder(1)]
        [System.ComponentModel.Browsable(true)]
        public string AllocatedSpace
        {
            get { return allocatedSpace; }
        }

        [GlobalizedCategory(" General")]
        [GlobalizedDescription("Available free space in database files.")]
        [GlobalizedName("Available free space")]
        [PropertyOrder(2)]
        [System.ComponentModel.Browsable(true)]
        public string AvailableSpace
        {
            get { return availableSpace; }
        }

        [GlobalizedCategory("Advanced")]
        [GlobalizedName("Use truncate option for shrinking")]
        [System.ComponentModel.Browsable(true)]
        [PropertyOrder(3)]
        public DatabaseShrinkActionEnum ShrinkMode
        {
            get { return shrinkMode; }
            set
            {
                // Changing the mode changes what CalculateEditable allows for ReorganizeFiles and
                // MaximumSpace, so the update is announced.
                shrinkMode = value;
                OnPropertiesUpdated();
            }
        }


        [GlobalizedCategory("Advanced")]
        [GlobalizedDescription("Reorganize files before releasing unused space.")]
        [GlobalizedName("Reorganize files")]
        [System.ComponentModel.Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [System.ComponentModel.Browsable(true)]
        [PropertyOrder(4)]
        public bool ReorganizeFiles
        {
            get { return reorganizeFiles; }

            set
            {
                // Whether MaximumSpace is editable depends on this flag, so this change is
                // announced as well.
                reorganizeFiles = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Advanced")]
        [GlobalizedDescription("Maximum free space in files after shrinking.")]
        [GlobalizedName("Free space in files (%)")]
        [System.ComponentModel.Editor(typeof(FillFactorEditor), typeof(UITypeEditor))]
        [FillFactorEditorAttribute(Common.Enums.EnumFillfactorBrief._10, Common.Enums.EnumFillfactorBrief._90)]
        [System.ComponentModel.Browsable(true)]
        [PropertyOrder(5)]
        public string MaximumSpace
        {
            get { return maximumSpace.ToString(); }

            set
            {
                // Text that does not parse as an int is ignored and the previous value stays;
                // parsed values are clamped to 0..99, so "150" stores 99, "-5" stores 0 and "abc"
                // leaves the value unchanged.
                int max = 0;
                if (int.TryParse(value, out max))
                {
                    if (max < 0)
                    {
                        maximumSpace = 0;
                        return;
                    }
                    if (max > 99)
                    {
                        maximumSpace = 99;
                        return;
                    }
                    maximumSpace = max;
                }
            }
        }

        protected override void CalculateEditable()
        {
            SetEditable("DatabaseName", false);
            SetEditable("AvailableSpace", false);
            SetEditable("AllocatedSpace", false);
            SetEditable("ShrinkMode", true);
            // TRUNCATEONLY locks ReorganizeFiles, and MaximumSpace is editable only when
            // reorganizing is on and the mode is not TRUNCATEONLY, the same condition under which
            // the script includes the percentage.
            SetEditable("ReorganizeFiles", !(shrinkMode == DatabaseShrinkActionEnum.TRUNCATEONLY));
            SetEditable("MaximumSpace", reorganizeFiles && !(shrinkMode == DatabaseShrinkActionEnum.TRUNCATEONLY));
        }

        protected override void CalculateVisible()
        {
            SetVisible("DatabaseName", true);
            SetVisible("AvailableSpace", true);
            SetVisible("AllocatedSpace", true);
            SetVisible("ShrinkMode", true);
            SetVisible("ReorganizeFiles", true);
            SetVisible("MaximumSpace", true);
        }        

        #region ICloneable Members
        public object Clone()
        {
            // The clone shares the same database translator and copies shrinkMode, so a
            // clone keeps the chosen mode.
            return new DatabaseShrinkProperties(m_databaseTrl)
            {
                shrinkMode = shrinkMode,
                databaseName = databaseName,
                allocatedSpace = allocatedSpace,
                availableSpace = availableSpace,
                reorganizeFiles = reorganizeFiles,
                MaximumSpace = MaximumSpace,
            };
        }
        #endregion
        /// <summary>
        /// Builds the shrink statement for sDatabaseName, which is passed in and can differ from
        /// the DatabaseName property. It appends the database-change text from CommonUtils, then
        /// the DBCC SHRINKDATABASE call with the enclosed name, an optional percentage and an
        /// optional mode argument, and finally the semicolon and GO chosen by scriptOptions. For
        /// example, with reorganizing on, MaximumSpace 10 and a mode whose script string is empty,
        /// the call reads DBCC SHRINKDATABASE(name, 10).
        /// </summary>
        internal string GetScriptSrinkDatabase(string sDatabaseName, ScriptOptions scriptOptions)
        {
            var sb = new StringBuilder(CommonUtils.DefaultObjectScriptLength);

            CommonUtils.GetScriptChangeDB(sDatabaseName, sb, scriptOptions);

            sb.Append(ConstStrings.SqlKeyWord_DBCC).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_SHRINKDATABASE);
            sb.Append(ConstStrings.SqlDelimiter_RoundOpen).Append(DoeUtils.EncloseInScriptString(sDatabaseName));
            // The percentage comes from MaximumSpace, the clamped integer as text, and is left out
            // whenever reorganizing is off or the mode is TRUNCATEONLY.
            if(reorganizeFiles && shrinkMode != DatabaseShrinkActionEnum.TRUNCATEONLY)
                sb.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank).Append(MaximumSpace);
            // The mode's script string comes from an attribute on the enum value; when it is
            // empty, no mode argument is appended.
            if (!string.IsNullOrEmpty(Torritix.Common.Attributes.AttributeUtils.GetScriptString(this.shrinkMode)))
                sb.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank).Append(Torritix.Common.Attributes.AttributeUtils.GetScriptString(this.shrinkMode));

            sb.Append(ConstStrings.SqlDelimiter_RoundClose);

            CommonUtils.AppendSemicolumnAndGo(sb, scriptOptions);

            return sb.ToString();            
        }

        internal void RefreshReadonlyOptions()
        {
            // The cache is invalidated first so that TotalSize and UnallocatedSpace are read again
            // rather than taken from earlier cached values.
            m_databaseTrl.InvalidateCache();
            allocatedSpace = Global.GetString(typeof(DatabaseShrinkProperties), "{0} MB", m_databaseTrl.TotalSize);
            availableSpace = Global.GetString(typeof(DatabaseShrinkProperties), "{0} MB", m_databaseTrl.UnallocatedSpace);
            // The two rebuilt strings are announced through the same update path that the editable
            // properties use.
            OnPropertiesUpdated();
        }
    }
}
