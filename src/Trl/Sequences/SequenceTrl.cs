using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.Sequences
{
    /// <summary>
    /// Describes Database Object (DNL) for the specified sequence.
    /// </summary>
    public sealed class SequenceTrl : LhsObjectInSchemaTrl, ITrlDrop, ITrlSource, ICloneable, ITrlActionOption
    {
        /// <summary>
        /// One options object per trl, returned for every action name.
        /// </summary>
        SequenceResetOptions sequenceResetOptions = new SequenceResetOptions();

        /// <summary>
        /// Standard Constructor
        /// </summary>
        /// <param name="trl">trl object</param>
        /// <param name="conn">connection object</param>
        public SequenceTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Name = Parser.DatabaseObject;
        }


        #region AbstractTrl base members overriden

        /// <summary>
        /// Gets the generic name of Trl
        /// Should be override if Name doen't represent database object name
        /// </summary>
        /// <value></value>
        public override string Description
        {
            get
            {
                // Formats as "Sequence database.schema.name" from the parser parts Schema,
                // Extra[1] and DatabaseObject.
                return Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}.{2}.{3}",
                    Toad.SqlServer.Common.Strings.GetLocalizedName("Sequence"),
                    Parser.Schema,
                    Parser.Extra[1],
                    Parser.DatabaseObject);
            }
            // The setter ignores assignments because the text is always derived from the parser.
            set
            {
            }
        }

        /// <summary>
        /// Get list off Trl for given SequenceTrl
        /// </summary>
        /// <returns>list of group of Trls for given SequenceTrl</returns>
        public override TrlCollection GetTrls()
        {
            return GetListOfTrls();
        }

        /// <summary>
        /// Delegate method
        /// Gets the trls from list
        /// </summary>
        /// <returns>the properties and script trls of the sequence</returns>
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection trls = new TrlCollection();

            trls.Add(new SequencePropertiesTrl(this.Location + "/PROPERTIES", this.Connection));
            trls.Add(new SequenceObjectScriptTrl(this.Location + "/SCRIPT", this.Connection));

            return trls;
        }


        /// <summary>
        /// Gets the index of image
        /// </summary>
        /// <value>The index of image</value>

        protected override int GetImageIndex()
        {
            return 106;
        }



        #endregion


        /// <summary>
        /// Gets the drop script for the given sequence.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>the drop script</returns>

        string ITrlDrop.GetDropSql(object options)
        {
            ScriptOptions scriptOptions = options as ScriptOptions;

            string dropScript = string.Empty;

            dropScript = "DROP SEQUENCE ";

            if (scriptOptions != null)
            {
                if (scriptOptions.SchemaQualifyEnabled)
                {
                    // Closing brackets are doubled so a name holding "]" stays inside its quoted
                    // identifier.
                    dropScript += "[" + this.Parser.Extra[1].Replace("]", "]]") + "].";
                }

                // With options present no semicolon is added, and the schema is included only when
                // schema qualifying is on.
                dropScript += "[" + this.Parser.DatabaseObject.Replace("]", "]]") + "]";
            }
            else
            {
                // Without options the name is always schema qualified and ends with a semicolon.
                dropScript = dropScript
                    + "[" + this.Parser.Extra[1].Replace("]", "]]") + "].["
                    + this.Parser.DatabaseObject.Replace("]", "]]") + "];";

            }

            return dropScript;
        }

        /// <summary>
        /// Gets the extra trls for the sequence drop action.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>always null</returns>
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }


        #region static members

        /// <summary>
        /// Gets the trl location for the specified sequence.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="database">The database.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        /// <returns>the trl location</returns>
        public static string GetSequenceTrlLocation(IConnection connection, string database, string schema, string sequenceName)
        {
            TrlParser parser = new TrlParser(connection.TypeTrl);

            parser.Type = "SEQUENCE";
            parser.Schema = database;
            // Index 0 is left empty and the schema goes in Extra[1], the slot the Description and
            // drop script read.
            parser.Extra = new string[] { string.Empty, schema };
            parser.DatabaseObject = sequenceName;

            return parser.Trl;

        }

        /// <summary>
        /// Gets the trl for the specified sequence
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="database">The database.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        /// <returns>the sequence trl</returns>
        public static SequenceTrl GetSequenceTrl(IConnection connection, string database, string schema, string sequenceName)
        {
            string trlLocation = GetSequenceTrlLocation(connection, database, schema, sequenceName);
            return new SequenceTrl(trlLocation, connection);
        }

        #endregion

        /// <summary>
        /// Gets the sequence source.
        /// </summary>
        /// <value>The sequence source.</value>
        public string Source
        {
            get
            {
                SequenceObjectScriptTrl seqObjectScriptTrl = SequenceObjectScriptTrl.GetSequenceObjectScriptTrl(Location, Connection);

                // Source uses options built from this trl, while RecreateSource builds them from
                // the connection alone.
                return seqObjectScriptTrl.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
            }
        }

        /// <summary>
        /// Gets the recreate source.
        /// </summary>
        /// <value>The recreate source.</value>
        public string RecreateSource
        {
            get
            {
                SequenceObjectScriptTrl seqObjectScriptTrl = SequenceObjectScriptTrl.GetSequenceObjectScriptTrl(Location, Connection);

                return seqObjectScriptTrl.GetScript(ScriptOptions.GetScriptOptionsForRecreateSource(Connection));
            }
        }


        /// <summary>
        /// Deep copy for this object.
        /// </summary>
        /// <returns>a copy of this trl</returns>
        object ICloneable.Clone()
        {
            SequenceTrl trl = new SequenceTrl(this.Location, this.Connection);
            // The new trl is built from the same location and connection, and only SystemObject is
            // copied over.
            trl.SystemObject = SystemObject;
            return trl;
        }

        object ITrlActionOption.ActionOptions(string actionName)
        {
            // The same reset options are returned whatever the action name, so changes made to
            // them persist on this trl.
            return sequenceResetOptions;
        }
    }
}
