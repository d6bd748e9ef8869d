using System;
using System.Collections;
using System.Text;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    /// <summary>
    /// The dialog that enrols objects: it picks, in order, some of the values offered (the list
    /// may end empty). The titles can be set after it is made; ResultArray is the chosen values
    /// and ResultString their texts joined by ", ".
    /// </summary>
    public class ObjectEnrolmentForm : DoubleGridForm
    {
        /// <summary>
        /// values are all the values offered; chosenValues the ones chosen so far, in order.
        /// </summary>
        public ObjectEnrolmentForm(ArrayList values, ArrayList chosenValues)
            : base(null, null, null, values, chosenValues, true)
        {
        }

        /// <summary>
        /// The dialog's title.
        /// </summary>
        public string CommonTitle
        {
            get { return Text; }
            set { Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The caption of the list of the values offered.
        /// </summary>
        public string Title1
        {
            get { return LabelLeft.Text; }
            set { LabelLeft.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The caption of the list of the chosen values; empty keeps the standard caption.
        /// </summary>
        public string Title2
        {
            get { return LabelRight.Text; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    LabelRight.Text = value;
                }
            }
        }

        /// <summary>
        /// The chosen values, in order, once the dialog ended with OK.
        /// </summary>
        public ArrayList ResultArray
        {
            get { return Result; }
        }

        /// <summary>
        /// The texts of the chosen values joined by ", ".
        /// </summary>
        public string ResultString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (object item in Result)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(Convert.ToString(item, System.Globalization.CultureInfo.CurrentCulture));
                }
                return sb.ToString();
            }
        }
    }
}
