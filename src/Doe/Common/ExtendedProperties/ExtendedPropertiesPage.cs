/*
 * Hosts a single ExtendedPropertiesControl on a DoePageControl and passes every property and
 * method straight through to it, so the page keeps no extended-property state of its own. Callers
 * set the page up through one of the two Initialize overloads and may retarget it with
 * SetObjectInfo. They then ask for a script or an error check, and each of these calls lands on
 * the same inner control.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties
{
    internal sealed class ExtendedPropertiesPage : DoePageControl
    {
        /// <summary>
        /// Designer container. Dispose releases it only when disposing is true, and then the base
        /// class disposes child controls such as the inner control.
        /// </summary>
        private IContainer components = null;
        private ExtendedPropertiesControl extendedPropertiesControl;

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExtendedPropertiesPage));
            this.extendedPropertiesControl = new ExtendedPropertiesControl();
            this.SuspendLayout();
            // 
            // extendedPropertiesControl
            // 
			this.extendedPropertiesControl.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.extendedPropertiesControl.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.extendedPropertiesControl, "extendedPropertiesControl");
            this.extendedPropertiesControl.Name = "extendedPropertiesControl";
            this.extendedPropertiesControl.TabStop = false;
            // 
            // ExtendedPropertiesPage
            // 
            this.Controls.Add(this.extendedPropertiesControl);
            this.Name = "ExtendedPropertiesPage";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        public ExtendedPropertiesPage()
        {
            InitializeComponent();

            // Set after InitializeComponent so it overrides any border value the resource file
            // applied.
            extendedPropertiesControl.BorderStyle = BorderStyle.None;
        }

        public IList ExtendedPropertiesCollection
        {
            get { return extendedPropertiesControl.ExtendedPropertiesCollection; }
        }

        public IList ExtendedPropertiesInitialCollection
        {
            get { return extendedPropertiesControl.ExtendedPropertiesInitialCollection; }
        }

        public bool DoesExcludeMSDescriptonProperty
        {
            get { return extendedPropertiesControl.DoesExcludeMSDescriptonProperty; }
            set { extendedPropertiesControl.DoesExcludeMSDescriptonProperty = value; }
        }

        internal EnumCollationComparisonStyle ComparisonStyle
        {
            get { return extendedPropertiesControl.ComparisonStyle; }
            set { extendedPropertiesControl.ComparisonStyle = value; }
        }

        public System.EventHandler OnFormClosingBeforeHandler
        {
            get { return extendedPropertiesControl.OnFormClosingBefore; }
        }

        public void Initialize( string objectTrl, EnumActionType actionType, ExtendedPropsObjectInfo objectInfo, IConnection connection )
        {
            extendedPropertiesControl.Initialize( objectTrl, actionType, objectInfo, connection );
        }

        /// <summary>
        /// Takes a prepared ITrl instead of a TRL string and a connection.
        /// </summary>
        public void Initialize( EnumActionType actionType, ExtendedPropsObjectInfo objectInfo, ITrl trlExtendedProperties )
        {
            extendedPropertiesControl.Initialize( actionType, objectInfo, trlExtendedProperties );
        }

        public void SetObjectInfo( ExtendedPropsObjectInfo objectInfo )
        {
            extendedPropertiesControl.SetObjectInfo( objectInfo );
        }

        public string GenerateScript()
        {
            // Delegates with recreate fixed to false.
            return extendedPropertiesControl.GenerateScript( false );
        }

        public string GenerateScript( bool recreate )
        {
            return extendedPropertiesControl.GenerateScript( recreate );
        }

        public bool CheckForErrors( ScriptInfo script )
        {
            // Passes this page along with the script, so the inner control receives the page it
            // sits on.
            return extendedPropertiesControl.CheckForErrors( script, this );
        }
    }
}
