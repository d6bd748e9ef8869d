/*
 * Holds two job step ids and two step names as plain values; each property reads or writes only
 * its own backing field with no checks, so any integer and any string, null included, is stored as
 * given.
 */
namespace Quest.Toad.SqlServer.Doe.Job
{
    /// <summary>
    /// this class helps for job command to identify new step name
    /// </summary>
    internal sealed class ErrorForJob
    {
        /// <summary>
        /// Ids stay 0 and names stay null until a caller sets them.
        /// </summary>
        private int m_FirstStepID;
        private int m_SecondStepID;
        private string m_FistStepName;
        private string m_SecondStepName;

        public int FirstStepId
        {
            get { return m_FirstStepID; }
            set
            {
              m_FirstStepID = value;
            }
        }
        public int SecondStepId
        {
            get { return m_SecondStepID; }
            set
            {
                m_SecondStepID = value;
            }
        }

        public string FistStepName
        {
            get { return m_FistStepName; }
            set
            {
                m_FistStepName = value;
            }
        }
        public string SecondStepName
        {
            get { return m_SecondStepName; }
            set
            {
                m_SecondStepName = value;
            }
        }
    }
}
