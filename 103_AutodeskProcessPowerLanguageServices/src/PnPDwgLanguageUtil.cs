namespace Autodesk.ProcessPower.LanguageServices
{
    /// <summary>
    /// Language services for drawings. 020 names it (as omsg) but calls no member yet, so it holds none.
    /// </summary>
    public static class PnPDwgLanguageUtil
    {
    }
}
