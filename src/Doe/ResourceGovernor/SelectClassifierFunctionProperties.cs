/*
 * Builds the property-grid model for choosing the SQL Server Resource Governor classifier
 * function, and scripts the change. The constructor lists the user functions of the master
 * database on the connection. It keeps only non-table-valued, schema-bound ones that return
 * sysname, puts a leading none entry before them, and preselects the function the server currently
 * reports. The grid drop-down reads that list and writes the choice back, which raises
 * SelectedFunctionChanged and a properties update. The read-only Options properties then describe
 * the chosen function. GetScript returns an empty string when the choice equals the server's
 * current function, and otherwise an ALTER RESOURCE GOVERNOR batch.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.ComponentModel;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.UDF;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ResourceGovernor;

namespace Quest.Toad.SqlServer.Doe.ResourceGovernor
{
    /// <summary>
    /// Represents the classifier property dialog
    /// </summary>
    public class SelectClassifierFunctionProperties : BaseSqlObjectProperties
    {
        /// <summary>
        /// The server's current Resource Governor status. Its FunctionName picks the initial
        /// selection in Init and lets GetScript detect an unchanged choice.
        /// </summary>
        ResourcePoolStatusTrl m_resGovStatus;

        /// <summary>
        /// Raised from the FunctionNameBrowsable setter without a null check, so a handler must be
        /// attached before the grid sets that property.
        /// </summary>
        public event EventHandler SelectedFunctionChanged;

        /// <summary>
        /// function selected by the user
        /// </summary>
        ClassifierFunction m_selectedFunction = new ClassifierFunction(ConstStrings.None, String.Empty, String.Empty,null,null);

        /// <summary>
        /// Drop-down entries in display order. Index 0 is the none entry, followed by the
        /// qualifying functions in the order the UDF list Trl returns them.
        /// </summary>
        List<ClassifierFunction> m_funcColl = new List<ClassifierFunction>();
        
        IConnection m_iConn;

        public SelectClassifierFunctionProperties(IConnection conn)
        {
            DefaultVisible = true;
            DefaultEditable = true;
            m_iConn = conn;
            // Init runs only here, so the function list and the server status are read once per
            // instance and never refreshed.
            this.Init();            
        }

        private void Init()
        {
            //get all functions that are schemabound and return sysname
            string parentLoc = UdfListTrl.GetUdfListTrlLocation(m_iConn,"master");
            UdfListTrl udfTrl = new UdfListTrl(parentLoc, m_iConn);
            udfTrl.ConnectionType = ConnectionType.Normal;
            TrlCollection udfList = udfTrl.GetTrls();

            m_resGovStatus = ResourcePoolStatusTrl.GetResourcePoolStatusTrl(m_iConn);

            // This none entry is a separate object from the initial m_selectedFunction
            // placeholder. Both carry ConstStrings.None as their name, which is what
            // CalculateVisible and GetScript compare.
            m_funcColl.Add(new ClassifierFunction(ConstStrings.None, String.Empty, String.Empty,null,null));
            foreach (Quest.Toad.Trl.ITrl trl in udfList)
            {
                // Each candidate needs two more Trls, built from its location with "/PARAMS" and
                // "/PROPERTIES" appended.
                UdfParametersTrl pTrl = new UdfParametersTrl(trl.Location + "/PARAMS", m_iConn);
                pTrl.ConnectionType = ConnectionType.ExecuteRead;
                // The filters apply in turn: a return parameter exists and is not table-valued,
                // the function name is non-empty, schema binding is true, and the return type
                // equals sysname ignoring case. For example, a schema-bound function returning
                // SYSNAME passes, while one returning nvarchar(128) does not.
                if (pTrl.ReturnParam != null && pTrl.ReturnParam.IsTableValuedUDF == false)
                {
                    UdfPropertiesTrl prop = new UdfPropertiesTrl(trl.Location + "/PROPERTIES", m_iConn);
                    prop.ConnectionType = ConnectionType.Normal;
                    if (prop.FuncName.Length > 0)
                    {
                        if (prop.IsSchemaBound != null && prop.IsSchemaBound.Value)
                        {
                            if (pTrl.ReturnParam.UserDataType.ToLower() == "sysname")
                            {
                                // The owner is read from the parser's Extra[1]. GetScript uses it
                                // as the first bracketed part of the qualified name.
                                ClassifierFunction classifierFunc = new ClassifierFunction(trl.Name, prop.Definition, trl.Parser.Extra[1], pTrl,prop);
                                m_funcColl.Add(classifierFunc);

                                // A case-sensitive match with the server's current classifier
                                // makes this entry the initial selection, and if several entries
                                // match, the last one wins. With no match, the placeholder none
                                // entry stays selected.
                                if (m_resGovStatus.FunctionName == trl.Name)
                                {
                                    m_selectedFunction = classifierFunc;
                                }
                            }
                        }
                    }
                }
            }
        }

        [Browsable(false)]
        public string Definition
        {
            get
            {
                // An empty definition on any entry other than the none entry is shown as
                // DoeUtils.EncryptedTextString. The none entry returns its empty definition.
                if (m_selectedFunction.Definition.Length == 0 && FunctionName.ToLower() != ConstStrings.None)
                {
                    return DoeUtils.EncryptedTextString;
                }
                else
                {
                    return m_selectedFunction.Definition;
                }
            }
        }
        
        [Browsable(false)]
        public string FunctionName
        {
            get
            {
                return m_selectedFunction.Name;
            }
        }
        
        protected override void CalculateVisible()
        {
            // The variable named none is true when a real function is selected, so the six Options
            // rows appear only then.
            bool none = (m_selectedFunction.Name != ConstStrings.None);
            SetVisible("DataType", none);
            SetVisible("Encryption", none);
            SetVisible("SchemaBinding", none);
            SetVisible("ANSINulls", none);
            SetVisible("QuotedIdentifier", none);
            SetVisible("OnNullInput", none);
        }

        [GlobalizedCategory("General")]
        [GlobalizedName("Classifier function")]
        [PropertyOrder(10)]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        public EditorData FunctionNameBrowsable
        {
            get
            {
                // A fresh EditorData is built on every read. ToStringValue is the selected name,
                // ObjectValue wraps the selected function in a nested EditorData, and ValuesList
                // gets one entry per item in m_funcColl.
                EditorData data = new EditorData();

                if (data.ValuesList == null)
                {
                    data.ValuesList = new System.Collections.ArrayList();
                }
                data.ToStringValue = m_selectedFunction.Name;

                EditorData currEditorData = new EditorData(m_selectedFunction.Name);
                currEditorData.ObjectValue = m_selectedFunction;
                data.ObjectValue = currEditorData;


                foreach (ClassifierFunction classifierFunc in m_funcColl)
                {
                    EditorData editorData = new EditorData();
                    editorData.ToStringValue = classifierFunc.Name;
                    editorData.ObjectValue = classifierFunc;
                    data.ValuesList.Add(editorData);
                }

                return data;
            }
            set
            {

                // The setter expects the nested shape the getter produces: value.ObjectValue must
                // be an EditorData whose ObjectValue is a ClassifierFunction.
                m_selectedFunction = (ClassifierFunction)(value.ObjectValue as EditorData).ObjectValue;
                SelectedFunctionChanged(this,EventArgs.Empty);
                //fire this
                this.OnPropertiesUpdated(this, null);  
            }
        }

        [GlobalizedCategory("Options")]
        [PropertyOrder(20)]
        [GlobalizedName("Data type")]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataType
        {
            get
            {
                // Constant, because Init admits only functions whose return type is sysname.
                return "sysname";
            }
        }

        [GlobalizedCategory("Options")]
        [PropertyOrder(30)]
        [GlobalizedName("Encryption")]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        public bool Encryption
        {
            get
            {
                // Each Options getter falls back to a default when Properties is null, which
                // happens only for the none entries.
                if ( m_selectedFunction.Properties == null )
                {
                    return false;
                }
                return m_selectedFunction.Properties.IsEncrypted;
            }
        }

        [GlobalizedCategory("Options")]
        [PropertyOrder(40)]
        [GlobalizedName("Schema binding")]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        public bool SchemaBinding
        {
            get
            {
                if (m_selectedFunction.Properties == null)
                {
                    return false;
                }

                // Init confirmed that IsSchemaBound is non-null and true for every entry that has
                // Properties, so this returns true whenever Properties is set.
                return m_selectedFunction.Properties.IsSchemaBound.Value;
            }
        }

        [GlobalizedCategory("Options")]
        [PropertyOrder(50)]
        [GlobalizedName("ANSI NULLs")]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        public bool ANSINulls
        {
            get
            {
                if (m_selectedFunction.Properties == null)
                {
                    return false;
                }
                return m_selectedFunction.Properties.AnsiNullsStatus.Value;
            }
        }

        [GlobalizedCategory("Options")]
        [PropertyOrder(60)]
        [GlobalizedName("Quoted identifier")]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        public bool QuotedIdentifier
        {
            get
            {
                if (m_selectedFunction.Properties == null)
                {
                    return false;
                }
                return m_selectedFunction.Properties.QuotedIdentifierStatus.Value;
            }
        }

        [GlobalizedCategory("Options")]
        [PropertyOrder(70)]
        [GlobalizedName("On null input")]
        [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
        public EnumOnNullCall OnNullInput
        {
            get
            {
                if (m_selectedFunction.Properties == null)
                {
                    return EnumOnNullCall.RETURNS_NULL_ON_NULL_INPUT;
                }

                // With no function chosen the default is RETURNS_NULL_ON_NULL_INPUT. A real
                // function maps to it only when NullOnNullInput is true, and otherwise to
                // CALLED_ON_NULL_INPUT.
                if (m_selectedFunction.Properties.NullOnNullInput == true)
                {
                    return EnumOnNullCall.RETURNS_NULL_ON_NULL_INPUT;
                }

                return EnumOnNullCall.CALLED_ON_NULL_INPUT;
            }
        }

        internal string GetScript()
        {
            // If the selection still names the server's current classifier, nothing needs to
            // change and the script is empty.
            if (m_resGovStatus.FunctionName == m_selectedFunction.Name)
            {
                return String.Empty;
            }

            /*
                 * ALTER RESOURCE GOVERNOR WITH (CLASSIFIER_FUNCTION = [owner].[functionName])
                 * GO
                 * ALTER RESOURCE GOVERNOR RECONFIGURE
                 * GO             
                 */

            StringBuilder scriptBuilder = new StringBuilder();
            // For example, owner dbo and name fnClassify give CLASSIFIER_FUNCTION =
            // [dbo].[fnClassify], while the none entry gives CLASSIFIER_FUNCTION = null.
            if (m_selectedFunction.Name != ConstStrings.None)
            {
                scriptBuilder.AppendFormat("ALTER RESOURCE GOVERNOR WITH (CLASSIFIER_FUNCTION = [{0}].[{1}])", m_selectedFunction.Owner, m_selectedFunction.Name);
            }
            else
            {
                scriptBuilder.Append("ALTER RESOURCE GOVERNOR WITH (CLASSIFIER_FUNCTION = null)");
            }
            scriptBuilder.AppendLine();
            // The configured batch separator follows each statement on its own line, so the ALTER
            // and the RECONFIGURE that makes it take effect run as separate batches.
            scriptBuilder.AppendLine(SqlServerSettings.Instance.BatchSeparator);
            scriptBuilder.AppendLine("ALTER RESOURCE GOVERNOR RECONFIGURE");
            scriptBuilder.AppendLine(SqlServerSettings.Instance.BatchSeparator);

            return scriptBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds one drop-down entry. Name, definition and owner can be set, while the parameter and
    /// property Trls are fixed at construction and are null for the none entries.
    /// </summary>
    public class ClassifierFunction
    {
        UdfParametersTrl m_params;
        UdfPropertiesTrl m_props;
        
        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private string m_Definition;
        public string Definition
        {
            get { return m_Definition; }
            set { m_Definition = value; }
        }

        public UdfParametersTrl Parameters
        {
            get { return m_params; }
        }

        internal UdfPropertiesTrl Properties
        {
            get { return m_props; }
        }

        private string m_Owner;
        public string Owner
        {
            get { return m_Owner; }
            set { m_Owner = value; }
        }
             

        internal ClassifierFunction(
            string FuncName, 
            string FuncDefinition,
            string FuncOwner,
            UdfParametersTrl Param,
            UdfPropertiesTrl Prop
        )
        {
            m_Name = FuncName;
            m_Definition = FuncDefinition;
            m_Owner = FuncOwner;
            m_params = Param;
            m_props = Prop;
        }
    }
}
