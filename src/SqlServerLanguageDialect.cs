/*
 * Supplies SQL Server rules for code completion on top of the shared LanguageDialect. The
 * constructor merges a SQL Server dialect document into the base definitions, adds a UDF include
 * to CREATE TABLE, and lets every start-object definition that accepts TABLE also accept SYNONYM.
 * ParseExtraContext scans parsed pieces for @variables, #temp tables and DECLAREd table variables
 * and stores them in a shared Hashtable under the keys "Variables", "Temptables" and "TypeTables".
 * ReadVirtualList and FindDatabaseObject later read those same keys to offer and resolve items.
 * Other overrides cover data type suggestions, default owners by server version, owner prefixes in
 * inserted text, the database named by the last USE, and item ordering.
 */
namespace Quest.Toad.SqlServer
{
    using Quest.QP5;
    using Quest.Toad;
    using Quest.Toad.CodeInsight;
    using Quest.Toad.Controls;
    using Quest.Toad.Db;
    using Quest.Toad.Exceptions;
    using Quest.Toad.Notification;
    using Quest.Toad.Parser;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.Common.DataTypes;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Trl.Databases;
    using Quest.Toad.SqlServer.Trl.Tables;
    using Quest.Toad.SqlServer.Trl.Uddts;
    using Quest.Toad.SqlServer.Trl.Udfs;
    using Quest.Toad.SqlServer.Trl.Views;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using ActiproSoftware.SyntaxEditor;

    /// <summary>
    /// <see cref="Quest.Toad.CodeInsight.LanguageDialect"/> specifically for SqlServer.
    /// </summary>
    public class SqlServerLanguageDialect : LanguageDialect
    {
        /// <summary>
        /// Global @@ names used by AddGlobalVariables, which filters them by case-insensitive
        /// prefix and adds them in the order listed here.
        /// </summary>
        private static string[] globalVariables = 
            new string[] {"@@CONNECTIONS","@@CPU_BUSY","@@CURSOR_ROWS","@@DATEFIRST",
                        "@@DBTS","@@ERROR","@@FETCH_STATUS","@@IDENTITY","@@IDLE","@@IO_BUSY",
                        "@@LANGID","@@LANGUAGE","@@LOCK_TIMEOUT","@@MAX_CONNECTIONS",
                        "@@MAX_PRECISION","@@NESTLEVEL","@@OPTIONS","@@PACK_RECEIVED",
                        "@@PACK_SENT","@@PACKET_ERRORS","@@PROCID","@@REMSERVER","@@ROWCOUNT",
                        "@@SERVERNAME","@@SERVICENAME","@@SPID","@@TEXTSIZE","@@TIMETICKS",
                        "@@TOTAL_ERRORS","@@TOTAL_READ","@@TOTAL_WRITE","@@TRANCOUNT","@@VERSION"};

        /// <summary>
        /// SqlServerLanguageDialect initialization
        /// </summary>
        public SqlServerLanguageDialect(bool isAzure, XmlDocument doc, XmlDocument sqlServerDoc)
            : base(!isAzure, doc)
        {
            // The base constructor has already loaded the shared document, passing !isAzure as its
            // first argument; the SQL Server document is merged before the chunk definitions are
            // changed below.
            MergeDialect(sqlServerDoc);

            ChunkInsight chunkInsight = this.Chunks[ChunkTypes.CREATE_TABLE];
            List<IncludeInsight> includes = chunkInsight.DefaultInclude;
            // Puts the UDF module include just before the last default include. For example, [A,
            // B, C] becomes [A, B, UDF, C]. DefaultInclude must hold at least one entry, because
            // List.Insert throws for index -1.
            includes.Insert(includes.Count - 1,new IncludeInsight("UDF", IncludeTypeEnum.Module, false, false, false, IncludeCombine.And, false));

            // create synonyms
            HashSet<ChunkInsight> processedChunks = new HashSet<ChunkInsight>();

            // Several chunk keys may share one ChunkInsight. The processedChunks set makes sure
            // each shared instance is changed only once, so SYNONYM is not appended twice to the
            // same definition.
            foreach (var chunk in this.Chunks)
            {
                 if (!processedChunks.Contains(chunk.Value))
                 {
                     processedChunks.Add(chunk.Value);
                     foreach (var startObjDef in chunk.Value.StartObjectDefinition)
                     {
                         foreach (string s in startObjDef.Types)
                         {
                             // The break right after the Add leaves the loop before the enumerator
                             // moves on over the changed Types collection. Each definition gains
                             // SYNONYM at most once per pass.
                             if (s == "TABLE")
                             {
                                 startObjDef.Types.Add("SYNONYM");
                                 break;
                             }
                         }
                     }
                 }
            }
        }

        /// <summary>
        /// Builds the column-list TRL for a table or a view by appending "/COLUMNS" to that
        /// object's location. Extra must hold at least two entries, because Extra[1] is passed to
        /// the location helper together with Schema and DatabaseObject. Returns null when that
        /// information is missing or the object is some other type.
        /// </summary>
        protected override ITrl GetColumnTrl(ITrl objectTrl)
        {
            if (objectTrl == null || objectTrl.Parser.Extra == null || objectTrl.Parser.Extra.Length < 2)
            {
                return null;
            }

            ToadObjectType t = Utils.TrlTypeNameToToadObjectType(objectTrl);
            string newTrlString = string.Empty;
            if (t == ToadObjectType.Table)
            {
                newTrlString = TableTrl.GetTableTrlLocation(objectTrl.Connection, objectTrl.Parser.Schema, objectTrl.Parser.Extra[1], objectTrl.Parser.DatabaseObject);
                return new TableColumnTrl(newTrlString + "/COLUMNS", objectTrl.Connection);
            }
            else if (t == ToadObjectType.View)
            {
                newTrlString = ViewTrl.GetViewTrlLocation(objectTrl.Connection, objectTrl.Parser.Schema, objectTrl.Parser.Extra[1], objectTrl.Parser.DatabaseObject);
                return new ViewColumnTrl(newTrlString + "/COLUMNS", objectTrl.Connection);
            }

            return null;
        }

