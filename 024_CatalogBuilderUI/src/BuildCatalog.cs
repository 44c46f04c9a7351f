/*
 * Holds one shared dialog reference reachable without an instance.
 */
using CatalogBuilderUI.Models;

namespace CatalogBuilderUI
{
    public static class BuildCatalog
    {
        public static BuildCatalogDlg buildWin;
    }
}
