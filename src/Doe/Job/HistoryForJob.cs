/*
 * Holds one job history entry as a plain mutable record. Each property reads and writes only its
 * own backing field, with no checks or change events. Text fields start as String.Empty, so unset
 * text reads as empty rather than null, while Picture starts null and the numeric and flag fields
 * start at zero or false.
 */
using System;
using System.Drawing;


namespace Quest.Toad.SqlServer.Doe.Job
{
    /// <summary>
    /// Holds the values of one job history entry.
    /// </summary>
    internal sealed class HistoryForJob
    {
        private int m_ID;
        private string m_Name = String.Empty;
        private string m_RunAt = String.Empty;
        private string m_Result = String.Empty;
        private string m_Notification = String.Empty;
        /// <summary>
        /// Starts null. Picture and PictureIndex are set separately, and this class keeps no link
        /// between them.
        /// </summary>
        private System.Drawing.Image m_Picture;
        private string m_Message = String.Empty;
        /// <summary>
        /// Holds the duration as ready-made text; nothing here parses or formats it.
        /// </summary>
        private string m_Durstring = String.Empty;
        private bool m_OK;
        private int m_PictureIndex;

        public int Id
        {
            set { m_ID = value; }
            get { return m_ID; }
        }

        public string Name
        {
            set { m_Name = value; }
            get { return m_Name; }
        }

        public string RunAt
        {
            set { m_RunAt = value; }
            get { return m_RunAt; }
        }

        public string Result
        {
            set { m_Result = value; }
            get { return m_Result; }
        }

        public string Notification
        {
            set { m_Notification = value; }
            get { return m_Notification; }
        }

        public System.Drawing.Image Picture
        {
            set { m_Picture = value; }
            get { return m_Picture; }
        }

        public string Message
        {
            set { m_Message = value; }
            get { return m_Message; }
        }


        public bool Ok
        {
            set { m_OK = value; }
            get { return m_OK; }
        }

        public int PictureIndex
        {
            set { m_PictureIndex = value; }
            get { return m_PictureIndex; }
        }

        public string DurString
        {
            set { m_Durstring = value; }
            get { return m_Durstring; }
        }

    }
}
