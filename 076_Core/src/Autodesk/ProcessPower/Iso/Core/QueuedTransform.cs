/*
 * Pairs an IsoComponent with a Matrix3d and an optional segment direction in one mutable struct,
 * filled by its single constructor.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core
{
    internal struct QueuedTransform
    {
        public QueuedTransform(IsoComponent component, Matrix3d matrix, Vector3d? segDirection)
        {
            Component = component;
            Matrix = matrix;
            SegDirection = segDirection;
        }

        public IsoComponent Component;
        public Matrix3d Matrix;
        /// <summary>
        /// Nullable, so a caller may leave the direction unset.
        /// </summary>
        public Vector3d? SegDirection;
    }
}
