/*
 * Supplies data-type choices to a combo box and hooks that combo box into a grid as the custom
 * editor for DataTypeClass2 values. RegisterForGrid optionally rebuilds the item list from a
 * connection and registers with the grid's repository generator. It also keeps a weak link to the
 * grid so that UnregisterCustomEditor can reach it later. Each item wraps a DataTypeClass2
 * produced by GenerateItems. Validation rejects a chosen item whose data type was not recognised.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Common.Base.XtraEditors;
using Quest.Toad.Util;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Db;
using DevExpress.Accessibility;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace Quest.Toad.SqlServer.Doe.Common.DataTypes.Controls
{
    public class DataTypeRepositoryItem : BaseRepositoryItemImageComboBox
    {
        /// <summary>
        /// Holds the grid through a WeakReference so this item does not keep the grid alive; once
        /// the grid is collected, Grid reads as null.
        /// </summary>
        private System.WeakReference _wrTGrid;

        private ToadGridControl Grid
        {
            get
            {
                var toadGridControl = ((_wrTGrid == null) ? (null) : ((ToadGridControl) _wrTGrid.Target));
                return toadGridControl;
            }
            set
            {
                if (value == null)
                {
                    _wrTGrid = null;
                }
                else
                {
                    if (_wrTGrid == null)
                    {
                        _wrTGrid = new System.WeakReference(value);
                    }
                    else
                    {
                        // Reuses the existing WeakReference by retargeting it instead of
                        // allocating a new one.
                        _wrTGrid.Target = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// Registers DataTypeRepositoryItem [and generates items if iconnection != null] to toadGrid RepoGenerator
        /// </summary>
        /// <param name="toadGrid"></param>
        /// <param name="bForceReplace"></param>
        /// <param name="iconnection"></param>
        /// <param name="sDatabaseName"></param>
        /// <param name="enumStandardTypeListType"></param>
        /// <param name="bDoNotGenerateText"></param>
        public RepositoryItem RegisterForGrid(ToadGridControl toadGrid, bool bForceReplace, 
            IConnection iconnection, string sDatabaseName,
            EnumStandardTypeListType enumStandardTypeListType, bool bDoNotGenerateText)
        {
            // Takes a snapshot of the current buttons before initialization and registration, and
            // appends it back after registration.
            var arrItemButton = Buttons.Cast<EditorButton>().ToArray();

            // BeginInit/EndInit wrap the image, item, registration and button changes so they are
            // applied as one batch.
            BeginInit();
            SmallImages = Global.ImageList;

            if (iconnection != null)
            {
                RenewItems(iconnection, sDatabaseName, enumStandardTypeListType, bDoNotGenerateText);
            }

            // Registers this item as the editor for DataTypeClass2 in the grid; bForceReplace is
            // passed through to the generator unchanged.
            RepositoryItem rpi = toadGrid.RepositoryGenerator.RegisterCustomEditor(typeof (DataTypeClass2), this, bForceReplace);

            Grid = toadGrid;
            Buttons.AddRange(arrItemButton);
            
            EndInit();

            return rpi;
        }

        public bool UnregisterCustomEditor(System.Type type)
        {
            bool res = false;
            // Reads the weak reference once into a local so the grid cannot be collected between
            // the null check and the call; returns false when no grid is set or it has been
            // collected.
            var toadGrid = Grid;
            if (toadGrid != null)
            {
                res = toadGrid.RepositoryGenerator.UnregisterCustomEditor(type);
            }
            return res;
        }

        /// <summary>
        /// Renews items in combobox
        /// </summary>
        /// <param name="iconnection"></param>
        /// <param name="sDatabaseName"></param>
        /// <param name="enumStandardTypeListType"></param>
        /// <param name="bDoNotGenerateText"></param>
        public void RenewItems(IConnection iconnection, 
            string sDatabaseName, EnumStandardTypeListType enumStandardTypeListType, bool bDoNotGenerateText)
        {
            // Items are generated before Items is cleared, so a failure during generation leaves
            // the existing list in place.
            ICollection items = GenerateItems(iconnection, sDatabaseName, enumStandardTypeListType, bDoNotGenerateText);
            Items.Clear();
            Items.AddRange(items);
        }

        /// <summary>
        /// Geenrates all items for connection iconnection, for all types, that are available for the user
        /// and are appropriate to the edition
        /// </summary>
        /// <param name="iconnection"></param>
        /// <param name="sDatabaseName"></param>
        /// <param name="enumStandardTypeListType"></param>
        /// <param name="bDoNotGenerateText"></param>
        /// <returns></returns>
        public static ICollection GenerateItems(IConnection iconnection, 
            string sDatabaseName, EnumStandardTypeListType enumStandardTypeListType, bool bDoNotGenerateText)
        {
            var dtClass = new DataTypeClass2(iconnection,
                delegate { return sDatabaseName; },
                DataTypeClass2.GetAllowedStandardTypes(iconnection, enumStandardTypeListType), true);
            ICollection coll = dtClass.GetAllTypesList();
            // The array is sized from the type list's Count and filled in enumeration order.
            var comboBoxItems = new DataTypeComboBoxItem[coll.Count];
            int i = 0;
            foreach (DataTypeClass2 dt in coll)
            {
                // With bDoNotGenerateText set, each item gets a null description instead of the
                // type's browsable string.
                string sValue = bDoNotGenerateText ? null : dt.DataTypeStrBrowsable;
                int iImageIndex = dt.ImageIndex;
                // Any negative image index is normalised to -1, for example -5 becomes -1, while 0
                // and above pass through.
                comboBoxItems[i++] = new DataTypeComboBoxItem(sValue, dt, iImageIndex >= 0 ? iImageIndex : -1);
            }
            return comboBoxItems;
        }

        public override BaseEdit CreateEditor()
        {
            return new DataTypeComboBoxEdit();
        }

        public override BaseEditViewInfo CreateViewInfo()
        {
            return new DataTypeComboBoxEditViewInfo<DataTypeComboBoxItem>(this);
        }

        protected override void OnValidatingEditValue(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            var textEdit = (TextEdit) sender;
            var item = textEdit.EditValue as DataTypeComboBoxItem;
            // Cancels validation only for a DataTypeComboBoxItem whose DataTypeClass2 reports an
            // unrecognised type; any other edit value passes.
            if (item != null && !((DataTypeClass2) item.Value).RecognitionSuccess)
            {
                cancelEventArgs.Cancel = true;
            }
        }
    }
}
