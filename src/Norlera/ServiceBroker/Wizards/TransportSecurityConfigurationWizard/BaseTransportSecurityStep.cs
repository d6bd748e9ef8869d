using System;
using System.ComponentModel;
using Quest.Toad.Controls.Wizard;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	/// <summary>
	/// A step of the transport security wizard: a control placed on one wizard page. Join ties it to
	/// the wizard, its page and the shared context; the page's show and close events then reach the
	/// step's overrides.
	/// </summary>
	public class BaseTransportSecurityStep : Quest.Toad.Controls.BaseUserControl
	{
		private Wizard _wizard;
		private WizardPage _page;
		private TransportSecurityContext _context;

		public BaseTransportSecurityStep()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The wizard the step's page belongs to.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Wizard Wizard
		{
			get { return _wizard; }
		}

		/// <summary>
		/// The page that holds the step.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WizardPage Page
		{
			get { return _page; }
		}

		/// <summary>
		/// The choices shared by all steps of the wizard.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TransportSecurityContext Context
		{
			get { return _context; }
		}

		/// <summary>
		/// Places the step on its page and routes the page's events to the step.
		/// </summary>
		public void Join(Wizard wizard, WizardPage page, TransportSecurityContext context)
		{
			_wizard = wizard;
			_page = page;
			_context = context;

			Dock = System.Windows.Forms.DockStyle.Fill;
			page.Controls.Add(this);

			page.ShowFromNext += PageShowFromNext;
			page.ShowFromBack += PageShowFromBack;
			page.CloseFromNext += PageCloseFromNext;
		}

		private void PageShowFromNext(object sender, EventArgs e)
		{
			ShownFromNext();
		}

		private void PageShowFromBack(object sender, EventArgs e)
		{
			ShownFromBack();
		}

		private void PageCloseFromNext(object sender, PageEventArgs e)
		{
			// A step that refuses to close keeps the wizard on its own page.
			if (!ClosingFromNext())
			{
				e.Page = _page;
			}
		}

		/// <summary>
		/// Called when the page is entered from the previous page.
		/// </summary>
		protected virtual void ShownFromNext()
		{
		}

		/// <summary>
		/// Called when the page is entered back from the next page.
		/// </summary>
		protected virtual void ShownFromBack()
		{
		}

		/// <summary>
		/// Called when the user leaves the page with Next; returning false keeps the page.
		/// </summary>
		protected virtual bool ClosingFromNext()
		{
			return true;
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BaseTransportSecurityStep
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "BaseTransportSecurityStep";
			this.Size = new System.Drawing.Size(406, 366);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
