using System;
using System.Text.Json;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    // Serialized in ClipboardHelper
    [Serializable]
    public class ClipboardPartBlock
    {
        public enum PartBlockType
        {
            tString,
            tSpecSheetEditorRows,
            tCatalogRows
        }

        static private DataFormat format;

        static ClipboardPartBlock()
        {
            // This registers a clipboard format named after the type's full name. Only data stored
            // under that name is read back as a part block.
            format = DataFormats.GetDataFormat(typeof(ClipboardPartBlock).FullName);
        }
        public static DataFormat Format { get => format; }

        public PartBlockType BlockType { get; set; }    // Identifies the kind of content
        /// <summary>
        /// After the JSON round trip, this holds a JsonElement rather than the original string or
        /// row array.
        /// </summary>
        public Object DataContent { get; set; }     // String or SpecSheetEditorRows []
        public string OwnerName { get; set; }       // Identifies the spec/Catalog that is pasting from

    }
}
