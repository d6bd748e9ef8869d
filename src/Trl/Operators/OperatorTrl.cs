/*
 * Represents one operator whose drop script calls msdb.dbo.sp_delete_operator; its name is taken
 * from the location's schema part. Its enabled flag is either read lazily by GenerateData through
 * the query that Init builds, or supplied up front by the three-argument constructor through
 * CacheData. The flag chooses the node's image. Child nodes expose properties and script. Source
 * text is generated by OperatorProperties, and the drop SQL can reassign the operator's duties to
 * another operator through OperatorDropOptions.
 */
using System;
using System.Data;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Processing;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Operators
{
    public sealed class OperatorTrl : LhsObjectTrl, ITrlSource, ITrlDrop, ITrlDropOption
    {


        /// <summary>
        /// Operater list sql
        /// </summary>
        private static Sql operatorSql;

        public OperatorTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Name = Parser.Schema;
		}

        /// <summary>
        /// Gives CacheData a ready-made OperatorTrlData holding the given enabled flag, instead of
        /// leaving it to GenerateData's query.
        /// </summary>
        public OperatorTrl(string trl, IConnection conn, bool isEnabled)
            : this(trl, conn)
        {
            OperatorTrlData data = new OperatorTrlData();
            data.Enabled = isEnabled;
            CacheData(data);
        }

        /// <summary>
        /// Always false: an operator is not placed under a schema.
        /// </summary>
        public override bool InSchema
        {
            get
            {
                return false;
            }
        }

        protected override object GenerateData
        {
            get
            {
                using (new Busy())
                {
                    OperatorTrlData data = new OperatorTrlData();

                    using (IDataReader dataReader = Connection.Query(operatorSql,
                        new System.Data.SqlClient.SqlParameter("@Name", Parser.Schema)))
                    {
                        dataReader.Read();
                        data.Enabled = (bool)dataReader[1];
                    }
                    return data;
                }
            }
        }

        /// <summary>
        /// Casts the base Data object, so Data must hold an OperatorTrlData.
        /// </summary>
        internal OperatorTrlData InternalData
        {
            get
            {
                return (OperatorTrlData)Data;
            }
        }

        /// <summary>
        /// Chooses one fixed image index for an enabled operator and another for a disabled one.
        /// Reading Enabled goes through InternalData.
        /// </summary>
        protected override int GetImageIndex()
        {
            int result = this.Enabled ? 125 : 652;            
            return result;
        }

        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection result = new TrlCollection();
            
                // Children are addressed by suffixing this node's location, for example
                // ".../PROPERTIES".
                result.Add(new OperatorPropertiesTrl(Location + "/PROPERTIES", Connection)); 
                result.Add(new OperatorObjectScriptTrl(Location + "/SCRIPT", Connection));

            return result;
        }

        /// <summary>
        /// Wraps the raw OperatorTrlData in an OperatorCache tied to this node.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.SqlServer.LiveCache.OperatorCache(this, data);
        }

        /// <summary>
        /// Trl description in AO
        /// </summary>
        public override string Description
        {
            get
            {
                // Produces, for example, "Operator NightShift" from the localized word and the
                // operator name.
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}", Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Operator"), Name);
            }

            // Assignments are ignored; the text is always rebuilt from Name.
            set
            {  
            }
        }

        public bool Enabled
        {
            get
            {
                return this.InternalData.Enabled;
            }
        }

        /// <summary>
        /// Source for get DDL
        /// </summary>
        public string Source
        {
            get
            {
                // Returns the same script as RecreateSource.
                return RecreateSource;
            }
        }

        /// <summary>
        /// Source for get DDL for recreate
        /// </summary>
        public string RecreateSource
        {
            get
            {
                // Builds a CreateLike properties object for this operator and returns its
                // generated script.
                return new Quest.Toad.SqlServer.Doe.Operators.OperatorProperties(this, Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike) { OperatorName = this.Parser.Schema }.GetScript(null);                 
            }
        }

        /// <summary>
        /// Returns a new options object on every read, so changes made to one instance are not seen
        /// by the next read.
        /// </summary>
        object ITrlDropOption.DropOptions
        {
            get
            {
                return new OperatorDropOptions();
            }
        }

        object ITrlDropOption.GenerateSqlDropOptions
        {
            get
            {
                return ((ITrlDropOption)this).DropOptions;
            }
        }

        string ITrlDrop.GetDropSql(object options)
        {
            OperatorDropOptions dropOptions = options as OperatorDropOptions;
            bool isReassign = dropOptions != null && dropOptions.ReassignOperator != null && dropOptions.ReassignOperator.Length > 0;
            string result = "EXEC msdb.dbo.sp_delete_operator @name = N'" + Name.Replace("'", "''") + (isReassign ? "', @reassign_to_operator = '" + dropOptions.ReassignOperator.Replace("'", "''") + "';" : "';");
            return result;
        }



        /// <summary>
        /// Delete extra trl. Always return null in our cases 
        /// </summary>
        /// <returns></returns>
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        /// <summary>
        /// The operator name goes into the Schema slot, which the constructor reads back as Name.
        /// </summary>
        public static string GetOperatorTrlLocation(IConnection connection, string operatorName)
        {
            return new TrlParser(connection.TypeTrl) { Type = "OPERATOR", Schema = operatorName }.Trl;
        }

        public static OperatorTrl GetOperatorTrl(IConnection connection, string operatorName)
        {
            return new OperatorTrl(OperatorTrl.GetOperatorTrlLocation(connection, operatorName), connection);
        }

		/// <summary>
		/// Throws unless the shared list query contains the {{Filter}} marker. It then removes the
		/// {{Count(Start)}} marker and turns the filter into a single-name WHERE clause, giving the
		/// per-operator query that GenerateData runs.
		/// </summary>
		public static void Init()
		{			
            if (Quest.Toad.SqlServer.Query.Operators.OperatorList.IndexOf("{{Filter}}") == -1){
                throw new Exception("Sql should be filtered");}
			operatorSql = new Sql(typeof(OperatorTrl), "OperatorData", 
				"Get additional operator data", 
                Quest.Toad.SqlServer.Query.Operators.OperatorList.Replace("{{Count(Start)}}", string.Empty).Replace("{{Count(Start)}}", string.Empty).Replace("{{Filter}}", "WHERE name = :Name"),
				"SqlServer", "8.0");			
		}

        /// <summary>
        /// Marked serializable so it can be stored as this node's cached data.
        /// </summary>
        [Serializable]
        internal sealed class OperatorTrlData
        {
            public bool Enabled;
        }
    }
}
