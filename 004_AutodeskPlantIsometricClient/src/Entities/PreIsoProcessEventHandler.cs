using Autodesk.Plant.Common.Entities.Iso;

namespace Autodesk.Plant.Isometric.Client.Entities
{
    /// <summary>
    /// Raised while PCF files are prepared for processing: the step reached and, where the step has one, how many files it covered.
    /// </summary>
    public delegate void PreIsoProcessEventHandler(IsoProcessStatus status, int count);
}
