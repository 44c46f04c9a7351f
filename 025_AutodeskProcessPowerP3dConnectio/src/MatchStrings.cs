using System.Collections.Generic;

namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    /// <summary>A joint's match rules as they are edited, one MatchString per property.</summary>
    public class MatchStrings : List<MatchString>
    {
    }
}
