/*
 * Gives the server properties editor a constructor that only runs the designer-generated layout
 * setup.
 */
#pragma warning disable 1591

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
	public sealed partial class ServerPropertiesEditorControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
	{
		public ServerPropertiesEditorControl()
		{
			InitializeComponent();
		}
	}
}

#pragma warning restore 1591
