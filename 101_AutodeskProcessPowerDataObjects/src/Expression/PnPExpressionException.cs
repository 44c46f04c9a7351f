namespace Autodesk.ProcessPower.DataObjects.Expression
{
    /// <summary>An expression that does not parse; SyntaxErrorPosition is the character index where it went wrong.</summary>
    public class PnPExpressionException : Exception
    {
        public PnPExpressionException(string message, int syntaxErrorPosition)
            : base(message)
        {
            SyntaxErrorPosition = syntaxErrorPosition;
        }

        public int SyntaxErrorPosition { get; }
    }
}
