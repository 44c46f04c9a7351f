/*
 * Plain holder that pairs a project file with the tree node that owns it and a collection of
 * folder GUID strings.
 */
using System.Windows.Forms;
using System.Collections.Specialized;

using PPPM = Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class CheckFileInfo
    {
        public PPPM.PnPProjectFile PnPFile { get; set; }
        public TreeNode OwningNode { get; set; }
        public StringCollection FolderGuids { get; set; }
    }
}
