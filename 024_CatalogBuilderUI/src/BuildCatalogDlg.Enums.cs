/*
 * Option sets the catalog builder dialog uses to describe geometry sources, build actions, save
 * outcomes, main area layouts and port property views.
 */
namespace CatalogBuilderUI
{
    public enum FamilyGeometryType
    {
        eP3DGeometry,
        eCustomerGeometry,
        eCustomerPython,
    }
    public enum BuildOption
    {
        eCancel,
        eAddNew,
        eDuplicate,
        eUpdate,
        eNone
    }
    public enum FileSaveStatus
    {
        eSave,
        eNoSave,
        eCancel
    }

    public enum MainAreaType
    {
        eFamilyView,
        eGroupTileView,
        eGroupListView,
        AddCompleteFittings,
    }

    public enum PortPropertyView
    {
        /// <summary>
        /// No member uses 0, so a default-initialised value matches none of them.
        /// </summary>
        eNONE = -1,
        eEngagementLengthView = 1,
        eWallThicknessView = 2
    }



}
