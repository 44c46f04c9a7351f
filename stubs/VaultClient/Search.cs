// Stands in for the document-vault server's property search (Autodesk.Connectivity.WebServices DocumentService
// FindFilesBySearchConditions / FindFileFoldersBySearchConditions): the latest files below the given folders whose
// property values meet every condition (operators: 1 contains, 3 is exactly, 5 is not empty; others: is exactly),
// all in one page (an empty bookmark: no page follows).
using System;
using System.Linq;

namespace Autodesk.Connectivity.WebServices
{
    /// <summary>
    /// Holds the property search's conditions, sort keys and results; FindFilesBySearchConditions
    /// reduces the folder-and-file pairs from FindFileFoldersBySearchConditions to their files.
    /// </summary>
    public enum PropertySearchType { SingleProperty, AllProperties }

    public enum SearchRuleType { Must, May, MustNot }

    public class SrchCond
    {
        public long PropDefId { get; set; }
        public PropertySearchType PropTyp { get; set; }
        public long SrchOper { get; set; }
        public SearchRuleType SrchRule { get; set; }
        public string SrchTxt { get; set; }
    }

    public class SrchSort
    {
        public long PropDefId { get; set; }
        public bool SortAsc { get; set; }
    }

    public class SrchStatus
    {
        public long TotalHits { get; set; }
    }

    public class FileFolder
    {
        public File File { get; set; }
        public Folder Folder { get; set; }
    }

    public partial class DocumentService
    {
        public File[] FindFilesBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, long[] folderIds, bool recurseFolders,
            bool latestOnly, ref string bookmark, out SrchStatus searchStatus)
        {
            var found = FindFileFoldersBySearchConditions(conditions, sortConditions, folderIds, recurseFolders, latestOnly, ref bookmark, out searchStatus);
            return found.Select(x => x.File).ToArray();
        }

        public FileFolder[] FindFileFoldersBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, long[] folderIds, bool recurseFolders,
            bool latestOnly, ref string bookmark, out SrchStatus searchStatus)
        {
            using (_store.Use())
            {
                // sortConditions is ignored here, so hits come in folder order, unlike the server,
                // which sorts them by the given properties.
                var folders = (folderIds ?? new[] { _store.Top.Id })
                    .SelectMany(id => new[] { _store.FolderById(id) }.Concat(recurseFolders ? GetFoldersByParentId(id, true) : new Folder[0])).Distinct().ToList();
                var found = folders.SelectMany(folder => GetLatestFilesByFolderId(folder.Id, true).Select(file => new FileFolder { File = file, Folder = folder }))
                    .Where(x => conditions.All(c => Meets(x.File, c))).ToArray();
                searchStatus = new SrchStatus { TotalHits = found.Length };
                bookmark = string.Empty;
                return found;
            }
        }

        private bool Meets(File file, SrchCond condition)
        {
            var value = Convert.ToString(_store.Value(file, condition.PropDefId)) ?? string.Empty;
            var text = condition.SrchTxt ?? string.Empty;
            var meets = condition.SrchOper == 1 ? value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                : condition.SrchOper == 5 ? value.Length > 0
                : string.Equals(value, text, StringComparison.OrdinalIgnoreCase);
            return condition.SrchRule == SearchRuleType.MustNot ? !meets : meets;
        }
    }
}