        /// <summary>
        /// Set owner for insight item
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="owner">owner</param>
        /// <param name="defaultOwners">the collection of default owners</param>
        /// <param name="isSystem">true if object is system</param>
        /// <param name="caption">caption</param>
        /// <param name="text">item text</param>
        protected override void SetOwnerForInsightItem(IConnection connection, string owner, List<string> defaultOwners, bool isSystem, ref string caption, ref string text)
        {
            // Both strings first get a trailing dot if they are non-empty, so the owner can be
            // appended as the next name part.
            if (!string.IsNullOrEmpty(caption) && !caption.EndsWith("."))
            {
                caption += ".";
            }

            if (!string.IsNullOrEmpty(text) && !text.EndsWith("."))
            {
                text += ".";
            }

            // For a default owner the text becomes either the quoted owner or nothing, and a dot
            // follows whenever text is non-empty. Example with InsertDefaultSchema off, a
            // non-system object, text "Sales" and owner "dbo": the text goes "Sales." and then
            // "Sales..", which is the database..object form that leaves the schema out. If text
            // starts empty it stays empty, and the caption is left unchanged.
            if (MatchOwner(owner, defaultOwners))
            {
                if (InsightSettings.Instance.InsertDefaultSchema)
                {
                    text += Quote(connection, owner);
                }
                else if (isSystem && owner == "sys")
                {
                    text += "sys";
                }

                if (!string.IsNullOrEmpty(text))
                {
                    text += ".";
                }               
            }
            else
            {
                // A non-default owner is always written out. The quoted owner is added to the text
                // and the plain owner to the caption, so owner "hr" with caption "Sales" gives the
                // caption "Sales.hr.".
                text += Quote(connection, owner) + ".";
                if(MatchOwner(owner, defaultOwners))
                {
                    caption = string.Empty;
                }
                else
                {
                    caption = caption + owner + ".";
                }
            }
        }

        /// <summary>
        /// Indicate property CTE table definition for SqlServerDialect
        /// </summary>
        /// <param name="tokens">list of tokens</param>
        protected override bool IsStartDefineCteTable(List<Token> tokens)
        {
            // A CTE definition is recognised only when WITH is the very first token.
            return EqualIgnoreCase(tokens, 0, "WITH");
        }

        /// <summary>
        /// True if last keyword is datatype
        /// </summary>
        /// <param name="insight">insight data</param>
        /// <param name="leftBracketFound">if true left bracket found</param>
        /// <param name="datatype">equals last keyword value</param>
        protected override bool LastKeywordIsDatatype(Insight insight, out bool leftBracketFound, out string datatype)
        {
            // Rebuilds the array of standard type script strings from DataTypeStandardList on
            // every call. LastKeywordAny uses the array as the keyword set and fills both out
            // values.
            string[] DataTypes = new string[Quest.Toad.SqlServer.Doe.Common.DataTypes.DataTypeClass2.DataTypeStandardList.Count];
            int i = 0;
            foreach(DataTypeClass2.StandardTypeAttrsData stad in Quest.Toad.SqlServer.Doe.Common.DataTypes.DataTypeClass2.DataTypeStandardList.Values)
            {
                DataTypes[i++] = stad.ScriptString;
            }
            return LastKeywordAny(insight, true, true, "identifier", out leftBracketFound, out datatype, DataTypes);
        }

        /// <summary>
        /// Get list of insight items for DataType 
        /// </summary>
        /// <param name="datatype">a data type name</param>
        protected override List<string> GetInsigtsForDatatype(string datatype)
        {
            // Suggests the values that can go inside a type's parentheses. A type that allows both
            // precision and scale yields one entry "p, s" built from its defaults, so defaults 18
            // and 0 would give "18, 0". A type that allows only a length yields its default
            // length. An unrecognised type yields an empty list.
            List<string> lstStringInsight = new List<string>();
            DataTypeClass2 dc2 = new DataTypeClass2();
            dc2.ChangeType(datatype);
            if (dc2.RecognitionSuccess)
            {
                if (dc2.AllowScale && dc2.AllowPrecision)
                {
                    string precScale = dc2.DefaultPrecision + ", " + dc2.DefaultScale;
                    lstStringInsight.Add(precScale);
                }
                else
                {
                    if (dc2.AllowLength)
                    {
                        lstStringInsight.Add(dc2.DefaultLength.ToString());
                        DataTypeClass2 dc2tmp = new DataTypeClass2();
                        // "MAX" is offered only if the type name with "(MAX)" appended is
                        // recognised and its script form still ends in "(MAX)", compared
                        // case-insensitively.
                        dc2tmp.ChangeType(datatype + "(MAX)");
                        if (dc2tmp.RecognitionSuccess)
                        {
                            if (dc2tmp.DataTypeStrForScript.EndsWith("(MAX)", true, CultureInfo.InvariantCulture))
                            {
                                lstStringInsight.Add("MAX");
                            }
                        }
                    }
                }
            }
            return lstStringInsight;
        }

