/*
 * Prepares and runs index defragmentation for one or more index or table objects. A background
 * worker builds a DefragmentProperties object, and its completion handler binds that object to the
 * single general page. GetScript then turns the properties into an Alter script with
 * notifications. The object count GetScript records decides which success message NotifySuccess
 * shows. The static Defragment entry point sets a prebuilt list of index records before the form
 * is shown, and Initialize uses that list in place of the form's TRL collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Torritix.Common.Attributes;
using Quest.Toad.ActionManagement;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Async;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    public class RebuildIndexesForm : SqlServerDoeForm
    {
        /// <summary>
        /// Stays null until the worker's completion handler assigns it, and GetScript dereferences
        /// it.
        /// </summary>
        private DefragmentProperties _defragProps;
        /// <summary>
        /// Set only by Defragment; when it is non-null, Initialize builds the properties from these
        /// records instead of from TRLs.
        /// </summary>
        private List<IndexDefragmentRecord> _indexesList;
        private TrlCollection trlsTemporarySource;
        /// <summary>
        /// Object count from the latest GetScript call; NotifySuccess posts nothing when it is 0.
        /// </summary>
        private int _lastProcessedObjects;

        private IContainer components;
        private DoePageControl doePageGeneral;
        private GeneralDefragmentControl generalDefragmentControl;

        public RebuildIndexesForm()
        {
            InitializeComponent();

            AutoCommit = true;
        }

        protected override void Initialize()
        {
            base.Initialize();

            DatabaseType = Global.GetString(typeof (RebuildIndexesForm), "Indexes Defragmentation");
            DatabaseObject = string.Empty;
            Operation = string.Empty;
            IsDatabaseObjectNameEmpty = true;

            SetIcon(720);
            helpTopicProvider.SetHelpFile(this, "Ts20.chm");
            helpTopicProvider.SetHelpTopic(this, @"Tables\Indexes\Index_fragmentation.htm");

            // Both the disabled UI and the progress bar are undone in
            // _defragProps_PropertiesInitialized. Only the progress bar is stopped on failure or
            // cancellation.
            DisableUI();
            StartProgressBar(Global.GetString(typeof (RebuildIndexesForm), "Building List..."));

            // The two branches pass differently typed worker arguments, and InitProperties tells
            // them apart by casting.
            if (_indexesList != null)
            {
                var worker = new AsyncWorker<AnotherThreadParameters<List<IndexDefragmentRecord>>>();
                worker.DoWork += InitProperties;
                worker.RunWorkerCompleted += _defragProps_PropertiesInitialized;
                var param = new AnotherThreadParameters<List<IndexDefragmentRecord>>
                                {
                                    Trl = Trl,
                                    ActionType = ActionType,
                                    Tag = new List<IndexDefragmentRecord>(_indexesList)
                                };

                worker.RunWorkerAsync(param);
            }
            else
            {
                trlsTemporarySource = new TrlCollection();

                // An empty Trls collection falls back to the single Trl, and a non-empty one is
                // used as is. A null Trls leaves the source collection empty.
                if (Trls != null && Trls.Count == 0)
                {
                    trlsTemporarySource.Add(Trl);
                }
                else if (Trls != null && Trls.Count > 0)
                {
                    trlsTemporarySource = Trls;
                }

                var worker = new AsyncWorker<AnotherThreadParameters<TrlCollection>>();
                worker.DoWork += InitProperties;
                worker.RunWorkerCompleted += _defragProps_PropertiesInitialized;

                var param = new AnotherThreadParameters<TrlCollection> {Trl = Trl, ActionType = ActionType, Tag = trlsTemporarySource};
                worker.RunWorkerAsync(param);
            }
        }


        /// <summary>
        /// Runs on a pool thread. It tries the TrlCollection argument first and otherwise treats
        /// the argument as the index-record variant, then returns the built properties through
        /// e.Result.
        /// </summary>
        [UsableFromNonMainThread("Called from pool thread")]
        private static void InitProperties(object oWorker, DoWorkEventArgs e)
        {
            DefragmentProperties props = null;

            var param = e.Argument as AnotherThreadParameters<TrlCollection>;
            if(param != null)
            {
                props = new DefragmentProperties(param.Trl, param.Tag);
            }
            else
            {
                var paramIndex = e.Argument as AnotherThreadParameters<List<IndexDefragmentRecord>>;
                props = new DefragmentProperties(paramIndex.Trl, paramIndex.Tag);
            }

            e.Result = props;
        }

        /// <summary>
        /// Does nothing if the form has no handle or is already disposed. A cancelled run stops the
        /// progress bar but leaves the UI disabled.
        /// </summary>
        private void _defragProps_PropertiesInitialized(object oWorker, RunWorkerCompletedEventArgs e)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                try
                {
                    if (!e.Cancelled)
                    {
                        var props = (DefragmentProperties)e.Result;
                        // The properties were created on the pool thread, so they are moved to the
                        // UI synchronization context before the control binds to them.
                        if (!props.CheckAccess())
                        {
                            props.SwitchToCurrentSyncContext();
                        }

                        _defragProps = props;
                        generalDefragmentControl.ActivateControl(_defragProps);
                        EnableUI();
                    }
                }
                catch (Exception threadException)
                {
                    FormExecuteExceptionHandler(threadException);
                }
                finally
                {
                    StopProgressBar();
                }
            }
        }

        /// <summary>
        /// Accepts only index or table TRLs that share this form's connection.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == Connection 
                    && (trl is IndexTrl || trl is TableTrl);
        }

        protected override bool HandleMultipleTrls
        {
            get { return true; }
        }

        /// <summary>
        /// The record list is assigned before SetTrl and Show so that Initialize takes the list
        /// branch.
        /// </summary>
        public static void Defragment(ITrl trl, List<IndexDefragmentRecord> indexesList)
        {
            var form = new RebuildIndexesForm();
            form._indexesList = indexesList;

            form.SetTrl(trl);
            form.Connection = trl.Connection;
            form.ActionType = EnumActionType.Alter;

            form.SetIcon(720);
            form.Show();
        }

        public override ScriptInfo GetScript()
        {
            var scriptInfo = new ScriptInfo();

            var type = ObjectActivity.Alter;
            var notificationInfo = new NotificationInfo(type, Trl);

            // The script's Tag may carry other affected TRLs keyed by name. Each one gets its own
            // Alter notification, added ahead of the main one.
            ScriptClass scriptClass = _defragProps.GetScript();
            notificationInfo.Append(scriptClass.ToString());

            var otherTrls = scriptClass.Tag as Dictionary<string, ITrl>;
            if (otherTrls != null && otherTrls.Count > 0)
            {
                foreach (ITrl otherTrl in otherTrls.Values)
                {
                    scriptInfo.NotificationInfo.Add(new NotificationInfo(type, otherTrl));
                }
            }

            scriptInfo.NotificationInfo.Add(notificationInfo);

            _lastProcessedObjects = scriptClass.ObjectsCounter;
            return scriptInfo;
        }

        protected override void NotifySuccess()
        {
            // For example, 3 processed objects gives the plural message, 1 gives the singular
            // message, and 0 posts nothing.
            if (_lastProcessedObjects > 1)
            {
                NotifySuccess(Global.GetString(typeof (RebuildIndexesForm), "Indexes are defragmented successfully."));
            }
            else if (_lastProcessedObjects == 1)
            {
                NotifySuccess(Global.GetString(typeof (RebuildIndexesForm), "The index is successfully defragmented."));
            }
        }

        /// <summary>
        /// Sets the menu caption for the current selection. The caption is "Rebuild Index" only
        /// when at least one selected row is an IndexTrl and every IndexTrl is columnstore, and
        /// other row types are ignored. Two columnstore indexes plus a table give "Rebuild Index".
        /// A selection with no index, or with one rowstore index, gives "Defragment Index". The
        /// item is enabled in every case.
        /// </summary>
        public static void IdleDelegateFragmentationIndex(BarItem item)
        {
            var entry = UIActionEntry.GetUIActionEntry(item);

            ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();

            bool allIndexesIsColumnStore = true;
            bool atLeastOne = false;
            foreach (ITrl row in trls)
            {
                var indexTrl = row as IndexTrl;
                if (indexTrl != null)
                {
                    atLeastOne = true;
                    if (!indexTrl.IsColumnStore)
                    {
                        allIndexesIsColumnStore = false;
                    }
                }
            }

            if (atLeastOne && allIndexesIsColumnStore != false)
            {
                item.Caption = Global.GetString(typeof (RebuildIndexesForm), "Rebuild Index");
            }
            else
            {
                item.Caption = Global.GetString(typeof (RebuildIndexesForm), "Defragment Index");
            }
            item.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The help file and topic set here for the form itself are replaced by the ones Initialize
        /// sets afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(RebuildIndexesForm));
            this.doePageGeneral = new DoePageControl();
            this.generalDefragmentControl = new GeneralDefragmentControl();
            this.doePageGeneral.SuspendLayout();
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, (string[])null);
            // 
            // doePageGeneral
            // 
            this.doePageGeneral.BackColor = Color.FromArgb(235, 236, 239);
            this.doePageGeneral.Controls.Add(this.generalDefragmentControl);
            this.doePageGeneral.Description = null;
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
            this.doePageGeneral.ImageIndex = 44;
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            // 
            // generalDefragmentControl
            // 
            this.generalDefragmentControl.Appearance.BackColor = (Color)resources.GetObject("generalDefragmentControl.Appearance.BackColor");
            this.generalDefragmentControl.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.generalDefragmentControl, "generalDefragmentControl");
            this.helpTopicProvider.SetHelpFile(this.generalDefragmentControl, "");
            this.helpTopicProvider.SetHelpTopic(this.generalDefragmentControl, "");
            this.generalDefragmentControl.Name = "generalDefragmentControl";
            // 
            // RebuildIndexesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, @"Database_Browser\Navigate_Object_Editors.htm");
            this.Name = "RebuildIndexesForm";
            this.Pages.AddRange(new DoePageControl[] { this.doePageGeneral });
            this.ShowJobPage = true;
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            this.doePageGeneral.ResumeLayout(false);
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
        }
    }
}
