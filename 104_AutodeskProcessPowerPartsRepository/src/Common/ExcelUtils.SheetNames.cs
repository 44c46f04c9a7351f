namespace Autodesk.ProcessPower.Common
{
    // The sheet name limit and normalizing under the names the project setup's picklist export (015) calls.
    public static partial class ExcelUtils
    {
        public const int MAXSHEETNAMELENGTH = MaxSheetNameLength;

        /// <summary>A sheet name Excel takes; with keys, one none of them holds ("_1", "_2" ... added).</summary>
        public static string NormalizeSheetName(string srcSheetName, IEnumerable<string> keys)
        {
            return NormalizeSheetName(srcSheetName, keys, keys == null ? 0 : 1);
        }
    }
}