        /// <summary>
        /// Returns true if the input list has a count that is greater than 2 and has more than half of its contents recognized as being
        /// valid data types.
        /// </summary>
        /// <param name="inputLst">The input list.</param>
        /// <param name="connection">The database connection.</param>
        /// <param name="databaseName">The name of the current database.</param>
        /// <returns>true if input list is data type list</returns>
        protected override bool IsDataTypeList(List<string> inputLst, IConnection connection, string databaseName)
        {
            // Needs at least three entries, and strictly more than half of them must be recognised
            // as types. Integer division sets the threshold: 3 entries need 2 matches, 4 need 3,
            // and 5 need 3.
            if (inputLst == null || inputLst.Count <= 2)
            {
                return false;
            }
            DataTypeClass2 dc2 = new DataTypeClass2(connection, delegate { return databaseName; }, null, true);

            int countTypes = 0;
            foreach (var s in inputLst)
            {
                dc2.ChangeType(s);
                if (dc2.RecognitionSuccess)
                {
                    ++countTypes;
                }
            }
            return (countTypes > inputLst.Count/2);
        }

        /// <summary>
        /// Short lists of up to two entries go to the base, except for the single entry "MAX" when
        /// the last keyword is a data type; that case returns an empty list. For longer lists that
        /// IsDataTypeList accepts, the input is replaced by the full type list from a fresh
        /// DataTypeClass2. Any other list is left to the base.
        /// </summary>
        protected override List<IInsightItem> CheckAndImproveDataTypeList(List<string> inputLst, Insight insight, IncludeInsight include, IConnection connection, string databaseName)
        {
            if (inputLst == null || inputLst.Count <= 2)
            {
                bool rb;
                string dataType;
                if (inputLst != null && inputLst.Count == 1 && string.Compare(inputLst[0], "MAX", true) == 0 && LastKeywordIsDatatype(insight, out rb, out dataType))
                {
                    return new List<IInsightItem>();
                }
                else
                {
                    return base.CheckAndImproveDataTypeList(inputLst, insight, include, connection, databaseName);
                }
            }
            List<IInsightItem> insights = new List<IInsightItem>();
            DataTypeClass2 dc2 = new DataTypeClass2(connection, delegate { return databaseName; }, null, true);
            if (IsDataTypeList(inputLst, connection, databaseName))
            {
                foreach (var a in dc2.GetAllTypesList())
                {
                    // Standard types are listed by their script string and skip cursor and xml
                    // column set. One text argument gets a leading space. Non-standard types use
                    // their browsable string for two of the texts and the script form for the
                    // other.
                    if (a.DataTypeStandardIndicator)
                    {
                        if (a.DataTypeStandard != EnumDataTypeStandard.cursor_ && a.DataTypeStandard != EnumDataTypeStandard.xmlColumnSet_)
                        {
                            string exactText = a.DataTypeStandardAttrs.ScriptString;
                            insights.Add(
                                new InsightItem(93, InsightItemTypeEnum.Image, ToadObjectType.None, exactText, " " + exactText, exactText, include));
                        }
                    }
                    else
                    {
                        string browsingText = a.DataTypeStrBrowsable;
                        insights.Add(
                            new InsightItem(563, InsightItemTypeEnum.Image, ToadObjectType.None, a.DataTypeStrForScript, browsingText, browsingText, include));
                    }
                }
            }
            else
            {
                insights = base.CheckAndImproveDataTypeList(inputLst, insight, include, connection, databaseName);
            }
            return insights;
        }

        /// <summary>
        /// The base keywords come first, followed by the SQL Server clauses that can follow INSERT.
        /// </summary>
        protected override string[] GetAdditionalKeywordsForInsert()
        {
            List<string> lstAdditional = new List<string>();
            lstAdditional.AddRange(base.GetAdditionalKeywordsForInsert());
            lstAdditional.AddRange(new string[] { "WITH", "DEFAULT VALUES", "OUTPUT", "EXECUTE", "SELECT" });
            return lstAdditional.ToArray();
        }

