using System.Drawing;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard
{
    /// <summary>
    /// One row of the wizard's run list: a transfer step with its state icon. The list binds the
    /// Image and Name columns; the wizard changes ImageIndex as the step starts, ends or fails.
    /// </summary>
    internal sealed class StepListItem
    {
        private TransferSteps m_step;
        private int m_imageIndex;

        public StepListItem(TransferSteps step, int imageIndex)
        {
            m_step = step;
            m_imageIndex = imageIndex;
        }

        public TransferSteps Step
        {
            get { return m_step; }
        }

        public int ImageIndex
        {
            get { return m_imageIndex; }
            set { m_imageIndex = value; }
        }

        public Image Image
        {
            get { return Global.ImageList.Images[m_imageIndex]; }
        }

        public string Name
        {
            get { return ToStringHelper.ToString(m_step); }
        }
    }
}
