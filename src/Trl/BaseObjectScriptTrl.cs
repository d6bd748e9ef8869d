/*
 * Builds the SQL script for one database object and shows it in a script view control, leaving the
 * object-specific parts to subclasses. GetScript checks InitDoeObject, then fills separate
 * buffers: header, USE statement, guarded drop, the definition from GetScriptFromDoeObject, and
 * extended properties. It joins them in a fixed order, appends grants, and can reformat the
 * result. Source and RecreateSource call GetScript with different option sets. The Updated and
 * PropertiesLoaded events share one EventHandlerList. StartLoadIfNeedObjectProperties starts a
 * properties load whose completion comes back through OnObjectPropertiesUpdated and raises
 * PropertiesLoaded.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.ActionManagement;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Text;
using Torritix.Common.LiveTime;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl
{
    /// <summary>
    /// Subclasses must supply BaseTrl, ObjectType and GetScriptFromDoeObject. Their path parts
    /// (Schema, DatabaseObject, Extra) decide the database, object and owner names used in the
    /// script.
    /// </summary>
    public abstract class BaseObjectScriptTrl : BaseTrl, ITrlShowExtended, ITrlShow, ITrlUpdate, ITrlSource, ITrlImages, ITrlHelpTopic, IDisposableExt, IDisposable
    {
        private readonly IDisposingHelper<BaseObjectScriptTrl> _idisposingHelper;
        /// <summary>
        /// The protected constructor reaches this one with
        /// BaseObjectScriptViewControl.CreateControl as the show callback. The events list is
        /// created here, so it exists before any handler is added.
        /// </summary>
        private BaseObjectScriptTrl(string trlPath, IConnection iconnection, ScriptControlCreationCallback showCallback)
            : base(trlPath, iconnection)
        {
            // Dispose() and IsDisposed both go through this helper. The helper is given the static
            // Dispose(BaseObjectScriptTrl, bool) below as its callback into the virtual
            // Dispose(bool).
            _idisposingHelper = DisposingHelper<BaseObjectScriptTrl>.CreateInstance(true, Dispose);
            events = new EventHandlerList();
            ShowCallback = showCallback;
            Name =  global::Quest.Toad.Util.Global.GetString(typeof(BaseObjectScriptTrl), "Script");
        }
        protected BaseObjectScriptTrl(string trlPath, IConnection iconnection) :
            this(trlPath, iconnection, BaseObjectScriptViewControl.CreateControl)
        {
        }

        /// <summary>
        /// Parses this script trl's path and removes the last Extra segment, giving the path of the
        /// object it belongs to. For example, Extra ["a","b","c"] becomes ["a","b"] and a single
        /// entry becomes null. When Extra is null or empty, DatabaseObject is cleared instead.
        /// StartLoadObjectPropertiesTrl uses this path.
        /// </summary>
        public static string GetObjectTrlLocation(BaseObjectScriptTrl baseObjectScriptTrl)
        {
            TrlParser parser = new TrlParser(baseObjectScriptTrl);
            if ((parser.Extra != null) && (parser.Extra.Length > 0))
            {
                int i = parser.Extra.Length - 1;
                // With one Extra entry, i is 0, so no array is allocated and Extra is set to null.
                string[] SmartItem = i <= 0 ? null : new string[i];
                if (SmartItem != null)
                    Array.Copy((Array)parser.Extra, SmartItem, i);
                parser.Extra = SmartItem;
            }
            else
                parser.DatabaseObject = null;
            return parser.ToString();
        }


        #region fields...
        private ScriptControlCreationCallback showCallback;
        private object tag;
        private bool _backgroundProcessing;
        private int _imageIndex;

        /// <summary>
        /// The Updated and PropertiesLoaded events are stored in this one list, keyed by the two
        /// static objects below.
        /// </summary>
        protected EventHandlerList events;
        static readonly object s_oUpdatedEvent = new object();
        static readonly object s_oPropertiesLoadedEvent = new object();

        private string helpTopic;
        private string helpFile;
        #endregion fields...

        #region events...
        public event EventHandler<TrlDataEventArgs<BaseObjPropertiesTrl>> PropertiesLoaded
        {
            add { events.AddHandler(s_oPropertiesLoadedEvent, value); }
            remove { events.RemoveHandler(s_oPropertiesLoadedEvent, value); }
        }
        #endregion events...

        #region methods...
        public bool IsDisposed
        {
            get { return _idisposingHelper.IsDisposing; }
        }

        public void Dispose()
        {
            _idisposingHelper.Dispose(this, true);
        }


        /// <summary>
        /// Static bridge so the disposing helper can call the instance's virtual Dispose(bool).
        /// </summary>
        private static void Dispose(BaseObjectScriptTrl baseObjectScriptTrlThis, bool bNotFromFinalizer)
        {
            baseObjectScriptTrlThis.Dispose(bNotFromFinalizer);
        }

        /// <summary>
        /// Only the events list is released, and only on the disposing path; overrides add their
        /// own cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (events != null)
                {
                    events.Dispose();
                }
            }
        }

        /// <summary>
        /// Returning false makes GetScript skip all script building and return null.
        /// </summary>
        protected virtual bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
        {
            return true;
        }

        public string GetScript(ScriptOptions scriptOptions)
        {
            return GetScript(scriptOptions, false);
        }

        /// <summary>
        /// Works on two deep copies, so the caller's options are never changed. scriptOptionsForEA
        /// is modified below and passed to every script helper. scriptOptionsForDesc keeps the
        /// caller's settings and is read only for the ANSI_NULLS fallback and the
        /// extended-properties check.
        /// </summary>
        public string GetScript(ScriptOptions scriptOptions, bool bBackgroundIfCan)
        {
            bool isAzure = SSPlatforms.IsAzure;
            ScriptOptions scriptOptionsForDesc = scriptOptions.CloneDeep();
            var scriptOptionsForEA = scriptOptions.CloneDeep();
            bool addedComment = false;
            string strScript = null;

            if (InitDoeObject(scriptOptionsForEA, bBackgroundIfCan))
            {
                StringBuilder HeadersBuf = new StringBuilder();
                StringBuilder UseStatementBuf = new StringBuilder();
                StringBuilder ObjecDefBuf = new StringBuilder();
                StringBuilder DropBuf = new StringBuilder();
                StringBuilder AnsiNullQuotedIdentifierBuf = new StringBuilder();
                StringBuilder ExtPro_ScriptBuf = new StringBuilder();
                if (scriptOptionsForEA.HeadersEnabled)
                {
                    string indexName = null;
                    // For an index, the index name is taken from the third Extra entry, so index
                    // paths need at least three Extra segments.
                    if (BaseTrl.Parser.Type == "INDEX")
                        indexName = BaseTrl.Parser.Extra[2];
                    string strScriptHeader = ScriptUtils.GetScriptHeader(ObjectOwner, ObjectName, indexName, ObjectType,
                                                                         scriptOptionsForEA);
                    HeadersBuf.Append(strScriptHeader);
                }

                // The USE line is never written on Azure. When no database name is known, it
                // targets master.
                if (scriptOptionsForEA.UseStatementEnabled && (!isAzure))
                {
                    if (!string.IsNullOrEmpty(DatabaseName))
                    {
                        UseStatementBuf.Append(string.Format("USE {0};",
                                                             DoeUtils.EncloseInSquareBrackets(DatabaseName)));
                    }
                    else
                    {
                        UseStatementBuf.Append("USE [master];");
                    }
                    ScriptUtils.AppendGo(UseStatementBuf, scriptOptionsForEA);
                }

                // The USE line is already built above. From here on, the helpers see
                // UseStatementEnabled off and ANSI_NULLS and QUOTED_IDENTIFIER on, whatever the
                // caller asked for.
                scriptOptionsForEA.UseStatementEnabled = false;

                scriptOptionsForEA.AnsiNullsEnabled = true;
                scriptOptionsForEA.QuotedIdentifierEnabled = true;

                // Drop text is produced only when BaseTrl also implements ITrlDrop; otherwise
                // DropBuf stays empty and no drop section appears.
                if (scriptOptionsForEA.DropsEnabled)
                {
                    ITrlDrop btrl = BaseTrl as ITrlDrop;
                    if (btrl != null)
                    {
                        StringBuilder sbIfExists = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
                        // A subclass's own clause takes priority; when it leaves the builder
                        // empty, ScriptUtils builds one. If both are empty, the bare drop SQL is
                        // written with no IF EXISTS guard.
                        GetIfExistsClause(sbIfExists);
                        string ifExists = (sbIfExists.Length > 0)
                                              ? sbIfExists.ToString()
                                              : ScriptUtils.GetIfExistsClause(BaseTrl);
                        if (string.IsNullOrEmpty(ifExists))
                        {
                            var specOptions = ScriptOptions.GetScriptOptionsForDrop(BaseTrl.Connection);
                            DropBuf.Append(btrl.GetDropSql(specOptions));
                        }
                        else
                        {
                            // Schedules get an extra statement before the guarded drop and another
                            // after it, both from ScriptUtils.
                            if (BaseTrl.Parser.Type == "SCHEDULE")
                            {
                                DropBuf.AppendLine(ScriptUtils.GetIfExistsClauseForScheduleCreateTable(Connection, scriptOptionsForEA));
                            }
                            DropBuf.Append(ConstStrings.SqlKeyWord_IF_EXISTS).Append(ConstStrings.SqlDelimiter_Blank).Append(ifExists).AppendLine();
                            ScriptUtils.GetScriptBlockOpen(DropBuf, scriptOptionsForEA).AppendLine();
                            // The batch separator is switched off while the drop SQL inside the IF
                            // block is generated. It is restored before the block is closed and
                            // the closing GO is appended.
                            bool bSave = scriptOptionsForEA.BatchSeparatorEnabled;
                            scriptOptionsForEA.BatchSeparatorEnabled = false;
                            
                            object dropOptions;
                            // A database drop closes open connections and keeps backup history.
                            // Every other type uses fresh drop options from the connection, not
                            // the caller's options.
                            if (ObjectType == ToadObjectType.DATABASE)
                            {
                                dropOptions = new DatabaseDropOptions(EnumDropOrRenameState.Drop)
                                                     {
                                                         DropHistory = false,
                                                         CloseConnections = true,
                                                         ScriptOptions = scriptOptionsForEA
                                                     };
                            }
                            else
                            {
                                ScriptOptions specOptions= ScriptOptions.GetScriptOptionsForDrop(BaseTrl.Connection);
                                dropOptions = specOptions;
                            }

                            DropBuf.AppendLine(btrl.GetDropSql(dropOptions));


                            scriptOptionsForEA.BatchSeparatorEnabled = bSave;

                            ScriptUtils.GetScriptIfNotExistsObjectClose(DropBuf, scriptOptionsForEA);
                            if (BaseTrl.Parser.Type == "SCHEDULE")
                            {
                                ScriptUtils.AppendGo(DropBuf, scriptOptionsForEA).AppendLine();
                                DropBuf.AppendLine(ScriptUtils.GetIfExistsClauseForScheduleDropTable(Connection, scriptOptionsForEA));
                            }
                            
                        }
                        // Both branches end the drop section with a GO and a blank line.
                        ScriptUtils.AppendGo(DropBuf, scriptOptionsForEA).AppendLine();
                    }
                }

                // The subclass produces the object definition with the modified options. Its
                // result also carries the ANSI/QI text and the Recreated flag used below.
                var scriptClass = GetScriptFromDoeObject(scriptOptionsForEA);

                string sScriptClassContent = scriptClass.ToString();
                // Makes the definition end in exactly one line break. Text ending in "\n" is kept
                // as is; "CREATE X" becomes "CREATE X" plus a newline.
                if (sScriptClassContent.EndsWith(Environment.NewLine) || (sScriptClassContent.EndsWith("\n")))
                    ObjecDefBuf.Append(sScriptClassContent);
                else
                    ObjecDefBuf.AppendLine(sScriptClassContent);


                if (ObjectType != ToadObjectType.DATABASE)
                {
                    string sAnsiNullsQISqlText = scriptClass.AnsiNullsAndQIScript;
                    if (string.IsNullOrEmpty(sAnsiNullsQISqlText))
                    {
                        sAnsiNullsQISqlText = ScriptUtils.GetAnsiNullQuotedIdentifierScript(true, true, scriptOptionsForDesc);
                    }
                    AnsiNullQuotedIdentifierBuf.Append(sAnsiNullsQISqlText);
                }



                // Extended properties are scripted only off Azure, only when the caller's options
                // enable them, and only when the subclass provides ExtendedPropInfo. The generator
                // is told whether the definition was recreated.
                if ((!isAzure) && (scriptOptionsForDesc.ExtendedPropertiesEnabled && (ExtendedPropInfo != null)))
                {
                    ExtendedPropInfo.ScriptOptions = scriptOptionsForEA;
                    var ep = new ExtendedPropertiesPL();
                        ep.Initialize(EnumActionType.CreateLike, ExtendedPropInfo, Connection, !IsNeedDescriptionScript);
                    ep.ObjInfo.ScriptOptions = scriptOptionsForEA;
                    string extendedPropertiesSQL = ep.GenerateScript(scriptClass.Recreated);
                    if (!string.IsNullOrEmpty(extendedPropertiesSQL))
                    {
                        ExtPro_ScriptBuf.AppendLine(extendedPropertiesSQL);
                    }
                }

                StringBuilder sbScript = new StringBuilder();
                if (HeadersBuf.Length > 0)
                {
                    sbScript.AppendLine(HeadersBuf.ToString());
                }

                // An encrypted non-CLR object, or a system CLR object, opens a block comment with
                // a notice. Everything after it, including USE, drop, definition, properties and
                // grants, stays commented until the closing marker at the end. A null IsCLR counts
                // as not CLR here.
                if (this.IsCLR != true && this.IsEncrypted == true)
                {
                    string lineText = Global.GetString(typeof(BaseObjectScriptTrl), "-- Script for encrypted object is commented out");
                    sbScript.Append(ConstStrings.SqlComment_SlashAsterisk).Append(" ").AppendLine(lineText);
                    addedComment = true;
                }
                else if (this.IsCLR == true && this.IsSystem == true)
                {
                    string lineText = Global.GetString(typeof(BaseObjectScriptTrl), "-- Script for system CLR object is commented out because the assembly is unavailable");
                    sbScript.Append(ConstStrings.SqlComment_SlashAsterisk).Append(" ").AppendLine(lineText);
                    addedComment = true;
                }

                if (UseStatementBuf.Length > 0)
                {
                    sbScript.AppendLine(UseStatementBuf.ToString());
                }

                if (DropBuf.Length > 0)
                {
                    sbScript.AppendLine(DropBuf.ToString());
                }
                if (ObjecDefBuf.Length > 0)
                {
                    sbScript.Append(ObjecDefBuf.ToString());
                }
                // Built from ObjectName, which for a database trl falls back to the database name
                // in Schema.
                string targetDatabaseText = string.Format("USE {0};", ScriptUtils.EncloseInSquareBrackets(ObjectName));

                // For a database script, a USE of the new database is added unless that same
                // statement already appears in the script so far; a USE of the parent from the
                // header block does not suppress it.
                if(ObjectType == ToadObjectType.DATABASE && !isAzure && !sbScript.ToString().Contains(targetDatabaseText))
                {
                    sbScript.Append(targetDatabaseText);
                    ScriptUtils.AppendGo(sbScript, scriptOptionsForEA).AppendLine();
                }

                if (ExtPro_ScriptBuf.Length > 0)
                {
                    sbScript.Append(ExtPro_ScriptBuf.ToString());
                }
                // Grants come last, so they fall inside the comment block when one was opened.
                ScriptUtils.GetScriptObjectGrants(sbScript, (ITrlObject)BaseTrl, scriptOptionsForEA);

                //end script with */ to prevent anything added after it from being commented out unintentionally
                if (addedComment)
                {
                    sbScript.AppendLine(ConstStrings.SqlComment_AsteriskSlash);
                }

                strScript = sbScript.ToString();
                // When auto-format is on, the formatted text is returned. Connection must then be
                // a Quest.Toad.Db.Connection, or the cast throws.
                if (BrowserSettings.Instance.AutoFormatGeneratedSQL)
                    return SqlFormatter.FormatText(((Quest.Toad.Db.Connection)Connection).Parser, strScript);
            }

            // Null when InitDoeObject declined to initialize.
            return strScript;
        }

        /// <summary>
        /// The default leaves the builder empty, so GetScript falls back to the ScriptUtils clause.
        /// </summary>
        protected virtual StringBuilder GetIfExistsClause(StringBuilder sb)
        {
            return sb;
        }

        /// <summary>
        /// With the default IsNeedLoadObjectProperties, which returns false, this does nothing.
        /// </summary>
        public void StartLoadIfNeedObjectProperties()
        {
            if (IsNeedLoadObjectProperties())
            {
                StartLoadObjectPropertiesTrl();
            }
        }

        #endregion methods...

        #region ITrlShowExtended members...
        public virtual Control Show()
        {
            return Show(null);
        }

        /// <summary>
        /// The callback may return the previous control unchanged. A SimpleExtensible is attached
        /// only to a different control that is both a ContainerControl and an ISimpleExtensible.
        /// Without a callback the result is null.
        /// </summary>
        public virtual Control Show(Control previous)
        {
            if (ShowCallback != null)
            {
                Control c = ShowCallback(this, previous);
                ContainerControl scriptControl = c as ContainerControl;
                if (!ReferenceEquals(c, previous) && (scriptControl != null) && (c is ISimpleExtensible))
                {
                    new SimpleExtensible(scriptControl, Connection);
                }

                return c;
            }

            return null;
        }

        /// <summary>
        /// Any subclass that is asked to load objects must override this; the base always throws.
        /// </summary>
        public virtual void StartLoadObjects(bool bProcessAsynchronous, ScriptOptions scriptOptions, bool bTrlBackgroundProcess)
        {
            throw new NotImplementedException(string.Format("You should override base impelementation of: BaseObjectScriptTrl.StartLoadObjects() fully for '{0}'", this.GetType()));
        }

        public virtual bool IsNeedLoadObjectProperties()
        {
            return false;
        }

        protected virtual void OnObjectPropertiesLoaded(FastTable fastTableBaseObjPropertiesTrl, BaseObjPropertiesTrl baseObjPropertiesTrl)
        {
            RaisePropertiesLoaded(fastTableBaseObjPropertiesTrl, baseObjPropertiesTrl);
        }

        #endregion ITrlShowExtended members...

        #region props...
        /// <summary>
        /// Taken from the path's Schema part; empty when there is no BaseTrl.
        /// </summary>
        public virtual string DatabaseName
        {
            get
            {
                return BaseTrl != null ? BaseTrl.Parser.Schema : string.Empty;
            }
        }

        /// <summary>
        /// Uses DatabaseObject, or Schema when that is null, so a database-level path yields the
        /// database name.
        /// </summary>
        public virtual string ObjectName
        {
            get
            {
                string strObjName = string.Empty;
                if (BaseTrl != null)
                {
                    ITrlParser parser = BaseTrl.Parser;
                    strObjName = parser.DatabaseObject ?? parser.Schema;
                }
                return strObjName;
            }
        }

        /// <summary>
        /// The second Extra entry; empty when there are fewer than two entries.
        /// </summary>
        public virtual string ObjectOwner
        {
            get
            {
                return (BaseTrl != null) && (BaseTrl.Parser.Extra != null) && (BaseTrl.Parser.Extra.Length > 1)
                    ? BaseTrl.Parser.Extra[1]
                    : string.Empty;
            }
        }

        /// <summary>
        /// Null means unknown. GetScript treats null the same as false for IsCLR, IsEncrypted and
        /// IsSystem.
        /// </summary>
        public virtual bool? IsCLR
        {
            get
            {
                return null;
            }
        }

        public virtual bool? IsEncrypted
        {
            get
            {
                return null;
            }
        }

        public virtual bool? IsSystem
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Negated and passed to the extended-properties generator in GetScript.
        /// </summary>
        protected virtual bool IsNeedDescriptionScript
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A new SSSqlPlatforms is built from the connection on every read.
        /// </summary>
        [Browsable(false)]
        public SSSqlPlatforms SSPlatforms
        {
            get { return new SSSqlPlatforms(BaseTrl.Connection); }
        }

        public virtual ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                return null;
            }
        }

        public ScriptControlCreationCallback ShowCallback
        {
            get { return showCallback; }
            set { showCallback = value; }
        }
        
        public abstract ITrl BaseTrl { get; }

        public abstract ToadObjectType ObjectType { get; }

        #endregion props...

        #region protected helpers...
        /// <summary>
        /// Appends the script suffix to an object path: "x" becomes "x/SCRIPT".
        /// </summary>
        protected static string GetObjectScriptTrlLocation(string trlBaseObject)
        {
            return trlBaseObject + "/SCRIPT";
        }

        /// <summary>
        /// Resolves the owning object's trl from this trl's path and wraps its properties trl in a
        /// holder that targets this instance. It then turns on background processing and fills the
        /// table. The table returned here is discarded; results reach subscribers through
        /// OnObjectPropertiesUpdated and PropertiesLoaded.
        /// </summary>
        protected virtual BaseObjPropertiesTrl StartLoadObjectPropertiesTrl()
        {
            ObjectTrl objectTrl = LhsObjectTrl.GetTrl(GetObjectTrlLocation(this), Connection);
            BaseObjPropertiesTrl objectPropertiesTrl = BaseObjPropertiesTrl.GetTrl(objectTrl);
            TrlUpdateAndDataHolder<BaseObjectScriptTrl, BaseObjPropertiesTrl, FastTable, object> holder =
                new TrlUpdateAndDataHolder<BaseObjectScriptTrl, BaseObjPropertiesTrl, FastTable, object>(objectPropertiesTrl)
                    {
                        Host = this,
                        TrlUpdatedHandler = OnObjectPropertiesUpdated
                    };

            holder.Trl.BackgroundProcessing = true;
            FastTable fastTablePropertiesTrl = null;
            holder.InitFastTableFilled(out fastTablePropertiesTrl);

            return objectPropertiesTrl;
        }
        #endregion protected helpers...

        #region private helpers...
        /// <summary>
        /// Static handler so the holder can call back into the instance. The unused tag is ignored.
        /// </summary>
        private static void OnObjectPropertiesUpdated(BaseObjectScriptTrl baseObjectScriptTrl, FastTable fastTable, BaseObjPropertiesTrl baseObjPropertiesTrl, object oUnusedTag)
        {
            baseObjectScriptTrl.OnObjectPropertiesLoaded(fastTable, baseObjPropertiesTrl);
        }
        #endregion private helpers...

        #region ITrl members...
        protected void Update()
        {
            RaiseUpdated();
        }


        protected void RaiseUpdated()
        {
            // Looks up Updated subscribers in the shared list; nothing happens when there are
            // none.
            EventHandler del = (EventHandler)events[s_oUpdatedEvent];
            if (del != null)
                del(this, EventArgs.Empty);
        }

        protected void RaisePropertiesLoaded(FastTable fastTableBaseObjPropertiesTrl, BaseObjPropertiesTrl baseObjPropertiesTrl)
        {
            // Wraps the properties trl and its table in one data holder for the PropertiesLoaded
            // subscribers.
            EventHandler<TrlDataEventArgs<BaseObjPropertiesTrl>> del = (EventHandler<TrlDataEventArgs<BaseObjPropertiesTrl>>)events[s_oPropertiesLoadedEvent];
            if (del != null)
                del(this, new TrlDataEventArgs<BaseObjPropertiesTrl>(
                      new TrlDataHolder<BaseObjPropertiesTrl>(baseObjPropertiesTrl) { Table = fastTableBaseObjPropertiesTrl }
                      )
                );
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public string HelpTopic
        {
            get { return helpTopic; }
            set { helpTopic = value; }
        }

        public string HelpFile
        {
            get { return helpFile; }
            set { helpFile = value; }
        }

        /// <summary>
        /// Always false; this class never reports itself as processing.
        /// </summary>
        public bool Processing { get { return false; } }

        public bool BackgroundProcessing
        {
            get { return _backgroundProcessing; }
            set { _backgroundProcessing = value; }
        }

        public event EventHandler Updated
        {
            add { events.AddHandler(s_oUpdatedEvent, value); }
            remove { events.RemoveHandler(s_oUpdatedEvent, value); }
        }
        #endregion ITrl members...

        #region ITrlSource members...
        public virtual string Source
        {
            get 
            {
                // Builds the script with the source option set for this trl; RecreateSource below
                // uses the recreate set from the connection.
                string script = GetScript(ScriptOptions.GetScriptOptionsForSource(this));
                return script;
            }
        }
        #endregion ITrlSource members...

        #region ITrlSource members...
        public virtual string RecreateSource
        {
            get
            {
                string script = GetScript(ScriptOptions.GetScriptOptionsForRecreateSource(Connection));
                return script;
            }
        }
        #endregion ITrlSource members...

        #region ITrlImages members...
        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }

        /// <summary>
        /// The selected image is the same as ImageIndex, and StateImageIndex is always -1.
        /// </summary>
        int ITrlImages.SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        int ITrlImages.StateImageIndex
        {
            get { return -1; }
        }
        #endregion ITrlImages members...

        /// <summary>
        /// Receives the options after GetScript has modified them (USE off, ANSI_NULLS and
        /// QUOTED_IDENTIFIER on) and must return a non-null ScriptClass, since GetScript calls
        /// ToString on it.
        /// </summary>
        protected abstract ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions);
    }
}
