/*
 * Combines a DevExpress text editor and a button into one control, and re-raises the editor's text
 * changes and the button's clicks as this control's own TextChanged and ButtonPressedEvent.
 * Handlers are kept in the inherited Events list under static keys. Callers read and write the
 * text through TextValue and switch editing with IsTextReadOnly. HideButton leaves only the editor
 * visible, and Focus moves the focus into the editor and selects all of its text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
    public class TextBoxAndButtonControl : BaseContainerControl
    {
		#region Event RaiseTextChangeEvent

		static readonly object textChangedEvent = new object();

        public event EventHandler TextChanged
        {
            add { Events.AddHandler(textChangedEvent, value); }
            remove { Events.RemoveHandler(textChangedEvent, value); }
        }

        /// <summary>
        /// Passes the original sender on, so TextChanged subscribers receive the inner TextEdit as
        /// sender and not this control.
        /// </summary>
        private void RaiseTextChangeEvent(object sender, EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[textChangedEvent];
            if (eh != null) eh(sender, e);
        }

        #endregion

		#region Event RaiseOnButtonPressEvent

		static readonly object buttonPressedEvent = new object();

        public event EventHandler ButtonPressedEvent
        {
			add { Events.AddHandler(buttonPressedEvent, value); }
			remove { Events.RemoveHandler(buttonPressedEvent, value); }
		}

        /// <summary>
        /// The sender here is btnBrowse, forwarded from btnBrowse_Click.
        /// </summary>
        private void RaiseOnButtonPressEvent(object sender, EventArgs e)
		{
            EventHandler eh = (EventHandler)Events[buttonPressedEvent];
            if (eh != null) eh(sender, e);
		}

		#endregion

        private System.ComponentModel.IContainer components;
        private TextEdit textEditContainer;
        private SimpleButton btnBrowse;
        private Label EmptyLabel;

        public TextBoxAndButtonControl()
        {
            InitializeComponent();
            // This subscription must come after InitializeComponent, because textEditContainer is
            // only created there.
            textEditContainer.TextChanged += new EventHandler(this.RaiseTextChangeEvent);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            RaiseOnButtonPressEvent(sender, e);
        }

        public bool IsTextReadOnly
        {
            get
            {
                return textEditContainer.Properties.ReadOnly;
            }
            set
            { 
                textEditContainer.Properties.ReadOnly = value;
            }
        }

        public string TextValue
        {
            get
            {
                return textEditContainer.Text;
            }
            set 
            {
                textEditContainer.Text = value;
            }
        }

        public void HideButton()
        {
            // EmptyLabel sits beside the button, so it is hidden too; this leaves just the editor
            // showing.
            EmptyLabel.Visible = false;
            btnBrowse.Visible = false;
        }		

        /// <summary>
        /// Unlike Control.Focus, this returns nothing; the work is done by DoFocus on the inner
        /// editor.
        /// </summary>
        public void Focus()
        {
            DoFocus(this.textEditContainer);
        }

        private void DoFocus(Control Container)
        {
            // When the control is hosted on a form, that form's ActiveControl is set; otherwise
            // this container's is. Then a TextEdit gets its whole text selected, e.g. "abc" gives
            // start 0 and length 3, so typing replaces the value.
            Form F = this.FindForm();

            if (F != null)
                F.ActiveControl = Container;
            else
                this.ActiveControl = Container;
            
            if (Container is TextEdit)
            {
                ((TextEdit)Container).SelectionStart = 0;
                ((TextEdit)Container).SelectionLength = Container.Text.Length;
            }

        }


        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextBoxAndButtonControl));
            this.textEditContainer = new DevExpress.XtraEditors.TextEdit();
            this.btnBrowse = new DevExpress.XtraEditors.SimpleButton();
            this.EmptyLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.textEditContainer.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // textEditContainer
            // 
            resources.ApplyResources(this.textEditContainer, "textEditContainer");
            this.helpTopicProvider.SetHelpFile(this.textEditContainer, "");
            this.helpTopicProvider.SetHelpTopic(this.textEditContainer, "");
            this.textEditContainer.Name = "textEditContainer";
            this.textEditContainer.Properties.AutoHeight = ((bool)(resources.GetObject("textEditContainer.Properties.AutoHeight")));
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.helpTopicProvider.SetHelpFile(this.btnBrowse, "");
            this.helpTopicProvider.SetHelpTopic(this.btnBrowse, "");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // EmptyLabel
            // 
            resources.ApplyResources(this.EmptyLabel, "EmptyLabel");
            this.helpTopicProvider.SetHelpFile(this.EmptyLabel, "");
            this.helpTopicProvider.SetHelpTopic(this.EmptyLabel, "");
            this.EmptyLabel.Name = "EmptyLabel";
            // 
            // TextBoxAndButtonControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textEditContainer);
            this.Controls.Add(this.EmptyLabel);
            this.Controls.Add(this.btnBrowse);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "TextBoxAndButtonControl";
            ((System.ComponentModel.ISupportInitialize)(this.textEditContainer.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
