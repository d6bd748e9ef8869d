/*
 * Abstract base for a SQL Server index's properties: derived classes supply the index's identity,
 * its columns, load callbacks, script generation and cloning. The only state kept here is the base
 * Trl, read and written through a property that calls VerifyAccess. Static helpers take an index
 * Trl, or its parent table or view Trl, and find the parent object and the index name from the
 * Trl's parser parts. For an IndexTrl, Parser.Extra[2] is used as the parent object's name and
 * Parser.DatabaseObject as the index name.
 */
using System;
using System.ComponentModel;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
    /// <summary>
    /// The class of MS SQL indexes properties.
    /// </summary>
    public abstract class IndexPropertiesBase : BaseSqlObjectProperties, IToadObjectTyped, ICloneable
    {
        #region ++++++++ Private fields ++++++++

        /// <summary>
        /// The object base TRL.
        /// </summary>
        private ITrl _baseTrl = null;
        #endregion

        #region ++++++++ Public properties ++++++++

        public abstract string BaseTrlLocation { get; }
        /// <summary>
        /// The database name. 
        /// </summary>
        public abstract string Database { get; set; }
        /// <summary>
        /// The object name. 
        /// </summary>
        public abstract string ObjectName { get; set; }
        /// <summary>
        /// The object schema. 
        /// </summary>
        public abstract string ObjectSchema { get; set; }
        /// <summary>
        /// The index name.
        /// </summary>
        public abstract string IndexName { get; set; }
        /// <summary>
        /// The index type (clustered, nonclustered, primary key).
        /// </summary>
        public abstract EnumIndexType IndexType { get; set; }
        /// <summary>
        /// The collection of the index columns.
        /// </summary>
        public abstract IndexColumnsList IndexColumns { get; }
        #endregion

        #region ++++++++ Public methods ++++++++
        public abstract void InitializeIndexProperties(ITrl trl, EnumActionType actionType, TableProperties.EnumInitialOptions enumInitialOptions);
        public abstract void OnPropertiesLoaded(ITrl indexTrl);
        public abstract void OnColumnsLoaded(ITrl sqlTrl);
        public abstract void OnInitializationDone(ITrl indexTrl, TableProperties.EnumInitialOptions enumInitialOptions);

        public abstract string GetScript(StringBuilder sbScript, ScriptOptions scriptOptions);

        /// <summary>
        /// ToadObjectType (for IToadObjectTyped interface)
        /// </summary>
        public abstract ToadObjectType ObjectType { get; set; }

        public abstract object Clone();
        #endregion

        public IndexPropertiesBase()
        {
        }

        /// <summary>
        /// Browsable(false) keeps BaseTrl out of property grids.
        /// </summary>
        [Browsable(false)]
        public ITrl BaseTrl
        {
            get
            {
                this.VerifyAccess();
                return this._baseTrl;
            }
            set
            {
                this.VerifyAccess();
                this._baseTrl = value;
            }
        }

        /// <summary>
        /// For an index, the parent Trl is built from the connection, Parser.Schema, Extra[1] and
        /// Extra[2], as a view or a table according to IsViewIndex. A table or view Trl is returned
        /// as it is, and any other kind gives null.
        /// </summary>
        public static ITrl GetIndexParentObjectType(ITrl trl)
        {
            ITrl result = null;
            if (trl is IndexTrl)
            {
                IndexTrl indexTrl = trl as IndexTrl;
                if (indexTrl.IsViewIndex)
                {
                    result = ViewTrl.GetViewTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.Extra[2]);
                }
                else
                {
                    result = TableTrl.GetTableTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.Extra[2]);
                }
            }
            else if (trl is TableTrl || trl is ViewTrl)
            {
                result = trl;
            }
            return result;
        }
        /// <summary>
        /// For a table or view Trl, the object's own DatabaseObject is returned, so the result is
        /// the name of the object the index belongs to.
        /// </summary>
        public static string GetIndexParentObjectName(ITrl trl)
        {
            IndexTrl indexTrl = trl as IndexTrl;
            if (indexTrl != null)
            {
                return indexTrl.Parser.Extra[2];
            }
            return trl.Parser.DatabaseObject;
        }
        /// <summary>
        /// A non-index Trl, null included, gives an empty string.
        /// </summary>
        public static string GetIndexName(ITrl trl)
        {
            IndexTrl indexTrl = trl as IndexTrl;
            if (indexTrl != null)
            {
                return indexTrl.Parser.DatabaseObject;
            }
            return string.Empty;
        }
    }
}
