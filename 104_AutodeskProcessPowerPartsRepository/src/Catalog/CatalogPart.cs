/*
 * A Part of a catalog, built only within this assembly from a repository and one of its rows.
 */
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Catalog
{
    /// <summary>A part of a catalog.</summary>
    public class CatalogPart : Part
    {
        internal CatalogPart(PartsRepository repository, PnPRow row)
            : base(repository, row)
        {
        }
    }
}
