/*
 * Holds the display state for an image combo box whose items are BaseImageComboBoxItem objects. It
 * converts assigned values into items, reads the popup's chosen value while the popup is open, and
 * keeps its own image index so the image follows the matched item.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Popup;

namespace Quest.Toad.SqlServer.Common.Base.XtraEditors
{
   public class BaseImageComboBoxEditViewInfo<TItem> : ImageComboBoxEditViewInfo where TItem : BaseImageComboBoxItem
   {
      public BaseImageComboBoxEditViewInfo(RepositoryItem repositoryItem) : base(repositoryItem)
      { }

      public override object EditValue
      {
         get { return base.EditValue; }
         // Every assigned value goes through BaseImageComboBoxItem.ConvertFrom, so the getter
         // returns the converted object rather than the raw input.
         set { base.EditValue = BaseImageComboBoxItem.ConvertFrom<BaseImageComboBoxItem>(value); }
      }

      protected int _imageIndex;

      public override int ImageIndex
      { [System.Diagnostics.DebuggerStepThrough] get { return _imageIndex; } }

      public override void UpdateEditValue()
      {
         if (this.OwnerEdit != null && OwnerEdit.IsPopupOpen)
         {
            object l_oValue = ((BaseImageComboBoxEdit)OwnerEdit).PopupForm.ResultValue;
            // If the popup result is not a TItem, the owner editor's current value is kept
            // instead.
            if (l_oValue is TItem)
            {
               this.EditValue = (TItem)l_oValue;
            }
            else
            {
               this.EditValue = OwnerEdit.EditValue;
            }
         }
         else
         {
            base.UpdateEditValue();
         }
      }

      protected override void OnEditValueChanged()
      {
         BaseImageComboBoxItem l_item = null;

         if (EditValue != null)
         {
            // The text is the matched item's Description, or the value's own ToString when nothing
            // matches; with no match the image index becomes -1.
            l_item = GetItem(EditValue);
            this.fDisplayText = l_item == null ? EditValue.ToString() : l_item.Description;
         }
         else
         {
            this.fDisplayText = string.Empty;
         }
         this._imageIndex = l_item == null ? -1 : l_item.ImageIndex;
      }

      protected override void Assign(BaseControlViewInfo info)
      {
         base.Assign(info);
         _imageIndex = base.ImageIndex;
      }

      public override void Reset()
      {
         base.Reset();
         _imageIndex = base.ImageIndex;
      }

      private TItem GetItem(object oValue)
      {
         TItem l_item = default(TItem);
         if (oValue != null)
         {
            // The repository's item list is searched first, and a value that is itself a TItem is
            // used only when the list has no match.
            l_item = (TItem)Item.Items.GetItem(oValue);

            if (l_item == null)
            {
               l_item = oValue as TItem;
            }
         }
         return l_item;
      }
   }
}
