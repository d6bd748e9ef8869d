/*
 * Holds the state shared by the property sets of SQL Server objects: an object id, flags for which
 * platforms show a column or property, a Trl reference, and flags for system object, CLR object
 * and display name. Setting Trl is the central step. It derives SystemObject from the new Trl and,
 * for a non-null Trl, rebuilds the platform flags from its connection and pushes them and the
 * server version into ScriptOptions. AssignFrom runs the base copy and then copies Trl and
 * SystemObject from another instance of this type.
 */
using System;

using System.ComponentModel;
using System.Diagnostics;

using Quest.Toad.Trl;
using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;

using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Base
{
    /// <summary>
    /// Abstract base for property sets. Every property it declares is marked Browsable(false), so
    /// property grids show only the members that subclasses add.
    /// </summary>
    public abstract class BaseSqlObjectProperties : BaseGlobalizedObject
    {
        private ITrl _itrl;
        private bool _bSystemObject;
        private string _sDisplayName;
        private bool _bCLRObject;
        /// <summary>
        /// The id and the platform flags start as their Empty values. The id changes only through
        /// ObjectId, and the platform flags change through SSPlatforms or the Trl setter.
        /// </summary>
        private DBObjectIDStruct _objectId = DBObjectIDStruct.Empty;
        private SSSqlPlatforms _ssSqlPlatforms = SSSqlPlatforms.Empty;

        protected BaseSqlObjectProperties()
        {
        }

        /// <summary>
        /// ObjectId - id of object
        /// </summary>
        [Browsable(false)]
        public DBObjectIDStruct ObjectId
        {
            [DebuggerStepThrough]
            get
            {
                this.VerifyAccess();
                return _objectId;
            }
            [DebuggerStepThrough]
            set
            {
                this.VerifyAccess();
                _objectId = value;
            }
        }

        /// <summary>
        /// SSPlatforms - column/property showability for either SQL Server or Azure
        /// </summary>
        [Browsable(false)]
        public SSSqlPlatforms SSPlatforms
        {
            [DebuggerStepThrough]
            get
            {
                this.VerifyAccess();
                return _ssSqlPlatforms;
            }
            [DebuggerStepThrough]
            set
            {
                this.VerifyAccess();
                _ssSqlPlatforms = value;
            }
        }

        /// <summary>
        /// Trl
        /// </summary>
        [Browsable(false)]
        public virtual ITrl Trl
        {
            [DebuggerStepThrough]
            get
            {
                this.VerifyAccess();
                return _itrl;
            }
            // The setter is protected, so only this class (through AssignFrom) and its subclasses
            // can replace the Trl.
            protected set
            {
                // Reassigning the same reference does nothing, which skips VerifyAccess and the
                // recomputation of SystemObject, platforms and script options.
                if (!Object.ReferenceEquals(_itrl, value))
                {
                    this.VerifyAccess();
                    _itrl = value;
                    ITrlObject objectTrl = this.Trl as ITrlObject;
                    // SystemObject becomes false whenever the new Trl is null or is not an
                    // ITrlObject. For example, setting Trl to null clears a flag that was true.
                    this.SystemObject = (objectTrl != null) && objectTrl.SystemObject;

                    // A null object has no connection, so platforms and script options are only
                    // recomputed for non-null objects.
                    if (_itrl != null)
                    {
                        // This goes through the SSPlatforms setter, so VerifyAccess runs again.
                        // ScriptOptions then gets the same platform value, so scripting and grid
                        // visibility use the same platforms.
                        this.SSPlatforms = new SSSqlPlatforms(_itrl.Connection);
                        this.ScriptOptions.SSPlatforms = this.SSPlatforms;

                        // The server version used for script generation comes from the new Trl's
                        // connection.
                        this.ScriptOptions.Versions.ServerVersion = _itrl.Connection.Version;
                    }
                }
            }
        }

        /// <summary>
        /// whether object uses CLR
        /// </summary>
        [Browsable(false)]
        public virtual bool CLRObject
        {
            [DebuggerStepThrough]
            get
            {
                return _bCLRObject;
            }
            [DebuggerStepThrough]
            set
            {
                _bCLRObject = value;
            }
        }

        /// <summary>
        /// Checks and assigns property values from a specified source.
        /// Assign trl and system object
        /// </summary>
        /// <param name="globalizedObject">source object for assignment</param>
        /// <returns>true if source object is successfully assigned to current otherwise false</returns>
        public override bool AssignFrom(GlobalizedObject globalizedObject)
        {
            // Trl and SystemObject are copied only when the base copy succeeds and the source is a
            // BaseSqlObjectProperties. Otherwise the base result is returned unchanged.
            bool assigned = base.AssignFrom(globalizedObject);
            if (assigned)
            {
                BaseSqlObjectProperties props = globalizedObject as BaseSqlObjectProperties;
                if ( props != null )
                {
                    // Setting Trl recomputes SystemObject from the Trl, so the SystemObject copy
                    // on the next line has to follow it. That order lets the source's flag win
                    // even when it was set by hand.
                    this.Trl = (props).Trl;
                    this.SystemObject = (props).SystemObject;
                }
            }
            return assigned;
        }

        /// <summary>
        /// whether system object
        /// </summary>
        [Browsable(false)]
        public virtual bool SystemObject
        {
            [DebuggerStepThrough]
            get
            {
                return _bSystemObject;
            }
            [DebuggerStepThrough]
            set
            {
                _bSystemObject = value;
            }
        }

        /// <summary>
        /// DisplayName
        /// </summary>
        [Browsable(false)]
        public string DisplayName
        {
            [DebuggerStepThrough]
            get
            {
                return _sDisplayName;
            }
            [DebuggerStepThrough]
            set
            {
                _sDisplayName = value;
            }
        }
    }
}
