/*
 * Wraps an event selection control for editing an event notification. Init loads the existing
 * events when altering, picks server or database scope from the Trl's parser type, and subscribes
 * to selection changes so that the shared EventNotificationProperties holds the selected events.
 * CheckForErrors reports an error when no event is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard;
using Quest.Toad.Util;
using Quest.Toad.Controls;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification
{
	public class SqlEventsEditControl : BaseUserControl
	{
		#region Components

		private System.ComponentModel.IContainer components;
		private EventSelectControl eventSelectControl;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.eventSelectControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard.EventSelectControl();
            this.SuspendLayout();
            // 
            // eventSelectControl
            // 
            this.eventSelectControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eventSelectControl.Location = new System.Drawing.Point(0, 0);
            this.eventSelectControl.Name = "eventSelectControl";
            this.eventSelectControl.Size = new System.Drawing.Size(531, 346);
            this.eventSelectControl.TabIndex = 0;
            // 
            // SqlEventsEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.eventSelectControl);
            this.Name = "SqlEventsEditControl";
            this.Size = new System.Drawing.Size(531, 346);
            this.ResumeLayout(false);

		}
		#endregion
        
		public SqlEventsEditControl()
			: base()
		{
			InitializeComponent();
			// Created here rather than in the designer, so it is not in the components container
			// that Dispose releases.
			_errorProvider = new ErrorProvider();
		}

		/// <summary>
		/// Set by Init; SelectionChanged and CheckForErrors read it, so Init must run first.
		/// </summary>
		private EventNotificationProperties _properties;

        private System.Windows.Forms.ErrorProvider _errorProvider;

        private void SelectionChanged(object sender, EventArgs e)
        {
            _properties.Events = eventSelectControl.GetSelectedEvents();
        }

        public void Init(ITrl trl, EnumActionType actionType, EventNotificationProperties properties)
        {
            _properties = properties;

            List<string> eventNotificationList = new List<string>();

            // In add mode the list stays empty; in alter mode, whichever of the two event
            // notification Trl types matches supplies the existing events.
            if (actionType == EnumActionType.Alter)
            {
                ServiceBrokerEventNotificationTrl tableEventNotificationTrl = trl as ServiceBrokerEventNotificationTrl;
                if (null != tableEventNotificationTrl)
                {
                    eventNotificationList = tableEventNotificationTrl.Events;
                }

                ServiceBrokerServerEventNotificationTrl serverEventNotificationTrl = trl as ServiceBrokerServerEventNotificationTrl;
                if (null != serverEventNotificationTrl)
                {
                    eventNotificationList = serverEventNotificationTrl.Events;
                }
            }

            // Only that exact parser type means server scope; any other value falls back to
            // database scope.
            EnumScopeType scopeType = trl.Parser.Type == "SERVICEBROKERSERVEREVENTNOTIFICATIONS"
                ? EnumScopeType.SERVER
                : EnumScopeType.DATABASE;
            eventSelectControl.Init(trl, scopeType, eventNotificationList);
            // The handler is attached after the control's Init, so selection events raised while
            // loading are not copied into _properties.
            eventSelectControl.SelectionChanged += new EventHandler(SelectionChanged);
        }

        public bool CheckForErrors(ScriptInfo scriptInfo)
        {
            _errorProvider.Clear();
            // The error is tied to the page that holds this control, so Parent must be a
            // DoePageControl. The result is true only when scriptInfo has no errors at all,
            // including ones added earlier.
            if (_properties.Events.Count == 0)
            {
                ScriptError error = new ScriptError(
                        Global.GetString(
                        this.GetType(),
                        "Missing events"),
                        Global.GetString(
                        this.GetType(),
                        "You must specify an events"),
                        (Quest.Toad.Doe.Base.DoePageControl)this.Parent,
                        eventSelectControl,
                        null);
                _errorProvider.SetError(eventSelectControl, error.Description);
                scriptInfo.Errors.Add(error);
            }

            return scriptInfo.Errors.Count == 0;
        }
    }
}
