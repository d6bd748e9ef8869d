/*
 * Wraps a DevExpress image list box item so that setting Value or ImageIndex raises
 * PropertyChanged with that property's name, which lets bound code see the change. The event fires
 * only when the new value differs from the current one, and only after the base item already holds
 * the new value.
 */
using System;
using DevExpress.XtraEditors.Controls;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Common.Base.XtraEditors.Controls
{
    public class BaseImageListBoxItem : ImageListBoxItem, INotifyPropertyChanged
    {
        public BaseImageListBoxItem(Object value, Int32 imageIndex)
            : base(value, imageIndex)
        { }

        public BaseImageListBoxItem(Object value) : base(value) { }
        
        public BaseImageListBoxItem() : base() { }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged members
        #region Public interface

        public override Object Value
        {
            get { return base.Value; }
            set
            {
                var objPreviousValue = Value;
                // The comparison uses != on object, which compares references, so a newly boxed
                // value equal to the old one, such as 5 and 5, still counts as a change and raises
                // the event.
                if (objPreviousValue != value)
                {
                    base.Value = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                    }
                }
            }
        }
        public override int ImageIndex
        {
            get { return base.ImageIndex; }
            set
            {
                int objPreviousValue = ImageIndex;
                // ImageIndex compares by integer value, so setting the same index again raises
                // nothing.
                if (objPreviousValue != value)
                {
                    base.ImageIndex = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ImageIndex"));
                    }
                }
            }
        }
        #endregion Public interface
    }
}