        /// <summary>
        /// Returns the database named by the nearest USE at or before the offset, as spelled in the
        /// server's database list. Chunks and pieces are collected in order and collection stops at
        /// the first one past the offset, so the later loops only see text before the caret. The
        /// search then walks backward until it finds a USE. If no USE is found the result is empty.
        /// If the USE names a database that is not in the list, the result is also empty.
        /// </summary>
        public static string GetContextDb(string script, int offset, IConnection iconnection, IParser parser)
        {
            string cntxDb = string.Empty;
            List<IParserChunk> chunks = new List<IParserChunk>();
            foreach (IParserChunk chunk in parser.Chunks(script))
            {
                if (chunk.Offset > offset)
                {
                    break;
                }
                chunks.Add(chunk);
            }

            if (chunks.Count > 0)
            {
                // Scanning backward makes the latest USE win. An earlier chunk or piece is only
                // searched when none of the later ones holds a USE.
                for (int i = chunks.Count - 1; i >= 0; i--)
                {
                    List<IParsable> pieces = new List<IParsable>();
                    foreach (IParsable piece in chunks[i].Pieces)
                    {
                        if (piece.Offset > offset)
                        {
                            break;
                        }
                        pieces.Add(piece);
                    }
                    if (pieces.Count > 0)
                    {
                        for (int n = pieces.Count - 1; n >= 0; n--)
                        {
                            IParsable piece = pieces[n];
                            List<Token> tokensr = ChunkParseInfoToTokenList(piece);
                            // A piece needs at least two tokens, so that a name can follow USE.
                            if (tokensr != null && tokensr.Count > 1)
                            {
                                // Starting at Count - 2 guarantees that tokens[m + 1], the
                                // database name, exists.
                                for (int m = tokensr.Count - 2; m >= 0; m--)
                                {
                                    Token tk = tokensr[m];
                                    if (tk.Offset <= offset && string.Compare(tk.Text, "USE", true, CultureInfo.InvariantCulture) == 0)
                                    {
                                        cntxDb = iconnection.Scheme.Unquote(iconnection, tokensr[m + 1].Text, true);
                                        DatabaseListTrl trl = DatabaseListTrl.GetDatabaseListTrl(iconnection);
                                        List<string> lst = trl.DatabasesList;
                                        // The unquoted name is matched case-insensitively, and the
                                        // list's own spelling is returned. For example, "use
                                        // sales" returns "Sales" when the list holds "Sales".
                                        IEnumerable<string> query = from word in lst
                                            where word.ToLowerInvariant() == cntxDb
                                                .ToLowerInvariant()
                                            select word;
                                        return query.Any() ? query.First() : string.Empty;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return cntxDb;
        }

        /// <summary>
        /// Get index for trl
        /// </summary>
        /// <param name="trl">trl</param>
        protected override int GetImageIndex(ITrl trl)
        {
            // Returns -1 when the TRL does not implement ITrlImages.
            int imageIndex = -1;
            ITrlImages images = trl as ITrlImages;
            if (images != null)
            {
                imageIndex = images.ImageIndex;
            }

            return imageIndex;
        }

        public override string GetContextDatabase(string script, int offset, IConnection iconnection)
        {
            // Uses the parser that belongs to the given connection.
            return GetContextDb(script, offset, iconnection, GetParser(iconnection));
        }

        protected override string UnquotedName(IConnection connection, string s)
        {
            return connection.Scheme.Unquote(connection, s, true);
        }

        public override ITrl OwnerTrl(IConnection connection, string database)
        {
            // Major version 9 and later list schemas, while older servers list users. The path is
            // TypeTrl plus "SCHEMA/" or "USER/" plus the encoded, unquoted database name.
            if (connection.Version.Major >= 9)
            {
                return TrlScheme.CreateTrl(connection.TypeTrl + "SCHEMA/" + TrlParser.Encode(UnquotedName(connection, database)), connection);
            }

            return TrlScheme.CreateTrl(connection.TypeTrl + "USER/" + TrlParser.Encode(UnquotedName(connection, database)), connection);
        }

        /// <summary>
        /// The order of the result matters, because TrlComparerBySchema ranks default owners by
        /// their position in this list. On major version 9 and later, a user whose default schema
        /// is "sales" gets ["sales", "dbo", "sys"], and a dbo user gets ["dbo", "sys"]. On older
        /// servers the result is the current user name, unless it is dbo, followed by "dbo".
        /// </summary>
        protected override List<string> GetDefaultOwner(IConnection connection, string database)
        {
            var default_owner = new List<string>();

            if (connection.Version.Major >= 9)
            {
                using (IDataReader reader = connection.Query("select schema_name()"))
                {
                    while (reader.Read())
                    {
                        string schema = reader.GetString(0);
                        if(schema != "sys" && schema != "dbo")
                        {
                            default_owner.Add(schema);
                        }
                    }
                }

                default_owner.Add("dbo");
                default_owner.Add("sys"); //need to add because schema_name for dbo gives dbo

            }
            else
            {
                using (IDataReader reader = connection.Query("select user_name()"))
                {
                    if (reader.Read())
                    {
                        string user = reader.GetString(0);
                        if(user != "dbo")
                        {
                            default_owner.Add(user);
                        }
                    }
                }

                default_owner.Add("dbo");
            }

            return default_owner;
        }

        protected override Comparer<ITrl> GetTrlComparerByOwner(List<string> defaultOwners)
        {
            return new TrlComparerBySchema(defaultOwners);
        }

        protected override void ParseExtraContext(IConnection connection, IParsable piece, int offset, string defaultSchema, Hashtable context)
        {
            XmlDocument doc = piece.ParseInfo();

            // Only identifier tokens from the piece's parse XML are examined. Names that start
            // with "@" but not "@@" are variables, and names that start with "#" (including "##")
            // are temp tables.
            XmlNodeList tokens = doc.SelectNodes("//TOKEN[@cat='identifier']");
            if (tokens.Count > 0)
            {
                List<string> variables = null;
                List<string> tempTables = null;
                List<TableTypeSynonymTrl> tables = null;

                foreach (XmlElement token in tokens)
                {
                    string n = token.Attributes["value"].Value;
                    if (n.StartsWith("@") && !n.StartsWith("@@"))
                    {
                        int tokenOffset = Convert.ToInt32(token.Attributes["offset"].Value);
                        // Only names that end strictly before the offset are recorded, so a name
                        // still being typed at the caret is left out. For example, "@a" at offset
                        // 10 ends at 12 and is counted when the offset is 13 but not when it is
                        // 12.
                        if (tokenOffset + n.Length < offset)
                        {
                            // The list is taken from or created in the shared context once per
                            // call and then cached in the local. Later pieces therefore add to the
                            // same list under "Variables".
                            if(variables == null)
                            {
                                if(!context.ContainsKey("Variables"))
                                {
                                    context["Variables"] = variables = new List<string>();
                                }
                                else
                                {
                                    variables = (List<string>)context["Variables"];
                                }
                            }
                            
                            AddUnlessCaseInsensitiveContains(variables, n);
                        }

                        // In a DECLARE piece this runs for every @name, whatever its offset. It
                        // gathers the tokens after the name up to the next comma, dropping AS, so
                        // "DECLARE @a int, @b int" gives "int" for each variable.
                        if(piece.ChunkType == ChunkTypes.DECLARE)
                        {
                            XmlElement tokenXml = token.NextSibling as XmlElement;
                            List<Token> tokensT = new List<Token>();

                            while(tokenXml != null && tokenXml.GetAttribute("value")!=",")
                            {
                                if (tokenXml.Name == "TOKEN")
                                {
                                    string val = tokenXml.GetAttribute("value");
                                    if (string.Compare(val, "as", true) != 0)
                                    {
                                        tokensT.Add(new Token(val, "unknown", int.Parse(tokenXml.GetAttribute("offset"))));
                                    }

                                }

                                tokenXml = tokenXml.NextSibling as XmlElement;
                            }

                            // Three or more collected tokens starting with "table (" mark a table
                            // variable. Because collection stops at the first comma, "DECLARE @t
                            // TABLE (a int, b int)" gives the type text "TABLE (a int", and "..."
                            // is appended because it lacks the closing ")".
                            if(tokensT.Count > 2 && string.Compare(tokensT[0].Text,"table", true)==0 && tokensT[1].Text=="(")
                            {
                                // The type text is cut from the piece's own script, from the start
                                // of "table" to the end of the last collected token, using offsets
                                // relative to the piece, and then has its whitespace simplified.
                                string type = Global.SimplifyWhitespace(piece.Text.Substring(tokensT[0].Offset - piece.Offset, tokensT[tokensT.Count-1].Offset + tokensT[tokensT.Count - 1].Text.Length - tokensT[0].Offset));
                                if (!type.EndsWith(")"))
                                {
                                    type += "...";
                                }

                                if(tables == null)
                                {
                                    if(context.ContainsKey("TypeTables"))
                                    {
                                        tables = (List<TableTypeSynonymTrl>)context["TypeTables"];
                                    }
                                    else
                                    {
                                        context["TypeTables"] = tables = new List<TableTypeSynonymTrl>();
                                    }
                                }

                                List<string> cols = GetTableColumns(piece);
                                // The table variable gets a TRL under the connection's TEMP path,
                                // with the encoded name used twice, and carries the column names
                                // read from the full declaration.
                                TableVariableTrl t = new TableVariableTrl(connection.TypeTrlPath + "TEMP/" + TrlParser.Encode(n) + "/" + TrlParser.Encode(n), connection,cols);
                                tables.Add(new TableTypeSynonymTrl(n, t, type));

                            }
                            else
                            {
                                // Any other declared type is resolved as a UDDT. Only a table type
                                // is recorded, under the variable's name and with the type's
                                // object name as its text.
                                DatabaseObject obj = AddObject(
                                    connection,
                                    piece,
                                    new ObjectInsight("UDDT"),
                                    tokensT,
                                    0,
                                    tokensT.Count,
                                    defaultSchema,
                                    new Hashtable());
                                if(obj != null)
                                {
                                    UddtTrl trl = obj.Trl as UddtTrl;
                                    if (trl != null && trl.IsTableType)
                                    {
                                        if (tables == null)
                                        {
                                            if (context.ContainsKey("TypeTables"))
                                            {
                                                tables = (List<TableTypeSynonymTrl>)context["TypeTables"];
                                            }
                                            else
                                            {
                                                context["TypeTables"] = tables = new List<TableTypeSynonymTrl>();
                                            }
                                        }
                                        tables.Add(new TableTypeSynonymTrl(n, trl, TrlScheme.ObjectName(trl)));
                                    }

                                }
                            }
                        }
                    }
                    else if (n.StartsWith("#"))
                    {
                        int tokenOffset = Convert.ToInt32(token.Attributes["offset"].Value);
                        if (tokenOffset + n.Length < offset)
                        {
                            if(tempTables == null)
                            {
                                if(!context.ContainsKey("Temptables"))
                                {
                                    context["Temptables"] = tempTables = new List<string>();
                                }
                                else
                                {
                                    tempTables = (List<string>)context["Temptables"];
                                }
                            }
                            AddUnlessCaseInsensitiveContains(tempTables, n);
                        }
                    }
                }

                // Sorting uses the default string order and only touches lists that this call
                // obtained. Entries added by earlier calls are re-sorted together with the new
                // ones.
                if (InsightSettings.Instance.Sorting != InsightSettings.SortEnum.None)
                {
                    if (variables != null)
                    {
                        variables.Sort();
                    }
                    if (tempTables != null)
                    {
                        tempTables.Sort();
                    }
                }
            }
        }

        /// <summary>
        /// Column names come from the first token after "TABLE (" and the token after each
        /// following comma outside nested parentheses (as in "decimal(10, 2)"), until the ")"
        /// that closes the table.
        /// </summary>
        private List<string> GetTableColumns(IParsable piece)
        {
            var cols = new List<string>();

            List<Token> tokens = ChunkParseInfoToTokenList(piece);
            // Only a piece that starts with DECLARE and has more than three tokens is scanned.
            if (tokens != null && tokens.Count > 3 && EqualIgnoreCase(tokens, 0, "DECLARE"))
            {
                bool started = false;
                int depth = 0;
                for (int i = 0; i < tokens.Count; i++)
                {
                    if (started)
                    {
                        // depth counts parentheses nested inside the table. The post-decrement
                        // test breaks only on the ")" that closes the table. For "TABLE (a
                        // decimal(10, 2), b int)": a is taken, "(" makes depth 1, that comma is
                        // skipped, ")" brings depth back to 0, the next comma gives b, and the
                        // final ")" ends the scan with [a, b].
                        if (EqualIgnoreCase(tokens, i, "("))
                            depth++;
                        else if (EqualIgnoreCase(tokens, i, ")") && depth-- == 0)
                            break;
                        else if (depth == 0 && EqualIgnoreCase(tokens, i, ","))
                        {
                            string name = TokenText(tokens, i + 1);
                            if(!string.IsNullOrEmpty(name))
                            {
                                cols.Add(name);
                            }
                        }
                    }
                    else if (EqualIgnoreCase(tokens, i, "TABLE") && EqualIgnoreCase(tokens, i + 1, "("))
                    {
                        string name = TokenText(tokens, i + 2);
                        // "TABLE ()" yields no columns and leaves started false.
                        if (!string.IsNullOrEmpty(name) && !EqualIgnoreCase(name, ")"))
                        {
                            started = true;
                            cols.Add(name);
                            // Together with the loop's i++, this resumes at the token after the
                            // first column name.
                            i += 2; // past the table's "(" and this name
                        }
                    }
                }
            }

            return cols;
        }

        /// <summary>
        /// Returns an empty string when the list is null or i is past its end, so callers can look
        /// ahead without bounds checks.
        /// </summary>
        private static string TokenText(List<Token> tokens, int i)
        {
            if (tokens != null && tokens.Count > i)
            {
                return tokens[i].Text;
            }

            return string.Empty;
        }

        public override HotTokenInsight AskInsight(Quest.Toad.Db.IConnection connection, ActiproSoftware.SyntaxEditor.SyntaxEditor editor)
        {
            HotTokenInsight insight = base.AskInsight(connection, editor);

            if (insight != null)
            {
                // For @ tokens the scan walks back from the caret. If DECLARE is reached before
                // any reserved word other than AS or CURSOR, the result is null and no popup
                // appears while a new variable is being named. If another reserved word comes
                // first, or the start of the document is reached, the base result is kept.
                if(insight.Text.StartsWith("@"))
                {
                    TextStream stream = editor.Document.GetTextStream(editor.Caret.Offset);
                    while (stream.GoToPreviousToken())
                    {
                        if (string.Compare(stream.TokenText, "declare", true) == 0)
                        {
                            return null;
                        }
                        else if (stream.Token.Key == "ReservedWordToken"
                             && string.Compare(stream.TokenText, "as", true) != 0
                             && string.Compare(stream.TokenText, "cursor", true) != 0)
                        {
                            break;
                        }
                    }
                }
            }

            return insight;
        }

        /// <summary>
        /// Create insight item by column trl
        /// </summary>
        /// <param name="item">insight item</param>
        /// <param name="objectTrl">trl</param>
        protected override ColumnInsightItem CreateColumnInsightItem(IInsightItem item, ITrl objectTrl)
        {
            ITrlParser parser = objectTrl.Parser;
            ColumnInsightItem columnInsightItem = new ColumnInsightItem(item, objectTrl);
            // Only TABLE objects whose names start with "#" are marked as not expandable; every
            // other column item keeps the default.
            if (parser.Type.Equals("TABLE"))
            {
                if (parser.DatabaseObject.StartsWith("#"))
                {
                    //Only one level deep for us.
                    columnInsightItem.CanExpand = false;
                }
            }
            return columnInsightItem;
        }

        protected override List<IInsightItem> ReadVirtualList(Quest.Toad.Db.IConnection connection, Insight insight, IncludeInsight include, bool filtering, string defaultSchema, bool refresh)
        {
            List<IInsightItem> insights;
            string partialMatch = string.Empty;
            // Unless the match is exact, the first PartialList entry is the text being typed and
            // any remaining entries are qualifiers. The three virtual includes below only answer
            // when no qualifier remains.
            List<string> referList = new List<string>(insight.PartialList);
            if (!insight.Exactly && referList.Count > 0)
            {
                partialMatch = referList[0];
                referList.RemoveAt(0);
            }

            switch (include.Name)
            {
                case "TEMPTABLE":
                    insights = new List<IInsightItem>();

                    if (referList.Count == 0)
                    {
                        // A partial of "#" or "#x" offers the local temp tables recorded in the
                        // context. A partial of "##..." offers global temp tables only, and an
                        // empty partial offers both.
                        if (partialMatch.Length == 0 || (partialMatch.StartsWith("#") && !partialMatch.StartsWith("##")))
                        {
                            if(insight.ExtraContext.ContainsKey("Temptables"))
                            {
                                List<string> temps = (List<string>)insight.ExtraContext["Temptables"];
                                foreach(string t in temps)
                                {
                                    if(partialMatch.Length == 0 || t.StartsWith(partialMatch, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        insights.Add(new InsightItem(CompositeImageManager.CompositeImageIndex(111, 404), InsightItemTypeEnum.TempTable, ToadObjectType.None, t, include));
                                    }
                                }
                            }
                        }

                        if (partialMatch.Length == 0 || partialMatch.StartsWith("##"))
                        {
                            // add global temp tables
                            AddGlobalTemp(include, connection, partialMatch, insights);
                        }
                    }
                    return insights;

                case "VARIABLE":
                    insights = new List<IInsightItem>();
                    if (referList.Count == 0)
                    {
                        // The base variable list answers an empty partial, a single-@ prefix or a
                        // ":" prefix. Global variables answer an empty partial, exactly "@", or
                        // "@@...". "@" therefore gets both, and "@@RO" gets only globals such as
                        // "@@ROWCOUNT".
                        if (partialMatch.Length == 0 || (partialMatch.StartsWith("@") && !partialMatch.StartsWith("@@")) || partialMatch.StartsWith(":"))
                        {
                            insights = base.ReadVirtualList(connection, insight, include, filtering, defaultSchema, refresh);
                        }

                        if (partialMatch.Length == 0 || partialMatch=="@" || partialMatch.StartsWith("@@") )
                        {
                            //add global variables
                            AddGlobalVariables(include, partialMatch, insights);
                        }
                    }
                    return insights;

                case "VARTABLE":
                    insights = new List<IInsightItem>();
                    if (referList.Count == 0 && insight.ExtraContext.ContainsKey("TypeTables"))
                    {
                        // Offers the table variables and table-type variables stored under
                        // "TypeTables", matched by case-insensitive prefix. Each description is
                        // built from the "{0} -- {1}" format with the name and the entry's
                        // Comment.
                        if (partialMatch.Length == 0 || (partialMatch.StartsWith("@") && !partialMatch.StartsWith("@@")))
                        {
                            var types = (List<TableTypeSynonymTrl>)insight.ExtraContext["TypeTables"];
                            foreach (var tt in types)
                            {
                                string name = tt.Name;
                                if(partialMatch.Length == 0 || name.StartsWith(partialMatch, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    insights.Add(new InsightItem(tt.ImageIndex(), InsightItemTypeEnum.Variable, Quest.Toad.Db.Connection.GetToadObjectType(tt), name, name, Global.GetString(typeof(SqlServerLanguageDialect), "{0} -- {1}", name, tt.Comment), include));
                                }
                            }
                        }
                    }
                    return insights;
            }

            // Every other include name goes to the base implementation.
            return base.ReadVirtualList(connection, insight, include, filtering, defaultSchema, refresh);
        }

        private static void AddGlobalTemp(IncludeInsight include, IConnection connection, string partialMatch, List<IInsightItem> result)
        {
            // Connections whose Type is "SqlAzure" get no global temp tables. Otherwise the tempdb
            // table list is read. An empty partial adds every name starting with "##", and a
            // partial longer than two characters adds case-insensitive prefix matches.
            if (connection.Type != "SqlAzure")
            {
                var trlParser = new TrlParser(connection.TypeTrlPath);
                trlParser.Type = "TABLE";
                trlParser.Schema = "tempdb";
                var trl = TrlScheme.CreateTrl(trlParser.Trl, connection) as ITrlList;
                if (trl != null)
                {
                    foreach (var curTrl in trl.GetTrls())
                    {
                        if (((partialMatch.Length == 0) && curTrl.Name.StartsWith("##")) || ((partialMatch.Length > 2) && curTrl.Name.StartsWith(partialMatch, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            result.Add(new InsightItem(CompositeImageManager.CompositeImageIndex(111, 404), InsightItemTypeEnum.TempTable, ToadObjectType.None, curTrl.Name, include));
                        }
                    }
                }
            }
        }

        private static void AddGlobalVariables(IncludeInsight include, string partialMatch, List<IInsightItem> result)
        {
            // An empty partial adds every global variable. Otherwise matching is by
            // case-insensitive prefix, so "@@row" adds "@@ROWCOUNT".
            for (int j = 0; j < globalVariables.Length; j++)
            {
                string variable = globalVariables[j];
                if (partialMatch.Length == 0 || variable.StartsWith(partialMatch, StringComparison.CurrentCultureIgnoreCase))
                {
                    result.Add(new InsightItem(87, InsightItemTypeEnum.Variable, ToadObjectType.Variable, variable, include));
                }
            }
        }

        protected override List<IInsightItem> ReadObjectList(IConnection connection, IncludeInsight include, string schema, List<string> owners, string partialMatch, bool filtering, string defaultSchema, List<string> defaultOwners, bool refresh)
        {
            if (defaultOwners == null)
            {
                defaultOwners = new List<string>();
            }
            List<string> ovners = owners;
            // When the parent node is a named database, that name replaces the owner list for both
            // the TABLE_UDF path and the base call.
            if (ParentNodeTypeReal == ToadObjectType.Database && !string.IsNullOrEmpty(ParentObjectName))
            {
                ovners = new List<string>();
                ovners.Add(ParentObjectName);
            }
            try
            {
                // TABLE_UDF lists the user-defined functions of the schema, invalidates the cache
                // first when refresh is set, and applies the stored filter only if the list
                // supports filtering and filtering was requested. Any failure while listing leaves
                // an empty collection.
                if (include != null && include.Name == "TABLE_UDF")
                {
                    var trl = TrlScheme.CreateTrl(connection.TypeTrl + "UDF/" + TrlParser.Encode(UnquotedName(connection, schema)), connection);
                    if (refresh)
                    {
                        Quest.Toad.Cache.LiveCache.InvalidateCache(trl.Location, false);
                    }

                    ITrlList trlList = trl as ITrlList;
                    TrlCollection subCollection = null;
                    var filter = trlList as ITrlFilter;
                    try
                    {
                        subCollection = new TrlCollection();
                        if (filter != null && filtering)
                        {
                            subCollection.AddRange(filter.GetFilteredTrls(Global.Settings.FilterContext[trl]));
                        }
                        else
                        {
                            subCollection.AddRange(trlList.GetTrls());
                        }
                    }
                    catch
                    {
                        subCollection = new TrlCollection();
                    }

                    // Walking backward lets RemoveAt drop entries without shifting the ones not
                    // yet checked. Only table-valued functions remain.
                    for (int i = subCollection.Count - 1; i >= 0; i--)
                    {
                        var udfTrl = subCollection[i] as UdfTrl;
                        if (udfTrl.FunctionType != UdfType.Table)
                        {
                            subCollection.RemoveAt(i);
                        }
                    }
                    return this.ReadList(connection, subCollection, partialMatch, defaultSchema, include, ovners, defaultOwners);
                }
            }
            catch (Exception ex)
            {
                // Errors that PreProcessException classifies as DatabaseException are swallowed
                // and fall through to the base listing. All other errors are rethrown.
                if (!(NotificationManager.PreProcessException(ex) is DatabaseException))
                {
                    throw;
                }
            }

            return base.ReadObjectList(connection, include, schema, ovners, partialMatch, filtering, defaultSchema, defaultOwners, refresh);
        }
        
        protected override ITrl FindDatabaseObject(string type, IConnection connection, string schema, string owner, string name, Hashtable extraContext)
        {
            if (type == "TABLE")
            {
                // An unqualified @name resolves to the real TRL of the matching "TypeTables"
                // entry, compared case-insensitively. If there is no match, the base lookup runs.
                if (name.StartsWith("@") && owner == null && extraContext.ContainsKey("TypeTables"))
                {
                    var trls = (List<TableTypeSynonymTrl>)extraContext["TypeTables"];
                    foreach (var trl in trls)
                    {
                        if (string.Compare(trl.Name, name, true) == 0)
                        {
                            return trl.GetRealTrl();
                        }
                    }
                }
                else if (name.StartsWith("#") && owner == null)
                {
                    // An unqualified #name is looked up in the tempdb table list, refreshed on
                    // every call. It matches a table named exactly the same or one whose name
                    // continues with at least 22 underscores. The underscores keep "#t" from
                    // matching "#tab...".
                    TableListTrl typesTrl = new TableListTrl(connection.TypeTrlPath + "TABLE/tempdb", connection);
                    typesTrl.InvalidateCache();
                    string compare = name + "______________________";
                    foreach (ITrl trl in typesTrl.GetTrls())
                    {
                        if (trl.Name.StartsWith(compare) || trl.Name == name)
                        {
                            return trl;
                        }
                    }
                }
            }

            return base.FindDatabaseObject(type, connection, schema, owner, name, extraContext);
        }

        protected override List<IncludeInsight> ProcessInclude(IncludeInsight include)
        {
            if (include.Type == IncludeTypeEnum.Object)
            {
                if (include.Name == "TABLE")
                {
                    // An object TABLE include expands, in this order, into table variables, the
                    // original include, a SYNONYM copy of it, and temp tables, all sharing the
                    // original Combine.
                    return new List<IncludeInsight>()
                    {
                        new IncludeInsight("VARTABLE", IncludeTypeEnum.Insight, false, false, false, include.Combine, false),
                        include,
                        new IncludeInsight(include, "SYNONYM"),
                        new IncludeInsight("TEMPTABLE", IncludeTypeEnum.Insight, false, false, false, include.Combine, false),
                    };
                }
                else if (!HasSchema && include.Name == "")
                {
                    List<IncludeInsight> empty = new List<IncludeInsight>();
                    return empty;
                }
            }

            return base.ProcessInclude(include);
        }

        protected override bool TypeHasSchema(IConnection connection, IncludeInsight include)
        {
            // SYSDATATYPE items are treated as having no schema; other includes use the base rule.
            if (include.Name == "SYSDATATYPE")
            {
                return false;
            }

            return base.TypeHasSchema(connection, include);
        }

        protected override bool IsHiddenOwner(string owner)
        {
            // Only dbo, in any letter case, is a hidden owner.
            if (string.Compare(owner, "dbo", true) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Orders TRLs by their owner entry (Extra[1]). Items with Extra come before items without
        /// it. Among the rest, owners not in the default list come first, and default owners follow
        /// in list position. With defaults ["sales", "dbo", "sys"], the order is hr.x, sales.y,
        /// dbo.z, sys.w.
        /// </summary>
        private class TrlComparerBySchema : Comparer<ITrl>
        {
            private List<string> _defaultOwners;

            internal TrlComparerBySchema(List<string> defaultOwners)
            {
                _defaultOwners = defaultOwners;
            }

            public override int Compare(ITrl x, ITrl y)
            {
                if ((x.Parser.Extra == null || x.Parser.Extra.Length == 0) && (y.Parser.Extra == null || y.Parser.Extra.Length == 0))
                    return 0;
                if (x.Parser.Extra != null && x.Parser.Extra.Length > 0 && (y.Parser.Extra == null || y.Parser.Extra.Length == 0))
                    return -1;
                if ((x.Parser.Extra == null || x.Parser.Extra.Length == 0) && y.Parser.Extra != null && y.Parser.Extra.Length > 0)
                    return 1;
                // A positive result puts x after y, so a default owner sinks below a non-default
                // one. When both owners are absent from the list, both indexes are -1 and the
                // result is 0.
                if (_defaultOwners.IndexOf(x.Parser.Extra[1]) != -1 && _defaultOwners.IndexOf(y.Parser.Extra[1]) == -1)
                    return 1;
                if (_defaultOwners.IndexOf(x.Parser.Extra[1]) == -1 && _defaultOwners.IndexOf(y.Parser.Extra[1]) != -1)
                    return -1;
                if (_defaultOwners.IndexOf(x.Parser.Extra[1]) < _defaultOwners.IndexOf(y.Parser.Extra[1]))
                    return -1;
                if (_defaultOwners.IndexOf(x.Parser.Extra[1]) > _defaultOwners.IndexOf(y.Parser.Extra[1]))
                    return 1;
                return 0;
            }

        }

        /// <summary>
        /// Get comparison for insight
        /// </summary>
        /// <param name="include">insight include</param>
        protected override Comparison<IInsightItem> GetInsightComparison(IncludeInsight include)
        {
            // JOIN insight lists use the relation-first ordering; all other includes use the base
            // comparison.
            if(include.Type == IncludeTypeEnum.Insight && include.Name == "JOIN")
            {
                return GetInsightComparisonForJoin;
            }
            return base.GetInsightComparison(include);
        }

        /// <summary>
        /// Relation items sort before all other items. Two items of the same kind fall back to the
        /// item's own CompareTo.
        /// </summary>
        private int GetInsightComparisonForJoin(IInsightItem item1, IInsightItem item2)
        {
            if(item1.InsightType == InsightItemTypeEnum.Relation && item2.InsightType != InsightItemTypeEnum.Relation)
            {
                return -1;
            }
            else if (item2.InsightType == InsightItemTypeEnum.Relation && item1.InsightType != InsightItemTypeEnum.Relation)
            {
                return 1;
            }
            else
            {
                return item1.CompareTo(item2);
            }
        }
    }
}
