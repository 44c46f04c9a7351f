/*
 * Declares the handler type for branch table click events and the contract for a size entry: its
 * size text, part GUID, new and validity flags, and a map of string lists.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    internal delegate void BranchTableClickedEventHandler(object sender, BranchTableClickedEventArgs e);

    public interface ISizeItem
    {
        bool IsNew { get; set; }
        string Size { get; set; }
        string DisplaySize { get; set; }
        string PartGuid { get; set; }
        Dictionary<string, List<string>> SizeDic { get; set; }
        bool IsPartPropsValid { get; set; }
    }
}
