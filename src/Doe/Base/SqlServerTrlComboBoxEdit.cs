namespace Quest.Toad.SqlServer.Doe.Base
{

    using System.ComponentModel;

    using Quest.Toad.Doe.Components;
    using Quest.Toad.GlobalizedProperties;
    using Quest.Toad.Trl;


    /// <summary>
    /// Sql Server Trl combobox edit control
    /// make it cleaner to split logic and design
    /// </summary>
    public class SqlServerTrlComboBoxEdit : TrlComboBoxEditWithImages
    {
        #region Constructor

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public static readonly string TextFormatNameAndSchema = "{0} ({1})";

        /// <summary>
        /// Return formatted class name as a string
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="schemaName"></param>
        /// <returns>String</returns>
        public static string GenerateText(string objectName, string schemaName)
        {
            return string.Format(TextFormatNameAndSchema, objectName, schemaName);
        }

        /// <summary>
        /// Default constructor for SqlServerTrlComboBoxEdit
        /// </summary>
        public SqlServerTrlComboBoxEdit()
            : base()
        {

        }
        #endregion

        protected override string GetTextValue(ITrl trlItem)
        {
            string result = string.Empty;

            // displayType decides the text shown for each object in the list.
            switch (this.displayType)
            {
                case TrlDisplayType.Description:
                    result = trlItem.Description;
                    break;
                case TrlDisplayType.NameAndComment:
                    result = trlItem.Name;
                    ITrlComment wTrlComment = trlItem as ITrlComment;
                    if (wTrlComment != null)
                    {
                        if (wTrlComment.Comment != null && wTrlComment.Comment.Length > 0)
                        {
                            result = result + " - " + wTrlComment.Comment;
                        }
                    }
                    break;
                case TrlDisplayType.ObjectAndOwner:
                    // Extra[1] holds the schema name, so this displays "name (schema)", e.g.
                    // "GetOrders (dbo)".
                    result = GenerateText(trlItem.Name, trlItem.Parser.Extra[1]);
                    break;
                default:
                    result = trlItem.Name;
                    break;
            }

            return result;
        }
    }
}
