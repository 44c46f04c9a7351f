using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// The specs open in the editor, by file name (paths compare without case).
    /// </summary>
    public static class SpecFileCollection
    {
        public static Dictionary<string, SpecFileObject> SpecFileDictionary { get; } = new Dictionary<string, SpecFileObject>(StringComparer.OrdinalIgnoreCase);

        public static int Count => SpecFileDictionary.Count;
        public static IEnumerable<SpecFileObject> Values => SpecFileDictionary.Values;

        public static void Add(string fileName, SpecFileObject spec) => SpecFileDictionary[fileName] = spec;
        public static bool Remove(string fileName) => SpecFileDictionary.Remove(fileName);
        public static bool Contains(string fileName) => fileName != null && SpecFileDictionary.ContainsKey(fileName);

        /// <summary>The open spec of that file; null when it is not open.</summary>
        public static SpecFileObject GetSpecFileObject(string fileName)
        {
            return Contains(fileName) ? SpecFileDictionary[fileName] : null;
        }
    }

    /// <summary>
    /// The catalogs open in the editor, by file name (paths compare without case).
    /// </summary>
    public static class CatalogFileCollection
    {
        public static Dictionary<string, CatalogFileObject> CatalogFileDictionary { get; } = new Dictionary<string, CatalogFileObject>(StringComparer.OrdinalIgnoreCase);

        public static void Add(string fileName, CatalogFileObject catalog) => CatalogFileDictionary[fileName] = catalog;
        public static bool Remove(string fileName) => CatalogFileDictionary.Remove(fileName);
        public static bool Contains(string fileName) => fileName != null && CatalogFileDictionary.ContainsKey(fileName);
        public static Dictionary<string, CatalogFileObject> GetCatalogFileDictionary() => CatalogFileDictionary;

        /// <summary>The open catalog of that file; null when it is not open.</summary>
        public static CatalogFileObject GetCatalogFileObject(string fileName)
        {
            return Contains(fileName) ? CatalogFileDictionary[fileName] : null;
        }
    }
}
