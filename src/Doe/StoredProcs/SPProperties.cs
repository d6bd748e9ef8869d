using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Common.Events;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Editors.TrlEditors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Compare.General.SysInterfaces;
using Db = Quest.Toad.Db;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.StoredProcs
{
    /// <summary>
    /// Represents properties of a stored procedure (which is used, for example, by a corresponding database object editor).
    /// </summary>
    [RelatedPropertiesPair(SPProperties.ExecutePrincipalNameBrowsable_Items_PropertyName, SPProperties.ExecutePrincipalNameBrowsable_AdditionalItems_PropertyName)]
    [RelatedPropertiesPair(SPProperties.ExecutePrincipalNameBrowsable_PropertyName, SPProperties.ExecutePrincipalNameBrowsable_AdditionalItems_PropertyName)]
    public sealed class SPProperties : BaseSqlObjectProperties, ICloneable, IEquatable<SPProperties>
    {
        #region [Constants]

        public const string Parameters_PropertyName = "Parameters";
        public const string ParametersReadonly_PropertyName = "ParametersReadonly";
        public const string RecompileEnabled_PropertyName = "RecompileEnabled";
        public const string IsEncrypted_PropertyName = "IsEncrypted";
        public const string ForReplication_PropertyName = "ForReplication";
        public const string ExecutePrincipalName_PropertyName = "ExecutePrincipalName";
        public const string ExecutePrincipalNameBrowsable_PropertyName = "ExecutePrincipalNameBrowsable";
        public const string ExecutePrincipalNameBrowsable_Items_PropertyName = "ExecutePrincipalNameBrowsable_Items";
        public const string ExecutePrincipalNameBrowsable_AdditionalItems_PropertyName = "ExecutePrincipalNameBrowsable_AdditionalItems";

        #endregion

        #region [Fields: Private]

        private IList<string> _ilstCompareIgnorePropertiesNames;
        private bool _bIsEncrypted;
        private EnumExecuteAsType _enumExecuteAsType;
        private string _sExecutePrincipalName;
        private ITrl _itrlExecutePrincipalNameBrowsable;
        private IEnumerable<string> _ieExecutePrincipalNameBrowsable_AdditionalItems;
        private bool _bForReplication;
        private bool _bRecompileEnabled;
        private ParametersCollection _storedProcParamsCollection;
        private string _sParametersReadonly;
        private QP5ParserDocument _qp5ParserDocument;
        private QP5ParserDocument _qp5ParserDocumentToParse;
        private string _sBody;
        private DBObjectIDStruct _objectIDReference = DBObjectIDStruct.Empty;
        private bool _bAnsiNulls = true;
        private bool _bQuotedId = true;

        #endregion

        #region [Event section]

        #region [RequestTrl]

        private static readonly object s_oRequestTrlEventKey = new object();

        public event EventHandler<TrlEventArgs<SPSqlObject.EnumTrls>> RequestTrl
        {
            add
            {
                this.Events.AddHandler(s_oRequestTrlEventKey, value);
            }
            remove
            {
                this.Events.RemoveHandler(s_oRequestTrlEventKey, value);
            }
        }

        #endregion

        #endregion
        #region [Constructor]

        /// <summary>
        /// Initializes a new instance of <see cref="SPProperties"/> class.
        /// </summary>
        private SPProperties()
        {
            // by default
            DefaultEditable = true;
            DefaultVisible = true;

            // Subscribes to the base PropertiesUpdated event; Dispose removes this handler again,
            // so the two must stay paired.
            Initialize();
        }

        #endregion

        #region [Properties: Public]

        /// <summary>
        /// Indicates the default object of <see cref="SPProperties"/> type.
        /// </summary>
        [Browsable(false)]
        public static SPProperties Default
        {
            get
            {
                // A new object on every call, so changing the returned value never alters what the
                // next caller of Default gets.
                SPProperties retVal = new SPProperties();
                return retVal;
            }
        }

        /// <summary>
        /// Stores script document instance.
        /// </summary>
        [Browsable(false)]
        [CompareIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QP5ParserDocument ScriptDocument
        {
            [DebuggerStepThrough]
            get
            {
                return _qp5ParserDocument;
            }
            [DebuggerStepThrough]
            set
            {
                _qp5ParserDocument = value;
            }
        }

        /// <summary>
        /// Indicates that script loop detecting is invoking.
        /// </summary>
        [Browsable(false)]
        [CompareIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QP5ParserDocument ScriptDocumentToParse
        {
            [DebuggerStepThrough]
            get
            {
                return _qp5ParserDocumentToParse;
            }
            [DebuggerStepThrough]
            set
            {
                _qp5ParserDocumentToParse = value;
            }
        }


        /// <summary>
        /// Gets or sets stored procedure's body script.
        /// </summary>
        [Script]
        [Browsable(false)]
        public string Body
        {
            get
            {
                // The body is computed once and cached; later changes to IsEncrypted or
                // ScriptDocument do not reset it, only assigning Body does.
                if (_sBody == null)
                {
                    // An encrypted procedure has no readable text, so a fixed placeholder stands
                    // in for the body and the script is not parsed.
                    if (IsEncrypted)
                    {
                        _sBody = DoeUtils.EncryptedTextString;
                    }
                    else if (ScriptDocument == null)
                    {
                        _sBody = string.Empty;
                    }
                    else
                    {
                        // calculated range of body stored procedure
                        Size fullBodyRange = QP5Parser.GetSQLObjectBodyOffsets(ScriptDocument, Db.ToadObjectType.Procedure);

                        // set value to body
                        _sBody = ScriptDocument.Script.Substring(fullBodyRange.Width, fullBodyRange.Height - fullBodyRange.Width);
                    }
                }
                return _sBody;
            }
            [DebuggerStepThrough]
            set
            {
                _sBody = value;
            }
        }

        /// <summary>
        /// Gets or sets object id.
        /// </summary>
        [Browsable(false)]
        public DBObjectIDStruct AssemblyReferenceID
        {
            [DebuggerStepThrough]
            get
            {
                return _objectIDReference;
            }
            [DebuggerStepThrough]
            set
            {
                _objectIDReference = value;
            }
        }


        /// <summary>
        /// Gets or sets the stored procedure's parameters.
        /// </summary>
        [Browsable(false)]
        public ParametersCollection Parameters
        {
            [DebuggerStepThrough]
            get { return _storedProcParamsCollection; }
            [DebuggerStepThrough]
            set { _storedProcParamsCollection = value; }
        }

        /// <summary>
        /// Gets parameters of stored procedure as readonly property. For correction work is needed in DPropertyGrid and all-level CombineObject method.
        /// </summary>
        [GlobalizedName(SPProperties.Parameters_PropertyName), PropertyOrder(5), GlobalizedCategory("General")]
        public string ParametersReadonly
        {
            get
            {
                // Built lazily from Parameters and then cached, so the grid shows the parameter
                // text as it was when first read.
                if (_sParametersReadonly == null)
                {
                    RefreshProperty_ParametersReadonly();
                }

                return _sParametersReadonly;
            }
        }

        /// <summary>
        /// Gets or sets the value which specifies whether the procedure is encrypted.
        /// </summary>
        [PropertyOrder(10), GlobalizedName("Encryption"), GlobalizedCategory("Options")]
        [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool IsEncrypted
        {
            [DebuggerStepThrough]
            get
            {
                return _bIsEncrypted;
            }
            [DebuggerStepThrough]
            set
            {
                _bIsEncrypted = value;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the stored procedure will be recompiled on execution.
        /// </summary>
        [PropertyOrder(20), GlobalizedName("Recompile"), GlobalizedCategory("Options")]
        [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool RecompileEnabled
        {
            [DebuggerStepThrough]
            get { return _bRecompileEnabled; }
            [DebuggerStepThrough]
            set { _bRecompileEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the procedure was created specially for executing during replication process.
        /// </summary>
        [PropertyOrder(30), TypeConverter(typeof(BoolConverter)), GlobalizedName("For replication"), GlobalizedCategory("Options")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool ForReplication
        {
            [DebuggerStepThrough]
            get
            {
                return _bForReplication;
            }
            set
            {
                // The event is raised only on a real change, so setting the same value twice does
                // no extra refresh.
                if (_bForReplication != value)
                {
                    _bForReplication = value;

                    // execute PropertiesUpdated event (for inner needs)
                    OnPropertiesUpdated(this, ForReplication ? new EventArgsAdv(ForReplication_PropertyName) : null);
                }
            }
        }


        /// <summary>
        /// ANSI_NULLS
        /// </summary>
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(40)]
        [GlobalizedName("SET ANSI_NULLS ON")]
        [GlobalizedCategory("Options")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool AnsiNulls { [DebuggerStepThrough]get { return _bAnsiNulls; } [DebuggerStepThrough]set { _bAnsiNulls = value; } }

        /// <summary>
        /// Quoted indentifier
        /// </summary>
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(50)]
        [GlobalizedName("SET QUOTED_IDENTIFIER ON")]
        [GlobalizedCategory("Options")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool QuotedIdentifier { [DebuggerStepThrough]get { return _bQuotedId; } [DebuggerStepThrough]set { _bQuotedId = value; } }


        /// <summary>
        /// Gets or sets the type defining how the procedure executes.
        /// </summary>
        [Browsable(false)]
        public EnumExecuteAsType ExecuteContext
        {
            [DebuggerStepThrough]
            get { return _enumExecuteAsType; }
            [DebuggerStepThrough]
            set { _enumExecuteAsType = value; }
        }

        /// <summary>
        /// Gets or sets the name of the login or user to impersonate when executing this procedure. This property is used when UseCustomUser property is set to True.
        /// </summary>
        [Browsable(false)]
        public string ExecutePrincipalName
        {
            [DebuggerStepThrough]
            get { return _sExecutePrincipalName; }
            [DebuggerStepThrough]
            set { _sExecutePrincipalName = value; }
        }


        /// <summary>
        /// Gets or sets user for which the procedure has been executed.
        /// </summary>
        /// <remarks>
        /// <para>This property can contains:</para>
        /// 
        /// <para><see cref="ExecutePrincipalNameBrowsable_Items_PropertyName"/> - user's name for the current stored procedure.</para>
        /// </remarks>
        [CompareIgnore]
        [TrlEditor(SPProperties.ExecutePrincipalNameBrowsable_Items_PropertyName, TrlDisplayType.ValueOnly)]
        [GlobalizedName("User")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(60)]
        [Editor(typeof(CustomTrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ITrl ExecutePrincipalNameBrowsable
        {
            [DebuggerStepThrough]
            get { return _itrlExecutePrincipalNameBrowsable; }
            set
            {
                // Reference comparison, so setting the same instance again skips the lookup below.
                if (_itrlExecutePrincipalNameBrowsable != value)
                {
                    _itrlExecutePrincipalNameBrowsable = value;

                    // name of a user (containing user and local users if available)
                    var sItemName = GetTrlEditorItemName(ExecutePrincipalNameBrowsable_Items_PropertyName);
                    // A plain BaseTrl is one of the execute-as modes rather than a named
                    // principal, so the name is cleared and the mode is found by matching its
                    // globalized name.
                    if (_itrlExecutePrincipalNameBrowsable != null && _itrlExecutePrincipalNameBrowsable.GetType() == typeof(BaseTrl))
                    {
                        ExecutePrincipalName = null;
                        // First throws if no mode's globalized name equals the item name,
                        // including when that name is null.
                        ExecuteContext = Enum.GetValues(typeof(EnumExecuteAsType)).Cast<EnumExecuteAsType>().First(enumItemPar => DoeUtils.GetGlobalizedName(enumItemPar) == sItemName);
                    }
                    else
                    {
                        ExecutePrincipalName = sItemName;
                    }
                }
            }
        }

        /// <summary>
        /// Gets additional items for <see cref="ExecutePrincipalNameBrowsable"/>.
        /// </summary>
        [CompareIgnore]
        [Browsable(false)]
        public ITrl ExecutePrincipalNameBrowsable_Items
        {
            get
            {
                // The list comes from whoever handles RequestTrl; with no handler, or none that
                // sets Handled, this returns null.
                var trl = RaiseRequestTrl(new TrlEventArgs<SPSqlObject.EnumTrls>() { TrlId = SPSqlObject.EnumTrls.UserListTrl });
                return trl;
            }
        }

        /// <summary>
        /// Gets additional items for <see cref="ExecutePrincipalNameBrowsable"/>used for compairing and saving purposes.
        /// </summary>
        [CompareIgnore]
        [Browsable(false)]
        public IEnumerable<string> ExecutePrincipalNameBrowsable_AdditionalItems
        {
            get
            {
                if (_ieExecutePrincipalNameBrowsable_AdditionalItems == null)
                {
                    // Lazy LINQ query, cached unevaluated, so the globalized names are worked out
                    // again each time it is enumerated.
                    _ieExecutePrincipalNameBrowsable_AdditionalItems = Enum.GetValues(typeof(EnumExecuteAsType)).Cast<EnumExecuteAsType>().Select(enumItem => DoeUtils.GetGlobalizedName(enumItem));
                }
                return _ieExecutePrincipalNameBrowsable_AdditionalItems;
            }
        }

        /// <summary>
        /// Get item for specified 'PropertName' and 'ItemName'.
        /// </summary>
        /// <param name="sPropertyName">TrlEditor's property name.</param>
        /// <param name="sItemName">The name of the item.</param>
        /// <param name="bUseAdditionalItems">Indicates whether to get TRL-item from additional items (true) or only from base items list (false).</param>
        /// <returns></returns>
        public ITrl GetTrlEditorItem(string sPropertyName, string sItemName, bool bUseAdditionalItems)
        {
            ITrl retVal = null;

            // additional information about editor
            TrlDisplayType trlDisplayType = TrlDisplayType.ValueOnly;

            #region [Get information about editor by specified property]

            // Only the principal items property is supported; any other name returns null before
            // the editor is queried.
            switch (sPropertyName)
            {
                case ExecutePrincipalNameBrowsable_Items_PropertyName:
                    trlDisplayType = TrlDisplayType.ValueOnly;
                    break;

                default:
                    return retVal;
            }

            #endregion

            // get ITypeDescriptorContext instance for correct work of CustomTrlEditor class
            PropertyDescriptor propertyDesc = GetProperties()[sPropertyName];

            // get TRL's items of SPProperties' property 
            IDictionary<string, string> ideTrlDeletedReferences = null;
            // First throws when no item matches. With bUseAdditionalItems set, only BaseTrl items,
            // the execute-as modes, can match.
            retVal = (ITrl)CustomTrlEditor.GetItems(new TrlEditorAttribute(sPropertyName, trlDisplayType), new TypeDescriptorContext(this, propertyDesc), ref ideTrlDeletedReferences).Cast<BaseListEditor.ListItem>()
                .First(item =>
                {
                        return item.Name == sItemName && (!bUseAdditionalItems || (bUseAdditionalItems && item.Value.GetType() == typeof(BaseTrl)));
                }).Value;

            return retVal;
        }

        #endregion

        #region [Methods: Protected]

        /// <summary>
        /// Calculates editable property visibility. 
        /// </summary>
        protected override void CalculateEditable()
        {
            // Parameters and recompile are locked for replication procedures.
            SetEditable(SPProperties.Parameters_PropertyName, !ForReplication);

            SetEditable(SPProperties.ParametersReadonly_PropertyName, false);

            SetEditable(SPProperties.RecompileEnabled_PropertyName, !ForReplication);
        }

        /// <summary>
        /// Calculates visible properties visibility.
        /// </summary>
        protected override void CalculateVisible()
        {
            base.SetVisible(SPProperties.ParametersReadonly_PropertyName, false);

            base.SetVisible(SPProperties.Parameters_PropertyName, !ForReplication);

            // there are no ForReplication_PropertyName, IsEncrypted_PropertyName properties exposed for SQLAzure db type
            var isAzure = SSPlatforms.IsAzure;

            base.SetVisible(SPProperties.ForReplication_PropertyName, !isAzure);
            base.SetVisible(SPProperties.IsEncrypted_PropertyName, !isAzure);
        }

        #endregion

        #region [Methods: Private]

        /// <summary>
        /// Initializes the instance of <see cref="SPProperties"/>.
        /// </summary>
        private void Initialize()
        {
            base.PropertiesUpdated += OnPropertiesUpdated_StoredProcProperties;
        }

        /// <summary>
        /// Performs some actions when base.PropertiesUpdated event is called. EventArgsAdd.Tag: ForReplication_PropertyName.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertiesUpdated_StoredProcProperties(object sender, EventArgs e)
        {
            // check the arguments
            var ea = e as EventArgsAdv;
            if (ea != null)
            {
                // The tag is cast straight to string, so a non-string tag throws here.
                string sTag = (string)ea.Tag;
                if (!string.IsNullOrEmpty(sTag))
                {
                    switch (sTag)
                    {
                        case ForReplication_PropertyName:
                            {
                                RefreshProperty_ParametersReadonly();
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes property ParametersReadonly.
        /// </summary>
        private void RefreshProperty_ParametersReadonly()
        {
            // Rebuilt from the current Parameters; called on first read and when replication is
            // switched on.
            _sParametersReadonly = ParametersCollection.ConvertToString(Parameters);
        }

        /// <summary>
        /// Get item name for specified TRL-editor.
        /// </summary>
        /// <param name="sPropertyName">TrlEditor's property name.</param>
        /// <returns></returns>
        private string GetTrlEditorItemName(string sPropertyName)
        {
            string retVal = null;

            // additional information about editor
            TrlDisplayType trlDisplayType = TrlDisplayType.ValueOnly;
            ITrl itrl = null;

            #region [Get information about editor by specified property]

            switch (sPropertyName)
            {
                case ExecutePrincipalNameBrowsable_Items_PropertyName:
                    trlDisplayType = TrlDisplayType.ValueOnly;
                    itrl = _itrlExecutePrincipalNameBrowsable;
                    break;

                default:
                    break;
            }

            #endregion

            // get editor's item
            if (itrl != null)
            {
                // A null result is returned when no principal has been selected yet or the
                // property name is not known.
                retVal = TrlEditor.ConvertTrl(new TrlEditorAttribute(sPropertyName, trlDisplayType), itrl);
            }

            return retVal;
        }

        /// <summary>
        /// Raises RequestTrl event to request TRL.
        /// </summary>
        /// <param name="trlEventArgs">Event arguments.</param>
        /// <returns>TRL.</returns>
        private ITrl RaiseRequestTrl(TrlEventArgs<SPSqlObject.EnumTrls> trlEventArgs)
        {
            EventHandler<TrlEventArgs<SPSqlObject.EnumTrls>> requestTrlHandler = (EventHandler<TrlEventArgs<SPSqlObject.EnumTrls>>)(Events[s_oRequestTrlEventKey]);
            if (requestTrlHandler != null)
            {
                requestTrlHandler(this, trlEventArgs);
            }
            // A handler must set Handled for its Trl to be used; otherwise the result is null even
            // if Trl was assigned.
            ITrl itrl = trlEventArgs.Handled ? trlEventArgs.Trl : null;
            return itrl;
        }

        #endregion

        #region [Methods: Test only]

        #region [CompareIgnorePropertiesNames]

        private static IList<string> s_ilstCompareIgnorePropertiesNames_SPProperties = null;

        [Browsable(false)]
        [CompareIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IList<string> CompareIgnorePropertiesNames
        {
            get
            {
                // Each instance caches a reference to the list shared by the type rather than a
                // copy of it.
                if (_ilstCompareIgnorePropertiesNames == null)
                {
                    _ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_SPProperties;
                }
                return _ilstCompareIgnorePropertiesNames;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private static IList<string> CompareIgnorePropertiesNames_SPProperties
        {
            get
            {
                if (s_ilstCompareIgnorePropertiesNames_SPProperties == null)
                {
                    // Worked out once per type from the CompareIgnore attributes and then shared
                    // by all instances.
                    s_ilstCompareIgnorePropertiesNames_SPProperties = AttributesUtils.GetIgnoredPropertyNames(typeof(SPProperties));
                }
                return s_ilstCompareIgnorePropertiesNames_SPProperties;
            }
        }

        #endregion

        /// <summary>
        /// Indicates that two stored procedures are text-equals.
        /// </summary>
        /// <param name="storedProc1"></param>
        /// <param name="storedProc2"></param>
        /// <returns></returns>
        public static bool Equals(SPProperties storedProc1, SPProperties storedProc2)
        {
            // Compares property by property and skips the members marked CompareIgnore, such as
            // the script documents and the principal editor values.
            bool bEquals = DoeUtils.EqualsByProperties(storedProc1, storedProc2, SPProperties.CompareIgnorePropertiesNames_SPProperties);

            return bEquals;
        }

        /// <summary>
        /// Performs a deep copy of instance of this class.
        /// </summary>
        /// <returns></returns>
        override public BaseGlobalizedObject CloneDeep()
        {
            // A shallow copy comes first, so the copy inherits every field, including the cached
            // body and parameter text; AssingAllPropertiesFrom then assigns the properties over
            // it.
            SPProperties retVal = (SPProperties)base.MemberwiseClone();

            retVal.AssingAllPropertiesFrom(this);

            return retVal;
        }

        #endregion

        #region IEquatable<SPProperties> Members

        /// <summary>
        /// Indicates that two stored procedures are text-equals.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(SPProperties other)
        {
            return SPProperties.Equals(this, other);
        }

        #endregion

        #region IClonable members

        public object Clone()
        {
            return this.CloneDeep();
        }

        #endregion

        #region [IDisposable members]

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handler added in Initialize.
                base.PropertiesUpdated -= OnPropertiesUpdated_StoredProcProperties;

                // The parser documents are owned by this object and disposed with it.
                if (_qp5ParserDocument != null)
                {
                    _qp5ParserDocument.Dispose();
                    _qp5ParserDocument = null;
                }
                if (_qp5ParserDocumentToParse != null)
                {
                    _qp5ParserDocumentToParse.Dispose();
                    _qp5ParserDocumentToParse = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
