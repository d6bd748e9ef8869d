using System.ComponentModel;
using System.Drawing;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Base;
using System.Windows.Forms;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.ServerRoles {
/// <summary>
/// Panel with no child controls of its own; it only applies its resources and layout.
/// </summary>
public class ServerRoleMembershipsControl : UserControl
{
	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private IContainer components = null;

	public ServerRoleMembershipsControl()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	#region Component Designer generated code
	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		// Managed components are released only on an explicit Dispose, not from the finalizer
		// path.
		if (disposing)
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(ServerRoleMembershipsControl));
		this.SuspendLayout();
		// 
		// ServerRoleMembershipsControl
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Name = "ServerRoleMembershipsControl";
		this.ResumeLayout(false);
	}
	#endregion
}
}
