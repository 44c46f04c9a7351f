/*
 * Accepts only InlineGap objects whose CreateGapSymbols flag is set; any other line object, or a
 * gap without it, is rejected.
 */
using Autodesk.ProcessPower.PnIDObjects;

class InlineGapLineSegmentLineObjectFilter : LineObjectFilter  
{
    public override bool filter(LineObject lineObject)
    {
        bool accepted = false;
        InlineGap inlinegap = lineObject as InlineGap;
        if (inlinegap != null)
        {
            if (inlinegap.CreateGapSymbols)
                accepted = true;
        }
        return accepted;
    }
}
