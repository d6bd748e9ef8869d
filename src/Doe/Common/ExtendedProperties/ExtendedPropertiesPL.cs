/*
 * Keeps the editable list of SQL Server extended properties for one database object, loads it,
 * checks the names and turns edits into a script. The Initialize overloads record the action type,
 * object info and connection through InitializeEmpty, add properties through AddProperty and set
 * initialProperties as the baseline. The static Initialize<T> does this for many instances at once
 * by joining fetched properties to level-2 objects. Each ExtendedProperty carries a state such as
 * Added, Altered, Unchanged or Deleted. GenerateScript reads those states together with the
 * baseline to emit drop, add and update scripts, and BeginUpdate and CancelUpdate bracket an edit
 * session so it can be rolled back.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties
{
    /// <summary>
    /// A Business Layer class
    /// </summary>
    public sealed class ExtendedPropertiesPL
    {
        #region private fields
        private EnumCollationComparisonStyle _enumCollationComparisonStyle;
        private ExtendedPropertiesTypeConverter _extendedPropertiesTypeConverter;
        /// <summary>
        /// Also the marker the static Initialize&lt;T&gt; checks: an instance whose connection is
        /// null counts as not yet initialized.
        /// </summary>
        private IConnection iconnection;
        private BindingList<ExtendedProperty> properties = new BindingList<ExtendedProperty>();
        /// <summary>
        /// Baseline of the properties as loaded. GenerateScript looks here, not in Properties, for
        /// deleted ones, because DeleteProperty removes them from Properties.
        /// </summary>
        private List<ExtendedProperty> initialProperties = new List<ExtendedProperty>();
        /// <summary>
        /// Decides whether loading adds anything: under Create, AddProperty leaves Properties
        /// untouched.
        /// </summary>
        private EnumActionType actType = EnumActionType.Create;
        /// <summary>
        /// List membership captured by BeginUpdate and put back by CancelUpdate.
        /// </summary>
        private List<ExtendedProperty> beforeProperties = new List<ExtendedProperty>();
        private ExtendedPropsObjectInfo objInfo;
        #endregion

        #region public properties

        /// <summary>
        /// Name that the static Initialize&lt;T&gt; filter compares property names against.
        /// </summary>
        public static readonly string DescriptionKeyName = ConstStrings.SqlPrincipal_MS_Description;

        public static readonly int InitialScriptLength = Quest.Toad.SqlServer.Common.ScriptUtils.DefaultObjectScriptLength;

        /// <summary>
        /// Extended Property List
        /// </summary>
        public BindingList<ExtendedProperty> Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Extended Property List
        /// </summary>
        internal List<ExtendedProperty> PropertiesInitial
        {
            get { return initialProperties; }
        }

        /// <summary>
        /// Style passed to the name comparisons in both CheckForErrors overloads.
        /// </summary>
        internal EnumCollationComparisonStyle ComparisonStyle
        {
            get { return _enumCollationComparisonStyle; }
            set { _enumCollationComparisonStyle = value; }
        }

        internal ExtendedPropsObjectInfo ObjInfo
        {
            get { return objInfo; }
            set { objInfo = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ExtendedPropertiesPL()
        {
            // Makes AddNew on the binding list, as called by a bound grid for a new row, produce
            // an ExtendedProperty.
            Properties.AddingNew += properties_AddingNew;
        }
        #endregion

        #region Private Methods

        void properties_AddingNew(object sender, AddingNewEventArgs e)
        {
            e.NewObject = new ExtendedProperty();
        }
        #endregion

        #region Public Methods
        internal static void Initialize<T>(EnumActionType actionType, IConnection iconnection, string sDatabaseName, string sSchemaName, string sObjectLevel1Name, ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler getObjectInfoLevel2Handler, IEnumerable<T> ieT, Func<T, string> fTGetObjectLevel2NameHandler, Func<T, ExtendedPropertiesPL> fTGetExtendedPropertiesPLHandler, bool? nbExcludeMSDescription)
        {
            // Fetches the list for the level-1 object, passing a null level-2 name, and hands it
            // to the overload below.
            Initialize(actionType, ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(iconnection, getObjectInfoLevel2Handler(iconnection.Version, sDatabaseName, sSchemaName, sObjectLevel1Name, null)), getObjectInfoLevel2Handler, ieT, fTGetObjectLevel2NameHandler, fTGetExtendedPropertiesPLHandler, nbExcludeMSDescription);
        }
        internal static void Initialize<T>(EnumActionType actionType, ExtendedPropertiesListTrl extendedPropertiesListTrl, ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler getObjectInfoLevel2Handler, IEnumerable<T> ieT, Func<T, string> fTGetObjectLevel2NameHandler, Func<T, ExtendedPropertiesPL> fTGetExtendedPropertiesPLHandler, bool? nbExcludeMSDescription)
        {
#region get extendedProperties
            
            ITrlParser iTrlParser = extendedPropertiesListTrl.Parser;
            ExtendedPropsObjectInfo eprops_objInfo = getObjectInfoLevel2Handler(extendedPropertiesListTrl.Connection.Version, iTrlParser.Schema, iTrlParser.Extra[1], iTrlParser.DatabaseObject, null);
            // With nbExcludeMSDescription null the filter keeps everything; otherwise the flag is
            // XORed with whether the name matches DescriptionKeyName, so true keeps every name
            // except the description and false keeps only the description. Each kept property is
            // paired with the item of ieT whose level-2 name equals the property's ObjInfo.
            var joinableExtendedProperties = 
                      from t1 in ieT
                 join extendedProperty in
                     extendedPropertiesListTrl.ExtendedProperties(null, eprops_objInfo.Level2name).Where
                         (extendedProperty =>
                          (!nbExcludeMSDescription.HasValue ? true : nbExcludeMSDescription.Value ^ (DoeUtils.CompareDBObjectsNames(extendedProperty.Name, ExtendedPropertiesPL.DescriptionKeyName) == 0)))
                          on fTGetObjectLevel2NameHandler(t1) equals extendedProperty.ObjInfo
              select new { Object = t1, ExtendedProperty = extendedProperty };

            ExtendedPropsObjectInfo objInfo;

            // Count() runs the query once to size the list, and the loop below runs it again.
            List<ExtendedPropertiesPL> updateList = new List<ExtendedPropertiesPL>(joinableExtendedProperties.Count());
            ExtendedPropertiesPL _extendedPropertiesPLcurrent;
            foreach (var vTObjectAndExtendedProperty in joinableExtendedProperties)
            {
                _extendedPropertiesPLcurrent = fTGetExtendedPropertiesPLHandler(vTObjectAndExtendedProperty.Object);
                // On the first property for this instance, initialize it with object info naming
                // this level-2 object and remember it; later properties for the same object are
                // only added.
                if (_extendedPropertiesPLcurrent.IConnection == null)
                {
                    objInfo = getObjectInfoLevel2Handler(extendedPropertiesListTrl.Connection.Version, iTrlParser.Schema, iTrlParser.Extra[1], iTrlParser.DatabaseObject, fTGetObjectLevel2NameHandler(vTObjectAndExtendedProperty.Object));
                    _extendedPropertiesPLcurrent.InitializeEmpty(actionType, objInfo, extendedPropertiesListTrl.Connection);
                    updateList.Add(_extendedPropertiesPLcurrent);
                }
                // The property joins the list only if the instance's action type isn't Create;
                // under CreateLike it is also marked Added.
                _extendedPropertiesPLcurrent.AddProperty(vTObjectAndExtendedProperty.ExtendedProperty as ExtendedProperty, actionType);
            }
            // Baselines are set only for instances initialized in this call, once all their
            // properties are in. An instance that already had a connection keeps its
            // initialProperties unchanged.
            foreach (ExtendedPropertiesPL extendedPropertiesPLouter in updateList)
            {
                extendedPropertiesPLouter.initialProperties.AddRange(extendedPropertiesPLouter.Properties);
            }
            #endregion get extendedproperties

        }

        /// <summary>
        /// Load all extended properties
        /// </summary>
        public void Initialize(EnumActionType actionType, ExtendedPropsObjectInfo objectInfo, ITrl trlExtendedProperties, bool? nbExcludeMSDescription)
        {
            // Must come before loading, because AddProperty reads the recorded action type.
            InitializeEmpty(actionType, objectInfo, trlExtendedProperties.Connection);

            if (actType != EnumActionType.Create)
            {
                ExtendedProperty ext;

                // The trl must be a BaseExtendedPropertiesTrl; each dictionary value is stored as
                // its ToString text.
                foreach (KeyValuePair<string, object> kvp in ((BaseExtendedPropertiesTrl)trlExtendedProperties).ExtendedProperties)
                {
                    ext = new ExtendedProperty();
                    ext.Name = kvp.Key;
                    ext.Value = kvp.Value.ToString();
                    // A null flag keeps all properties, false keeps only MS_Description and true
                    // keeps all the others. The name test here is an exact string comparison.
                    if (!nbExcludeMSDescription.HasValue || (((ext.Name == "MS_Description") && !nbExcludeMSDescription.Value) || ((ext.Name != "MS_Description") && nbExcludeMSDescription.Value)))
                    { 
                        ext.SetInitialState();
                        ext.State = EnumObjectState.Unchanged;
                        // The one-argument AddProperty passes Alter, so the Unchanged state set
                        // just above stays.
                        AddProperty(ext);
                    }
                }
            }

            // Under CreateLike every loaded property is marked Added, so GenerateScript emits an
            // add for each.
            if (actionType == EnumActionType.CreateLike)
            {
                foreach (ExtendedProperty ext in Properties)
                {
                    ext.State = EnumObjectState.Added;
                }
            }
            // AddRange appends to initialProperties without clearing it first.
            initialProperties.AddRange(Properties);
        }

        public void Initialize(EnumActionType actionType, ExtendedPropsObjectInfo objectInfo, IConnection connection, bool bExcludeMSDescription)
        {
            Initialize(ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(connection, objectInfo), actionType, objectInfo, bExcludeMSDescription);
        }
        public void Initialize(ExtendedPropertiesListTrl extendedPropertiesListTrl, EnumActionType actionType,  ExtendedPropsObjectInfo objectInfo, bool bExcludeMSDescription)
        {
            ExtendedPropertiesListTrl trl = extendedPropertiesListTrl;
            // Only true is passed through as is; false becomes null, so the fetch never receives
            // false.
            Initialize(trl.ExtendedProperties(bExcludeMSDescription ? true : (bool?)null, objectInfo.Level2name), actionType, objectInfo, trl.Connection);
        }
        public void Initialize(ExtendedPropertiesPL extendedPropertiesPL)
        {
            // Takes the other instance's action type, object info, connection and ExtendedProperty
            // objects; the objects themselves are shared between both lists, not copied.
            Initialize(extendedPropertiesPL.Properties, extendedPropertiesPL.actType, extendedPropertiesPL.objInfo, extendedPropertiesPL.iconnection);
            // Replaces the baseline just built from the current list with the other instance's
            // baseline, so properties already deleted there are still dropped by GenerateScript.
            initialProperties.Clear();
            initialProperties.AddRange(extendedPropertiesPL.initialProperties);

        }
        /// <summary>
        /// Load all extended properties from deferred table
        /// </summary>
        public void Initialize(IList<ExtendedProperty> ilstExtendedProperty, EnumActionType actionType, ExtendedPropsObjectInfo objectInfo, IConnection connection)
        {
            InitializeEmpty(actionType, objectInfo, connection);
            foreach (ExtendedProperty ext in ilstExtendedProperty)
            {
                // Each item goes through AddProperty with actionType, so under Create none is
                // added and under CreateLike each is marked Added.
                AddProperty(ext, actionType);
            }
            initialProperties.AddRange(Properties);
        }

        /// <summary>
        /// Sets up an instance without loading properties. Setting the connection here is what the
        /// static Initialize&lt;T&gt; treats as initialized.
        /// </summary>
        public void InitializeEmpty(EnumActionType actionType, ExtendedPropsObjectInfo objectInfo, IConnection connection)
        {
            iconnection = connection;
            actType = actionType;
            objInfo = objectInfo;
        }
        /// <summary>
        /// Checking for errors
        /// </summary>
        internal List<ErrorDescription> CheckForErrors()
        {
            bool isMissed = false;
            List<ErrorDescription> listErrDescr = new List<ErrorDescription>();
            ErrorDescription err;

            // Stops at the first problem and returns at most one error. Each property in list
            // order is checked for a blank name after Trim, then compared with the others. For
            // example, names "x" and " " give a missing-name error, and "a" and "A" give a
            // duplicate error if ComparisonStyle treats them as equal.
            foreach (ExtendedProperty ext in Properties)
            {
                if (!isMissed && ext.Name.Trim() == string.Empty)
                {
                    isMissed = true;
                    err = new ErrorDescription(Global.GetString(typeof(ExtendedPropertiesPL), "Missing Extended Property Name"), Global.GetString(typeof(ExtendedPropertiesPL), "You must specify a property name"));
                    listErrDescr.Add(err);
                    break;
                }
                else
                    foreach (ExtendedProperty ext1 in Properties)
                    {
                        // The reference check keeps a property from matching itself.
                        if (ext == ext1) continue;
                        if (DoeUtils.CompareDBObjectsNames(ext.Name, ext1.Name, ComparisonStyle) == 0)
                        {
                            err = new ErrorDescription(Global.GetString(typeof(ExtendedPropertiesPL), "Duplicate Extended Property Names"), Global.GetString(typeof(ExtendedPropertiesPL), "You must specify different names"));
                            listErrDescr.Add(err);
                            break;
                        }
                    }
                // Ends the outer scan once the inner loop has found a duplicate.
                if (listErrDescr.Count > 0) break;
            }
            return listErrDescr;
        }

        /// <summary>
        /// Checking for errors
        /// </summary>
        internal List<ErrorDescription> CheckForErrors(string sPropertyName, ExtendedProperty exntendedPropertyExcluding)
        {
            // A non-null name is checked as given: only the empty string counts as missing, and
            // whitespace does not.
            bool isMissed = sPropertyName != null && string.IsNullOrEmpty(sPropertyName);
            bool isDuplicated = false;
            List<ErrorDescription> listErrDescr = new List<ErrorDescription>();

            //null sPropertyName indicates new property being added
            foreach (ExtendedProperty ext in Properties)
            {
                // Whole-list mode: the scan stops at the first blank name, so later properties are
                // not checked for duplicates.
                if (sPropertyName == null && ext.Name.Trim() == string.Empty)
                {
                    isMissed = true;
                    break;
                }

                if (sPropertyName != null)
                    if (ext == exntendedPropertyExcluding || DoeUtils.CompareDBObjectsNames(ext.Name, sPropertyName, ComparisonStyle) != 0) continue;
                    else
                    {
                        isDuplicated = true;
                        break;
                    }
                else
                    foreach (ExtendedProperty ext1 in Properties)
                    {
                        if (ext == ext1) continue;
                        if (DoeUtils.CompareDBObjectsNames(ext.Name, ext1.Name, ComparisonStyle) == 0)
                        {
                            isDuplicated = true;
                            break;
                        }
                    }
                if (listErrDescr.Count > 0) break;
            }
            // Errors are built after the scan, so one call can return both, with the missing-name
            // error first.
            if (isMissed)
            {
                ErrorDescription err = new ErrorDescription(Global.GetString(typeof(ExtendedPropertiesPL), "Missing Extended Property Name"), Global.GetString(typeof(ExtendedPropertiesPL), "You must specify a property name"));
                listErrDescr.Add(err);
            }
            if (isDuplicated)
            {
                ErrorDescription err = new ErrorDescription(Global.GetString(typeof(ExtendedPropertiesPL), "Duplicate Extended Property Names"), Global.GetString(typeof(ExtendedPropertiesPL), "You must specify different names"));
                listErrDescr.Add(err);
            }
            return listErrDescr;
        }

        /// <summary>
        /// Safe objects list before editing begins
        /// </summary>
        public void BeginUpdate()
        {
            // Membership is captured so that CancelUpdate can restore removed properties and drop
            // added ones. Each property's own BeginUpdate is paired with its CancelUpdate there.
            beforeProperties.Clear();
            foreach (ExtendedProperty ext in Properties)
            {
                ext.BeginUpdate();
                beforeProperties.Add(ext);
            }
        }

        /// <summary>
        /// Restore objects list if editing cancelled
        /// </summary>
        public void CancelUpdate()
        {
            // Restores membership and order from the last BeginUpdate; before any BeginUpdate the
            // snapshot is empty and this clears the list.
            if (beforeProperties != null)
            {
                Properties.Clear();

                foreach (ExtendedProperty ext in beforeProperties)
                {
                    ext.CancelUpdate();
                    Properties.Add(ext);
                }
            }
        }

        public IConnection IConnection
        {
            get { return iconnection; }
            set { iconnection = value; }
        }

        internal void AddProperty(ExtendedProperty ext, EnumActionType actionType)
        {
            // Two action types are involved. The instance's decides whether ext joins Properties,
            // and the argument decides whether it is marked Added, which happens even when it
            // isn't added.
            if (actType != EnumActionType.Create)
                this.Properties.Add(ext);

            if (actionType == EnumActionType.CreateLike) ext.State = EnumObjectState.Added;
        }

        internal void AddProperty(ExtendedProperty ext)
        {
            AddProperty(ext, EnumActionType.Alter);
        }

        internal void DeleteProperty(ExtendedProperty ext)
        {
            // The property leaves Properties but stays in initialProperties if it was loaded,
            // which is how GenerateScript finds it to drop. A property added since loading leaves
            // no trace.
            ext.State = EnumObjectState.Deleted;
            Properties.Remove(ext);
        }

        /// <summary>
        /// Script out extended properties
        /// </summary>
        /// <param name="recreate">
        ///     if true - script all properties as Created
        ///     if false - script properties changed after database load
        /// </param>
        /// <returns></returns>
        public string GenerateScript(bool recreate)
        {
            return GenerateScript(recreate, null);
        }

        public string GenerateScript(bool recreate, ExtendedPropsObjectInfo extendedPropsObjectInfo)
        {
            // Falls back to the stored object info; with neither, there is no target to script
            // against.
            if (extendedPropsObjectInfo == null)
                extendedPropsObjectInfo = objInfo;
            if (extendedPropsObjectInfo == null)
                throw (new Exception("Object info must be set before generating script"));

            StringBuilder sb = new StringBuilder();
            bool _bIsFirstScript = true;

            // Drops are scripted first and only for an incremental Alter: deleted properties from
            // the baseline, then renamed ones, which the loop below adds again.
            if (actType == EnumActionType.Alter && !recreate)
            {
                foreach (ExtendedProperty ext0 in initialProperties)
                {
                    if (ext0.State == EnumObjectState.Deleted)
                    {
                        if (_bIsFirstScript) _bIsFirstScript = false; else sb.AppendLine();
                        sb.Append(extendedPropsObjectInfo.DropScript(ext0, iconnection));
                    }
                }
                foreach (ExtendedProperty ext0 in Properties)
                {
                    if (ext0.State == EnumObjectState.Altered && ext0.IsNameChanged())
                    {
                        if (_bIsFirstScript) _bIsFirstScript = false; else sb.AppendLine();
                        sb.Append(extendedPropsObjectInfo.DropScript(ext0, iconnection));
                    }
                }
            }

            // The fallback connection is stored in the field, so later calls keep using it.
            if (iconnection == null)
                iconnection = Global.CurrentConnection;

            // Example of an incremental Alter: a baseline of A and B, with B deleted, A renamed to
            // C and D added, gives a drop for B, a drop for the renamed property, an add for C and
            // an add for D. With recreate true, every Added, Altered or Unchanged property gets an
            // add script and no drops are emitted.
            foreach (ExtendedProperty ext in Properties)
            {
                string sScript = null;
                switch (ext.State)
                {
                    case EnumObjectState.Added:
                        {
                            sScript = extendedPropsObjectInfo.AddScript(ext, iconnection);
                            break;
                        }
                    case EnumObjectState.Altered:
                        // A rename is scripted as an add after the drop above; recreate also turns
                        // an edit into an add.
                        if (ext.IsNameChanged() || recreate)
                            goto case EnumObjectState.Added;
                        sScript = extendedPropsObjectInfo.UpdateScript(ext, iconnection);
                        break;
                    case EnumObjectState.Unchanged:
                        if (recreate)
                            goto case EnumObjectState.Added;
                        break;
                    // Deleted and any other state produce nothing here, because deletions are
                    // scripted from the baseline.
                    default:
                        break;

                }//switch
                if (sScript != null)
                {
                    // Line breaks go only between scripts, never before the first one.
                    if (_bIsFirstScript) _bIsFirstScript = false; else sb.AppendLine();
                    sb.Append(sScript);
                }
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            // The converter is created on first use and kept for later calls.
            if (_extendedPropertiesTypeConverter == null)
            {
                _extendedPropertiesTypeConverter = new ExtendedPropertiesTypeConverter();
            }
            string s = (string)_extendedPropertiesTypeConverter.ConvertTo(null, null, this, typeof(string));
            return s;
        }

        #endregion
    }
}
