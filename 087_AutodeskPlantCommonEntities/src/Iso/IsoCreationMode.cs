/*
 * Three ways an isometric is produced; ProductionIso is 0 and the default.
 */
namespace Autodesk.Plant.Common.Entities.Iso
{
    public enum IsoCreationMode
    {
        ProductionIso,
        PcfToIso,
        QuickIso
    }
}
