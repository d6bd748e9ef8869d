/*
 * Produces the CREATE script for a single index. BaseTrl resolves the index node from this
 * locator's Schema (the database), Extra[1], Extra[2] and DatabaseObject (the index name).
 * GetScriptFromDoeObject builds IndexProperties, or the Azure variant on Azure connections, in
 * CreateLike mode and wraps the generated script. ExtendedPropInfo chooses view-index or
 * table-index extended properties. GetIfExistsClause emits an existence subquery that depends on
 * the server version. GetTrl turns a base object's locator into this script locator.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.Trl;
using System;
using System.Text;
using Quest.Toad.SqlServer.Doe.Utils;
using SqlDoe = Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.Tables;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
	public class IndexObjectScriptTrl : BaseObjectScriptTrl
	{
		public IndexObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn) { }

		#region Protected methods and properties - BaseDoeScriptTrl implementation

		protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
		{
			// Delegates to the base class and returns its result unchanged.
			bool ret = base.InitDoeObject(scriptOptions, bBackgroundIfCan);
			return ret;
		}

		/// <summary>
		/// GetScriptFromDoeObject (override)
		/// </summary>
		protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
		{
		    ScriptClass result;
			// Azure connections use the Azure-specific property class. Both branches set the same
			// ScriptOptions and call GetScript with a null first argument.
			if (Common.Utils.IsAzure(this.Connection))
			{
                result = new ScriptClass( new IndexPropertiesAzure(BaseTrl, EnumActionType.CreateLike, TableProperties.EnumInitialOptions.None)
				                          {
				                              ScriptOptions = scriptOptions
				                          }.GetScript(null, scriptOptions));
			}
			else
			{
				result = new ScriptClass( new IndexProperties(BaseTrl, EnumActionType.CreateLike, TableProperties.EnumInitialOptions.None)
				                          {
				                              ScriptOptions = scriptOptions
				                          }.GetScript(null, scriptOptions));
			}
		    return result;
		}

		public override ITrl BaseTrl
		{
			// Each read calls IndexTrl.GetTrl again with the parts of this locator, so
			// ExtendedPropInfo and GetIfExistsClause each resolve it themselves.
			get { return IndexTrl.GetTrl(Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.Extra[2], this.Parser.DatabaseObject); }
		}

		public override bool? IsCLR
		{
			get { return false; }
		}

		public override bool? IsEncrypted
		{
			get { return false; }
		}

		/// <summary> Object's type </summary>
		public override ToadObjectType ObjectType
		{
			get { return ToadObjectType.INDEX; }
		}

        /// <summary>
        /// Get extended properties for Table or view with index
        /// </summary>
        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get 
            {
                // The cast requires BaseTrl to yield an IndexTrl, because IsViewIndex decides
                // which extended-property lookup is used.
                IndexTrl indexTrl = (IndexTrl)BaseTrl;

                if (indexTrl.IsViewIndex)
                {
                    return ExtendedPropsObjectInfo.GetViewIndexInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[2], Parser.DatabaseObject);
                }
                else
                {
                    return ExtendedPropsObjectInfo.GetTableIndexInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[2], Parser.DatabaseObject);
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Get If exists clause for specified object 
        /// </summary>
        protected override StringBuilder GetIfExistsClause(StringBuilder sb)
        {
            // A null builder is replaced with a new one, so callers may pass null and use the
            // returned builder.
            if (sb == null)
                sb = new StringBuilder();

            string format;
            // Major version 9 and above query sys.indexes by object_id, and older servers query
            // dbo.sysindexes by id.
            bool newPropQueries = (BaseTrl.Connection.Version.Major >= 9);   // sql server 2005 queries

            if (newPropQueries)
                format = "(SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID({0}) AND name = {1})";
            else
                format = "(SELECT * FROM dbo.sysindexes WHERE id = OBJECT_ID({0}) AND name = {1})";

            // For example, with owner "dbo", table "Orders" and index "IX_A", the first
            // placeholder receives NBr of the owner and table and the second receives the quoted
            // index name.
            string multipartObjectName = DoeUtils.NBr(BaseTrl.Parser.Extra[1], BaseTrl.Parser.Extra[2]);
            string objectName = DoeUtils.EncloseInScriptString(BaseTrl.Parser.DatabaseObject);

            sb.AppendFormat(format, multipartObjectName, objectName);

            return sb;
        }
        #endregion

        protected override bool IsNeedDescriptionScript
        {
            // Always asks for the description script to be included with the index script.
            get { return true; }
        }

	    #region Trl locator and initialization
		public static IndexObjectScriptTrl GetTrl(string trlBaseObject, IConnection connection)
		{
			// Derives this node's locator from the base object's locator before constructing it.
			string location = GetObjectScriptTrlLocation(trlBaseObject);
			IndexObjectScriptTrl trl = new IndexObjectScriptTrl(location, connection);
			return trl;
		}
		#endregion
	}
}
