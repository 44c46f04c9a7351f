/*
 * Accepts only EndlineObject instances whose IsLineSegment is true; every other line object type
 * is rejected.
 */
using Autodesk.ProcessPower.PnIDObjects;

class EndlineLineSegmentLineObjectFilter : LineObjectFilter  
{
    public override bool filter(LineObject lineObject)
    {
        bool accepted = false;
        EndlineObject endline = lineObject as EndlineObject;
        if (endline != null)
        {
            if (endline.IsLineSegment)
                accepted = true;
        }
        return accepted;
    }
}
