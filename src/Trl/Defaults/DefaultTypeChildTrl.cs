using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Connection = Quest.Toad.Db.IConnection;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
    /// <summary>
    /// A user type node.
    /// </summary>
    public sealed class DefaultTypeChildTrl : BaseTrl
    {
        #region Fields
        private string defaultSchema;
        private string defaultName;
        private string userTypeSchema;
        private string userType;
        private string genericType;
        private int length;
        private int numericPrecision;
        private int numericScale;
        private string extendedType;
        #endregion

        #region Accessors
        //--------------------------------GETTERS/SETTERS-----------------------------------
        /// <summary>
        /// For public use. To get or set the default schema
        /// </summary>
        public string DefaultSchema
        {
            set { defaultSchema = value; }
            get { return defaultSchema; }
        }

        /// <summary>
        /// For public use. To get or set the default name
        /// </summary>
        public string DefaultName
        {
            set { defaultName = value; }
            get { return defaultName; }
        }

        /// <summary>
        /// For public use. To get or set the default user defined type schema
        /// </summary>
        public string UserTypeSchema
        {
            set { userTypeSchema = value; }
            get { return userTypeSchema; }
        }

        /// <summary>
        /// For public use. To get or set the default user defined type
        /// </summary>
        public string UserType
        {
            set { userType = value; }
            get { return userType; }
        }

        /// <summary>
        /// For public use. To get or set the default data type
        /// </summary>
        public string GenericType
        {
            set { genericType = value; }
            get { return genericType; }
        }


        /// <summary>
        /// For public use. To get or set the default length
        /// </summary>
        public int Length
        {
            set { length = value; }
            get { return length; }
        }

        /// <summary>
        /// For public use. To get or set the default numeric precision
        /// </summary>
        public int NumericPrecision
        {
            set { numericPrecision = value; }
            get { return numericPrecision; }
        }

        /// <summary>
        /// For public use. To get or set the default numeric scale
        /// </summary>
        public int NumericScale
        {
            set { numericScale = value; }
            get { return numericScale; }
        }

        /// <summary>
        /// For public use. To get or set the extended type
        /// </summary>
        public string ExtendedType
        {
            get
            {
                return extendedType;
            }
            set
            {
                extendedType = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// DefaultTypeChildTrl constructor.
        /// </summary>
        /// <param name="trl">trl</param>
        /// <param name="conn">connection</param>
        public DefaultTypeChildTrl(string trl, Connection conn)
            : base(trl, conn)
        {
        }
        #endregion
    }
}
