namespace Autodesk.ProcessPower.Utilities
{
    /// <summary>File name helpers.</summary>
    public static class PathUtilities
    {
        /// <summary>Whether the file name ends in .dwt (a drawing template), ignoring case.</summary>
        public static bool HasDwtExtension(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && System.IO.Path.GetExtension(fileName).Equals(".dwt", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
