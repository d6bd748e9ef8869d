using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    /// <summary>
    /// Represents the properties a key
    /// </summary>
    public sealed class KeyProperties : BaseSqlObjectProperties, IComparable, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of class <see cref="KeyProperties"/> 
        /// </summary>
        /// <param name="columnCollection">The column collection from which the new instance is created</param>
        /// <param name="name">Name of the constraint/index</param>
        /// <param name="options">Index Opions</param>
        public KeyProperties(ColumnPropertiesCollection columnCollection, string name, IndexOptions options)
        {
            // The name is written straight to the field.
            this.name = name;
            IndexOptions = options;
            // IndexOptions must be assigned before ColumnCollection, because the ColumnCollection
            // setter writes into it.
            IndexOptions.Editable = Editable;
            // The setter also builds KeyColumns from this collection.
            ColumnCollection = columnCollection;
        }
        /// <summary>
        /// Creates a new instance of class <see cref="KeyProperties"/> 
        /// </summary>
        /// <param name="columnCollection">The column collection from which the new instance is created</param>
        public KeyProperties(ColumnPropertiesCollection columnCollection)
        {
            // The collection's Connection must not be null; its major version configures the index
            // options.
            IndexOptions = new IndexOptions(columnCollection.Connection.Version.Major);
            IndexOptions.Editable = Editable;
            ColumnCollection = columnCollection;
        }
        /// <summary>
        /// Creates a new instance of class <see cref="KeyProperties"/> 
        /// </summary>
        public KeyProperties()
        {
            // No collection is set here, so KeyColumns stays null until ColumnCollection is
            // assigned.
            IndexOptions = new IndexOptions();
            IndexOptions.Editable = Editable;
            //we do this here because we have no way of setting the major version like in the other constructors
            IndexOptions.ActivatePropertiesValidator();
        }

        #endregion

        #region Overridden Properties

        /// <summary>
        /// Overridden to change <see cref="IndexOptions"/> to ReadOnly when this object is ReadOnly
        /// </summary>
        [Browsable(false)]
        public override bool Editable
        {
            get
            {
                return base.Editable;
            }
            set
            {
                base.Editable = value;
                // Keeps the index options' editability in step with this object. IndexOptions must
                // not be null when Editable is set.
                IndexOptions.Editable = Editable;
            }
        }

        #endregion

        #region Hidden Properties

        /// <summary>
        /// Gets/Sets the <see cref="ColumnPropertiesCollection"/> for  a key
        /// </summary>
        [Browsable(false)]
        public ColumnPropertiesCollection ColumnCollection
        {
            get { return columnCollection; }
            set
            {
                columnCollection = value;
                // Assigning a collection replaces KeyColumns with a new collection built from it,
                // so previously chosen key columns are dropped. The value and its Connection must
                // not be null.
                keyColumns = new KeyColumnPropertiesCollection(columnCollection);
                IndexOptions.MajorVersion = value.Connection.Version.Major;
                IndexOptions.SSPlatforms = new SSSqlPlatforms(value.Connection);
            }
        }

        #endregion

        #region UI Properties

        /// <summary>
        /// Gets/Sets the name of constraint/index
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedName("Name"), GlobalizedCategory("General")]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// Gets/Sets the column properties collection for constraint/index.
        /// </summary>
        [PropertyOrder(20)]
        [TypeConverter(typeof(KeyColumnPropertiesCollectionConverter))]
        [GlobalizedCategory("General"), GlobalizedName("Columns"), Editor(typeof(KeyColumnsEditor), typeof(UITypeEditor))]
        public KeyColumnPropertiesCollection KeyColumns
        {
            get { return keyColumns; }
        }
        /// <summary>
        /// Gets/Sets the <see cref="KeyTypes"/> of constraint/index
        /// </summary>
        [PropertyOrder(30)]
        [GlobalizedName("Type"), GlobalizedCategory("General")]
        public KeyTypes Type
        {
            get { return type; }
            set
            {
                type = value;
                // Notifies on every assignment, even when the value does not change.
                OnPropertiesUpdated(this, null);
            }
        }
        /// <summary>
        /// Gets/Sets the <see cref="IndexType"/> of constraint/index
        /// </summary>
        [PropertyOrder(50)]
        [GlobalizedName("Index type"), GlobalizedCategory("Index")]
        public IndexType IndexType
        {
            get { return indexType; }
            set
            {
                indexType = value;
                // Notifies on every assignment, even when the value does not change.
                OnPropertiesUpdated(this, null);
            }
        }
        /// <summary>
        /// Gets/Sets the <see cref="IndexOptions"/> of constraint/index
        /// </summary>
        [PropertyOrder(60)]
        [TypeConverter(typeof(IndexOptionsConverter))]
        [GlobalizedName("Index options"), GlobalizedCategory("Index")]
        public IndexOptions IndexOptions
        {
            get { return indexOpt; }
            set { indexOpt = value; }
        }

        #endregion

        #region Public Overridden Methods

        /// <summary>
        /// Gets/Sets a value that contains the item's description.
        /// </summary>
        [PropertyOrder(15)]
        [GlobalizedCategory("General"), Browsable(false)]
        [GlobalizedName("Description")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Returns the name of the object or returns default text if the object name is not assigned
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
            // A key without a name shows the localized "(unnamed)" text.
            return Global.GetString(typeof(KeyProperties), "(unnamed)");
        }
        /// <summary>
        /// Assign properties from another <see cref="KeyProperties"/> object
        /// </summary>
        /// <param name="globalizedObject">The object from which to take values of properties</param>
        /// <returns>True if success</returns>
        public override bool AssignFrom(GlobalizedObject globalizedObject)
        {
            bool result = base.AssignFrom(globalizedObject);
            if (result)
            {
                // A true result from the base class is taken to mean the source is a
                // KeyProperties; any other type makes this cast throw.
                KeyProperties properties = (KeyProperties) globalizedObject;
                Name = properties.Name;
                // The options are cloned so that edits here do not reach the source's options.
                IndexOptions = properties.IndexOptions.Clone() as IndexOptions;
                IndexType = properties.IndexType;
                Type = properties.Type;
                // Key columns replace the existing list. Each copy
                // shares the source's Column but keeps its own sort order.
                keyColumns = new KeyColumnPropertiesCollection(columnCollection);
                foreach (KeyColumn keyColumn in properties.KeyColumns)
                {
                    KeyColumns.Add(new KeyColumn(keyColumn.Column, keyColumn.SortOrder));
                }
            }

            return result;
        }

        #endregion

        #region Hidden Methods

        /// <summary>
        /// Calculates the <see cref="GlobalizedObject.Editable"/> for each property
        /// </summary>
        protected override void CalculateEditable()
        {
            base.CalculateEditable();

            // Name is always read-only in the grid. The IndexOptions row is read-only too, while
            // the options inside it stay enabled.
            SetEditable("Name", false);
            SetEditable("Description", true);
            SetEditable("KeyColumns", true);
            SetEditable("Type", true);
            SetEditable("IndexType", true);
            SetEditable("IndexOptions", false);
            IndexOptions.Enabled = true;
        }

        /// <summary>
        /// Calculates the <see cref="GlobalizedObject.Visible"/> for each property
        /// </summary>
        protected override void CalculateVisible()
        {
            base.CalculateVisible();

            SetVisible("Name", true);
            // Description is shown only when a collection is set and the server's major version is
            // above 8.
            SetVisible("Description", columnCollection != null && columnCollection.Connection.Version.Major > 8);
            SetVisible("KeyColumns", true);
            SetVisible("Type", true);
            SetVisible("IndexType", true);
            SetVisible("IndexOptions", true);
        }

        #endregion

        #region Script Generator

        //    <column>             ::= { column_name }   
        //          [ ASC | DESC ]  
        //    ---------------------------------------------

        //    <constraint_definition>      ::=
        //          { PRIMARY KEY | UNIQUE } 
        //            [ CLUSTERED | NONCLUSTERED ] 
        //                                       ( column
        //            [ ASC | DESC ] [ ,...n ] )
        //            [
        //    {  
        //        | WITH FILLFACTOR = fillfactor 
        //        | WITH ( < index_option > [ , ...n ] )
        //    }  
        //            ]
        //            [ ON { partition_scheme_name ( column_name ) 
        //                          | filegroup | "default" } ]

        //        | FOREIGN KEY 
        //    (
        //        column [,...n]
        //        ) 
        //        REFERENCES referenced_table [ ( ref_column [ ,...n] ) ] 
        //        [ ON DELETE { CASCADE | NO ACTION } ] 
        //        [ ON UPDATE { CASCADE | NO ACTION } ] 
        //        [ NOT FOR REPLICATION ] 

        //        | DEFAULT constant_expression [ FOR column ]

        //        | CHECK [ NOT FOR REPLICATION ] ( logical_expression )

        /// <summary>
        /// Generates the script of the <see cref="KeyProperties"/> instance 
        /// </summary>
        /// <param name="sbScript">StringBuilder to which script is appended</param>
        /// <param name="scriptOptions"><see cref="ScriptOptions"/> in which setting the script will be generated</param>
        /// <returns>a string buffer containing the SQL statement of this collection of indexes.</returns>
        public StringBuilder GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // Every type other than PrimaryKey is scripted as UNIQUE.
            sbScript.Append(Type == KeyTypes.PrimaryKey ? ConstStrings.SqlKeyWord_PRIMARY_KEY : ConstStrings.SqlKeyWord_UNIQUE);

            // Other index types emit neither CLUSTERED nor NONCLUSTERED, leaving the choice to the
            // server.
            switch (IndexType)
            {
                case IndexType.Clustered:
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_CLUSTERED);
                    break;
                case Common.Key.IndexType.NonClustered:
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_NONCLUSTERED);
                    break;
            }

            // appends the column section of the index
            sbScript.AppendLine().Append(ConstStrings.SqlDelimiter_RoundOpen);

            // GenerateScript returns the same builder, which allows the chained closing
            // parenthesis.
            KeyColumns.GenerateScript(sbScript)
                .Append(ConstStrings.SqlDelimiter_RoundClose);

            // Without script options, no index options are scripted.
            if (scriptOptions != null)
            {
                // The options go into a separate builder so a line break is added only when they
                // produce text. The capacity argument only sizes that builder; its length starts
                // at 0.
                StringBuilder optionsScriptBuilder = new StringBuilder(sbScript.Length);

                int length = optionsScriptBuilder.Length;
                IndexOptions.GenerateScript(optionsScriptBuilder, scriptOptions);
                if (optionsScriptBuilder.Length > length)
                {
                    sbScript.AppendLine().Append(optionsScriptBuilder);
                }
            }

            return sbScript;
        }
        #endregion Script Generator

        #region IComparable Members

        /// <summary>
        /// Compares the full script SQL of this instance against another instance's script.
        /// </summary>
        /// <param name="obj">The object to compare to</param>
        /// <returns>An int representing the comparison; -1 if the object is not a KeyProperties class object</returns>
        public int CompareTo(object obj)
        {
            // Null and objects of other types both compare as -1.
            if (obj == null)
            {
                return -1;
            }

            if (!(obj is KeyProperties))
            {
                return -1;
            }

            KeyProperties thatObj = obj as KeyProperties;

            StringBuilder script = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            StringBuilder script1 = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);

            // Both scripts use options built from this object's connection, so ColumnCollection
            // must be set. The comparison is case-sensitive and uses the current culture, and the
            // other object's script is the first argument.
            ScriptOptions options = new ScriptOptions(ColumnCollection.Connection);
            thatObj.GetScript(script, options);

            GetScript(script1, options);

            return string.Compare(script.ToString(), script1.ToString(), false);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a complete copy of this object.
        /// </summary>
        /// <returns>The object created from the cloning operation.</returns>
        public object Clone()
        {
            // The clone shares this object's column collection and then copies the remaining
            // values through AssignFrom.
            KeyProperties keyProperties = new KeyProperties(columnCollection);
            keyProperties.AssignFrom(this);
            return keyProperties;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Holds the value of the <see cref="ColumnCollection"/>
        /// </summary>
        ColumnPropertiesCollection columnCollection;

        /// <summary>
        /// Holds the value of the <see cref="Name"/> property
        /// </summary>
        string name;

        /// <summary>
        /// Holds the <see cref="Description"/> property
        /// </summary>
        string description;

        /// <summary>
        /// Holds the value of the <see cref="KeyColumns"/> property
        /// </summary>
        KeyColumnPropertiesCollection keyColumns;

        /// <summary>
        /// Holds the value of the <see cref="Type"/> property
        /// </summary>
        KeyTypes type;

        /// <summary>
        /// Holds the value of the <see cref="IndexType"/> property
        /// </summary>
        IndexType indexType;

        /// <summary>
        /// Holds the value of the <see cref="IndexOptions"/> property
        /// </summary>
        IndexOptions indexOpt;

        #endregion
    }
}
