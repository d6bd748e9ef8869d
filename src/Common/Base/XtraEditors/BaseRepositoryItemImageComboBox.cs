/*
 * Provides the repository settings for the image combo box: which editor and view info to create,
 * whether edit-box validation runs, and owner-drawn popup rows. Items whose description appears in
 * DescriptionsBold are drawn by hand. The background is filled first, then the glyph, then the
 * text in bold; any other item is left to default drawing. Validation is tied to TextEditStyle,
 * and subclasses plug their checks into OnValidatingEditValue.
 */
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;
using Quest.Toad.Grid;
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

namespace Quest.Toad.SqlServer.Common.Base.XtraEditors
{
    public class BaseRepositoryItemImageComboBox : RepositoryItemImageComboBox
    {
        /// <summary>
        /// Gap in pixels between an item's glyph and its text, reserved in DrawImage in addition to
        /// the glyph width.
        /// </summary>
        public const int TextGlyphIndent = 4;

        /// <summary>
        /// Descriptions that must be drawn bold in the drop-down; null means no item is drawn bold.
        /// </summary>
        private StringCollection _scolDescriptionsBold;

        /// <summary>
        /// Initializes a new instance of the BaseRepositoryItemImageComboBox class.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public BaseRepositoryItemImageComboBox()
        {
            // Subscribed for the item's lifetime and removed again in Dispose.
            DrawItem += OnDropDownDrawItem;
        }

        public StringCollection DescriptionsBold
        {
            get { return _scolDescriptionsBold; }
            set { _scolDescriptionsBold = value; }
        }
        /// <summary>
        /// Gets or sets the style in which text is displayed in the control's edit box. 
        /// </summary>
        /// <value></value>
        /// <remarks>
        /// <para>Use this property to display the edit box in one of following modes: 
        /// <see cref="DevExpress.XtraEditors.Controls.TextEditStyles">TextEditStyles</see>
        /// e.g. as a "read-only" box or use disabled style etc. </para>
        /// <para>Default style is Suppress text editing. In this case editbox is readonly and doesn't allow to edit text</para>
        /// </remarks>
        [DefaultValue(TextEditStyles.HideTextEditor)]
        [Description("Gets or sets the style in which text is displayed in the control's edit box. ")]
        [Category("Behavior")]
        public override TextEditStyles TextEditStyle
        {
            get
            {
                return fTextEditStyle;
            }
            set
            {
                // Returns early when the style is unchanged, so the change notifications below
                // fire only on a real change.
                if (TextEditStyle == value)
                    return;

                fTextEditStyle = value;

                // The handler is removed first so that switching to Standard more than once still
                // leaves exactly one subscription; only the Standard style gets validation.
                Validating -= OnValidating;
                bool bCausesValidation = TextEditStyle == TextEditStyles.Standard;
                if (OwnerEdit != null)
                    OwnerEdit.CausesValidation = bCausesValidation;
                if (bCausesValidation)
                    Validating += OnValidating;

                OnTextEditStyleChanged();
                OnPropertiesChanged();
            }
        }

        /// <summary>
        /// Creates editor for repository item
        /// </summary>
        /// <returns>editor</returns>
        /// <remarks>
        /// </remarks>
        public override BaseEdit CreateEditor()
        {
            // The new editor's CausesValidation is set to match the Standard-style rule that the
            // TextEditStyle setter applies to OwnerEdit.
            return new BaseImageComboBoxEdit{CausesValidation = TextEditStyle == TextEditStyles.Standard};
        }

        /// <summary>
        /// Creates view info class
        /// </summary>
        /// <returns>view info</returns>
        /// <remarks>
        /// </remarks>
        public override BaseEditViewInfo CreateViewInfo()
        {
            return new BaseImageComboBoxEditViewInfo<BaseImageComboBoxItem>(this);
        }

        /// <summary>
        /// Empty hook called from OnValidating, which is only attached when TextEditStyle is
        /// Standard; overrides cancel the event to reject the value.
        /// </summary>
        protected virtual void OnValidatingEditValue(object sender, CancelEventArgs cancelEventArgs)
        {
        }

