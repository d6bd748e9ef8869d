/*
 * Modal dialog that hosts an ExtendedPropertiesControl bound to one ExtendedPropertiesPL, sets its
 * help topic, and keeps the control's enabled state in step with the form's Editable flag.
 */
using System;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties
{
    internal sealed partial class ExtendedPropertiesEditForm : Doe.Base.BaseFormModal
    {
        public ExtendedPropertiesEditForm(Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPL extendedProperties)
        {
            InitializeComponent();

            this.extendedPropertiesControl.SetExtendedPropertiesPL(extendedProperties);

            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Define_Extended_Properties.htm");
        }

        protected override void OnEditableChanged(object oSender, EventArgs eventArgsUnused)
        {
            base.OnEditableChanged(oSender, eventArgsUnused);
            // Disabling the whole control is what makes the dialog read-only when Editable is
            // false.
            this.extendedPropertiesControl.Enabled = Editable;
        }
    }
}
