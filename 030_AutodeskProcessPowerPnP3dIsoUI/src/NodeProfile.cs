using System;

using Autodesk.ProcessPower.DataObjects.Expression;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Wraps a query node together with a flag for whether it is negated.
    /// </summary>
    public class NodeProfile
    {
        public PnPQryNode Node { get; set; }
        public bool IsNot { get; set; }
        public bool IsPropertyNode
        {
            get
            {
                // Make sure a node has been created. If not, then we are not a property node.
                if (null == Node)
                    return false;

                // Convert node to Sql string. EndType nodes start with "End" and
                // Type nodes start with "Type"; any other node is a property node.
                string nodeSqlString = Node.ToSQLString(new PnPSQLFormatter());

                // Ordinal, case-sensitive prefix test on the SQL text. "EndType…" is caught by
                // "End".
                if (nodeSqlString.StartsWith("End", StringComparison.Ordinal) ||
                    nodeSqlString.StartsWith("Type", StringComparison.Ordinal))
                {
                    return false;
                }
                else
                {
                    return true;
                }
               
            }
        }

        public NodeProfile()
        {
            this.Node = null;
            this.IsNot = false;
        }

        public NodeProfile(PnPQryNode node, bool bIsNot)
        {
            this.Node = node;
            this.IsNot = bIsNot;
        }
    }
}
