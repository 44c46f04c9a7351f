namespace Autodesk.ProcessPower.DataObjects.Expression
{
    /// <summary>An equality test (=): the comparison node the parser makes for "=".</summary>
    public class PnPQryEq : PnPQryCompare
    {
        public PnPQryEq(PnPQryNode left, PnPQryNode right) : base(EQryNodeType.ENode_Eq, "=", left, right) { }
    }
}
