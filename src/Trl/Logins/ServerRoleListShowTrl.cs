/*
 * Builds a membership-choice table of server roles for a ChooseServerRolesControl. The rows come
 * from the shared ServerRoleListTrl. The table is copied, reduced to a read-only Name column,
 * given an editable Checked column and an image-index column, and stripped of the public role.
 * Execute rebuilds the table on a worker thread and raises SchemaReady and Done. GenerateData
 * builds it lazily when nothing is stored. The table and the role list TRL are shared between
 * threads through Interlocked calls, and a dispose counter makes later calls throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Forms;
using Torritix.Common.Attributes;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Logins;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using Quest.Toad.Common;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    [UsableFromNonMainThread("Can be use in non main thread because it is TRL")]
    public sealed class ServerRoleListShowTrl : ShowListTrl, ITrlImages
    {
        /// <summary>
        /// Zero until Dispose is first called, and any nonzero value makes ThrowIfDisposing throw.
        /// </summary>
        private int _nDisposingStartCount;
        private ServerRoleListTrl _serverRoleListTrl;
        private FastTable _fastTable;

        public ServerRoleListShowTrl(string trl, IConnection connection)
            : base(trl, connection, new ShowTrlCallback(CreateControl), new CreateTrlCallback(CreateChildTrl))
        {
        }

        #region IShowListTrl Members

        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Server Roles");
            }
        }
        #endregion

        #region BaseSqlTrl Members
        protected override void Execute() // execute in worker thread
        {
            try
            {
                // If the object is already disposing, the throw lands in the outer catch, so
                // CompletelyDone is raised but Done is not.
                ThrowIfDisposing();
                try
                {
                    // The stored table is cleared before regeneration, so readers see null rather
                    // than the previous table while the new one is built.
                    Interlocked.Exchange(ref _fastTable, null);
                    FastTable newFastTable = GenerateFastTable();
                    Interlocked.Exchange(ref _fastTable, newFastTable);
                    if (newFastTable != null)
                    {
                        // SchemaReady fires only for a real table. A null result, which happens
                        // while the role list is still processing, skips it.
                        SchemaReady(this, new FastTableArgs(newFastTable));
                    }
                }
                finally
                {
                    // Done fires whether generation succeeded or threw. On a failure the catch
                    // then adds CompletelyDone and rethrows.
                    Done(this, null);
                }
            }
            catch (Exception)
            {
                CompletelyDone();
                throw;
            }
        }
        #endregion

        #region Methods

        private FastTable GenerateFastTable()
        {
            FastTable ft = null;
            ServerRoleListTrl serverFixedRoles = ServerRoles;
            // The result stays null while the role list is still processing, and the caller must
            // handle that.
            if (!serverFixedRoles.Processing)
            {
                ft = serverFixedRoles.FastTable;
                if (ft.Columns.Count > 0)
                {
                    // The table is copied when it has columns, so the edits below do not touch the
                    // role list's own table. A table with no columns is used as it is.
                    ft = ft.Copy();
                }
            }
            // transform the table
            // we don't restore columns at Dispose and it does not matter.
            if (ft != null)
            {
                StringCollection visibleColumns = new StringCollection();
                visibleColumns.AddRange( new string[]{ConstStrings.SqlTrlColumnName_Name});
                ft.BeginLoadData();
                try
                {
                    foreach(FastColumn column in ft.Columns)
                    {
                        // Name is the only column left visible, and it is made read-only so that
                        // only the membership checkbox can be edited.
                        if(!visibleColumns.Contains(column.ColumnName))
                        {
                            FastUtil.HideColumn(ft, column.ColumnName);
                        }
                        else
                        {
                            column.ReadOnly = true;
                        }
                    }
                    {
                        int n = 0;
                        // The insert positions are 0 and 1, so the checkbox comes first, then the
                        // image column, then the remaining columns.
                        ft.Columns.Insert(n++, new FastColumn(ConstStrings.SqlTrlColumnName_Checked, typeof(bool))
                                { 
                                    Caption = Global.GetString(typeof(ServerRoleListShowTrl), "Membership"), 
                                    ReadOnly = false, 
                                    AllowDBNull = false 
                                }
                            );

                        ft.Columns.Insert(n++,
                            new FastColumn("SpecialImageIndexColumn", typeof (int))
                                {
                                    Caption = " ",
                                    ReadOnly = true,
                                });
                        foreach(FastRow row in ft.Rows)
                        {
                            //identify all of 9 fixed server roles
                            row["SpecialImageIndexColumn"] = row["IsFixedRole"].Equals(1) ? 104 : 775;
                        }

                        ft.AcceptChanges();

                        FastRow publicRow = null;
                        foreach(FastRow row in ft.Rows)
                        {
                            if ((string)row[ConstStrings.SqlTrlColumnName_Name] == ConstStrings.PUBLIC_ROLE)
                            {
                                publicRow = row;
                            }
                            else
                            {
                                // Every remaining row starts unchecked, which gives the non-null
                                // Checked column a value.
                                row[ConstStrings.SqlTrlColumnName_Checked] = false;
                            }
                        }
                        if (publicRow != null)
                        {
                            // The public row is removed after the loop, not inside it, so the Rows
                            // collection is not changed while it is being enumerated.
                            ft.Rows.Remove(publicRow);
                        }
                        ft.AcceptChanges();
                    }
                }
                finally
                {
                    // EndLoadData runs even if the transformation throws, so BeginLoadData is
                    // always paired with it.
                    ft.EndLoadData();
                }
            }
            return ft;
        }

        protected override object GenerateData
        {
            get
            {
                ThrowIfDisposing();
                if (_fastTable == null)
                {
                    // CompareExchange keeps any table that Execute or another thread stored in the
                    // meantime, and the table built here is then discarded. The getter can still
                    // return null when the role list is processing.
                    Interlocked.CompareExchange(ref _fastTable, GenerateFastTable(), null);
                }
                return _fastTable;
            }
        }

        protected override object EncapsulateData(object data)
        {
            string trlLocation = ServerRoleListTrl.GetTrlLocation(this.Connection);
            // The cache is given the server role list's location for this connection, linking the
            // wrapped data to that list.
            return new FollowChildAddsConstCache(this, data, new string[] { trlLocation });
        }

        #endregion Methods

        #region Providers
        /// <summary>
        /// Creates a control to edit the server roles of a user.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // CheckControl either reuses oldControl or builds a new control with the same
            // child-TRL callback, and the control is then pointed at this TRL.
            ChooseServerRolesControl chooseControl = ChooseServerRolesControl.CheckControl(trl, oldControl, new CreateTrlCallback(CreateChildTrl));
            chooseControl.Trl = trl;
            return chooseControl;
        }

        /// <summary>
        /// Creates a child trl. FastRow columns:
        /// [SqlTrlColumnName_Name]
        /// </summary>
        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser trlParser = new TrlParser(parent);
            trlParser.DatabaseObject = null;
            // The row must hold a string in the Name column, or this cast throws.
            trlParser.Schema = (string)row[ConstStrings.SqlTrlColumnName_Name];
            IConnection conn = parent.Connection;
            // The child TRL is built by ServerRoleListTrl from the same row and the parent's
            // connection.
            return ServerRoleListTrl.CreateTrl(row, conn);
        }
        #endregion

        #region ITrlImages Members

        int ITrlImages.ImageIndex
        {
            get { return 104; }
        }
        int ITrlImages.SelectedImageIndex
        {
            get { return 104; }
        }
        int ITrlImages.StateImageIndex
        {
            get { return -1; }
        }

        #endregion
        #region Private methods
        private ServerRoleListTrl ServerRoles
        {
            get
            {
                ThrowIfDisposing();
                if (_serverRoleListTrl == null)
                {
                    // GetTrl is called on every pass while the field is null, and CompareExchange
                    // stores only the first value, so concurrent callers all end up with the same
                    // instance.
                    ServerRoleListTrl value = ServerRoleListTrl.GetTrl(this.Connection); // cached internally
                    Interlocked.CompareExchange(ref _serverRoleListTrl, value, null);
                }

                return _serverRoleListTrl;
            }
        }

        private void ThrowIfDisposing()
        {
            if (_nDisposingStartCount != 0)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }
        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // Only the call that raises the counter to 1 releases resources, so repeated Dispose
            // calls do not dispose the table or role list twice. base.Dispose still runs every
            // time.
            if (Interlocked.Increment(ref _nDisposingStartCount) <= 1)
            {
                if (disposing)
                {
                    FastTable fastTable = _fastTable;
                    if (fastTable != null)
                    {
                        fastTable.Dispose();
                    }
                    Interlocked.Exchange(ref _fastTable, null);
                    CachedTrl cbTrl = _serverRoleListTrl; // cached internally
                    if (cbTrl != null)
                    {
                        cbTrl.Dispose();
                    }
                    // The field is cleared after disposing, so a later GenerateFastTable would
                    // fetch a new list, though ThrowIfDisposing stops that first.
                    Interlocked.Exchange(ref _serverRoleListTrl, null);
                }
            }

            base.Dispose(disposing);
        }

        #endregion
        #region Static methods

        public static string GetTrlLocation(IConnection connection)
        {
            TrlParser tp = new TrlParser(ServerRoleListTrl.GetTrlLocation(connection));
            // A fresh GUID in N format (32 hex digits) is set as the schema, so two calls for the
            // same connection give locations that differ only in that segment.
            tp.Schema = System.Guid.NewGuid().ToString("N");
            tp.DatabaseObject = "SERVERROLESSHOW";
            return tp.Trl;
        }

        public static ServerRoleListShowTrl GetTrl(IConnection conn)
        {
            // Because each location is unique, every call builds a new instance instead of finding
            // an existing one.
            ServerRoleListShowTrl retVal = new ServerRoleListShowTrl(GetTrlLocation(conn), conn);
            return retVal;
        }

        #endregion
    }
}
