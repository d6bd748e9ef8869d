/*
 * A WPF user control with no logic of its own; its layout comes entirely from the paired XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.UIElements
{
	/// <summary>
	/// Interaction logic for SelectPagePanel.xaml
	/// </summary>
	public partial class SelectPagePanel : UserControl
	{
		#region -	Constructor	-

		public SelectPagePanel()
		{
			// Loads the XAML and creates its named elements, so any code touching them must run
			// after this call.
			InitializeComponent();
		}

		#endregion
	}
}
