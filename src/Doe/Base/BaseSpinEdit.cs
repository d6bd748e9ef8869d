using System;
namespace Quest.Toad.SqlServer.Doe.Base
{
    /// <summary>
    /// A spin edit in DOE.
    /// </summary>
    public sealed class BaseSpinEdit : Controls.ToadSpinEdit
    {
        private string _editMask;

        /// <summary>
        /// Creates a new DOE SpinEdit control.
        /// </summary>
        public BaseSpinEdit()
        {
            // Snapshot of the designer mask, taken so that Mask_AfterChange can put it back.
            _editMask = Properties.Mask.EditMask;
            Properties.Mask.AfterChange += Mask_AfterChange;
        }
        /// <summary>
        /// Gets or sets a mask expression
        /// </summary>
        [System.ComponentModel.Browsable(true),
        System.ComponentModel.Description("Gets or sets a mask expression"),
        System.ComponentModel.Localizable(false),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
        System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
        System.ComponentModel.Category("Properties")
        ]
        public string EditMask
        {
            get
            {
                return this.Properties.Mask.EditMask;
            }
            set
            {
                this._editMask = value;
                this.Properties.Mask.EditMask = value;
            }
        }

        /// <summary>
        /// Restores the stored EditMask when the mask has been changed
        /// </summary>
        private void Mask_AfterChange(object sender, EventArgs e)
        {
            // Undoes any mask change made other than through EditMask. The inequality check stops
            // the reassignment from raising AfterChange again in a loop.
            if (Properties.Mask.EditMask != _editMask)
                Properties.Mask.EditMask = _editMask;
        }
    }
}