        /// <summary>
		/// overrides base method
		/// </summary>
		/// <param name="disposing">Dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DrawItem -= OnDropDownDrawItem;
            }
            base.Dispose(disposing);
        }

        protected virtual void OnDropDownDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            // The description is compared with each bold entry using ordinary string equality, so
            // the match is case-sensitive and must be exact.
            bool bDrawBold = false;
            string sItemDescription = Items.GetItemDescription(e.Item);
            if (DescriptionsBold != null)
            {
                foreach (string s in DescriptionsBold)
                {
                    if (sItemDescription == s)
                    {
                        bDrawBold = true;
                        break;
                    }
                }
            }

            // Leaving e.Handled false hands the item back to the default drawing.
            if (!bDrawBold)
            {
                return;
            }

            Brush foreBrush = DrawItemBackground((BaseControl)sender, e);
            // Shrinks the row by 2 pixels on the left and right and 1 pixel on the top and bottom;
            // DrawImage then narrows it further for the glyph.
            Rectangle r = Rectangle.Inflate(e.Bounds, -2, -1);
            r = DrawImage(e, r);
            {
                Font fontBold = e.Cache.GetFont(e.Appearance.Font, FontStyle.Bold);
                e.Appearance.DrawString(e.Cache, sItemDescription, r, fontBold, foreBrush, e.Appearance.GetStringFormat());
                // Marks the row as drawn so the default renderer does not paint over the bold
                // text.
                e.Handled = true;
            }
        }

        protected Rectangle DrawImage(ListBoxDrawItemEventArgs e, Rectangle rectBounds)
        {
            if (e.Item is ImageComboBoxItem)
            {
                ImageComboBoxItem item = e.Item as ImageComboBoxItem;
                // Large images take precedence; small images are used only when no large image
                // list is set.
                object images = LargeImages ?? SmallImages;
                Rectangle glyphRect = Rectangle.Empty;
                Size imageListSize = ImageCollection.GetImageListSize(images);
                if (!imageListSize.IsEmpty)
                {
                    glyphRect.Size = ImageCollection.GetImageListSize(images);
                    // Places the glyph at the bottom of the text rectangle, since Y is offset by
                    // the height left over after the glyph.
                    glyphRect.Y = rectBounds.Y + (rectBounds.Height - glyphRect.Size.Height);
                    glyphRect.X = rectBounds.X;
                    // Example with bounds X=2, width 100 and 16-pixel images: Near puts the glyph
                    // at X=2 and moves the text to X=22. Far (and any other alignment) puts the
                    // glyph at X=86 and leaves the text at X=2. In both cases the text width
                    // becomes 80.
                    switch (GlyphAlignment)
                    {
                        case HorzAlignment.Near:
                            rectBounds.X = rectBounds.X + glyphRect.Size.Width + TextGlyphIndent;
                            break;

                        default:
                        case HorzAlignment.Far:
                            glyphRect.X = rectBounds.Right - glyphRect.Size.Width;
                            break;
                    }

                    rectBounds.Width = rectBounds.Width - (glyphRect.Size.Width + TextGlyphIndent);

                    // Text space is reserved even when the item's image index has no image; only
                    // the drawing is skipped.
                    if (ImageCollection.IsImageListImageExists(images, item.ImageIndex))
                    {
                        var gcache = new GraphicsCache(e.Graphics);
                        var ginfo = new GraphicsInfoArgs(gcache, Rectangle.Empty);
                        XPaint.Graphics.DrawImage(ginfo, images, item.ImageIndex, glyphRect, true);
                    }
                }
            }

            // Returned unchanged when the item is not an ImageComboBoxItem or the image list has
            // an empty size.
            return rectBounds;
        }

        protected virtual Brush DrawItemBackground(BaseControl baseControl, ListBoxDrawItemEventArgs e)
        {
            Brush foreBrush = e.Appearance.GetForeBrush(e.Cache);
            Brush backBrush = e.Appearance.GetBackBrush(e.Cache);
            // Selected rows use the look-and-feel highlight colors in place of the appearance
            // colors, for both the background and the returned text brush.
            if ((e.State & System.Windows.Forms.DrawItemState.Selected) != 0)
            {
                backBrush = e.Cache.GetSolidBrush(LookAndFeelHelper.GetSystemColor(baseControl.LookAndFeel, SystemColors.Highlight));
                foreBrush = e.Cache.GetSolidBrush(LookAndFeelHelper.GetSystemColor(baseControl.LookAndFeel, SystemColors.HighlightText));
            }

            // Fills the full item bounds, not the inset rectangle used for text and glyph, so no
            // unpainted margin remains.
            e.Graphics.FillRectangle(backBrush, e.Bounds);
            return foreBrush;
        }

        private void OnValidating(object sender, CancelEventArgs cancelEventArgs)
        {
            OnValidatingEditValue(sender, cancelEventArgs);
        }
    }
}
