/*
 * Small helpers for the project event handlers. One walks the databases of the open drawings and
 * can stop early. The others compare file extensions and whole paths without regard to case.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>Helpers of the project event handlers (ProjectEventHandlers.cs).</summary>
    internal static class ProjectEventHandlersUtils
    {
        /// <summary>Calls action with the database of each open drawing until it returns false.</summary>
        internal static void ForEachDatabase(DocumentCollection documents, Func<Database, bool> action)
        {
            // A null collection does nothing.
            if (documents == null)
                return;
            foreach (Document doc in documents)
            {
                // Drawings without a database are skipped without calling action, and the first
                // false from action ends the walk.
                if (doc != null && doc.Database != null && !action(doc.Database))
                    return;
            }
        }
    }

    /// <summary>File name checks of the project event handlers.</summary>
    internal static class PathUtilities
    {
        internal static bool HasDwgExtension(string fileName)
        {
            return HasExtension(fileName, ".dwg");
        }

        internal static bool HasDwtExtension(string fileName)
        {
            return HasExtension(fileName, ".dwt");
        }

        internal static bool HasDxfExtension(string fileName)
        {
            return HasExtension(fileName, ".dxf");
        }

        /// <summary>True when the two paths name the same file: component by component, case and separators aside.</summary>
        internal static bool ComponentsEqual(string path1, string path2)
        {
            // Two null-or-empty paths count as equal, but one alone never matches a real path.
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
                return string.IsNullOrEmpty(path1) && string.IsNullOrEmpty(path2);
            char[] separators = { '\\', '/' };
            // Relative segments and ".." are resolved against the current directory before
            // splitting. Splitting on both separators and dropping empty entries makes doubled or
            // trailing separators irrelevant, so C:\a\b\ and c:/A//b both give the same three
            // components up to case.
            string[] parts1 = Path.GetFullPath(path1.Replace('\\', Path.DirectorySeparatorChar)).Split(separators, StringSplitOptions.RemoveEmptyEntries);
            string[] parts2 = Path.GetFullPath(path2.Replace('\\', Path.DirectorySeparatorChar)).Split(separators, StringSplitOptions.RemoveEmptyEntries);
            // Paths of different depth can never name the same file.
            if (parts1.Length != parts2.Length)
                return false;
            for (int i = 0; i < parts1.Length; i++)
            {
                // Each component is compared without regard to case.
                if (string.Compare(parts1[i], parts2[i], StringComparison.OrdinalIgnoreCase) != 0)
                    return false;
            }
            return true;
        }

        private static bool HasExtension(string fileName, string extension)
        {
            // GetExtension keeps the dot and looks only at the last one, so plan.DWG matches .dwg
            // but plan.dwg.bak does not. Null or empty names give false.
            return !string.IsNullOrEmpty(fileName) && string.Compare(Path.GetExtension(fileName), extension, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
