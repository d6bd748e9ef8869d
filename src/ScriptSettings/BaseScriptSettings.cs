/*
 * Holds the options that control how database objects are scripted, such as which object parts to
 * include, the output file encoding, record limits, the output file name and the script action, as
 * one serializable object. Every option is a plain field behind a get/set property with no checks
 * or side effects, so any value a caller sets is stored as given. The field initializers supply
 * the starting values. DefaultValue attributes only describe a value to property tools and never
 * set a field. Serialization goes through ISerializable, and both directions are handed to
 * ModuleSettings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Settings;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.ScriptSettings
{
   #region Base Script Settings
   /// <summary>
   /// Implementing ISerializable makes the formatter call GetObjectData when saving and the (info,
   /// context) constructor when loading, instead of copying fields itself.
   /// </summary>
   [Serializable]
   public class BaseScriptSettings : System.Runtime.Serialization.ISerializable
   {
      #region Class

      /// <summary>
      /// Field initializers run in every constructor, including the deserialization one, so these
      /// starting values are already in place before CustomDeserializer runs.
      /// </summary>
      private bool scriptHeaders = true;
      private bool scriptExistence;
      private bool scriptDrops;
      private bool scriptOwnerQualify = true;
      private bool scriptObjPermissions;
      private bool scriptObjSecurables;
      private bool scriptPrimaryKeys;
      private bool scriptForeignKeys;
      private bool scriptUniqueKeys;
      private bool scriptDefaults;
      /// <summary>
      /// Starts as true, like scriptHeaders and scriptUseDbStatement. The other bool flags start as
      /// false.
      /// </summary>
      private bool scriptBatchSeparator = true;
      private bool scriptNoIdentity;
      private bool scriptCheckConstraints;
      private bool scriptBindings;
      private bool scriptCollations;

      /// <summary>
      /// These fields sit behind properties whose names differ: ScriptIndexes, ScriptRuleObjects,
      /// ScriptDefaultObjects, ScriptUddtObjects, ScriptPartitionSchemeObjects and ScriptTriggers.
      /// A search by property name will not find the field.
      /// </summary>
      private bool scriptIndexObjects;
      private bool scriptRuleObjects;
      private bool scriptDefaultObjects;
      private bool scriptUddtObjects;
      private bool scriptPartitionSchemeObjects;
      private bool scriptTriggerObjects;

      private bool scriptExtendedProps;
      private bool scriptUseDbStatement = true;

      private bool scriptAlldependencies;

      /// <summary>
      /// Stored as a display name string, not as a System.Text.Encoding instance. Whatever reads it
      /// must map the text to an encoding.
      /// </summary>
      private string scriptFileEncoding = "Unicode (UTF-8)";

      private bool scriptSchemaObjectsForDatabase;

      /// <summary>
      /// Starts at 100. There is no range check, so zero or negative values are stored unchanged.
      /// </summary>
      private int scriptRecordsPerTransaction = 100;

      /// <summary>
      /// Starts at 100 and is exposed through NumberRecordsScripted.
      /// </summary>
      private int numberRecordsScripted = 100;

      // Default is export as script
      private EnumScriptAction _scriptAction;

      // Default filename
      private string _fileName;

      // Flag to indicate if we limit the amount of data
      private bool limitData = false;


      #endregion Class

      #region Constructor
      /// <summary>
      /// Empty Constructor
      /// </summary>
      public BaseScriptSettings()
      {
      }
      #endregion Constructor

      #region Script Settings

      #region Grid Setting Properties

      /// <summary>
      /// Browsable(false) hides this option from a PropertyGrid, but code can still read and write
      /// it. It is backed by scriptSchemaObjectsForDatabase.
      /// </summary>
      [DefaultValue(false)]
      [Browsable(false)]
      public bool ScriptSchemasForDatabase
      {
         get
         {
            return this.scriptSchemaObjectsForDatabase;
         }
         set
         {
            this.scriptSchemaObjectsForDatabase = value;
         }
      }
      [DefaultValue(false)]
      public bool ScriptCollations
      {
         get
         {
            return this.scriptCollations;
         }
         set
         {
            this.scriptCollations = value;
         }
      }

      /// <summary>
      /// A PropertyGrid compares the current value with the DefaultValue attribute to decide
      /// whether to show it as changed and what Reset restores. The attribute does not set the
      /// field.
      /// </summary>
      [DefaultValue(true)]
      public bool ScriptHeaders
      {
         get
         {
            return this.scriptHeaders;
         }
         set
         {
            this.scriptHeaders = value;
         }
      }

      /// <summary>
      /// The setter accepts any string, including null or an empty string, and does no lookup to
      /// check that an encoding by that name exists.
      /// </summary>
      [DefaultValue("Unicode (UTF-8)")]
      public string ScriptFileEncoding
      {
         get
         {
            return this.scriptFileEncoding;
         }
         set
         {
            this.scriptFileEncoding = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptExistence
      {
         get
         {
            return this.scriptExistence;
         }
         set
         {
            this.scriptExistence = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptPrimaryKeys
      {
         get
         {
            return this.scriptPrimaryKeys;
         }
         set
         {
            this.scriptPrimaryKeys = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptForeignKeys
      {
         get
         {
            return this.scriptForeignKeys;
         }
         set
         {
            this.scriptForeignKeys = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptDefaults
      {
         get
         {
            return this.scriptDefaults;
         }
         set
         {
            this.scriptDefaults = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptUniqueKeys
      {
         get
         {
            return this.scriptUniqueKeys;
         }
         set
         {
            this.scriptUniqueKeys = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptCheckConstraints
      {
         get
         {
            return this.scriptCheckConstraints;
         }
         set
         {
            this.scriptCheckConstraints = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptDrops
      {
         get
         {
            return this.scriptDrops;
         }
         set
         {
            this.scriptDrops = value;
         }
      }
      [DefaultValue(false)]
      public bool ScriptOwnerQualify
      {
         get
         {
            return this.scriptOwnerQualify;
         }
         set
         {
            this.scriptOwnerQualify = value;
         }
      }
      [DefaultValue(false)]
      public bool ScriptObjPermissions
      {
         get
         {
            return this.scriptObjPermissions;
         }
         set
         {
            this.scriptObjPermissions = value;
         }
      }
      [DefaultValue(false)]
      public bool ScriptObjSecurables
      {
         get
         {
            return this.scriptObjSecurables;
         }
         set
         {
            this.scriptObjSecurables = value;
         }
      }

      [DefaultValue(true)]
      public bool ScriptBatchSeparator
      {
         get
         {
            return this.scriptBatchSeparator;
         }
         set
         {
            this.scriptBatchSeparator = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptNoIdentity
      {
         get
         {
            return this.scriptNoIdentity;
         }
         set
         {
            this.scriptNoIdentity = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptBindings
      {
         get
         {
            return this.scriptBindings;
         }
         set
         {
            this.scriptBindings = value;
         }
      }

      /// <summary>
      /// Backed by scriptTriggerObjects, so renaming either the field or the property will not show
      /// up under the other name.
      /// </summary>
      [DefaultValue(false)]
      public bool ScriptTriggers
      {
         get
         {
            return this.scriptTriggerObjects;
         }
         set
         {
            this.scriptTriggerObjects = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptRuleObjects
      {
         get
         {
            return scriptRuleObjects;
         }
         set
         {
            scriptRuleObjects = value;
         }
      }
      [DefaultValue(false)]
      public bool ScriptDefaultObjects
      {
         get
         {
            return scriptDefaultObjects;
         }
         set
         {
            scriptDefaultObjects = value;
         }
      }
      [DefaultValue(false)]
      public bool ScriptUddtObjects
      {
         get
         {
            return scriptUddtObjects;
         }
         set
         {
            scriptUddtObjects = value;
         }
      }
      [DefaultValue(false)]
      public bool ScriptPartitionSchemeObjects
      {
         get
         {
            return scriptPartitionSchemeObjects;
         }
         set
         {
            scriptPartitionSchemeObjects = value;
         }
      }

      /// <summary>
      /// Backed by scriptIndexObjects.
      /// </summary>
      [DefaultValue(false)]
      public bool ScriptIndexes
      {
         get
         {
            return this.scriptIndexObjects;
         }
         set
         {
            this.scriptIndexObjects = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptExtendedProps
      {
         get
         {
            return scriptExtendedProps;
         }
         set
         {
            scriptExtendedProps = value;
         }
      }

      [DefaultValue(true)]
      public bool ScriptUseDbStatement
      {
         get
         {
            return scriptUseDbStatement;
         }
         set
         {
            scriptUseDbStatement = value;
         }
      }

      [DefaultValue(false)]
      public bool ScriptAlldependencies
      {
         get
         {
            return scriptAlldependencies;
         }
         set
         {
            scriptAlldependencies = value;
         }
      }

      /// <summary>
      /// Any int is stored as is. A caller that splits work by this count must deal with zero or
      /// negative values itself.
      /// </summary>
      [DefaultValue(100)]
      public int ScriptRecordsPerTransaction
      {
         get
         {
            return this.scriptRecordsPerTransaction;
         }
         set
         {
            this.scriptRecordsPerTransaction = value;
         }
      }

      /// <summary>
      /// Control wether or not to limit data scripted to the database
      /// </summary>
      [DefaultValue(false)]
      public bool LimitData
      {
         get
         {
            return this.limitData;
         }
         set
         {
            this.limitData = value;
         }
      }

      /// <summary>
      /// Number of records to script
      /// </summary>
      [DefaultValue(100)]
      public int NumberRecordsScripted
      {
         // The value is returned whether LimitData is true or false. Nothing in this class ties
         // the count to that flag.
         get
         {
            return this.numberRecordsScripted;
         }
         set
         {
            this.numberRecordsScripted = value;
         }
      }
      #endregion Advanced Grid Setting Properties

      #region Script Action Properties

      #region Script Action

      /// <summary>
      /// Backed by _fileName, which is null until a value is set or restored by deserialization.
      /// </summary>
      [DefaultValue("")]
      public string FileName
      {
         get
         {
            return _fileName;
         }
         set
         {
            _fileName = value;
         }
      }

      /// <summary>
      /// Backed by _scriptAction, which holds whatever value it was last given by a setter or by
      /// the deserializer.
      /// </summary>
      [DefaultValue(EnumScriptAction.ScriptObjects)]
      public EnumScriptAction ScriptAction
      {
         get
         {
            return _scriptAction;
         }
         set
         {
            _scriptAction = value;
         }
      }

      #endregion Script Action
      #endregion Script Action Properties

      #region Serialization Constructor / Functions
      /// <summary>
      /// Deserialization constructor.
      /// </summary>
      /// <param name="info"></param>
      /// <param name="context"></param>
      public BaseScriptSettings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      {
         // Filling the new instance from the stream is handed entirely to
         // ModuleSettings.CustomDeserializer. Any field it does not set keeps its initializer
         // value.
         ModuleSettings.CustomDeserializer(this, info, context);
      }

      /// <summary>
      /// Serialization function.
      /// </summary>
      /// <param name="info"></param>
      /// <param name="context"></param>
      public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      {
         // Writing state is handed to ModuleSettings.CustomSerializer, the counterpart of the call
         // in the deserialization constructor. A new option has to round-trip through both.
         ModuleSettings.CustomSerializer(this, info, context);
      }

      #endregion Serialization Constructor / Functions

      #endregion Script Settings
   }
   #endregion Base Script Settings
}
