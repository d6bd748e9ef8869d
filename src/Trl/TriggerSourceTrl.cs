/*
 * Supplies a trigger's text for editing and debugging. Source takes a default connection, switches
 * it to the location's schema database when needed, looks up the object id in sysobjects and joins
 * the syscomments text rows. Its finally block closes the reader, restores the previous database
 * and releases the connection. RecreateSource builds a create script from trigger properties,
 * Language chooses a dialect from the server major version, and TextFromServer prefers text stored
 * by the editor.
 */
using System;
using System.Data;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl
{
    public sealed class TriggerSourceTrl : BaseTrl, ITrlSource, ITrlCode
    {
        private string editorText;

        public TriggerSourceTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // The name is taken from the parsed object part of the location.
            Name = Parser.DatabaseObject;
        }

        #region ITrlSource Members

        public string Source
        {
            get
            {
                bool bDefaultDbChanged = false;
                string strIdDefaultDb = null;
                IDataReader rdr = null;
                // Stays null when there is no connection or no sysobjects row matches; the first
                // += on null yields just that row's text.
                string src = null;

                IDbConnection dbCon = Connection.Db(ConnectionType.Default);
                try
                {
                    if (dbCon != null)
                    {
                        // Returns whether the database was switched and puts the previous database
                        // id in strIdDefaultDb, which the finally block uses to switch back.
                        bDefaultDbChanged = Utils.ChangeDefaultDb(dbCon, Connection, Parser.Schema, out strIdDefaultDb);

                        rdr = Connection.Query(dbCon,
                            string.Format("select id from sysobjects where name='{0}'",
                                (Parser.DatabaseObject ?? string.Empty).Replace("'", "''")));

                        if (rdr.Read())
                        {
                            int id = rdr.GetInt32(0);
                            // The first reader is closed before the second query runs on the same
                            // connection.
                            rdr.Close();
                            rdr = Connection.Query(dbCon,
                                string.Format("select text from syscomments where id = {0} order by colid", id));
                            while (rdr.Read())
                            {
                                // The syscomments rows are read in colid order and joined, so
                                // text stored over several rows comes back whole.
                                src += rdr.GetString(0);
                            }
                        }
                    }
                }
                finally
                {
                    if (rdr != null && !rdr.IsClosed)
                    {
                        rdr.Close();
                    }
                    if (bDefaultDbChanged)
                    {
                        // The previous database is restored before Release, so the connection is
                        // handed back in its original database.
                        Connection.ChangeSchema(dbCon, strIdDefaultDb);
                    }
                    if (dbCon != null)
                    {
                        Connection.Release(dbCon);
                    }
                }
                return src;
            }
        }

        public string RecreateSource
        {
            get
            {
                // The properties are built as CreateLike, then given the object name, the USE
                // statement is turned off, and the action is set to Create before GetScript.
                Quest.Toad.SqlServer.Doe.Triggers.TriggerProperties o
                    = new Quest.Toad.SqlServer.Doe.Triggers.TriggerProperties(this,
                    SqlServer.Doe.Common.Enums.EnumActionType.CreateLike);
                o.ObjectName = this.Parser.DatabaseObject;
                o.ScriptOptions.UseStatementEnabled = false;
                o.ActionType = SqlServer.Doe.Common.Enums.EnumActionType.Create;
                return o.GetScript(null, null);
            }
        }

        public string Language
        {
            get
            {
                // A major version of 9 or higher yields "TSQL2005"; for example, 10 gives
                // "TSQL2005" and 8 gives "TSQL".
                if (Connection.Version.Major >= 9)
                {
                    return "TSQL2005";
                }
                return "TSQL";
            }
        }

        public bool CanDebugInformation()
        {
            return true;
        }
        #endregion

        #region ITrlCode Members

        public string TextFromServer
        {
            get
            {
                // A null or empty editor text falls through to the text fetched from the server.
                if (!string.IsNullOrEmpty(editorText))
                {
                    return editorText;
                }
                return Quest.Toad.Db.Connection.GetEditorDebugText((Connection)Connection, this);
            }
            set
            {
                editorText = value;
            }
        }

        #endregion

    }
}
