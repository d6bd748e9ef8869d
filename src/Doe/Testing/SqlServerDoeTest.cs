/*
 * Extends the test-changes test so that a SQL Server options object is stored in the same package
 * as the base data. Load and save each run the base step first, then read or write the options as
 * an XML part at one fixed part URI.
 */
using System;
using System.IO.Packaging;
using System.Windows.Forms;

using Quest.Toad.Doe;
using Quest.Toad.Doe.Testing.Changes;
using Quest.Toad.Packaging;

namespace Quest.Toad.SqlServer.Doe.Testing
{
    internal sealed class SqlServerDoeTest : TestChangesDoeTest
    {
        #region Static Members

        /// <summary>
        /// Built once for the type. CreatePartUri turns the relative name into a pack part URI, so
        /// reads and writes address the same part.
        /// </summary>
        static readonly Uri ms_optionsUri = PackUriHelper.CreatePartUri(new Uri("/sql_server_options.xml", UriKind.Relative));

        static void WriteOptions(SqlServerDoeTestOptions value, Package package)
        {
            PackageHelper.WriteXmlPart(package, ms_optionsUri, value);
        }

        static SqlServerDoeTestOptions ReadOptions(Package package)
        {
            return PackageHelper.ReadXmlPart<SqlServerDoeTestOptions>(package, ms_optionsUri);
        }

        #endregion

        #region Class Members

        public SqlServerDoeTestOptions Options
        {
            get;
            set;
        }

        #endregion

        #region Load Methods

        protected override void LoadInternal(Package package)
        {
            base.LoadInternal(package);
            Options = ReadOptions(package);
        }

        #endregion

        #region Save Methods

        protected override void SaveInternal(Package package)
        {
            base.SaveInternal(package);
            WriteOptions(Options, package);
        }

        #endregion
    }
}
