/*
 * Walks a parsed filter tree and hands each property equality back to the grid through
 * SetDataGridPropertyMatches. AND nodes are split recursively so every term of the chain is
 * visited, and any other node kind is skipped.
 */
using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.ProjectManagerUI;
using System;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class SetConnectionComponentDlg
    {
        /// <summary>
        /// Reads a filter ComposeFilterQueryString wrote back into the grid: each equality of the AND chain names a
        /// property (bare or C1./C2. qualified) and either an end's property (E1./E2.) or a value.
        /// </summary>
        private void DecomposeFilterQueryString(PnPQryNode node)
        {
            // A node that is not binary holds no property match, so it is ignored.
            PnPQryBinary binary = node as PnPQryBinary;
            if (binary == null)
                return;
            if (node.Type() == EQryNodeType.ENode_And)
            {
                // The left side is read before the right, so matches reach the grid in the order
                // the terms appear.
                DecomposeFilterQueryString(binary.Left);
                DecomposeFilterQueryString(binary.Right);
                return;
            }
            if (node.Type() != EQryNodeType.ENode_Eq || !(binary.Left is PnPQryObjectRef))
                return;

            string sProperty = ((PnPQryObjectRef)binary.Left).Name.Name;
            // "C1.Size" and "C2.Size" both become "Size", so the grid only ever sees the bare
            // property name.
            if (sProperty.StartsWith("C1.", StringComparison.Ordinal) || sProperty.StartsWith("C2.", StringComparison.Ordinal))
                sProperty = sProperty.Substring(3);

            PnPQryObjectRef endRef = binary.Right as PnPQryObjectRef;
            // A reference to an end becomes the end-match entry; any other right side is written
            // back as its SQL text.
            if (endRef != null && endRef.Name.Name.StartsWith("E1.", StringComparison.Ordinal))
                SetDataGridPropertyMatches(sProperty, LocalResources.IDS_PROPERTY_MATCH_END1_PREFIX);
            else if (endRef != null && endRef.Name.Name.StartsWith("E2.", StringComparison.Ordinal))
                SetDataGridPropertyMatches(sProperty, LocalResources.IDS_PROPERTY_MATCH_END2_PREFIX);
            else
                SetDataGridPropertyMatches(sProperty, binary.Right.ToSQLString(new PnPSQLFormatter()));
        }
    }
}
