/*
 * Carries one job as a single item: its connection, id, name, enabled flag, description and
 * category, all filled at once by the constructor and afterwards readable and writable through
 * properties.
 */
namespace Quest.Toad.SqlServer.Doe.Job
{
    using System.ComponentModel;

    using Quest.Toad.Db;

    internal sealed class JobPropertiesForPick
    {
        /// <summary>
        /// Browsable(false) is on every property, so a PropertyGrid or other designer view that
        /// honours the attribute shows none of them.
        /// </summary>
        [Browsable(false)]
        public IConnection Connection
        {
            get { return this.connection; }

            set { this.connection = value; }
        }

        [Browsable(false)]
        public string ID
        {
            get { return this.id; }

            set { this.id = value; }
        }

        [Browsable(false)]
        public string Name
        {
            get { return this.name; }

            set { this.name = value; }
        }

        [Browsable(false)]
        public bool Enabled
        {
            get { return this.enabled; }

            set { this.enabled = value; }
        }

        [Browsable(false)]
        public string Description
        {
            get { return this.description; }

            set { this.description = value; }
        }

        [Browsable(false)]
        public string Category
        {
            get { return this.category; }

            set { this.category = value; }
        }


        /// <summary>
        /// Stores each argument exactly as given, with no null or empty checks.
        /// </summary>
        public JobPropertiesForPick( IConnection connection, string id, string name, bool enabled, string description, string category)
        {
            this.connection = connection;
            this.id = id;
            this.name = name;
            this.enabled = enabled;
            this.description = description;
            this.category = category;
        }

        #region PRIVATE DATA

        /// <summary>
        /// Declared without a modifier, so private by default like the other fields.
        /// </summary>
        IConnection connection;

        private string id;
        private string name;
        private bool enabled;
        private string description;
        private string category;
        #endregion
    }
}
