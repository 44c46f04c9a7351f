using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Dimension = Autodesk.ProcessPower.Iso.Data.Dimension;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// Generates all the dimensions for an IsoModel instance
    /// </summary>
    public partial class DimensionGenerator : IsoModelFilter
    {
        #region Methods

        /// <summary>
        /// Gets the offset required for the hashmark at the gasket 
        /// </summary>
        /// <param name="gasket"></param>
        /// <returns></returns>
        private double GetGasketHacheMarkOffset(IsoComponent gasket, Dimension dimension)
        {
            // read dimension from symbol
            double fittingHeight = this.GetFittingHeight(gasket);

            // check for run dimension for zero-length pipes
            if (Util.FuzzyZero(fittingHeight))
            {
                // get connected components
                IEnumerable<IsoComponent> relateds = _IsoModel.FindRelated(RelationType.Connection, gasket);
                if (null != relateds && relateds.Count() > 0)
                {
                    // return the height of the first related pipe, if any
                    IsoComponent pipe = relateds.Where(
                        c => c.Representation is Fitting && !Util.FuzzyZero(c.Representation.Length)
                        ).FirstOrDefault();

                    // No connected fitting has a non-zero length, so there is nothing to make room
                    // for and no offset is used.
                    if (null == pipe)
                        return 0.0;

                    fittingHeight = GetFittingHeight(pipe);
                }
                else
                    return 0.0;

            }

            double hashOffsetDistance = Controller.Config.Settings.DefaultTheme.Dimensions.HacheMarkOffset;
            LineSegment3d[] extLines = dimension.ExtensionLines;
            // The configured offset is measured on paper, so it is converted to a 3D distance
            // along the first extension line as seen from the view direction.
            hashOffsetDistance = Util.Get3dOffsetDistance(hashOffsetDistance, extLines[0].Direction, Controller.Config.Settings.View.Direction);
            // The extension line segments are disposed once the direction has been read from them.
            foreach (LineSegment3d s in extLines)
                s.Dispose();
            // Half the symbol height is added because the fitting is taken to be centred on the
            // gasket, so only half of it lies between the gasket and the hash mark.
            return hashOffsetDistance + fittingHeight / 2.0;
        }

        /// <summary>
        /// Reads height of fitting from symbol.
        /// The fitting should be placed at the gasket, the dimension from the gasket to the hashmark
        /// is to be varied to accomodate this fitting
        /// </summary>
        /// <param name="isocomp"></param>
        /// <returns></returns>
        private double GetFittingHeight(IsoComponent isocomp)
        {
            if (null == isocomp)
                return 0.0;

            Fitting fitting = isocomp.Representation as Fitting;
            if (null == fitting)
                return 0.0;

            double ht = 0.0;
            ObjectId blockId = Controller.Symbol.FindBlock(fitting.SymbolName);
            // A missing symbol block leaves the height at zero.
            if (!blockId.IsNull && blockId.IsValid)
            {

                // A temporary reference at the origin is enough to measure the block, and the
                // using block disposes of it.
                using (BlockReference blref = new BlockReference(Point3d.Origin, blockId))
                {
                    Extents3d exts = blref.GeometryExtentsBestFit();
                    // Only the Y extent is used as the height; for example, a 4-unit-tall symbol
                    // at scale 0.5 gives 2.
                    ht = Math.Abs(exts.MaxPoint.Y - exts.MinPoint.Y);
                    double scale = isocomp.Config.Symbols.Scale;
                    ht *= scale;
                }

            }

            return ht;
        }

        #endregion
    }
}
