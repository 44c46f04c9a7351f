using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl
    {
        // Trace switches of the merge-conflicts dialog and of the project node's context menu (read in .2/.8).
        private static BooleanSwitch s_MergeSwitch;
        private static BooleanSwitch s_ProjectNodeContextMenuSwitch;

        // The extended properties of tree nodes: a file's vault state, a root whose children are not loaded yet.
        internal const string VaultFileStatusProperty = "VaultFileStatus";
        internal const string HasPlaceHolder = "HasPlaceHolder";

        // The tree's plus/minus markers (drawn 8 pixels wide at 100%, scaled once), the nodes' font, the vault state icons.
        private const int minusWidth = 8;
        private static int minusWidthScaled;
        private static Bitmap m_Plus;
        private static Bitmap m_Minus;
        private static Font m_nodeFont;
        private static Dictionary<string, Bitmap> m_stateImages = new Dictionary<string, Bitmap>();

        /// <summary>Cancels the command running in the active drawing (the project manager's own commands act next); the drawing or null.</summary>
        protected internal static Document StopCommandInProgress()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null && !string.IsNullOrEmpty(doc.CommandInProgress))
                doc.SendStringToExecute("\x03\x03", true, false, false);
            return doc;
        }

        /// <summary>The kind of a tree node ("$$Folder", "$$File", ...), kept in its "type" property.</summary>
        internal static string GetTypeFromNode(TreeNode node)
        {
            return GetTreeNodeExtendedProperty(node, "type");
        }

        /// <summary>The project part a tree node belongs to: its own projectPartType, else its nearest parent's.</summary>
        internal static string GetProjectPartTypeFromNode(TreeNode node)
        {
            for (TreeNode current = node; current != null; current = current.Parent)
            {
                string partType = GetTreeNodeExtendedProperty(current, "projectPartType");
                if (!string.IsNullOrEmpty(partType))
                    return partType;
            }
            return null;
        }
    }
}
