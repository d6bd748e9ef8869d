namespace Quest.Toad.SqlServer.Norlera.LinkedServers
{
  partial class LinkedServerObjectsControl
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tabObjects = new DevExpress.XtraTab.XtraTabControl();
      this.pageTables = new DevExpress.XtraTab.XtraTabPage();
      this.tablesObjectWithColumnsControl1 = new LinkedServerObjectWithColumnsControl();
      this.pageViews = new DevExpress.XtraTab.XtraTabPage();
      this.viewsObjectWithColumnsControl2 = new LinkedServerObjectWithColumnsControl();
      ((System.ComponentModel.ISupportInitialize)(this.tabObjects)).BeginInit();
      this.tabObjects.SuspendLayout();
      this.pageTables.SuspendLayout();
      this.pageViews.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabObjects
      // 
      this.tabObjects.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.tabObjects.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabObjects.Location = new System.Drawing.Point(0, 0);
      this.tabObjects.Name = "tabObjects";
      this.tabObjects.SelectedTabPage = this.pageTables;
      this.tabObjects.Size = new System.Drawing.Size(642, 395);
      this.tabObjects.TabIndex = 0;
      this.tabObjects.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.pageTables,
            this.pageViews});
      this.tabObjects.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tabObjects_SelectedPageChanged);
      // 
      // pageTables
      // 
      this.pageTables.Controls.Add(this.tablesObjectWithColumnsControl1);
      this.pageTables.Name = "pageTables";
      this.pageTables.Size = new System.Drawing.Size(636, 367);
      this.pageTables.Text = "Tables";
      // 
      // tablesObjectWithColumnsControl1
      // 
      this.tablesObjectWithColumnsControl1.BarManager = null;
      this.tablesObjectWithColumnsControl1.CreateChildTrl = null;
      this.tablesObjectWithColumnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tablesObjectWithColumnsControl1.InvocationPoint = null;
      this.tablesObjectWithColumnsControl1.Location = new System.Drawing.Point(0, 0);
      this.tablesObjectWithColumnsControl1.MainControl = null;
      this.tablesObjectWithColumnsControl1.Name = "tablesObjectWithColumnsControl1";
      this.tablesObjectWithColumnsControl1.PopupMenu = null;
      this.tablesObjectWithColumnsControl1.Size = new System.Drawing.Size(636, 367);
      this.tablesObjectWithColumnsControl1.TabIndex = 0;
      this.tablesObjectWithColumnsControl1.Toolbar = null;
      this.tablesObjectWithColumnsControl1.Trl = null;
      // 
      // pageViews
      // 
      this.pageViews.Controls.Add(this.viewsObjectWithColumnsControl2);
      this.pageViews.Name = "pageViews";
      this.pageViews.Size = new System.Drawing.Size(636, 367);
      this.pageViews.Text = "Views";
      // 
      // viewsObjectWithColumnsControl2
      // 
      this.viewsObjectWithColumnsControl2.BarManager = null;
      this.viewsObjectWithColumnsControl2.CreateChildTrl = null;
      this.viewsObjectWithColumnsControl2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.viewsObjectWithColumnsControl2.InvocationPoint = null;
      this.viewsObjectWithColumnsControl2.Location = new System.Drawing.Point(0, 0);
      this.viewsObjectWithColumnsControl2.MainControl = null;
      this.viewsObjectWithColumnsControl2.Name = "viewsObjectWithColumnsControl2";
      this.viewsObjectWithColumnsControl2.PopupMenu = null;
      this.viewsObjectWithColumnsControl2.Size = new System.Drawing.Size(636, 367);
      this.viewsObjectWithColumnsControl2.TabIndex = 0;
      this.viewsObjectWithColumnsControl2.Toolbar = null;
      this.viewsObjectWithColumnsControl2.Trl = null;
      // 
      // LinkedServerObjectsControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tabObjects);
      this.Name = "LinkedServerObjectsControl";
      this.Size = new System.Drawing.Size(642, 395);
      ((System.ComponentModel.ISupportInitialize)(this.tabObjects)).EndInit();
      this.tabObjects.ResumeLayout(false);
      this.pageTables.ResumeLayout(false);
      this.pageViews.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private DevExpress.XtraTab.XtraTabControl tabObjects;
    private DevExpress.XtraTab.XtraTabPage pageTables;
    private DevExpress.XtraTab.XtraTabPage pageViews;
    private LinkedServerObjectWithColumnsControl tablesObjectWithColumnsControl1;
    private LinkedServerObjectWithColumnsControl viewsObjectWithColumnsControl2;
  }
}
