/*
 * Abstract base holding a database object's name and owner or schema as plain settable properties,
 * with script generation left to each subclass.
 */
namespace Quest.Toad.SqlServer.Doe.Base
{
    public abstract class BaseDatabaseObjectProperties
    {
        #region Protected fields
        protected string _name;
        protected string _ownerOrSchema;
        #endregion Protected fields

        #region Constructors
        protected BaseDatabaseObjectProperties()
        {
        }
        #endregion Constructors

        #region Public properties
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string OwnerOrSchema
        {
            get { return _ownerOrSchema; }
            set { _ownerOrSchema = value; }
        }
        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Every subclass must supply its own script text; the base has no default.
        /// </summary>
        public abstract string GetScript();
        #endregion Public methods
    }
}
