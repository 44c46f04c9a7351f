using System.Collections.Generic;

namespace Autodesk.ProcessPower.Iso.Core.Service
{
    /// <summary>
    /// The names of the columns and attributes the data lists and drawings share, and the last index
    /// each list gave, for lists numbered on across the drawings of a run.
    /// </summary>
    public partial class DataService
    {
        /// <summary>
        /// The column of a list row holding the ids of the components it stands for.
        /// </summary>
        public const string Id = "Id";

        /// <summary>
        /// The number of components (or drawings) a row (or sheet) stands for.
        /// </summary>
        public const string Count = "Count";

        /// <summary>
        /// A row's (or sheet's) number.
        /// </summary>
        public const string Index = "Index";

        /// <summary>
        /// The attribute naming the scheme an annotation or dimension was made by.
        /// </summary>
        public const string Scheme = "Scheme";

        private readonly Dictionary<string, int> _lastIndices = new Dictionary<string, int>();

        /// <summary>
        /// While set (as a drawing's tables are made), the lists record the last index they gave,
        /// for lists with continuous indexing to go on from on the next drawing.
        /// </summary>
        public bool UpdateLastIndex { get; set; }

        public void ResetTableLastIndices() => _lastIndices.Clear();

        /// <summary>
        /// The first index for a list: 1, or one past the last recorded when numbering goes on.
        /// </summary>
        public int FirstIndex(string list, bool continuous) =>
            continuous && _lastIndices.TryGetValue(list ?? string.Empty, out int last) ? last + 1 : 1;

        public void SetLastIndex(string list, int last)
        {
            if (UpdateLastIndex)
                _lastIndices[list ?? string.Empty] = last;
        }
    }
}
