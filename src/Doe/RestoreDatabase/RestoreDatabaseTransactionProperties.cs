/*
 * Holds one transaction row for a database restore: a mark name, a description, the server's date
 * as raw text next to a DateTime, an LSN, the database and user names, and an Include flag. Every
 * member is a plain get/set over its own field with no validation, except StartDate, which derives
 * display text from Date.
 */
namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    using System;

    public sealed class RestoreDatabaseTransactionProperties
    {
        private string m_MarkName;
        private string m_Description;
        /// <summary>
        /// Kept as text apart from m_Date, so the two are not synchronised: setting one never
        /// updates the other.
        /// </summary>
        private string m_ServerDate;
        private DateTime m_Date;
        /// <summary>
        /// Decimal holds the whole number exactly, so large sequence numbers keep every digit.
        /// </summary>
        private decimal m_Lsn;
        private string m_Database;
        private string m_UserName;
        private bool m_Include;

        public bool Include
        {
            get
            {
                return this.m_Include;
            }
            set
            {
                this.m_Include = value;
            }
        }

        public string Description
        {
            get
            {
                return this.m_Description;
            }
            set
            {
                this.m_Description = value;
            }
        }

        public string MarkName
        {
            get
            {
                return this.m_MarkName;
            }
            set
            {
                this.m_MarkName = value;
            }
        }

        public string ServerDate
        {
            get
            {
                return this.m_ServerDate;
            }
            set
            {
                this.m_ServerDate = value;
            }
        }

        public DateTime Date
        {
            get
            {
                return this.m_Date;
            }
            set
            {
                this.m_Date = value;
            }
        }

        /// <summary>
        /// Read-only text of Date made with the parameterless ToString, so it follows the current
        /// culture; a Date that was never set yields the text of DateTime.MinValue.
        /// </summary>
        public string StartDate
        {
            get
            {
                return this.m_Date.ToString();
            }
        }

        public decimal LSN
        {
            get
            {
                return this.m_Lsn;
            }
            set
            {
                this.m_Lsn = value;
            }
        }

        public string Database
        {
            get
            {
                return this.m_Database;
            }
            set
            {
                this.m_Database = value;
            }
        }

        public string UserName
        {
            get
            {
                return this.m_UserName;
            }
            set
            {
                this.m_UserName = value;
            }
        }
    }
}
