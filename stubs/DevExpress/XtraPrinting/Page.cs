// Stands in for DevExpress.XtraPrinting.Page (DevExpress is not served): one page of a built
// report document, holding the column captions and the cell texts of its rows.
using System.Collections.Generic;

namespace DevExpress.XtraPrinting
{
    public class Page
    {
        public Page(string[] captions, IList<string[]> rows)
        {
            Captions = captions;
            Rows = rows;
        }

        public string[] Captions { get; }

        public IList<string[]> Rows { get; }
    }
}
