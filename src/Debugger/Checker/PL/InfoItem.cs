using System.Text;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
    /// <summary>
    /// Provides information item about TOAD task
    /// </summary>
    sealed class InfoItem
    {
        /// <summary>
        /// Plain data holder; only FullText and ImageIndex derive anything, and neither caches, so
        /// setter changes show at once.
        /// </summary>
        private string m_Text;
        private InfoItemResult m_Result;
        private string m_Steps;
        private StepTypeInfo m_StepTypeInfo;
        /// <summary>
        /// Starts empty rather than null so readers can use it without a null check; Steps and Text
        /// have no such default.
        /// </summary>
        private string m_LibraryPath = string.Empty;
        private ComputerType m_Computer;
        private ErrorTypes m_ErrorType;

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoItem"/> class.
        /// </summary>
        /// <param name="Text">The text.</param>
        /// <param name="Result">The result.</param>
        public InfoItem(string Text, InfoItemResult Result)
        {
            m_Text = Text;
            m_Result = Result;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoItem"/> class.
        /// </summary>
        /// <param name="Text">The text.</param>
        /// <param name="Result">The result.</param>
        /// <param name="Steps">The steps.</param>
        public InfoItem(string Text, InfoItemResult Result, string Steps)
        {
            // Same as the two-argument form but also records the steps; Computer, ErrorType and
            // StepInfo keep their enum defaults until set.
            m_Text = Text;
            m_Result = Result;
            m_Steps = Steps;
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        /// <summary>
        /// Gets the full text.
        /// </summary>
        /// <value>The full text.</value>
        public string FullText
        {
            get
            {
                // Any Computer value other than Client gets the server prefix, including the enum
                // default if Computer was never set. The prefix is looked up per call, then joined
                // with one space, e.g. "Server: " plus the item text.
                return ((m_Computer == ComputerType.Client) ?
                    Global.GetString(typeof(InfoItem), "Client:") :
                    Global.GetString(typeof(InfoItem), "Server:"))
                    + " " + m_Text;
            }
        }

        /// <summary>
        /// Gets or sets the library path.
        /// </summary>
        /// <value>The library path.</value>
        public string LibraryPath
        {
            get
            {
                return m_LibraryPath;
            }
            set
            {
                m_LibraryPath = value;
            }
        }

        /// <summary>
        /// Gets or sets the steps.
        /// </summary>
        /// <value>The steps.</value>
        public string Steps
        {
            get
            {
                return m_Steps;
            }
            set
            {
                m_Steps = value;
            }
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public InfoItemResult Result
        {
            get
            {
                return m_Result;
            }
            set
            {
                m_Result = value;
            }
        }

        /// <summary>
        /// Gets or sets the step info.
        /// </summary>
        /// <value>The step info.</value>
        public StepTypeInfo StepInfo
        {
            get
            {
                return m_StepTypeInfo;
            }
            set
            {
                m_StepTypeInfo = value;
            }
        }

        /// <summary>
        /// Gets the index of the image.
        /// </summary>
        /// <value>The index of the image.</value>
        public int ImageIndex
        {
            get
            {
                // Maps the outcome to an image list index; these numbers must match the positions
                // in whatever image list the caller binds.
                switch (Result)
                {
                    case InfoItemResult.Success:
                        return 485;
                    case InfoItemResult.Error:
                        return 486;
                    case InfoItemResult.Warning:
                        return 199;
                    case InfoItemResult.InProcess:
                        return 487;
                    default:
                        // Outcomes not listed return -1, which a Windows Forms image index treats
                        // as no image.
                        return -1;
                }
            }
        }

        /// <summary>
        /// Gets or sets the computer.
        /// </summary>
        /// <value>The computer.</value>
        public ComputerType Computer
        {
            get { return m_Computer; }
            set { m_Computer = value; }
        }

        /// <summary>
        /// Gets or sets the type of the error.
        /// </summary>
        /// <value>
        /// The type of the error.
        /// </value>
        public ErrorTypes ErrorType
        {
            get { return m_ErrorType; }
            set { m_ErrorType = value; }
        }
    }
}
