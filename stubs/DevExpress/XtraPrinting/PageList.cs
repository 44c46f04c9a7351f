// Stands in for DevExpress.XtraPrinting.PageList (DevExpress is not served): the pages of a built
// report document.
using System.Collections.Generic;

namespace DevExpress.XtraPrinting
{
    public class PageList : List<Page>
    {
    }
}
