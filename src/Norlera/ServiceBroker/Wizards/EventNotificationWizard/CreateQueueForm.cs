using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Gui;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
  public partial class CreateQueueForm : BaseForm
  {
    public CreateQueueForm(IConnection connection, string databaseName)
    {
      InitializeComponent();

      createQueueControl.Init(connection, databaseName);
      // The first button of the panel stays enabled only while the queue control reports its input
      // as valid.
      createQueueControl.Valid += Valid;
    }

    /// <summary>
    /// Get queue script
    /// </summary>
    /// <returns></returns>
    public string GetCreationScript()
    {
      return createQueueControl.GetCreationScript();
    }

    /// <summary>
    /// Gets the name of the procedure name.
    /// </summary>
    /// <value>The name of the procedure name.</value>
    public string ProcedureName
    {
      get { return createQueueControl.ProcedureName; }
    }

    /// <summary>
    /// Gets the procedure script.
    /// </summary>
    /// <value>The procedure script.</value>
    public string ProcedureScript
    {
      get { return createQueueControl.ProcedureScript; }
    }

    /// <summary>
    /// Gets the name of the queue.
    /// </summary>
    /// <value>The name of the queue.</value>
    public string QueueName
    {
      get { return createQueueControl.QueueName; }
    }

    /// <summary>
    /// Gets the schema of the queue.
    /// </summary>
    /// <value>The schema of the queue.</value>
    public string QueueSchema
    {
      get { return createQueueControl.QueueSchema; }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      // As in the queue editor, activation needs its procedure: the dialog stays open until one
      // is chosen.
      if (DialogResult == DialogResult.OK && !createQueueControl.HasActivationProcedure)
      {
        e.Cancel = true;
        MessageBox.Show(this, Global.GetString(GetType(), "You must specify the activation procedure"), Text,
          MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      base.OnFormClosing(e);
    }

    private void Valid(bool isValid)
    {
      // The panel is built as OK/Cancel, so this toggles only the first button and leaves the
      // other one usable.
      buttonPanelControl.Buttons[0].Enabled = isValid;
    }
  }
}
