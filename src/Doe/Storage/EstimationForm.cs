using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Gui;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Storage {
   /// <summary>
   /// Window that shows the compression estimates of an object's partitions. It stays open beside
   /// the editor; the storage page brings it back instead of opening a second one.
   /// </summary>
   public class EstimationForm : BaseDialogForm {
      private IContainer components = null;
      private EstimationControl estimationControl;
      private FormWindowState _lastFormState = FormWindowState.Normal;
      private bool _bClosed;

      public EstimationForm() {
         InitializeComponent();
         this.Text = Global.GetString(typeof(EstimationForm), "Estimate Compression");
         this.estimationControl.Closed += this.estimationControl_Closed;
      }

      /// <summary>
      /// The control that runs and shows the estimation.
      /// </summary>
      public EstimationControl EstimationControl {
         get {
            return this.estimationControl;
         }
      }

      /// <summary>
      /// True while the window is open.
      /// </summary>
      public bool IsActive {
         get {
            return !this._bClosed && !this.IsDisposed;
         }
      }

      /// <summary>
      /// The last state of the window other than minimized, to restore it to.
      /// </summary>
      public FormWindowState LastFormState {
         get {
            return this._lastFormState;
         }
      }

      protected override void OnResize(EventArgs e) {
         base.OnResize(e);
         if (this.WindowState != FormWindowState.Minimized) {
            this._lastFormState = this.WindowState;
         }
      }

      /// <summary>
      /// A running estimation is stopped when the window closes.
      /// </summary>
      protected override void OnFormClosing(FormClosingEventArgs e) {
         if (this.estimationControl.EstimationInProgress) {
            this.estimationControl.EndEstimation();
         }
         base.OnFormClosing(e);
      }

      protected override void OnFormClosed(FormClosedEventArgs e) {
         this._bClosed = true;
         base.OnFormClosed(e);
      }

      private void estimationControl_Closed(object sender, EventArgs e) {
         this.Close();
      }

      protected override void Dispose(bool disposing) {
         if (disposing && (this.components != null)) {
            this.components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code
      private void InitializeComponent() {
         this.estimationControl = new Quest.Toad.SqlServer.Doe.Storage.EstimationControl();
         this.SuspendLayout();
         // 
         // estimationControl
         // 
         this.estimationControl.Dock = System.Windows.Forms.DockStyle.Fill;
         this.estimationControl.Name = "estimationControl";
         // 
         // EstimationForm
         // 
         this.ClientSize = new System.Drawing.Size(600, 420);
         this.Controls.Add(this.estimationControl);
         this.MinimizeBox = true;
         this.MaximizeBox = true;
         this.Name = "EstimationForm";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.ResumeLayout(false);
      }
      #endregion
   }
}
