/*
 * Uses the same display logic as BaseImageComboBoxEditViewInfo for data type items, but converts
 * edit values with BaseImageComboBoxItem.ConvertFrom typed for DataTypeComboBoxItem.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using Quest.Toad.SqlServer.Common.Base.XtraEditors;

namespace Quest.Toad.SqlServer.Doe.Common.DataTypes.Controls
{
   public sealed class DataTypeComboBoxEditViewInfo<TItem> : BaseImageComboBoxEditViewInfo<TItem> where TItem : DataTypeComboBoxItem
   {
      public DataTypeComboBoxEditViewInfo(RepositoryItem repositoryItem) : base(repositoryItem)
      {}

      public override object EditValue
      {
         get { return base.EditValue; }
         set { base.EditValue = BaseImageComboBoxItem.ConvertFrom<DataTypeComboBoxItem>(value); }
      }
   }
}
