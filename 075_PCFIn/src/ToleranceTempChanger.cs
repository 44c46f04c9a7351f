/*
 * On construction, swaps the global geometry tolerance for the given vector and point values.
 * Dispose restores the tolerance that the field initializer captured before the constructor ran.
 */
using Autodesk.AutoCAD.Geometry;
using System;

namespace PCFIn
{
    class ToleranceTempChanger : IDisposable
    {
        private Tolerance globalTolerance = Tolerance.Global;

        public ToleranceTempChanger(double equalVector, double equalPoint)
        {
            Tolerance.Global = new Tolerance(equalVector, equalPoint);
        }

        public virtual void Dispose()
        {
            Tolerance.Global = globalTolerance;
        }
    }
}
