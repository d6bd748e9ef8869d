/*
 * Adds password changing, version-control support and helpers for CLR user-defined types to the
 * SQL Server connection. Password changing loops on a dialog until the server accepts the new
 * password or the user cancels, then rebuilds the connection string. A generic wrapper turns typed
 * text into a CLR value by finding a Parse method or a constructor through reflection. A grid
 * editor item uses that wrapper, so edited cells hold parsed values rather than raw text. Format
 * strings for date and time display are kept as fields.
 */
using System;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;

using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;

using Quest.Toad;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Cache;
using Quest.Toad.Gui;
using Quest.Toad.Gui.Dialogs;
using Quest.Toad.SqlServer;
using Quest.Toad.VersionControl;

namespace Quest.Toad.SqlServer
{
    public sealed partial class SqlServerConnection : Connection
    {
        /// <summary>
        /// Returns true only when the server accepted a new password. Returns false when the user
        /// cancels.
        /// </summary>
        public override bool ChangePassword()
        {
            bool pwdChanged = false;
            bool dlgAgain = false;
            string pwdEntered;
            string msg = Global.GetString(typeof(SqlServerConnection), "Please enter a new password.");

            do
            {
                pwdEntered = PasswordInputForm.ShowPassword(Global.GetString(typeof(SqlServerConnection), "Change Password"), msg, ConnectOptions.UserName, null, false);
                // A null result means the dialog was cancelled, so the loop ends with pwdEntered
                // null and nothing is stored.
                if (pwdEntered == null)
                {
                    break;
                }

                try
                {
                    // The current connection string supplies the login whose password is changed.
                    SqlConnection.ChangePassword(this.ConnectString, pwdEntered);
                    dlgAgain = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // These error numbers re-prompt with a policy message, 18468 re-prompts with a
                    // general validation message, and any other SQL error is rethrown without
                    // storing the password.
                    if ((ex.Number == 18464) ||
                        (ex.Number == 18465) ||
                        (ex.Number == 18466) ||
                        (ex.Number == 18467))
                    {
                        msg = Global.GetString(typeof(SqlServerConnection), "The password does not meet policy requirements. Please enter a new one.");
                        dlgAgain = true;
                    }
                    else if (ex.Number == 18468)
                    {
                        msg = Global.GetString(typeof(SqlServerConnection), "An unexpected error occurred during password validation. Please enter a new password.");
                        dlgAgain = true;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (ArgumentNullException)
                {
                    msg = Global.GetString(typeof(SqlServerConnection), "The password does not meet policy requirements. Please enter a new one.");
                    dlgAgain = true;
                }
            } while (dlgAgain == true);

            // pwdEntered is non-null here only after the server call succeeded, because every
            // failure either loops back to the dialog or throws.
            if (pwdEntered != null)
            {
                ConnectOptions.Password = pwdEntered;
                // The connection string is rebuilt so that later connections use the new password.
                ConnectString = Provider.ConnectString(ConnectOptions);
                pwdChanged = true;
            }

            return pwdChanged;
        }
        
        
        protected override IVersionControlExtension CreateVersionControlExtension()
        {
            return new SqlServerVersionControlExtension(this);
        }
		private static Sql FetchAssemblySql = new Sql(typeof(SqlServerConnection), "FetchAssemby", "Fetch the bytecode and CLR name of an assembly");

        #region CLASSES
        /// <summary>
        /// Display placeholder for values whose type cannot be shown: it renders as "{Unknown}" by
        /// default, or as the given name in braces.
        /// </summary>
        private sealed class OpaqueType
        {
            private string type;

            public OpaqueType()
            {
                type = "Unknown";
            }

            public OpaqueType(string type)
            {
                this.type = type;
            }

            public override string ToString()
            {
                return "{" + type + "}";
            }
        }

        /// <summary>
        /// Holds one value of type T, built either directly or from a string. The implicit
        /// conversion lets a plain string be used wherever a wrapper is expected.
        /// </summary>
        private sealed class ClrObject<T>
        {
            private T clrObject;

            public ClrObject(T clrObject)
            {
                this.clrObject = clrObject;
            }

            public T Object { get { return clrObject; } }

            public ClrObject(string stringObject)
            {
                clrObject = Parse(stringObject);
            }

            public override string ToString()
            {
                return clrObject.ToString();
            }

            /// <summary>
            /// Tries the options in a fixed order: static Parse(SqlString), which is the form SQL
            /// Server CLR user-defined types must provide, then Parse(string), then a SqlString
            /// constructor, then a string constructor. The first match wins, and
            /// InvalidCastException is thrown if none exists. Exceptions raised inside the invoked
            /// member arrive wrapped in TargetInvocationException.
            /// </summary>
            private static T Parse(string str)
            {
                var type = typeof(T);

                var parseMethodSqlString = type.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(SqlString) }, null);
                if (parseMethodSqlString != null)
                {
                    return (T)parseMethodSqlString.Invoke(null, new object[] { new SqlString(str) });
                }

                var parseMethodString = type.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(string) }, null);
                if (parseMethodString != null)
                {
                    return (T)parseMethodString.Invoke(null, new object[] { str });
                }

                var constructorSqlString = type.GetConstructor(new[] { typeof(SqlString) });
                if (constructorSqlString != null)
                {
                    return (T)constructorSqlString.Invoke(new object[] { new SqlString(str) });
                }

                var constructorString = type.GetConstructor(new[] { typeof(string) });
                if (constructorString != null)
                {
                    return (T)constructorString.Invoke(new object[] { str });
                }

                throw new InvalidCastException(string.Format("Couldn't convert {0} from string", typeof(T)));
            }

            public static implicit operator ClrObject<T>(string str)
            {
                return new ClrObject<T>(str);
            }
        }

        /// <summary>
        /// Text editor for grid cells holding CLR values, which turns the edited text into a
        /// ClrObject&lt;T&gt;.
        /// </summary>
        private sealed class ClrObjectRepositoryItem<T> : RepositoryItemTextEdit
        {
            public ClrObjectRepositoryItem()
            {
                ParseEditValue += ClrObjectRepositoryItem_ParseEditValue;
            }

            private void ClrObjectRepositoryItem_ParseEditValue(object sender, ConvertEditValueEventArgs e)
            {
                // Null values skip conversion and are not marked handled, so the editor's default
                // handling applies.
                if (e.Value != null)
                {
                    // Setting Handled keeps the editor from replacing the parsed wrapper with its
                    // own conversion.
                    e.Value = e.Value.ToString() != null ? new ClrObject<T>(e.Value.ToString()) : null;
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region FIELDS
        public static readonly string SqlTimestampTypeName = "Timestamp";
        public static readonly string SqlImageTypeName = "Image";
        /// <summary>
        /// Date part without separators followed by a 24-hour time.
        /// </summary>
        public static readonly string SqlDataTimeUniversalFormat = @"yyyyMMdd HH:mm:ss";

        /// <summary>
        /// Seven fractional digits match the 100-nanosecond precision of datetimeoffset, datetime2
        /// and time. datetime shows milliseconds and smalldatetime stops at minutes.
        /// </summary>
        private static readonly string datetimeoffsetToStringFormat = "yyyy-MM-dd HH:mm:ss.fffffff zzz";
        private static readonly string datetime2ToStringFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        private static readonly string datetimeToStringFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static readonly string smalldatetimeToStringFormat = "yyyy-MM-dd HH:mm";
        private static readonly string dateToStringFormat = "yyyy-MM-dd";
        private static readonly string timeToStringFormat = "HH:mm:ss.fffffff";
        #endregion
    }
}
