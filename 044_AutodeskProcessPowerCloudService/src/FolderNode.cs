/*
 * Holds one node of a folder tree in which each node is linked to its parent. FolderPath builds
 * and caches a slash-delimited path from the names of the node's ancestors, ordered from root to
 * parent, and leaves out the node's own name.
 */
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.ProcessPower.CloudService;

internal class FolderNode
{
    public string Urn { get; set; }
    public string Name { get; set; }
    public FolderNode Parent { get; set; }

    // from Root to this folder
    private string m_folderPath = string.Empty;
    /// <summary>
    /// Only a non-empty result is cached, so a node with no named ancestors recomputes the path on
    /// every read. A cached path does not change if Parent or Name is changed later.
    /// </summary>
    public string FolderPath
    {
        get
        {
            if (string.IsNullOrEmpty(m_folderPath))
            {
                m_folderPath = GetTopFolderPath(this);
            }
            return m_folderPath;
        }
    }

    /// <summary>
    /// For example, with root (empty name) → "A" → "B" → fn, the loop collects B, then inserts A in
    /// front of it, skips the empty root name, and returns "/A/B/".
    /// </summary>
    public string GetTopFolderPath(FolderNode fn)
    {
        if(fn is null)
        {
            return string.Empty;
        }

        List<string> folderPath = new List<string>();
        FolderNode temp = fn;
        while (temp.Parent != null)
        {
            if(!string.IsNullOrEmpty(temp.Parent.Name))
            {
                folderPath.Insert(0, temp.Parent.Name);
            }

            temp = temp.Parent;
        }

        string path = string.Empty;
        // Aggregate throws on an empty sequence, so it is only called when at least one named
        // ancestor was found.
        if(folderPath.Count > 0)
        {
            path = folderPath.Aggregate((a, b) => a + "/" + b);
        }

        if(!string.IsNullOrEmpty(path))
        {
            path = "/" + path + "/";
        }

        return path;
    }

    // 当前的 model是否受支持。创建时默认为true。
    public bool IsAccept { get; set; } = true;
}
