/*
 * Turns T-SQL object scripts into the parser's parse-info XML and reads offsets, names and values
 * from it. Some static helpers take a raw script, split it into chunks with a temporary parser
 * instance, and work on the chunks that can be parsed or on the first one that holds a real
 * command. Other helpers work on a QP5ParserDocument, which holds parse info under several flag
 * combinations; ChooseElementTo picks which of these to read, falling back to related flag sets.
 * Positions come from each element's "offset" and "size" attributes and are returned as Point or
 * Size pairs. Most helpers wrap any failure in QP5ParserWrappingException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Text;

using Quest.QP5;
using Quest.Toad.Parser;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common.Scripting;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Views;

using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Common.QP5Parser
{
    /// <summary>
    /// Creating an instance builds a configured parser shell. Most work is done by static members,
    /// which create a throwaway instance when they need to split a script into chunks.
    /// </summary>
    public class QP5Parser
    {
        /// <summary>
        /// Shell configured by the constructor for SQL Server 2005 syntax. The static helpers only
        /// read it through the Shell property of a freshly built instance.
        /// </summary>
        private Shell _shell;
        /// <summary>
        /// The public setter replaces the configured shell. Any shell assigned here skips the
        /// language, version and extension setup that the constructor applies.
        /// </summary>
        public Shell Shell
{
            get { return _shell; }
            set { _shell = value; }
        }
        
	    /// <summary>
	    /// Runs the global Shell.Init and the system-message setup before it creates and configures
	    /// the instance shell. Any failure in these steps reaches the caller only as a
	    /// QP5ParserWrappingException that carries the original error as its inner exception.
	    /// </summary>
	    public QP5Parser()
        {
            try
            {
                Shell.Init(0);
                ParserShell.SetQp5SystemMessage();
                _shell = new Shell(Language.SQLServer2005);
                _shell.SetParseInfoVersion(ParseInfoVersion.default_ParseInfoVersion);
                _shell.SetLanguageExtensions(LanguageExtensions.OrFolderPopulation);
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parser initialization error", e);
            }
        }

        #region chunks access
        /// <summary>
        /// XPath evaluated against a parse-info document to select its PARSEINFO root. Every
        /// navigator-based helper starts its search here.
        /// </summary>
        private static readonly string _navigation = "PARSEINFO";
        /// <summary>
        /// Returns the first chunk of the body that holds something other than USE or SET
        /// statements. It returns null for a null or empty body, or when every chunk is only
        /// USE_DB/SET. The caller owns the returned chunk; the helpers in this region dispose it
        /// with a using block.
        /// </summary>
        public static Chunk GetFirstValidCommandChunk(string body)
        {
            Chunk chunkTemp = null;
            try
            {
                if (!string.IsNullOrEmpty(body))
                {
                    // A new parser, and so a new shell, is built on every call. No parser state is
                    // shared between calls.
                    QP5Parser qp5ParserTemp = new QP5Parser();
                    foreach (Chunk chunk in qp5ParserTemp.Shell.Chunks(body, ParseInfoVersion.default_ParseInfoVersion))
                    {
                        // Selects any child of CHUNK whose name is neither USE_DB nor SET. For a
                        // script such as "USE db; SET NOCOUNT ON; CREATE VIEW ...", the first two
                        // chunks match nothing and the CREATE VIEW chunk is returned.
                        PiItem xi = chunk.SelectSingleItem("/PARSEINFO/CHUNK/*[name()!=\"USE_DB\"][name()!=\"SET\"]");
                        // A pivNIL result means the chunk holds only skipped statement kinds, so
                        // the search moves on to the next chunk.
                        if (xi.Type != PiItemValueType.pivNIL)
                        {
                            chunkTemp = chunk;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetCommandChunkFirst'", e);
            }
            return chunkTemp;
        }

        /// <summary>
        /// Same result as GetFirstChunkXmlDocument, but as LINQ to XML. Returns null when no
        /// command chunk exists.
        /// </summary>
        public static XElement GetFirstChunkElement(string body, ParseInfoFlag parseInfoFlag)
        {
            XElement xelementRoot = null;
            XmlDocument xmlDoc = GetFirstChunkXmlDocument(body, parseInfoFlag);
            if (xmlDoc != null)
                xelementRoot = ConvertToElement(xmlDoc);

            return xelementRoot;
        }

        /// <summary>
        /// Copies a DOM document into an XElement tree. Passing a null document fails inside the
        /// try and comes back wrapped.
        /// </summary>
        public static XElement ConvertToElement(XmlDocument xmlDoc)
        {
            XElement xelementRoot;
            try
            {
                using (System.IO.MemoryStream msMemory = new System.IO.MemoryStream())
                {
                    // The document is serialized into memory, and the stream is rewound so the
                    // reader starts at its first byte.
                    xmlDoc.Save(msMemory);
                    msMemory.Position = 0;
                    // CheckCharacters is off so that characters from the script that are not valid
                    // in XML do not stop the reload.
                    xelementRoot = XElement.Load(XmlReader.Create(msMemory, new XmlReaderSettings() { CheckCharacters = false }));
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing info converting error in 'ConvertToElement'", e);
            }
            return xelementRoot;
        }

        /// <summary>
        /// Parses the first command chunk with the given flag. Returns null when there is no such
        /// chunk. The chunk is disposed once its parse info has been produced.
        /// </summary>
        public static XmlDocument GetFirstChunkXmlDocument(string body, ParseInfoFlag parseInfoFlag)
        {
            XmlDocument xmlDoc = null;
            try
            {
                using (Chunk chunk = GetFirstValidCommandChunk(body))
                {
                    if (chunk != null)
                        xmlDoc = chunk.ParseInfo(parseInfoFlag);
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetFirstChunkXmlDocument'", e);
            }
            return xmlDoc;
        }

        /// <summary>
        /// Returns the raw text of the first command chunk, without the leading USE/SET chunks, or
        /// null when there is none.
        /// </summary>
        public static string GetFirstChunkScript(string body)
        {
            string strScript = null;
            try
            {
                using (Chunk chunk = GetFirstValidCommandChunk(body))
                {
                    if (chunk != null)
                        strScript = chunk.Text;
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetFirstChunkXmlDocument'", e);
            }
            return strScript;
        }
        #endregion chunks access

        #region body part positions
        /// <summary>
        /// Maps an object type to the name of the parse-info element that holds its definition. Any
        /// type other than the four listed returns null.
        /// </summary>
        public static string ObjectBodyElementName(ToadObjectType toadObjectType)
        {
            string strRet = null;
            switch (toadObjectType)
            {
                case ToadObjectType.Procedure:
                    strRet = "PROCEDURE_BODY";
                    break;
                case ToadObjectType.Function:
                    strRet = "FUNCTION_BODY";
                    break;
                case ToadObjectType.Trigger:
                    strRet = "TRIGGER_BODY";
                    break;
                case ToadObjectType.View:
                    strRet = "VIEW";
                    break;
            }
            return strRet;
        }

        /// <summary>
        /// Returns the parse info for the requested flag set, or for a fallback set when the
        /// document lacks it. For FLAG_29 the fallbacks are INCLUDE_QNAME_TOKEN|FLAG_29, then
        /// INCLUDE_QNAME_TOKEN|FLAG_26|FLAG_29. For INCLUDE_QNAME_TOKEN|FLAG_29 the fallback is the
        /// three-flag set. Any other flag set is used as given. When no fallback is present, the
        /// requested flag is still passed to the indexer.
        /// </summary>
        public static XElement ChooseElementTo(QP5ParserDocument qp5ParserDocument, ParseInfoFlag parseInfoFlag)
        {
            ParseInfoFlag parseInfoFlagChosen = parseInfoFlag;

            bool bChosen = false;
            // The lambda writes to the captured locals, so a successful check changes both the
            // flag passed to the indexer and the bChosen guard.
            Action< ParseInfoFlag > actionChooseFlag = (parseInfoFlagToCheckPar) =>
            {
                if (qp5ParserDocument.Contains(parseInfoFlagToCheckPar))
                {
                    parseInfoFlagChosen = parseInfoFlagToCheckPar;
                    bChosen = true;
                }
            };

            switch (parseInfoFlag)
            {
                case ParseInfoFlag.FLAG_29:
                    if (!qp5ParserDocument.Contains(ParseInfoFlag.FLAG_29))
                    {
                        // chosen the next value but one
                        actionChooseFlag((ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_29));
                        // The three-flag set is tried only if the two-flag fallback was missing,
                        // so the earlier fallback takes priority.
                        if (!bChosen)
                            actionChooseFlag((ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_26 | ParseInfoFlag.FLAG_29));
                    }
                    break;
                case (ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_29):
                    if (!qp5ParserDocument.Contains(ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_29))
                    {
                        // chosen the next
                        actionChooseFlag(ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_26 | ParseInfoFlag.FLAG_29);
                    }
                    break;
            }
            // This is reached with the original flag whenever neither the flag itself nor any
            // fallback was found in the document.
            return qp5ParserDocument[parseInfoFlagChosen];
        }
        /// <summary>
        /// Returns the offset of the first TOKEN in document order, which is where the command text
        /// begins. It returns int.MinValue for a null document. A parse tree with no TOKEN makes
        /// First throw, and that error comes back wrapped.
        /// </summary>
        public static int GetSQLCommandStartOffset(QP5ParserDocument qp5ParserDocument)
        {
            int nOffsetCommandStart = int.MinValue;
            try
            {
                if (qp5ParserDocument != null)
                {
                    // Token elements exist only in parse info built with INCLUDE_QNAME_TOKEN,
                    // which is why the search starts from that flag set and its fallback.
                    XElement xelementEarliestToken = ChooseElementTo(qp5ParserDocument, (ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_29)).Descendants("TOKEN").First();
                    nOffsetCommandStart = (int)xelementEarliestToken.Attribute("offset");
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetSQLCommandStartOffset'", e);
            }
            return nOffsetCommandStart;
        }

        /// <summary>
        /// Returns the span of the object's body as a Size: Width is the start offset and Height is
        /// the end offset (exclusive), not a length. Both stay int.MinValue for a null document.
        /// </summary>
        public static Size GetSQLObjectBodyOffsets(QP5ParserDocument qp5ParserDocument, ToadObjectType toadObjectType)
        {
            // The default marks "not found" for callers. Only a null document returns it
            // unchanged; any other failure throws instead.
            Size sizeObjectBodyOffsets = new Size(int.MinValue, int.MinValue);
            try
            {
                if (qp5ParserDocument != null)
                {
                    // Procedures and triggers never change Height after this line, so their body
                    // runs to the end of the script.
                    sizeObjectBodyOffsets.Height = qp5ParserDocument.Script.Length;
                    string sParsingElementName = ObjectBodyElementName(toadObjectType);
                    // Compares an element's "value" attribute with a keyword through
                    // DoeUtils.CompareOrdinalStrings. A zero result counts as a match.
                    Func<XElement, string, bool> IsElementValueEqualTo = (xelementPar, sTagNamePar) => 
                    { 
                        return 0 == DoeUtils.CompareOrdinalStrings(xelementPar.Attribute("value").Value, sTagNamePar, true); 
                    };
                    // Views are read from FLAG_29 parse info; the routine types need token
                    // elements, so they ask for the three-flag set. Any other object type keeps
                    // NONE.
                    ParseInfoFlag parseInfoFlagFor = ParseInfoFlag.NONE;
                    switch (toadObjectType)
                    {
                        case ToadObjectType.View:
                            parseInfoFlagFor = ParseInfoFlag.FLAG_29;
                            break;
                        case ToadObjectType.Function:
                        case ToadObjectType.Procedure:
                        case ToadObjectType.Trigger:
                            parseInfoFlagFor = ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_26 | ParseInfoFlag.FLAG_29;
                            break;
                    }
                    // The first element named after the object's body element, for example
                    // PROCEDURE_BODY for a procedure. If there is none, First throws and the error
                    // comes back wrapped.
                    XElement xelementCreateAxElement = ChooseElementTo(qp5ParserDocument, parseInfoFlagFor).Descendants(sParsingElementName).First();

                    switch (toadObjectType)
                    {
                        case ToadObjectType.View:
                            {
                                // For a view, the body is the whole query expression under
                                // CREATE_AS. Its span is taken directly from the EXPR element.
                                XElement xelementExpr = xelementCreateAxElement.XPathSelectElement("CREATE_AS/EXPR");
                                sizeObjectBodyOffsets.Width = (int)xelementExpr.Attribute("offset");
                                // Example: an EXPR at offset 40 with size 25 gives Width 40 and
                                // Height 65.
                                sizeObjectBodyOffsets.Height = (int)(xelementExpr.Attribute("offset")) + (int)xelementExpr.Attribute("size");
                            }
                            break;
                        case ToadObjectType.Function:
                        case ToadObjectType.Procedure:
                        case ToadObjectType.Trigger:
                            {
                                IEnumerable<XElement> iexelementToken = null;
                                // Procedures and triggers look for AS keyword tokens among the
                                // body element's direct children.
                                if (toadObjectType != ToadObjectType.Function)
                                {
                                    iexelementToken = 
                                        xelementCreateAxElement.XPathSelectElements("TOKEN")
                                        .Where(token => IsElementValueEqualTo(token, ConstStrings.SqlKeyWord_AS));
                                }
                                else
                                {
                                    // Functions take BLOCK or RETURN children in document order
                                    // instead. A BLOCK marks a BEGIN...END body, while RETURN
                                    // marks a function without a block.
                                    iexelementToken = 
                                        xelementCreateAxElement.XPathSelectElements("BLOCK|RETURN")
                                        .Select(token => token);
                                }
                                // If nothing was selected, First throws; for a procedure or
                                // trigger this happens when there is no AS token.
                                XElement xelementAs = iexelementToken.First();

                                // For procedures and triggers the filter has already kept only AS
                                // tokens, so this is true whenever the code gets this far. For
                                // functions it is true only when the first match is a BLOCK.
                                bool bIsAsExist = (toadObjectType != ToadObjectType.Function) ? IsElementValueEqualTo(xelementAs, ConstStrings.SqlKeyWord_AS) : (xelementAs.Name == "BLOCK");
                                XElement xelementBegin = null;
                                // For a function with a block, the BEGIN token inside the block
                                // takes the place of AS as the marker that the body starts after.
                                if (toadObjectType == ToadObjectType.Function)
                                {
                                    if (bIsAsExist)
                                    {
                                        xelementBegin = xelementAs;
                                        xelementAs = xelementBegin.XPathSelectElements("TOKEN").Where(token => IsElementValueEqualTo(token, ConstStrings.SqlKeyWord_BEGIN)).First();
                                    }
                                }

                                // The body starts at the element right after AS or BEGIN. For a
                                // function without a block, the RETURN element itself is the
                                // start.
                                XElement xelementNextAfterAs = (bIsAsExist) ? xelementAs.ElementsAfterSelf().FirstOrDefault() : xelementAs;
                                // If AS/BEGIN is the last child, the start falls just past it.
                                // Example: AS at offset 30 with size 2 and no next element gives
                                // Width 32.
                                sizeObjectBodyOffsets.Width = xelementNextAfterAs != null ? (int)xelementNextAfterAs.Attribute("offset") : ((int)xelementAs.Attribute("offset") + (int)xelementAs.Attribute("size"));

                                // Only a function with a block moves Height. The body then ends at
                                // the element just before the final END, so BEGIN and END stay
                                // outside the span.
                                if (xelementBegin != null)
                                {
                                    // Last(), not First(), is used so that nested END tokens that
                                    // are direct children of the block do not cut the body short.
                                    XElement xelementEnd = xelementBegin.XPathSelectElements("TOKEN").Where(token => IsElementValueEqualTo(token, ConstStrings.SqlKeyWord_END)).Last();
                                    xelementEnd = xelementEnd.ElementsBeforeSelf().Last();
                                    // Example: BEGIN at 100 followed by an element at 106, and the
                                    // element before END at offset 150 with size 20, gives the
                                    // span (106, 170).
                                    sizeObjectBodyOffsets.Height = ((int)xelementEnd.Attribute("offset") + (int)xelementEnd.Attribute("size"));
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetFirstChunkXmlDocument'", e);
            }
            return sizeObjectBodyOffsets;
        }
        #endregion body part positions

        #region Object Column positions
        /// <summary>
        /// Same as the three-argument overload, taking the first QNAME found.
        /// </summary>
        public static IEnumerable<Point> GetSQLObjectNamesPositions(QP5ParserDocument qp5ParserDocument, ToadObjectType toadObjectType)
        {
            return GetSQLObjectNamesPositions(qp5ParserDocument, toadObjectType, 0);
        }
        /// <summary>
        /// Returns one Point per IDENTIFIER of a chosen QNAME, where X is the offset and Y is the
        /// size, not coordinates. The result is null for a null document or a QNAME with no
        /// identifiers. If fewer than nNamesSetsToSkip + 1 QNAMEs exist, the loop over the missing
        /// QNAME fails and the error comes back wrapped.
        /// </summary>
        public static IEnumerable<Point> GetSQLObjectNamesPositions(QP5ParserDocument qp5ParserDocument, ToadObjectType toadObjectType, int nNamesSetsToSkip)
        {
            List<Point> arrayColumnPoints = null;
            try
            {
                if (qp5ParserDocument != null)
                {
                    string sParsingElementName = ObjectBodyElementName(toadObjectType);
                    // The "//" search finds the body element anywhere in the tree, not only as a
                    // direct child of the root.
                    XElement xelementCreateAxElement = ChooseElementTo(qp5ParserDocument, ParseInfoFlag.FLAG_29).XPathSelectElement("//" + sParsingElementName);
                    XElement xelementQnames = null;
                    int nNamesSetsSkipped = 0;
                    // QNAMEs are taken as children of the body element or as its grandchildren, in
                    // document order.
                    foreach (XElement xelementTemp in xelementCreateAxElement.XPathSelectElements("QNAME|*/QNAME"))
                    {
                        // The counter is increased before the test. With nNamesSetsToSkip = 1, the
                        // first QNAME brings it to 1 and is skipped, and the second brings it to 2
                        // and is taken.
                        if (++nNamesSetsSkipped > nNamesSetsToSkip)
                        {
                            xelementQnames = xelementTemp;
                            break;
                        }
                    }
                    foreach (XElement xelementIdentifier in xelementQnames.Elements("IDENTIFIER"))
                    {
                        if (arrayColumnPoints == null)
                            arrayColumnPoints = new List<Point>(4);
                        // Example: identifiers at offsets 12 and 16 with sizes 3 and 1 give
                        // [(12,3), (16,1)], one point per part of a qualified name such as dbo.v.
                        arrayColumnPoints.Add(new Point((int)xelementIdentifier.Attribute("offset"), (int)xelementIdentifier.Attribute("size")));
                    }
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetSQLObjectNamesPositions'", e);
            }
            return arrayColumnPoints;
        }
        /// <summary>
        /// Returns true when the view definition has a COLUMN_SPEC element directly under VIEW.
        /// Returns false for a null document. If no VIEW element exists, First throws and the error
        /// comes back wrapped.
        /// </summary>
        public static bool IsExternalAliasExistent(QP5ParserDocument qp5ParserDocument)
        {
            XElement xelementColumnSpec = null;
            try
            {
                if (qp5ParserDocument != null)
                {
                    string sParsingElementName = ObjectBodyElementName(ToadObjectType.View);
                    xelementColumnSpec = ChooseElementTo(qp5ParserDocument, ParseInfoFlag.FLAG_29)
                        .Descendants(sParsingElementName).First().Element("COLUMN_SPEC");
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'IsExternalAliasExistent'", e);
            }
            return (xelementColumnSpec != null);
        }
        /// <summary>
        /// Builds one entry per SELECT_ITEM of the first select list in the parse info of every
        /// parsable chunk. The remark is always empty.
        /// </summary>
        public static List<ViewColumnProperties> GetColumnsInQueryTextView(string script)
        {
            // Starts as an empty list, so a null or empty script, or a script with no SELECT_LIST,
            // returns no entries rather than null.
            List<ViewColumnProperties> arrayColumnsProperty = new List<ViewColumnProperties>();
            try
            {
                if (!string.IsNullOrEmpty(script))
                {
                    QP5Parser qp5ParserTemp = new QP5Parser();
                    XmlDocument xmlDoc;
                    // Unlike GetFirstValidCommandChunk, this uses the Chunks overload without a
                    // parse-info version argument.
                    foreach (Chunk chunk in qp5ParserTemp.Shell.Chunks(script))
                    {
                        // Chunks the parser cannot handle are skipped silently, not reported as
                        // errors.
                        if (chunk.CanBeParsed)
                        {
                            xmlDoc = chunk.ParseInfo(ParseInfoFlag.FLAG_29);
                            XPathNavigator nav = xmlDoc.CreateNavigator();
                            XPathNodeIterator iterator = (XPathNodeIterator)nav.Evaluate(_navigation);
                            while (iterator.MoveNext())
                            {
                                XmlReader xmlReader = iterator.Current.ReadSubtree();
                                while (xmlReader.Read())
                                {
                                    // The reader streams all descendants of PARSEINFO in document
                                    // order, so the first SELECT_LIST reached is the outermost
                                    // select list that comes first in the text.
                                    if (xmlReader.NodeType == XmlNodeType.Element && string.Compare(xmlReader.Name, "SELECT_LIST") == 0)
                                    {
                                        // Only the first SELECT_LIST is read: the view's columns
                                        // are those of its first select, not of a union's other
                                        // branches or of subqueries.
                                        XmlReader xmlSelectReader = xmlReader.ReadSubtree();
                                        while (xmlSelectReader.Read())
                                        {
                                            if (xmlSelectReader.NodeType == XmlNodeType.Element && xmlSelectReader.Name == "SELECT_ITEM")
                                            {
                                                // Both values are reset for each SELECT_ITEM. An
                                                // item with neither a QNAME nor a LITERAL adds an
                                                // entry with an empty name.
                                                string sNameCurrent = string.Empty;
                                                string sRemarkCurrent = string.Empty;
                                                XmlReader xmlReaderColumn;
                                                xmlSelectReader.MoveToElement();
                                                xmlReaderColumn = xmlSelectReader.ReadSubtree();
                                                // Each QNAME or LITERAL inside the item overwrites
                                                // the name, so the last one in document order within
                                                // the item becomes the column name.
                                                while (xmlReaderColumn.Read())
                                                {
                                                    if (xmlReaderColumn.NodeType == XmlNodeType.Element && xmlReaderColumn.Name == "QNAME")
                                                    {
                                                        xmlReaderColumn.MoveToAttribute("value");
                                                        sNameCurrent = xmlReaderColumn.Value;
                                                    }
                                                    if (xmlReaderColumn.NodeType == XmlNodeType.Element && xmlReaderColumn.Name == "LITERAL")
                                                    {
                                                        xmlReaderColumn.MoveToAttribute("value");
                                                        sNameCurrent = xmlReaderColumn.Value;
                                                    }
                                                }
                                                // The remark stays empty; only the name comes from
                                                // the parse info.
                                                ViewColumnProperties viewColumnProperties = new ViewColumnProperties(sNameCurrent, sRemarkCurrent);
                                                arrayColumnsProperty.Add(viewColumnProperties);
                                            }
                                        }
                                        // Stops reading this PARSEINFO after its first select
                                        // list. The outer loops still go on to the next parsable
                                        // chunk.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetColumnsInQueryTextView'", e);
            }
            return arrayColumnsProperty;
        }

        /// <summary>
        /// Returns true as soon as any parsable chunk has a VIEW element with a direct
        /// WITH_CHECK_OPTION child. Returns false for a null or empty body, or when no chunk has
        /// one.
        /// </summary>
        public static bool IsViewWithCheckOption(string body)
        {
            try
            {
                if (!string.IsNullOrEmpty(body))
                {
                    QP5Parser qp5ParserTemp = new QP5Parser();
                    foreach (Chunk chunk in qp5ParserTemp.Shell.Chunks(body))
                    {
                        if (chunk.CanBeParsed)
                        {
                            XmlDocument xmlDoc = chunk.ParseInfo(ParseInfoFlag.FLAG_29);
                            XPathNavigator nav = xmlDoc.CreateNavigator();
                            XPathNodeIterator iterator = (XPathNodeIterator)nav.Evaluate(_navigation);
                            while (iterator.MoveNext())
                            {
                                // Visits every element under PARSEINFO, so a VIEW element is found
                                // at any depth.
                                XPathNodeIterator iteratorCreateView = iterator.Current.SelectDescendants(XPathNodeType.Element, false);
                                while (iteratorCreateView.MoveNext())
                                {
                                    if (iteratorCreateView.Current.Name == "VIEW" && iteratorCreateView.Current.MoveToChild("WITH_CHECK_OPTION", ""))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'IsViewWithCheckOptions'", e);
            }
            return false;
        }
        #endregion Object Column positions

        #region Parameter part

        /// <summary>
        /// For each DEFAULT element in the parsable chunks, the text of the body after the AS token
        /// inside that DEFAULT is appended. Returns an empty string for an empty body or when
        /// nothing matches. Two such DEFAULT elements would each append the rest of the body.
        /// </summary>
        public static string GetDefaultBody(string body)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (!string.IsNullOrEmpty(body))
                {
                    QP5Parser qp5ParserTemp = new QP5Parser();
                    int nOffset = 0;
                    int nSize = 0;
                    foreach (Chunk chunk in qp5ParserTemp.Shell.Chunks(body))
                    {
                        if (chunk.CanBeParsed)
                        {
                            // Token elements are needed to find AS, so the parse info includes
                            // QNAME tokens.
                            XmlDocument xmlDoc = chunk.ParseInfo(ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_29);
                            XPathNavigator nav = xmlDoc.CreateNavigator();
                            XPathNodeIterator iterator = (XPathNodeIterator)nav.Evaluate(_navigation);
                            while (iterator.MoveNext())
                            {
                                XPathNodeIterator iteratorCreateView = iterator.Current.SelectDescendants(XPathNodeType.Element, false);
                                while (iteratorCreateView.MoveNext())
                                {
                                    if (iteratorCreateView.Current.Name == "DEFAULT")
                                    {
                                        XPathNodeIterator iteratorDefaultValue = iteratorCreateView.Current.SelectChildren(XPathNodeType.Element);
                                        while (iteratorDefaultValue.MoveNext())
                                        {
                                            // Only direct TOKEN children of DEFAULT are checked.
                                            // The inner break stops at the first AS token.
                                            if (iteratorDefaultValue.Current.Name == "TOKEN" && DoeUtils.CompareOrdinalStrings(iteratorDefaultValue.Current.GetAttribute("value", ""), ConstStrings.SqlKeyWord_AS, true) == 0)
                                            {
                                                // If an attribute is missing or not numeric,
                                                // TryParse leaves the value at 0.
                                                int.TryParse(iteratorDefaultValue.Current.GetAttribute("offset", ""), out nOffset);
                                                int.TryParse(iteratorDefaultValue.Current.GetAttribute("size", ""), out nSize);
                                                // Example: an AS token at offset 20 with size 2 in a
                                                // 50-character body appends the 28 characters from
                                                // index 22 to the end.
                                                sb.Append(body.Substring(nOffset + nSize, (body.Length) - (nOffset + nSize)));
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetDefaultBody'", e);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds parameter properties from variable declarations (DECL_SET/VAR_DECL) in the chosen
        /// parse info. Each entry records the span of its whole declaration and of its type.
        /// Returns an empty sequence, not null, when nothing is found.
        /// </summary>
        public static IEnumerable<ParameterProperties> ConvertFromVariablesToParameters(QP5ParserDocument qp5ParserDocument, IConnection iconnection, string sDatabaseName)
        {
            IEnumerable<ParameterProperties> iParameterProperties = null;

            string script = qp5ParserDocument.Script;

            string sName;
            string sTypeAlias;
            string sSize;
            string sScale;
            string sDefaultValue;

            List<ParameterProperties> arrayParameterProperties = null;

            // This call runs before the try block, so a null document or a failure here reaches
            // the caller unwrapped.
            XElement xelementCreateAxElement = ChooseElementTo(qp5ParserDocument, ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_29);
            if (xelementCreateAxElement != null)
            {
                try
                {
                    // Only DECL_SET elements that are grandchildren of the chosen root are read;
                    // declarations nested more deeply are not reached.
                    foreach (XElement xelementDecl_Set in xelementCreateAxElement.XPathSelectElements("*/DECL_SET"))
                    {
                        foreach (XElement xelementVar_Decl in xelementDecl_Set.XPathSelectElements("VAR_DECL"))
                        {
                            if (xelementVar_Decl != null)
                            {
                                // A declaration without a QNAME child is skipped without adding
                                // anything.
                                XElement xelementNameAndDescendants = xelementVar_Decl.Element("QNAME");
                                if (xelementNameAndDescendants != null)
                                {
                                    sName = xelementNameAndDescendants.Attribute("value").Value;
                                    XElement xelementTypeAndDescendants = xelementVar_Decl.Element("TYPE");
                                    // All optional parts are reset for each declaration, so
                                    // nothing from the previous variable carries over.
                                    sDefaultValue = sScale = sSize = sTypeAlias = null;
                                    if (xelementTypeAndDescendants != null)
                                    {
                                        xelementNameAndDescendants = xelementTypeAndDescendants.Element("QNAME");
                                        if (xelementNameAndDescendants != null)
                                            sTypeAlias = xelementNameAndDescendants.Attribute("value").Value;

                                        XElement xelementWithSize = xelementVar_Decl.XPathSelectElement("TYPE/SIZE");
                                        if (xelementWithSize != null)
                                            sSize = xelementWithSize.Attribute("value").Value;

                                        XElement xelementWithScale = xelementVar_Decl.XPathSelectElement("TYPE/SCALE");
                                        if (xelementWithScale != null)
                                            sScale = xelementWithScale.Attribute("value").Value;

                                        // The default literal is read only when a TYPE element
                                        // exists, because this lookup sits inside the TYPE check.
                                        XElement xelementWithDefaultValue = xelementVar_Decl.XPathSelectElement("DEFAULT/LITERAL");
                                        if (xelementWithDefaultValue != null)
                                            sDefaultValue = xelementWithDefaultValue.Attribute("value").Value;
                                    }
                                    int nSize = 0, nScale = 0;
                                    // Size and scale are parsed only when a type name was found.
                                    // Missing or non-numeric values become 0.
                                    if (!string.IsNullOrEmpty(sTypeAlias))
                                    {
                                        int.TryParse(sSize, out nSize);
                                        int.TryParse(sScale, out nScale);
                                    }
                                    // The leading '@' is removed, so "@count" becomes "count". The
                                    // entry is created as a procedure parameter with the
                                    // body-variable flag set to true.
                                    ParameterProperties parameterProperties = 
                                        CreateParameterProperties(sName.TrimStart('@'), ToadObjectType.Procedure, sTypeAlias, nSize, nScale, sDefaultValue,
                                        iconnection, sDatabaseName, true);
                                    if (parameterProperties != null)
                                    {
                                        if (arrayParameterProperties == null)
                                            arrayParameterProperties = new List<ParameterProperties>(16);
                                        arrayParameterProperties.Add(parameterProperties);

                                        // Walks back through earlier siblings to the nearest
                                        // TOKEN. That token's offset becomes the start of the
                                        // declaration span.
                                        XElement xelementTokenBefore = null;
                                        XNode xnodeSibling = xelementVar_Decl;
                                        while ((xnodeSibling = xnodeSibling.PreviousNode) != null)
                                        {
                                            xelementTokenBefore = xnodeSibling as XElement;
                                            if (xelementTokenBefore != null)
                                            {
                                                if (xelementTokenBefore.Name == "TOKEN")
                                                {
                                                    // break when found;
                                                    break;
                                                }
                                            }
                                        }
                                        XElement xelementElementsOnly = null;
                                        XElement xelementBlockEndOrDecl_SetEnd = null;
                                        xnodeSibling = xelementVar_Decl;
                                        // Checks whether a TOKEN follows this VAR_DECL within the
                                        // same DECL_SET. Non-token elements are passed over.
                                        while ((xnodeSibling = xnodeSibling.NextNode) != null)
                                        {
                                            xelementElementsOnly = xnodeSibling as XElement;
                                            if (xelementElementsOnly != null)
                                            {
                                                if (xelementElementsOnly.Name == "TOKEN")
                                                {
                                                    // break when found
                                                    break;
                                                }
                                                else
                                                    xelementElementsOnly = null;
                                            }
                                        }
                                        // When no TOKEN follows, the declaration is the last in
                                        // its set. The span may then be extended to a ";" token
                                        // that comes right after the DECL_SET.
                                        if (xelementElementsOnly == null)
                                        {
                                            // Only the first element after the DECL_SET is
                                            // examined. Anything other than a ";" token clears the
                                            // match and stops the search.
                                            xnodeSibling = xelementDecl_Set;
                                            while ((xnodeSibling = xnodeSibling.NextNode) != null)
                                            {
                                                xelementElementsOnly = xnodeSibling as XElement;
                                                if (xelementElementsOnly != null)
                                                {
                                                    if (xelementElementsOnly.Name == "TOKEN" && xelementElementsOnly.Attribute("value").Value == ";")
                                                    {
                                                        // break when found
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        xelementElementsOnly = null;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                            xelementElementsOnly = null;
                                        // When a TOKEN follows within the set, the match is
                                        // cleared just above, so the span ends at the VAR_DECL
                                        // itself rather than at the following token.
                                        xelementBlockEndOrDecl_SetEnd = xelementElementsOnly ?? xelementVar_Decl;

                                        // Definition.Offset stores the start as X and the length
                                        // as Y. Example: a start token at 10 and an end element at
                                        // 18 with size 12 give X = 10 and Y = 18 - 10 + 12 = 20.
                                        parameterProperties.ParsePhrases = new ParseParameterPhrases()
                                        {
                                            Definition = new ParseScriptPhrase()
                                            {
                                                Offset = new Point(
                                                    ((int)xelementTokenBefore.Attribute("offset")),
                                                    ((int)xelementBlockEndOrDecl_SetEnd.Attribute("offset") - (int)xelementTokenBefore.Attribute("offset") + (int)xelementBlockEndOrDecl_SetEnd.Attribute("size")))
                                            }
                                        };
                                        // The type span uses the TYPE element's own offset and
                                        // size, again as a start and length pair.
                                        if (xelementTypeAndDescendants != null)
                                        {
                                            parameterProperties.ParsePhrases.TypeDefinition = new ParseScriptPhrase() { Offset = new Point(((int)xelementTypeAndDescendants.Attribute("offset")), ((int)xelementTypeAndDescendants.Attribute("size"))) };
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new QP5ParserWrappingException("QP5 parsing error in 'GetFirstChunkXmlDocument'", e);
                }
            }
            // An empty sequence is returned instead of null, so callers can enumerate the result
            // without a null check.
            iParameterProperties = (arrayParameterProperties != null) ? arrayParameterProperties : Enumerable.Empty<ParameterProperties>();
            return iParameterProperties;
        }

        /// <summary>
        /// Wraps one variable as a ParameterProperties. A data type is attached only when a type
        /// name is given. The default value, when present, is copied into both default properties.
        /// </summary>
        private static ParameterProperties CreateParameterProperties(
            string sParamName,
            ToadObjectType toadObjectType,
            string sTypeAlias,
            int nTypeSize,
            int nTypeScale,
            string sDefaultValue,
            IConnection iconnection,
            string sDatabaseName,
            bool bUseAsVariableInBody)
        {
            DataTypeClass2 dataTypeClassOfPar = null;
            if (sTypeAlias != null)
            {
                // The database name is passed as a lambda that returns the captured argument.
                dataTypeClassOfPar = new DataTypeClass2(iconnection, () => { return sDatabaseName; }, null, true, sTypeAlias);
                // The same size value is passed as both of the first two arguments, with the scale
                // as the third.
                dataTypeClassOfPar.SetSizes(nTypeSize, nTypeSize, nTypeScale);
            }
            ParameterProperties parameterProperties = new ParameterProperties(toadObjectType, sParamName, dataTypeClassOfPar, null);
            // The flag is stored as given in NotUseAsVariableInBody.
            parameterProperties.NotUseAsVariableInBody = bUseAsVariableInBody;
            if (sDefaultValue != null)
            {
                parameterProperties.DefaultValueForScript = parameterProperties.DefaultValue = sDefaultValue;
            }
            return parameterProperties;
        }

        public static IEnumerable<KeyValuePair<string, string>> ConvertFromVariableAssignsToParametersDefaultValues(QP5ParserDocument qp5ParserDocument, IConnection iconnection, string sDatabaseName, out IEnumerable<Point> iePointPositions)
        {
            iePointPositions = null;

            IEnumerable<KeyValuePair<string, string>> iKeyValuePairStringString = null;

            string script = qp5ParserDocument.Script;

            string sName;
            string sValue;

            List<KeyValuePair<string, string>> arrayKeyValuePairStringString = null;
            List<Point> arrayPointPositions = null;

            // As in ConvertFromVariablesToParameters, this choice runs before the try block, so
            // its failures reach the caller unwrapped.
            XElement xelementCreateAxElement = ChooseElementTo(qp5ParserDocument, ParseInfoFlag.INCLUDE_QNAME_TOKEN | ParseInfoFlag.FLAG_29);
            if (xelementCreateAxElement != null)
            {
                try
                {
                    // Only ASSIGN elements that are grandchildren of the chosen root are read.
                    foreach (XElement xelementAssign in xelementCreateAxElement.XPathSelectElements("*/ASSIGN"))
                    {
                        if (xelementAssign != null)
                        {
                            XElement xelementNameAndDescendants = xelementAssign.XPathSelectElement("LHS/QNAME");
                            if (xelementNameAndDescendants != null)
                            {
                                sValue = null;
                                sName = xelementNameAndDescendants.Attribute("value").Value;
                                // The value is taken only when the right-hand side has a direct
                                // LITERAL child. An assignment from an expression or a variable is
                                // skipped.
                                xelementNameAndDescendants = xelementAssign.XPathSelectElement("RHS/LITERAL");
                                if (xelementNameAndDescendants != null)
                                    sValue = xelementNameAndDescendants.Attribute("value").Value;
                                // A name or value that is missing or empty skips the assignment.
                                // Example: "SET @x = 5" yields ("x", "5").
                                if (!string.IsNullOrEmpty(sName) && !string.IsNullOrEmpty(sValue))
                                {
                                    if (arrayKeyValuePairStringString == null)
                                        arrayKeyValuePairStringString = new List<KeyValuePair<string, string>>(16);
                                    arrayKeyValuePairStringString.Add(new KeyValuePair<string, string>(sName.TrimStart('@'), sValue));

                                    // The start of the span is the nearest TOKEN before the ASSIGN
                                    // among its siblings.
                                    XElement xelementTokenBefore = null;
                                    XNode xnodeSibling = xelementAssign;
                                    while ((xnodeSibling = xnodeSibling.PreviousNode) != null)
                                    {
                                        xelementTokenBefore = xnodeSibling as XElement;
                                        if (xelementTokenBefore != null)
                                        {
                                            if (xelementTokenBefore.Name == "TOKEN")
                                            {
                                                // break when found;
                                                break;
                                            }
                                        }
                                    }

                                    XElement xelementElementsOnly = null;
                                    XElement xelementBlockEndOrDecl_SetEnd = null;
                                    xnodeSibling = xelementAssign;
                                    // Only the first element after the ASSIGN is examined: a ";"
                                    // token extends the span, and anything else ends the span at
                                    // the ASSIGN itself.
                                    while ((xnodeSibling = xnodeSibling.NextNode) != null)
                                    {
                                        xelementElementsOnly = xnodeSibling as XElement;
                                        if (xelementElementsOnly != null)
                                        {
                                            if (xelementElementsOnly.Name == "TOKEN" && xelementElementsOnly.Attribute("value").Value == ";")
                                            {
                                                // break when found
                                                break;
                                            }
                                            else
                                            {
                                                xelementElementsOnly = null;
                                                break;
                                            }
                                        }
                                    }
                                    xelementBlockEndOrDecl_SetEnd = xelementElementsOnly ?? xelementAssign;
                                    if (arrayPointPositions == null)
                                        arrayPointPositions = new List<Point>(16);
                                    // The point's X is the start offset and its Y is the length up
                                    // to the end of the ";" token or of the ASSIGN.
                                    arrayPointPositions.Add(new Point(((int)xelementTokenBefore.Attribute("offset")), ((int)xelementBlockEndOrDecl_SetEnd.Attribute("offset") - (int)xelementTokenBefore.Attribute("offset") + (int)xelementBlockEndOrDecl_SetEnd.Attribute("size"))));
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new QP5ParserWrappingException("QP5 parsing error in 'GetFirstChunkXmlDocument'", e);
                }
            }
            if (arrayKeyValuePairStringString == null)
            {
                iKeyValuePairStringString = Enumerable.Empty<KeyValuePair<string, string>>();
                iePointPositions = Enumerable.Empty<Point>();
            }
            else
            {
                iKeyValuePairStringString = arrayKeyValuePairStringString;
                iePointPositions = arrayPointPositions;
            }
            return iKeyValuePairStringString;
        }

        /// <summary>
        /// Returns the literal default of the named parameter from the PARAM_SPEC_LIST in the
        /// document. A unary minus becomes a leading "-". Returns null when no parameter with that
        /// name has a DEFAULT.
        /// </summary>
        public static string GetParameterDefaultValue(QP5ParserDocument qp5ParserDocument, string parameterName)
        {
            string defaultValue = null;
            try
            {
                // Reads the document's own DOM parse info instead of picking a flag set through
                // ChooseElementTo.
                XPathNavigator nav = qp5ParserDocument.Document.CreateNavigator();
                XPathNodeIterator iterator = (XPathNodeIterator)nav.Evaluate(_navigation);
                while (iterator.MoveNext())
                {
                    XPathNodeIterator iteratorCreateView = iterator.Current.SelectDescendants(XPathNodeType.Element, false);
                    while (iteratorCreateView.MoveNext())
                    {
                        // Every PARAM_SPEC_LIST at any depth is searched, and the scan does not
                        // stop after a match.
                        if (iteratorCreateView.Current.Name == "PARAM_SPEC_LIST")
                        {
                            XPathNodeIterator iteratorParamList = iteratorCreateView.Current.SelectChildren(XPathNodeType.Element);
                            while (iteratorParamList.MoveNext())
                            {
                                if (iteratorParamList.Current.Name == "PARAM_SPEC")
                                {
                                    XPathNodeIterator iteratorEachParam = iteratorParamList.Current.SelectChildren(XPathNodeType.Element);
                                    // Moves the navigator to the parameter's QNAME. Specs without
                                    // a QNAME child are skipped.
                                    if (iteratorEachParam.Current.MoveToChild("QNAME", ""))
                                    {
                                        // Leading and trailing '@' are trimmed from the parsed
                                        // name, so parameterName must be given without '@'. The
                                        // comparison is ordinal and case-sensitive.
                                        if (parameterName.Equals(iteratorEachParam.Current.GetAttribute("value", "").Trim('@')))
                                        {
                                            // DEFAULT is looked for as a later sibling of the
                                            // QNAME.
                                            if (iteratorEachParam.Current.MoveToNext("DEFAULT", ""))
                                            {
                                                if (iteratorEachParam.Current.MoveToChild("EXPR", ""))
                                                {
                                                    // For "@p int = -5", the EXPR has cat "unary_minus",
                                                    // so "-" is stored first and the LITERAL "5"
                                                    // completes "-5".
                                                    if (iteratorEachParam.Current.GetAttribute("cat", "").Equals("unary_minus"))
                                                    {
                                                        defaultValue = "-";
                                                    }
                                                }
                                                // If DEFAULT has an EXPR, the navigator is on the
                                                // EXPR and LITERAL is looked for under it; otherwise
                                                // it is looked for under DEFAULT.
                                                iteratorEachParam.Current.MoveToChild("LITERAL", "");
                                                defaultValue += iteratorEachParam.Current.GetAttribute("value", "");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new QP5ParserWrappingException("QP5 parsing error in 'GetParameterDefaultValue'", e);
            }
            return defaultValue;
        }
        #endregion Parameter part
    }
}
