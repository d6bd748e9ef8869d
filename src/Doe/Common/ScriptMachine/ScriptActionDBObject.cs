#region Using Directives

using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base.Tree;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using IConnection = Quest.Toad.Db.IConnection;
using ScriptOptions = Quest.Toad.SqlServer.Doe.Base.ScriptOptions;
#endregion

namespace Quest.Toad.SqlServer.Doe.Common.ScriptMachine
{
    /// <summary>
    /// ScriptActionDBObject
    /// </summary>
    public class ScriptActionDBObject: ScriptAction
    {
        #region Types

        #region Enums

        /// <summary>
        /// Action ID.
        /// </summary>
        public enum PropertyID
        {
            /// <summary>
            /// Tag.
            /// </summary>
            Tag,
            /// <summary>
            /// ScriptingOptions.
            /// </summary>
            ScriptingOptions,
            /// <summary>
            /// TextBuffer.
            /// </summary>
            TextBuffer,
            /// <summary>
            /// DBObjectLinkedPair.
            /// </summary>
            DBObjectPair,
            /// <summary>
            /// The script builder the actions of one tree write into.
            /// </summary>
            SBScript = TextBuffer,
            /// <summary>
            /// The linked pair of objects an action scripts.
            /// </summary>
            DBObjectLinkedPair = DBObjectPair
        }

        #endregion

        #endregion

        #region Static attributes

        #endregion

        #region Constructors

        public ScriptActionDBObject(BaseAction baseTreeItemParent, IDictionary<int, object> idicnTPropertyTypeProperties)
            : base(baseTreeItemParent, idicnTPropertyTypeProperties)
        {
        }
        #endregion

        #region Public properties

        public DBObjectLinkedPair DBObjectLinkedPair
        {
            get
            {
                DBObjectLinkedPair dbObjectLinkedPair = ScriptMachine.GetDBObjectLinkedPair(this);
                return dbObjectLinkedPair;
            }
        }

        #endregion

        #region Methods

        #region Static methods
        /// <summary>
        /// Similar to TryFirst<T>.
        /// TryFirst is Predicate returning true/false. But 1 overload of this method does not have parameters of whatever person applies it for predication.
        /// Instead of object parameter List<object> is used. It costs precision but may save time. So this method is mostly for search with DBObjectIDStruct parameter, that is a Struct.
        /// That is why in other classes it is named TryFirstWProperty.
        /// As it is static, object dependence is not crucial in everything, it is crucial only in the search predicate. So static implementation makes it possible while allocating to a base class.
        /// </summary>
        /// <param name="scriptActionBranch">where to search</param>
        /// <param name="scriptActionFound">what has been found</param>
        /// <returns>search result</returns>
        public static bool TryFirstNotEmpty(ScriptActionDBObject scriptActionBranch, out ScriptActionDBObject scriptActionFound)
        {
            // The out value is null unless the search succeeds.
            scriptActionFound = null;

            bool bTried = false;
            BaseTreeItem<ActionID, object> actionTreeItemFound = null;
            // This finds the first item in the branch that has a DBObjectPair property set,
            // whatever its value.
            if (bTried = TryFirstWProperty(scriptActionBranch, (int)PropertyID.DBObjectPair, out actionTreeItemFound))
            {
                // A found item is cast to ScriptActionDBObject, so only that type may carry a
                // DBObjectPair property.
                scriptActionFound = (ScriptActionDBObject)actionTreeItemFound;
            }

            return bTried;
        }

        public static bool TryFirstDBObjectEqual(ScriptActionDBObject scriptActionBranch, DBObjectIDStruct dbObjectIDStruct, out ScriptActionDBObject scriptActionFound)
        {
            scriptActionFound = null;

            bool bTried = false;
            BaseTreeItem<ActionID, object> actionTreeItemFound = null;
            // This matches on the first member of the pair, comparing ItemValue with Equals
            // against the given ID struct. A null property value never matches.
            bTried = TryFirstWProperty(scriptActionBranch, (int)PropertyID.DBObjectPair,
                                       dbObjectLinkedPairParam => dbObjectLinkedPairParam != null
                                       && ((DBObjectLinkedPair)dbObjectLinkedPairParam).One.ItemValue.Equals(dbObjectIDStruct), out actionTreeItemFound);
            if (bTried)
            {
                scriptActionFound = (ScriptActionDBObject)actionTreeItemFound;
            }


            return bTried;
        }
        #endregion


        protected override bool OnMake(IConnection iconnectionGetData)
        {
            // The three steps run in order and stop at the first one that fails: base make, then
            // FillData, then GetScript. A script is produced only after the data is loaded.
            bool bFinished = base.OnMake(iconnectionGetData);
            if (!bFinished)
            {
                return bFinished;
            }

            bFinished = ScriptMachine.FillData(this, iconnectionGetData);
            if (!bFinished)
            {
                return bFinished;
            }

            bFinished = ScriptMachine.GetScript(this);
            return bFinished;
        }

        #endregion
    }
}
