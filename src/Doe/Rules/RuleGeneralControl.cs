/*
 * Gives outside callers access to the designer-built name control, body editor and body label; the
 * constructor must run InitializeComponent first, or these getters return null.
 */
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Rules
{
    using Quest.Toad.Editor;
    using Quest.Toad.SqlServer.Doe.Common.Controls;

    /// <summary>
    /// Rule edit control
    /// </summary>
    public partial class RuleGeneralControl : BaseControl
    {
        /// <summary>
        /// public constructor
        /// </summary>
        public RuleGeneralControl()
        {
            InitializeComponent();
        }

        #region properties

        public ObjectNameControl NameControl
        {
            get { return nameControl; }
        }

        public EditorControl BodyEditor
        {
            get { return bodyEditor; }
            // Assigning here only swaps the field; the editor already placed in panel1 stays on
            // screen.
            set { bodyEditor = value; }            
        }

        public DevExpress.XtraEditors.LabelControl LabelBody
        {
            get { return labelBody; }
        }

        #endregion
    }
}
