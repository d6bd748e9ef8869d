/*
 * Shows a message body in a read-only XML editor docked to fill the control. The constructor sets
 * up the editor and its XML language, SetMessage fills it, and the static Show either opens the
 * viewer in a Slider over the parent or shows a warning. SetMessage indents well-formed XML and
 * falls back to the raw text for anything else.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Quest.Toad.Controls;
using Quest.Toad.Editor;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker
{
  public partial class MessageViewControl : UserControl
  {
    public MessageViewControl()
    {
      InitializeComponent();

      editorControl.Editor.ContentDividersVisible = false;

      LoadLanguage();

      editorControl.Editor.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
    }

    private void LoadLanguage()
    {
      editorControl.Editor.Document.Language = EditorLanguages.LanguageForKey("XML");
    }

    public void SetMessage(string body)
    {
      try
      {
        XmlDocument document = new XmlDocument();
        // With no resolver, loading the body never fetches external DTDs or entities.
        document.XmlResolver = null;
        document.LoadXml(body);

        MemoryStream ms = new MemoryStream();

        XmlTextWriter writer = new XmlTextWriter(ms, Encoding.UTF8);
        writer.Formatting = Formatting.Indented;

        document.Save(writer);

      
        // Save leaves the stream at its end, so it is rewound before LoadFile reads it back.
        ms.Seek(0, System.IO.SeekOrigin.Begin);
        editorControl.Editor.Document.LoadFile(ms, Encoding.UTF8);
      }
      catch (Exception)
      {
        // Non-XML or malformed bodies land here and are shown as plain, unindented text.
        editorControl.Editor.Document.Text = body;
      }
    }

    public static void Show(Control parent, string validation, string body)
    {
      // Only an empty validation or one equal to X after trimming and upper-casing opens the
      // viewer, so " x " also passes.
      if (!String.IsNullOrEmpty(validation) && validation.Trim().ToUpper() != "X")
      {
        string caption = Global.GetString(typeof (MessageViewControl), "Warning");
        string message = Global.GetString(typeof(MessageViewControl), "Only XML the body of the message can be shown");
        ConfirmationForm.Show(caption, message);
      }
      else
      {
        MessageViewControl viewControl = new MessageViewControl();
        viewControl.SetMessage(body);

        Slider slider =
          new Slider(parent, viewControl, true) { Text = Global.GetString(typeof(MessageViewControl), "Show Message") };
        slider.Show();
      }
    }
  }
}
