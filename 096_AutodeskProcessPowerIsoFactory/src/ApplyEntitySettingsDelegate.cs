/*
 * Callback type that receives a component and a sequence of drawing entities and returns nothing.
 */
using Autodesk.ProcessPower.Iso.Data;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public delegate void ApplyEntitySettingsDelegate(Component component, IEnumerable<DrawingEntity> entities);
}
