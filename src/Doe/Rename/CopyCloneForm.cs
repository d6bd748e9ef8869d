/*
 * An empty form that derives from SqlServerDoeForm. It holds only the designer container, which
 * Dispose releases before the base disposal.
 */
namespace Quest.Toad.SqlServer.Doe.Rename
{
    public class CopyCloneForm : Quest.Toad.SqlServer.Doe.Base.SqlServerDoeForm
    {
        private System.ComponentModel.IContainer components;

        public CopyCloneForm()
        {
            InitializeComponent();
        }

        #region Windows Forms Designer generated code

        protected override void Dispose(bool disposing)
        {
            // The container is released only on explicit disposal. With disposing false, control
            // goes straight to the base.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "CopyCloneForm";
        }
        #endregion
    }
}
