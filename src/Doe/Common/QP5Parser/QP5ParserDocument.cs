/*
 * Wraps a script text and lazily caches its parsed form from QP5Parser: one XmlDocument for the
 * default flags, and one XElement per parse-info flag. The indexer parses on the first request for
 * a flag and stores the result, and Element is that indexer with the default flag. Assigning
 * Script drops every cached parse, so the next read re-parses the new text. Clone gives the copy
 * its own cache dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.QP5Parser
{
    public sealed class QP5ParserDocument : ICloneable
    {
        public const QP5.ParseInfoFlag DefaultParseInfoFlags = QP5.ParseInfoFlag.ElementInfo;

        private string _sScript;

        private XmlDocument _xmlDocument;
        private Dictionary<QP5.ParseInfoFlag, XElement> _lstXElements;

        public string Script
        {
            [DebuggerStepThrough]
            get
            {
                return _sScript;
            }

            set
            {
                _sScript = value;
                // The dictionary is emptied and released, and Document is reset, so no element
                // parsed from the old script survives the change.
                if(_lstXElements != null)
                {
                    _lstXElements.Clear();
                    _lstXElements = null;
                }
                Document = null;
            }
        }

        public XElement Element
        {
            get
            {
                XElement element = this[DefaultParseInfoFlags];
                return element;
            }
        }

        /// <summary>
        /// Use <see cref="Element"/> instead of this
        /// </summary>
        [DoNotUse("Use Element instead")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public XmlDocument Document
        {
            get
            {
                if (_xmlDocument == null)
                {
                    // This is parsed separately from the element cache, so a script read through
                    // both Document and the indexer is parsed twice.
                    _xmlDocument = QP5Parser.GetFirstChunkXmlDocument(Script, DefaultParseInfoFlags);
                }

                return _xmlDocument;
            }
            [DebuggerStepThrough]
            private set
            {
                _xmlDocument = value;
            }
        }

        public XElement this[QP5.ParseInfoFlag parseInfoFlag]
        {
            get
            {
                XElement element = null;
                if (_lstXElements == null)
                {
                    // Created on first use with room for three flags; it grows if more flags are
                    // requested.
                    _lstXElements = new Dictionary<QP5.ParseInfoFlag, XElement>(3);
                }
                if (!_lstXElements.TryGetValue(parseInfoFlag, out element))
                {
                    XmlDocument xmlDocument = QP5Parser.GetFirstChunkXmlDocument(Script, parseInfoFlag);
                    // When the parser returns null, nothing is cached and null is returned, so a
                    // later read for the same flag parses again.
                    if (xmlDocument != null)
                    {
                        element = QP5Parser.ConvertToElement(xmlDocument);

                        this[parseInfoFlag] = element;
                    }
                }

                return element;
            }
            private set
            {
                _lstXElements[parseInfoFlag] = value;
            }
        }

        public bool Contains(QP5.ParseInfoFlag parseInfoFlag)
        {
            // Reports only what is already cached; it never triggers a parse.
            bool contains = false;
            if (_lstXElements != null)
            {
                contains = _lstXElements.ContainsKey(parseInfoFlag);
            }
            return contains;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Going through the Script setter clears both the element cache and the
                // XmlDocument.
                Script = null;
            }
        }

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone shares the script, the XmlDocument and the cached XElement objects.
            // Copying the dictionary keeps one instance's later caching or Script reset from
            // emptying the other's entries.
            QP5ParserDocument clone = (QP5ParserDocument)this.MemberwiseClone();
            if(_lstXElements != null)
            {
                clone._lstXElements = new Dictionary<QP5.ParseInfoFlag, System.Xml.Linq.XElement>(_lstXElements);
            }
            return clone;
        }

        #endregion
    }
}
