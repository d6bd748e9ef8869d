namespace Quest.Toad.SqlServer.Doe.ExtendedStoredProcedure
{
    partial class ExtendedSPEditForm
    {
        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtendedSPEditForm));
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.btnSelectPath = new DevExpress.XtraEditors.SimpleButton();
            this.textPath = new DevExpress.XtraEditors.TextEdit();
            this.lblDate = new System.Windows.Forms.Label();
            this.lblCreationDate = new System.Windows.Forms.Label();
            this.splitter2 = new System.Windows.Forms.Label();
            this.split1 = new System.Windows.Forms.Label();
            this.lblPath = new System.Windows.Forms.Label();
            this.textName = new DevExpress.XtraEditors.TextEdit();
            this.lblName = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.pageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pageGeneral
            // 
            this.pageGeneral.Controls.Add(this.btnSelectPath);
            this.pageGeneral.Controls.Add(this.textPath);
            this.pageGeneral.Controls.Add(this.lblDate);
            this.pageGeneral.Controls.Add(this.lblCreationDate);
            this.pageGeneral.Controls.Add(this.splitter2);
            this.pageGeneral.Controls.Add(this.split1);
            this.pageGeneral.Controls.Add(this.lblPath);
            this.pageGeneral.Controls.Add(this.textName);
            this.pageGeneral.Controls.Add(this.lblName);
            this.pageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "Extended_Stored_Procedures\\Define_Extended_Stored_Procedure_Properties.htm");
            this.pageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.pageGeneral, "pageGeneral");
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            this.toolTip.SetSuperTip(this.pageGeneral, null);
            // 
            // btnSelectPath
            // 
            resources.ApplyResources(this.btnSelectPath, "btnSelectPath");
            this.helpTopicProvider.SetHelpFile(this.btnSelectPath, "");
            this.helpTopicProvider.SetHelpTopic(this.btnSelectPath, "");
            this.btnSelectPath.Name = "btnSelectPath";
            this.btnSelectPath.Click += new System.EventHandler(this.btnSelectPath_Click);
            // 
            // textPath
            // 
            resources.ApplyResources(this.textPath, "textPath");
            this.helpTopicProvider.SetHelpFile(this.textPath, "");
            this.helpTopicProvider.SetHelpTopic(this.textPath, "");
            this.textPath.Name = "textPath";
            // 
            // lblDate
            // 
            resources.ApplyResources(this.lblDate, "lblDate");
            this.helpTopicProvider.SetHelpFile(this.lblDate, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDate, "");
            this.lblDate.Name = "lblDate";
            this.toolTip.SetSuperTip(this.lblDate, null);
            //
            // lblCreationDate
            //
            this.helpTopicProvider.SetHelpFile(this.lblCreationDate, "");
            this.helpTopicProvider.SetHelpTopic(this.lblCreationDate, "");
            resources.ApplyResources(this.lblCreationDate, "lblCreationDate");
            this.lblCreationDate.Name = "lblCreationDate";
            this.toolTip.SetSuperTip(this.lblCreationDate, null);
            // 
            // splitter2
            // 
            resources.ApplyResources(this.splitter2, "splitter2");
            this.splitter2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.helpTopicProvider.SetHelpFile(this.splitter2, "");
            this.helpTopicProvider.SetHelpTopic(this.splitter2, "");
            this.splitter2.Name = "splitter2";
            this.toolTip.SetSuperTip(this.splitter2, null);
            // 
            // split1
            // 
            resources.ApplyResources(this.split1, "split1");
            this.split1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.helpTopicProvider.SetHelpFile(this.split1, "");
            this.helpTopicProvider.SetHelpTopic(this.split1, "");
            this.split1.Name = "split1";
            this.toolTip.SetSuperTip(this.split1, null);
            // 
            // lblPath
            // 
            this.helpTopicProvider.SetHelpFile(this.lblPath, "");
            this.helpTopicProvider.SetHelpTopic(this.lblPath, "");
            resources.ApplyResources(this.lblPath, "lblPath");
            this.lblPath.Name = "lblPath";
            this.toolTip.SetSuperTip(this.lblPath, null);
            // 
            // textName
            // 
            resources.ApplyResources(this.textName, "textName");
            this.helpTopicProvider.SetHelpFile(this.textName, "");
            this.helpTopicProvider.SetHelpTopic(this.textName, "");
            this.textName.Name = "textName";
            this.textName.TextChanged += new System.EventHandler(this.textName_TextChanged);
            // 
            // lblName
            // 
            this.helpTopicProvider.SetHelpFile(this.lblName, "");
            this.helpTopicProvider.SetHelpTopic(this.lblName, "");
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            this.toolTip.SetSuperTip(this.lblName, null);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ExtendedSPEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Extended_Stored_Procedures\\Define_Extended_Stored_Procedure_Properties.htm");
            this.Name = "ExtendedSPEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral});
            this.ShowSqlPage = true;
            this.toolTip.SetSuperTip(this, null);
            this.Shown += new System.EventHandler(this.ExtendedSPEditForm_Shown);
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.pageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
