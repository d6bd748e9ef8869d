/*
 * Lets the user choose which queue-scoped events an event notification covers and keeps that
 * choice in a shared EventNotificationProperties object. Init must run first: it stores the
 * properties object, preloads the notification's current events when altering, and hooks the
 * selector so that every selection change rewrites properties.Events. CheckForErrors later reads
 * that list and marks the selector when it is empty.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification
{
    public partial class QueueEventsEditControl : Quest.Toad.Controls.BaseUserControl
    {
        /// <summary>
        /// Supplied by Init; written by SelectionChanged and read by CheckForErrors, so neither may
        /// run before Init.
        /// </summary>
        private EventNotificationProperties _properties;
        private ErrorProvider _errorProvider;

        public QueueEventsEditControl() {
            InitializeComponent();

            _errorProvider = new ErrorProvider();
        }

        private void SelectionChanged(object sender, EventArgs e) {
            // Replaces the whole list with the selector's current choice rather than adding to it.
            _properties.Events = eventSelectControl.GetSelectedEvents();
        }
        public void Init(ITrl trl, EnumActionType actionType, EventNotificationProperties properties) {
            _properties = properties;

            List<string> events = new List<string>();
            // Only Alter preloads events; for any other action, or when trl is not an event
            // notification trl, the selector starts from an empty list.
            if (actionType == EnumActionType.Alter) {
                ServiceBrokerEventNotificationTrl eventNotificationTrl = trl as ServiceBrokerEventNotificationTrl;

                if (eventNotificationTrl != null) {
                    events = eventNotificationTrl.Events;
                }
            }

            eventSelectControl.Init(trl, EnumScopeType.QUEUE, events);
            eventSelectControl.SelectionChanged += SelectionChanged;
        }

        /// <summary>
        /// The result counts every error in scriptInfo, so it is false when earlier checks already
        /// added errors, even if events are selected.
        /// </summary>
        public bool CheckForErrors(ScriptInfo scriptInfo) {
            // Removes the mark left by an earlier check, so a now-valid selection loses its error
            // icon.
            _errorProvider.Clear();

            if (_properties.Events.Count == 0) {
                ScriptError scriptError = new ScriptError(Global.GetString(GetType(), "Missing events"),
                                                          Global.GetString(GetType(), "You must specify an events"),
                                                          (DoePageControl) (object) Parent, eventSelectControl, null);
                _errorProvider.SetError(eventSelectControl, scriptError.Description);

                scriptInfo.Errors.Add(scriptError);
            }

            return scriptInfo.Errors.Count == 0;
        }
    }
}
