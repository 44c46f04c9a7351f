using System.Text.Json;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public static class ClipboardHelper
    {
        public static void SetDataObject(ClipboardPartBlock cpb)
        {
            // Create a new data object and associate it with the Clipboard
            DataObject dataObject = new DataObject();
            // The block is stored as a JSON string under the custom format name, not as the object
            // itself.
            string serialized = JsonSerializer.Serialize(cpb);
            dataObject.SetData(ClipboardPartBlock.Format.Name, serialized);
            // Passing true keeps the data on the clipboard after this application exits.
            Clipboard.SetDataObject(dataObject, true);
        }
        /// <summary>
        /// Extracts the ClipboardPartBlock from the clipboard IDataObject.
        /// Returns false if the ClipboardPartBlock is not present in the clipboard. 
        /// </summary>
        public static bool GetDataObject(out ClipboardPartBlock cpb)
        {
            cpb = null;
            try
            {
                // Get the data object from the Clipboard
                var dataObject = Clipboard.GetDataObject();
                if (dataObject is null)
                    return false;
                // Clipboard content in any other format, such as plain text, ends in false.
                if (dataObject.GetDataPresent(ClipboardPartBlock.Format.Name))
                {
                    string serialized = dataObject.GetData(ClipboardPartBlock.Format.Name) as string;
                    cpb = JsonSerializer.Deserialize<ClipboardPartBlock>(serialized);
                    return true;
                }
            }
            catch
            {
                // A clipboard access failure, malformed JSON, or non-string data all end here with
                // cpb left null.
                return false;
            }
            return false;
        }
    }
}
