/*
 * Callback type that maps one component to a sequence of drawing entities.
 */
using Autodesk.ProcessPower.Iso.Data;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public delegate IEnumerable<Data.DrawingEntity> CreateEntitiesDelegate(Component component);
}
