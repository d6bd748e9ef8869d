// Stand-in for the host IDE's help system.
using System.IO;
using System.Windows.Forms;

namespace Quest.Toad.Help
{
	/// <summary>Opens topics of the help files.</summary>
	public static class HelpSystem
	{
		/// <summary>Shows a topic of a help file (the file alone when no topic is given); a relative file is looked up in the application's folder.</summary>
		public static void ShowTopic(string helpFile, string topic)
		{
			if (string.IsNullOrEmpty(helpFile)) return;
			string file = Path.IsPathRooted(helpFile) ? helpFile : Path.Combine(Quest.Toad.Util.Global.ApplicationDirectory, helpFile);
			Form owner = Quest.Toad.Util.Global.MainForm;
			if (string.IsNullOrEmpty(topic)) System.Windows.Forms.Help.ShowHelp(owner, file);
			else System.Windows.Forms.Help.ShowHelp(owner, file, HelpNavigator.Topic, topic);
		}
	}
}
