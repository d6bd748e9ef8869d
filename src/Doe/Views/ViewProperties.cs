using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using System.Drawing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Views
{
    /// <summary>
    /// This class represents properties of SQL Server View
    /// </summary>
    public sealed class ViewProperties : BaseSqlObjectProperties, ICloneable
    {
        #region Const

        /// <summary>
        /// Name ("with check option") of the database property
        /// </summary>
        public const string WithCheckOption_PropertyName = "WithCheckOption";

        /// <summary>
        /// Name ("view metadata") of the database property
        /// </summary>
        public const string ViewMetadata_PropertyName = "ViewMetadata";

        /// <summary>
        /// Name ("is encrypted") of the database property
        /// </summary>
        public const string IsEncrypted_PropertyName = "IsEncrypted";

        #endregion

        #region Fields

        /// <summary>
        /// Holds <see cref="DatabaseVersionVal"/>
        /// </summary>
        private DatabaseVersion _databaseVersionVal;

        /// <summary>
        /// Holds the value of the <see cref="Columns"/> property
        /// </summary>
        private List<ViewColumnProperties> _listColumns;

        /// <summary>
        /// Holds the view script document
        /// </summary>
        private QP5ParserDocument _qp5ParserDocument;

        /// <summary>
        /// Holds the object body
        /// </summary>
        private String _sBody;

        /// <summary>
        /// Holds the value of the <see cref="IsEncrypted"/> property
        /// </summary>
        private Boolean _bIsEncrypted;

        /// <summary>
        /// Holds the value of the <see cref="ShemaBinding"/> property
        /// </summary>
        private Boolean _schemaBinding;

        /// <summary>
        /// Holds the value of the <see cref="ViewMetadata"/> property
        /// </summary>
        private Boolean _viewMetadata;

        /// <summary>
        /// Holds the value of the <see cref="WithCheckOption"/> property
        /// </summary>
        private Boolean _withCheckOption;

        /// <summary>
        /// Holds the value of the <see cref="AnsiNulls"/> property
        /// </summary>
        private Boolean _ansiNulls = true;

        /// <summary>
        /// Holds the value of the <see cref="QuotedIdentifier"/> property
        /// </summary>
        private Boolean _quotedIndentifier = true;

        /// <summary>
        /// Holds the value of the <see cref="ActionType"/> property
        /// </summary>
        private EnumActionType _enumActionType = EnumActionType.CreateLike;

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Creates a new instance of class <see cref="ViewProperties"/>
        /// </summary>
        public ViewProperties()
        {
            // New views start editable and visible by default.
            DefaultEditable = true;
            DefaultVisible = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets/Sets the database version that the view belongs to
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DatabaseVersion DatabaseVersionVal
        {
            get
            {
                return _databaseVersionVal;
            }
            set { _databaseVersionVal = value; }
        }
        /// <summary>
        /// Gets/Sets the typed view columns
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<ViewColumnProperties> Columns
        {
            get { return _listColumns; }
            set { _listColumns = value; }
        }
        /// <summary>
        /// Gets/Sets the script parser document for the view
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QP5ParserDocument ScriptDocument
        {
            get { return _qp5ParserDocument; }
            set { _qp5ParserDocument = value; }
        }
        /// <summary>
        /// Gets/Sets the object body
        /// </summary>
        [Browsable(false)]
        public String Body
        {
            get
            {
                // Body is computed once and cached. Later changes to ScriptDocument or IsEncrypted
                // are not picked up until Body is set to null, which makes the next read compute
                // it again.
                if (_sBody == null)
                {
                    // An encrypted view has no readable definition, so the placeholder text from
                    // DoeUtils stands in for the body.
                    if (IsEncrypted == true)
                    {
                        _sBody = DoeUtils.EncryptedTextString;
                    }
                    else
                    {
                        if (ScriptDocument == null)
                        {
                            _sBody = String.Empty;
                        }
                        else
                        {
                            // Width is the start offset of the body and Height is its end offset.
                            // With Width 20 and Height 75, the body is the 55 characters starting
                            // at index 20.
                            Size distance = QP5Parser.GetSQLObjectBodyOffsets(ScriptDocument, ToadObjectType.SQLView);
                            _sBody = ScriptDocument.Script.Substring(distance.Width, distance.Height - distance.Width);
                        }
                    }
                }
                return _sBody;
            }
            set { _sBody = value; }
        }
        /// <summary>
        /// Gets/Sets the type of the view alter type
        /// </summary>
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _enumActionType; }
            set { _enumActionType = value; }
        }
        /// <summary>
        /// Gets/Sets the value for IsEncrypted view property
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedCategory("Options"), GlobalizedName("Encrypted"), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(BoolConverter))]
        public Boolean IsEncrypted
        {
            get { return _bIsEncrypted; }
            set
            {
                // This is the only view option here that raises OnPropertiesUpdated, and only when
                // the value actually changes. CalculateVisible reads this value to decide whether
                // the ViewMetadata and WithCheckOption rows are shown.
                if (value != _bIsEncrypted)
                {
                    _bIsEncrypted = value;
                    OnPropertiesUpdated(this, null);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the value for ShemaBinding view property
        /// </summary>
        [PropertyOrder(20)]
        [GlobalizedCategory("Options"), GlobalizedName("Schema bound"), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(BoolConverter))]
        public Boolean ShemaBinding
        {
            get { return _schemaBinding; }
            set
            {
                if (value != _schemaBinding)
                {
                    _schemaBinding = value;
                }
            }
        }
        /// <summary>
        /// Gets/Sets the value for ViewMetadata view property
        /// </summary>
        [PropertyOrder(30)]
        [GlobalizedCategory("Options"), GlobalizedName("View metadata"), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(BoolConverter))]
        public Boolean ViewMetadata
        {
            get { return _viewMetadata; }
            set
            {
                if (value != _viewMetadata)
                {
                    _viewMetadata = value;
                }
            }
        }
        /// <summary>
        /// Gets/Sets the value for WithCheckOption view property
        /// </summary>
        [PropertyOrder(40)]
        [GlobalizedCategory("Options"), GlobalizedName("With check option"), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(BoolConverter))]
        public Boolean WithCheckOption
        {
            get { return _withCheckOption; }
            set
            {
                if (value != _withCheckOption)
                {
                    _withCheckOption = value;
                }
            }
        }
        /// <summary>
        /// Gets/Sets the value for QuotedIndentifier view property
        /// </summary>
        [PropertyOrder(50)]
        [GlobalizedName("Quoted identifier")]
        [GlobalizedCategory("Options")]
        public Boolean QuotedIdentifier
        {
            get { return _quotedIndentifier; }
            set
            {
                if (value != _quotedIndentifier)
                {
                    _quotedIndentifier = value;
                }
            }
        }
        /// <summary>
        /// Gets/Sets the value for AnsiNulls view property
        /// </summary>
        [PropertyOrder(60)]
        [GlobalizedCategory("Options"), GlobalizedName("ANSI NULLs")]
        public Boolean AnsiNulls
        {
            get { return _ansiNulls; }
            set
            {
                if (value != _ansiNulls)
                {
                    _ansiNulls = value;
                }
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Copies this properties object
        /// </summary>
        /// <returns>Returns a full copy of this properties object</returns>
        public object Clone()
        {
            ViewProperties clonedProperties = new ViewProperties();
            clonedProperties.DatabaseVersionVal = DatabaseVersionVal;
            clonedProperties.SSPlatforms = SSPlatforms;
            clonedProperties.ObjectId = ObjectId;
            if (ScriptDocument != null)
            {
                // The clone gets its own copy of the document rather than sharing it, because
                // Dispose disposes the document it holds.
                clonedProperties.ScriptDocument = (QP5ParserDocument)ScriptDocument.Clone();
            }
            // Copies the field rather than reading Body, so cloning does not force the lazy body
            // computation. A null body stays null and is later computed from the clone's own
            // document.
            clonedProperties._sBody = _sBody;
            clonedProperties.ViewMetadata = ViewMetadata;
            clonedProperties.ShemaBinding = ShemaBinding;
            // Setting this through the property may raise OnPropertiesUpdated on the new clone
            // when the value is true.
            clonedProperties.IsEncrypted = IsEncrypted;
            clonedProperties.WithCheckOption = WithCheckOption;
            clonedProperties.AnsiNulls = AnsiNulls;
            clonedProperties.QuotedIdentifier = QuotedIdentifier;
            List<ViewColumnProperties> clonedList = new List<ViewColumnProperties>();
            ViewColumnProperties viewColumnTemp;
            // Columns must not be null here.
            foreach (ViewColumnProperties ViewColumn in Columns)
            {
                // Each column becomes a new instance built from its name and alias, so edits to
                // the clone's columns do not reach this object's list.
                viewColumnTemp = new ViewColumnProperties(ViewColumn.ColumnName, ViewColumn.AliasName);
                clonedList.Add(viewColumnTemp);
            }
            clonedProperties.Columns = clonedList;
            clonedProperties.ActionType = ActionType;
            return clonedProperties;
        }
        /// <summary>
        /// Releases used resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After disposal the field is cleared, so a second Dispose call skips this block.
                if (_qp5ParserDocument != null)
                {
                    _qp5ParserDocument.Dispose();
                    _qp5ParserDocument = null;
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets the default value of <see cref="GlobalizedObject.Visible"/> for each property
        /// </summary>
        protected override void CalculateVisible()
        {
            // DatabaseVersionVal is read only when ActionType is CreateLike. In that case, on
            // major versions below 9, ViewMetadata and WithCheckOption are hidden while the view
            // is encrypted. In every other case they are always shown.
            if (ActionType == EnumActionType.CreateLike && DatabaseVersionVal.Major < 9)
            {
                SetVisible(ViewMetadata_PropertyName, !_bIsEncrypted);
                SetVisible(WithCheckOption_PropertyName, !_bIsEncrypted);
            }
            else
            {
                SetVisible(ViewMetadata_PropertyName, true);
                SetVisible(WithCheckOption_PropertyName, true);
            }			
            // The encryption option is hidden on Azure platforms.
            SetVisible(IsEncrypted_PropertyName, !SSPlatforms.IsAzure);
        }

        #endregion

        #region Constants

        /// <summary>
        /// Default length of script
        /// </summary>
        public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;

        #endregion
    }
}
