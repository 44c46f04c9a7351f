// Stands in for the maker's derivative service client (Autodesk.Derivatives.Client.Bubble): a manifest
// {"urn", "status", "progress", "success", "derivatives": [{..., "children": [{"type": "resource", "urn": ...}, ...]}]}
// read as a tree: the root, its derivatives, their children (nested "children" kept), resources as DesignTreeResourceNode.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Derivatives.Client.Bubble
{
    public class DesignTreeNode
    {
        public string Guid { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Role { get; set; }

        public string Status { get; set; }

        public string Progress { get; set; }

        public List<DesignTreeNode> Children { get; } = new List<DesignTreeNode>();
    }

    // A node that names stored content (a file made from the source).
    public class DesignTreeResourceNode : DesignTreeNode
    {
        public string Urn { get; set; }

        public string Mime { get; set; }
    }

    // The manifest's root.
    public class DesignTree : DesignTreeNode
    {
        public string Urn { get; set; }

        public string Success { get; set; }
    }

    public class DesignTreeParser
    {
        // Null for no manifest.
        public DesignTree ReadDesignTree(JObject manifest)
        {
            if (manifest == null) return null;
            var tree = new DesignTree
            {
                Urn = (string)manifest["urn"],
                Type = (string)manifest["type"] ?? "manifest",
                Status = (string)manifest["status"],
                Progress = (string)manifest["progress"],
                Success = (string)manifest["success"],
            };
            tree.Children.AddRange(Nodes(manifest["derivatives"]));
            return tree;
        }

        private static IEnumerable<DesignTreeNode> Nodes(JToken list) =>
            (list as JArray ?? new JArray()).OfType<JObject>().Select(Read);

        private static DesignTreeNode Read(JObject item)
        {
            var type = (string)item["type"];
            var node = type == "resource" ? new DesignTreeResourceNode { Urn = (string)item["urn"], Mime = (string)item["mime"] } : new DesignTreeNode();
            node.Guid = (string)item["guid"];
            node.Name = (string)item["name"];
            node.Type = type;
            node.Role = (string)item["role"];
            node.Status = (string)item["status"];
            node.Progress = (string)item["progress"];
            node.Children.AddRange(Nodes(item["children"]));
            return node;
        }
    }
}
