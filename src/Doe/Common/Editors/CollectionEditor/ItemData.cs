using System;

namespace Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor
{
    /// <summary>
    /// Provides data for the Visual Items Combo Editor.
    /// </summary>
    public sealed class ItemData
    {
        object nodeData;
        int imageIndex;
        string text;

        /// <summary>
        /// Gets the nodeData.
        /// </summary>
        public object NodeData
        {
            get { return nodeData; }
        }

        /// <summary>
        /// Gets the imageIndex.
        /// </summary>
        public int ImageIndex
        {
            get { return imageIndex; }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemData" /> class.
        /// </summary>
        /// <param name="nodeData">The item.</param>
        /// <param name="imageIndex">Index of the image.</param>
        public ItemData(object nodeData, int imageIndex)
        {
            this.nodeData = nodeData;
            this.imageIndex = imageIndex;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemData" /> class with no image.
        /// </summary>
        /// <param name="nodeData">The item.</param>
        public ItemData(object nodeData)
        {
            this.nodeData = nodeData;
            // -1 means "no image" to the combo editor.
            this.imageIndex = -1;
        }
    }
}
