/*
 * Two unit systems with lowercase names, so ToString returns metric or imperial; metric is 0.
 */
namespace Autodesk.Plant.Common.Entities.Iso
{
    public enum IsoUnits
    {
        metric, imperial
    }
}
