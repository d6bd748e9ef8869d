/*
 * Lets a property grid edit the processor list of either restore options or LiteSpeed backup
 * options through a modal check-box dialog. EditValue finds the list on the grid's selected
 * instance and hands it to ProcessorsForm. The form copies each entry and shows one check box per
 * copy; OK writes the ticks back into the copies, and EditValue returns them wrapped in an
 * EditorData. The original processor objects are never changed here, and any path other than OK
 * returns the incoming value as is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.BackupDatabase;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase {

  ////////////////////////////////////////////////////////////
  // class RestoreDatabaseProcessorsEditor
  ////////////////////////////////////////////////////////////
  /// <summary>
  /// Property-grid editor of the processors a LiteSpeed backup or restore may use. The
  /// processors are ticked in a dialog; on OK a new list is handed back in the value and the
  /// options compute the affinity mask from it. Cancel leaves the options untouched.
  /// </summary>
  public sealed class RestoreDatabaseProcessorsEditor : UITypeEditor {

    /// <summary>
    /// Returns the incoming value unchanged when there is no context, when the instance is neither
    /// options type, when its list is null, or when the dialog ends other than with OK. Only on OK
    /// does the returned object become an EditorData, so callers get either the old value or that
    /// wrapper.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      object edit_value = value;
      if (context == null)
        return edit_value;

      List<RestoreDatabaseProcessorProperties> processors = null;
      if (context.Instance is RestoreDatabaseOptionsProperties)
        processors = (context.Instance as RestoreDatabaseOptionsProperties).Processors;
      else if (context.Instance is BackupLiteSpeedAdvancedOptions)
        processors = (context.Instance as BackupLiteSpeedAdvancedOptions).Processors;
      if (processors == null)
        return edit_value;

      ProcessorsForm frm = null;
      // The finally disposes the dialog even if construction or ShowDialog throws.
      try {
        frm = new ProcessorsForm(processors);
        if (frm.ShowDialog() == DialogResult.OK) {
          EditorData ed = new EditorData();
          ed.ObjectValue = frm.Processors;
          edit_value = ed;
        }
      }
      finally { if (frm != null) { frm.Dispose(); } }
      return edit_value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    ////////////////////////////////////////////////////////////
    // class ProcessorsForm
    ////////////////////////////////////////////////////////////
    /// <summary>
    /// Dialog with one check box per processor. It works on copies of the given processors.
    /// </summary>
    private sealed class ProcessorsForm : BaseFormModal {
      private CheckedListBox listProcessors;
      private SimpleButton btnOK;
      private SimpleButton btnCancel;
      /// <summary>
      /// Holds copies in the same order as the check-box items, so index i in both refers to the
      /// same processor.
      /// </summary>
      private readonly List<RestoreDatabaseProcessorProperties> _processors = new List<RestoreDatabaseProcessorProperties>();

      public ProcessorsForm(List<RestoreDatabaseProcessorProperties> processors) {
        InitializeComponent();

        this.Text = Global.GetString(typeof(RestoreDatabaseProcessorsEditor), "Processors");
        btnOK.Text = Global.GetString(typeof(RestoreDatabaseProcessorsEditor), "&OK");
        btnCancel.Text = Global.GetString(typeof(RestoreDatabaseProcessorsEditor), "&Cancel");

        // For example, three processors with only the second in use give three copies and the
        // items unchecked, checked, unchecked. Ticking in the dialog then changes only the copies.
        foreach (RestoreDatabaseProcessorProperties processor in processors) {
          RestoreDatabaseProcessorProperties copy = new RestoreDatabaseProcessorProperties(processor.NameProcessor);
          copy.Use = processor.Use;
          _processors.Add(copy);
          listProcessors.Items.Add(copy.NameProcessor, copy.Use);
        }
      }

      /// <summary>
      /// The processors with the ticks the user left.
      /// </summary>
      public List<RestoreDatabaseProcessorProperties> Processors {
        get { return _processors; }
      }

      private void btnOK_Click(object sender, EventArgs e) {
        // Check state is read by position, which relies on the item order built in the
        // constructor.
        for (int i = 0; i < _processors.Count; i++)
          _processors[i].Use = listProcessors.GetItemChecked(i);
        DialogResult = DialogResult.OK;
        Close();
      }

      private void btnCancel_Click(object sender, EventArgs e) {
        DialogResult = DialogResult.Cancel;
        Close();
      }

      #region Form designer source
      private void InitializeComponent() {
        this.listProcessors = new System.Windows.Forms.CheckedListBox();
        this.btnOK = new DevExpress.XtraEditors.SimpleButton();
        this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
        this.SuspendLayout();
        // 
        // listProcessors
        // 
        this.listProcessors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.listProcessors.CheckOnClick = true;
        this.listProcessors.Location = new System.Drawing.Point(8, 8);
        this.listProcessors.Name = "listProcessors";
        this.listProcessors.Size = new System.Drawing.Size(256, 184);
        this.listProcessors.TabIndex = 0;
        // 
        // btnOK
        // 
        this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnOK.Location = new System.Drawing.Point(108, 200);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(75, 23);
        this.btnOK.TabIndex = 1;
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnCancel.Location = new System.Drawing.Point(189, 200);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 2;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // ProcessorsForm
        // 
        this.ClientSize = new System.Drawing.Size(272, 231);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.listProcessors);
        this.Name = "ProcessorsForm";
        this.ResumeLayout(false);
      }
      #endregion
    }
  } // end of class

} // end of ns Quest.Toad.SqlServer.Doe.RestoreDatabase
