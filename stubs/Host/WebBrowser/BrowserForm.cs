// Stand-in for the host IDE's built-in web browser window.
using System;
using System.Windows.Forms;

namespace Quest.Toad.WebBrowser
{
	/// <summary>A window that shows a web page.</summary>
	public class BrowserForm : Form
	{
		private readonly System.Windows.Forms.WebBrowser _browser = new System.Windows.Forms.WebBrowser { Dock = DockStyle.Fill };

		public BrowserForm()
		{
			Width = 1000;
			Height = 700;
			Controls.Add(_browser);
			_browser.DocumentTitleChanged += delegate { Text = _browser.DocumentTitle; };
		}

		public void Navigate(string url)
		{
			Text = url;
			_browser.Navigate(url);
		}

		/// <summary>Opens a new browser window on the address.</summary>
		public static BrowserForm OpenNewBrowser(string url)
		{
			BrowserForm form = new BrowserForm();
			form.Show();
			form.Navigate(url);
			return form;
		}
	}
}
