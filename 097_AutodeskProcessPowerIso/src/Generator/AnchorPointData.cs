/*
 * A value type that marks a position on a branch: a component index plus whether the start or end
 * of that component is meant, with an optional reference dimension name. AdjustStart and AdjustEnd
 * move the mark between an end point and the neighbouring component's opposite end, leaving
 * multi-port valve bodies alone, and Compare orders marks by index, then by end point type.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Generator
{
    internal struct AnchorPointData
    {
        // endpoint type of the data
        public EndPointType EndPointType;

        // index of the pipe run component in the branch
        public int Index;

        // Ref dim name
        public string RefDimName;

        public AnchorPointData(EndPointType endpointtype, int index, string refDimName)
        {
            EndPointType = endpointtype;
            Index = index;
            RefDimName = refDimName;
        }
        
        public AnchorPointData(EndPointType endpointtype, int index)
            : this(endpointtype, index, string.Empty)
        {}

        public AnchorPointData(EndPoint endpoint, int index)
            : this(endpoint.EndPointType, index, string.Empty)
        { }

        /// <summary>
        /// The copy keeps the end point type and index but sets RefDimName to empty.
        /// </summary>
        public AnchorPointData(AnchorPointData data)
            : this(data.EndPointType, data.Index, string.Empty)
        {
        }

        // Adjust the start component index if it is multiportvalvebody component
        public void AdjustStart(Branch branch)
        {
            // Turns the END of component i into the START of component i+1, so (END, 3) becomes
            // (START, 4). A mark whose in-range index points at a multi-port valve body is left
            // unchanged.
            if (this.EndPointType == EndPointType.END)
            {
                if (this.Index >= 0 && this.Index < branch.Count)
                {
                    PipeRunComponent comp = branch[this.Index];
                    if (comp is MultiPortValveSubComponent && (comp as MultiPortValveSubComponent).IsBody)
                        return;
                }
                this.Index++;
                this.EndPointType = EndPointType.START;
            }
        }

        // Adjust the end component index if it is multiportvalvebody component
        // if its a one port multiportvalvebody do not adjust index and keep the endpointtype same
        public void AdjustEnd(Branch branch)
        {
            // Turns the START of component i into the END of component i-1. On a valve body only
            // the type becomes END, and a one-port body keeps both its type and its index.
            if (this.EndPointType == EndPointType.START)
            {
                if (this.Index >= 0 && this.Index < branch.Count)
                {
                    PipeRunComponent comp = branch[this.Index];
                    if (comp is MultiPortValveSubComponent && (comp as MultiPortValveSubComponent).IsBody)
                    {
                        if ((comp as MultiPortValveSubComponent).IsOnePortMPVBody)
                            return;

                        this.EndPointType = EndPointType.END;
                        return;
                    }
                }

                this.EndPointType = EndPointType.END;
                this.Index--;
            }
        }

        public static int Compare(AnchorPointData x, AnchorPointData y)
        {
            int compareResult;

            // Orders marks by index first and then by the EndPointType enum order.
            compareResult = x.Index.CompareTo(y.Index);
            if (compareResult == 0)
            {
                compareResult = x.EndPointType.CompareTo(y.EndPointType);
            }

            if (compareResult == 0)
            {
                compareResult = x.RefDimName.CompareTo(y.RefDimName) == 0 ? 0 : -1;
            }
            
            return compareResult;
        }
    }
}
