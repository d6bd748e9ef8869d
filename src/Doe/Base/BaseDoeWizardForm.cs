/*
 * Base dialog for wizards launched from actions: a static StartWizard entry point builds the
 * concrete form for the action through its parameterless constructor, gives it a connection and
 * the ITrl objects it was invoked on, then shows it modally and disposes it. Subclasses choose
 * which objects they accept by overriding TrlType and HandleMultipleTrls, and finish setup in
 * Initialize, which runs just before the dialog opens. Connection changes pass through a
 * ConnectionChanging event that can veto them and then raise ConnectionChanged, both stored in the
 * component's event list under static keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using DevExpress.XtraBars;

using Quest.Toad.Controls.Wizard;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Gui;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Base
{
    public class BaseDoeWizardForm : BaseDialogForm
    {
        /// <summary>
        /// Identity keys for the Events list; one static instance per event lets all forms share
        /// the same lookup key.
        /// </summary>
        private static readonly object connectionChangingEvent = new object();
        private static readonly object connectionChangedEvent = new object();
        private IContainer components;
        public Wizard wizard1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseDoeWizardForm));
            wizard1 = new Wizard();
            base.SuspendLayout();
            wizard1.Appearance.Options.UseImage = true;
            resources.ApplyResources(wizard1, "wizard1");
            helpTopicProvider.SetHelpFile(wizard1, "");
            helpTopicProvider.SetHelpTopic(wizard1, "");
            wizard1.Name = "wizard1";
            toolTip.SetSuperTip(wizard1, null);
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.Controls.Add(wizard1);
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            base.Name = "BaseDoeWizardForm";
            toolTip.SetSuperTip(this, null);
            base.ResumeLayout(false);
        }


        public BaseDoeWizardForm()
        {
            InitializeComponent();
        }

        private Toad.Trl.ITrl trl;
        private IConnection connection;
        private TrlCollection trls = new TrlCollection();

        /// <summary>
        /// The action type must have a public parameterless constructor and derive from
        /// BaseDoeWizardForm, since the constructor is looked up with no arguments and the result
        /// is cast.
        /// </summary>
        protected static BaseDoeWizardForm CreateForm( Quest.Toad.ActionManagement.ActionEntry entry)
        {
            ConstructorInfo ci = entry.Invoker.ActionType.GetConstructor(Type.EmptyTypes);
            BaseDoeWizardForm form = (BaseDoeWizardForm)ci.Invoke(null);
            return form;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        protected virtual ITrl Trl
        {
            get { return this.trl; }
            set { this.trl = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        protected virtual Quest.Toad.Trl.TrlCollection Trls
        {
            get { return this.trls; }
            set { this.trls = value; }
        }

        public event ConnectionChangingEventHandler ConnectionChanging
        {
            add { this.Events.AddHandler(connectionChangingEvent, value); }
            remove { this.Events.RemoveHandler(connectionChangingEvent, value); }
        }

        public event ConnectionChangedEventHandler ConnectionChanged
        {
            add { this.Events.AddHandler(connectionChangedEvent, value); }
            remove { this.Events.RemoveHandler(connectionChangedEvent, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public IConnection Connection
        {
            get { return this.connection; }
            // Assigning the current connection again is a no-op and raises no events.
            set
            {
                if (this.connection != value)
                {
                    ConnectionChangingEventHandler handler = 
                        (ConnectionChangingEventHandler) this.Events[connectionChangingEvent];
                    if (handler != null)
                    {
                        ConnectionChangingEventArgs e = new ConnectionChangingEventArgs(this.connection);
                        handler(this, e);
                        // A handler that clears CanChange cancels the change: the old connection
                        // stays and ConnectionChanged is not raised.
                        if (!e.CanChange) return;
                    }
                    this.connection = value;
                    ConnectionChangedEventHandler handler2 = (ConnectionChangedEventHandler) this.Events[connectionChangedEvent];
                    if (handler2 != null)
                    {
                        handler2(this, new ConnectionEventArgs(this.connection));
                    }
                }
            }
        }

        /// <summary>
        /// Accepts an object only when a subclass supplies TrlType, the object is of that type, and
        /// it shares the form's current connection.
        /// </summary>
        private bool HandleType(ITrl trl)
        {
            Type type = this.TrlType;
            if (type == null) return false;
            return type.IsInstanceOfType(trl) && trl.Connection == this.Connection;
        }

        public static void StartWizard(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Toad.ActionManagement.UIActionEntry uiEntry = Toad.ActionManagement.UIActionEntry.GetUIActionEntry(e.Item);

            if (uiEntry != null)
            {
                Toad.ActionManagement.ActionEntry entry = uiEntry.InvocationPoint.Action;

                ITrl[] trls = uiEntry.UIInvocationPoint.GetDataTrls();
                // A null data list means nothing to act on, so no form is created.
                if (trls == null)
                    return;

                StartWizard(entry, trls, uiEntry);
            }
        }

        /// <summary>
        /// The context lambda reads trls[0], so this overload expects at least one object; the form
        /// is shown only when the helper reports it handled the input.
        /// </summary>
        public static void StartWizard(Object oSender, ITrl[] trls)
        {
            Toad.ActionManagement.ActionEntry entry = (Toad.ActionManagement.ActionEntry)oSender;

            BaseDoeWizardForm form = CreateActionForm(entry);
            
           

            if (StartWizard(ref form, entry, trls, 
                () =>Quest.Toad.Db.Connection.CreateContextTrl(trls[0].Connection)))
            {
                ShowDialogWizardForm(form);
            }
        }

        private static void StartWizard(Object oSender, ITrl[] trls, Toad.ActionManagement.UIActionEntry uiEntry)
        {
            Toad.ActionManagement.ActionEntry entry = (Toad.ActionManagement.ActionEntry)oSender;

            BaseDoeWizardForm form = CreateActionForm(entry);

            // With no selected objects the connection comes from the invoking control, which must
            // implement IConnectionControl.
            if (trls.Length == 0)
            {
                object obj = uiEntry.Instance;
                IConnectionControl cctrl = obj as IConnectionControl;
                
                // Assigned to the field directly, so ConnectionChanging and ConnectionChanged are
                // not raised on this path.
                form.connection = cctrl.Connection;
            }
            else 
            {
                // Setting form to null stops the dialog from being shown when the objects were not
                // accepted.
                if (!StartWizard(ref form, entry, trls, () =>
                        Toad.ActionManagement.UIActionEntry.GetContextTrl(uiEntry)))
                    form = null;
            }

            if (form != null)
            {
                ShowDialogWizardForm(form);
            }
        }

        /// <summary>
        /// Returns false only in single-object mode when the object is of the wrong type or
        /// connection; form is passed by reference so a form created here reaches the caller.
        /// </summary>
        private static bool StartWizard(ref BaseDoeWizardForm form, 
            Toad.ActionManagement.ActionEntry entry, ITrl[] trls, Func<ITrl> funcGetContextTrl)
        {
            bool handled = true;
          
            foreach (ITrl trl in trls)
            {
           
                // Linked objects are replaced by the object they point to, and all checks below
                // use that target.
                ITrlObjectLink link = trl as ITrlObjectLink;
                ITrl linkTrl;
                
                if (link != null)
                {
                    linkTrl = link.GetLinkObjectTrl();
                }
                else
                {
                    linkTrl = trl;
                }
                
                // Covers callers that pass no form yet; the first object then creates it.
                if (form == null)
                {
                    form = CreateActionForm(entry);
                }

                // Multi-object mode keeps looping over every object, collecting those that match
                // and never reporting failure.
                if (form.HandleMultipleTrls)
                {
                    if (form.Connection == null)
                    {
                        // The first object fixes the connection, and later objects on another
                        // connection then fail HandleType and are skipped.
                        form.Connection = linkTrl.Connection;
                    }

                    if (form.HandleType(linkTrl))
                    {
                        form.trls.Add(linkTrl);
                    }

                    // The context object is fetched once, on the first pass, through the caller's
                    // delegate.
                    if (form.trl == null)
                    {
                        form.trl = funcGetContextTrl();
                    }
                }
                else
                {
                    // Single-object mode looks only at the first object: it sets the connection,
                    // then either accepts the object or marks the call unhandled, and leaves the
                    // loop either way.
                    form.Connection = linkTrl.Connection;
                    if (form.HandleType(linkTrl))
                    {
                        form.Trl = linkTrl;
                        break;
                    }
                    handled = false;
                    break;
                }
            }
            return handled;
        }

        private static void ShowDialogWizardForm(BaseDoeWizardForm form)
        {
            // The form is disposed once the modal dialog closes, so callers must not use it
            // afterwards.
            using (form)
            {
                form.Initialize();
                form.ShowDialog();
            }
        }

        /// <summary>
        /// When the action has a glyph, it is copied into a bitmap and turned into the form's icon,
        /// replacing the default one.
        /// </summary>
        private static BaseDoeWizardForm CreateActionForm(Toad.ActionManagement.ActionEntry entry)
        {
            BaseDoeWizardForm form = CreateForm(entry);
            Image image = entry.Glyph;
            if (image != null)
            {
                Bitmap bitmap = new Bitmap(image);
                form.Icon = Icon.FromHandle(bitmap.GetHicon());
                form.UseDefaultIcon = false;
            }
            return form;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        protected virtual Type TrlType
        {
            // The base returns null, which makes HandleType refuse every object until a subclass
            // overrides this.
            get { return null; }
        }

        [System.ComponentModel.Browsable(false)]
        protected virtual Boolean HandleMultipleTrls
        {
            // False selects single-object mode in the StartWizard helper.
            get { return false; }
        }

        /// <summary>
        /// Called after the connection and objects are assigned and just before ShowDialog, so
        /// overrides can rely on them being set.
        /// </summary>
        protected virtual void Initialize() { }
    
    }
}
