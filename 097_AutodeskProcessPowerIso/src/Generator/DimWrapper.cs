using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// Dimension wrapper class
    /// </summary>
    internal class DimWrapper
    {
        #region Getters/Setters

        /// <summary>
        /// Dimension line start point
        /// </summary>
        public Point3d startPoint { get; set; }

        /// <summary>
        /// Dimension line end point
        /// </summary>
        public Point3d endPoint { get; set; }

        /// <summary>
        /// extension line start point
        /// </summary>
        public double start { get; set; }

        /// <summary>
        /// extension line end point
        /// </summary>
        public double end { get; set; }

        /// <summary>
        /// Gets/Sets teh dimension object
        /// </summary>
        public Dimension dimension { get; set; }


        #endregion
        #region Methods
        
        /// <summary>
        /// Dimension wrapper constructor
        /// </summary>
        /// <param name="dim">Dimension Component</param>
        public DimWrapper(Dimension dim)
        {
            dimension = dim;

            // Only the direction matters here, so start minus end or the reverse gives the same
            // axis choice.
            Vector3d vec = dim.DimensionLine.StartPoint - dim.DimensionLine.EndPoint;
            Vector3d safeNormal = vec.GetSafeNormal();
            // Absolute components pick the dominant axis regardless of direction, e.g. (0.2, -0.9,
            // 0.3) gives Y.
            double x = System.Math.Abs(safeNormal.X); 
            double y = System.Math.Abs(safeNormal.Y);
            double z = System.Math.Abs(safeNormal.Z);
            bool hori = false;
            bool verti = false;

            double max = x;

            // Ties go to X: a line at 45 degrees between X and Y is measured along X.
            if (x < y)
            {
                hori = true;
                max = y;
            } 
            
            // Z wins only when strictly larger than the bigger of X and Y, so an X/Z or Y/Z tie
            // stays horizontal.
            if (z > max)
            {
                hori = false;
                verti = true;
            }
            

            double startpoint = dim.DimensionLine.StartPoint.X;
            double endpoint = dim.DimensionLine.EndPoint.X;
            /// if dimension is verti, get Z axis must
            if (verti)
            {
                startpoint = dim.DimensionLine.StartPoint.Z;
                endpoint = dim.DimensionLine.EndPoint.Z;
            }
            else if (hori)
            {
                startpoint = dim.DimensionLine.StartPoint.Y;
                endpoint = dim.DimensionLine.EndPoint.Y;
            }


            // Ends are stored so that start is never greater than end along the chosen axis, which
            // the relation checks rely on.
            if (startpoint < endpoint)
            {
                start = startpoint;
                startPoint = dim.DimensionLine.StartPoint;
                end = endpoint;
                endPoint = dim.DimensionLine.EndPoint;
            }
            else
            {
                start = endpoint;
                startPoint = dim.DimensionLine.EndPoint;
                end = startpoint;
                endPoint = dim.DimensionLine.StartPoint;
            }
        }

        /// <summary>
        /// Check length
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // A zero-length line has no usable extent and cannot be arranged.
            if (!Util.FuzzyZero(Length()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Return length, if line start point and end point are same,then return 0;
        /// </summary>
        /// <returns></returns>
        public double Length()
        {
            // This is the 3D distance, not end minus start on the chosen axis, so off-axis offsets
            // add to it.
            return this.startPoint.DistanceTo(this.endPoint);      
        }

        /// <summary>
        /// Compare with other dimension line
        /// </summary>
        /// <returns></returns>
        public DimRelationship DimensionRelationWith(DimWrapper otherDim)
        {           
            return DimensionRelation(this, otherDim);
        }

        /// <summary>
        /// Precision same
        /// </summary>
        /// <returns></returns>
        static bool BeFuzzyEqual(double d1, double d2)
        {
            return Util.FuzzyEqual(d1, d2);
        }

        /// <summary>
        /// Precision smaller
        /// </summary>
        /// <returns></returns>
        static bool BeClearSmaller(double d1, double d2)
        {
            // Values within tolerance count as equal, so "smaller" means smaller by more than the
            // tolerance.
            return (d1 < d2) && (!BeFuzzyEqual(d1, d2));
        }

        /// <summary>
        /// Precision bigger
        /// </summary>
        /// <returns></returns>
        static bool BeClearBigger(double d1, double d2)
        {
            return (d1 > d2) && (!BeFuzzyEqual(d1, d2));
        } 

        #endregion


        /// <summary>
        /// Return relationship of two line.
        /// </summary>
        /// <param name="highDim"></param>
        /// <param name="lowDim"></param>
        /// <returns></returns>
        static DimRelationship DimensionRelation(DimWrapper highDim, DimWrapper lowDim)
        {
            // Return value
            DimRelationship retrunVal = DimRelationship.eOther;

            // The lowDim left out the high dim, right inside
            if(BeClearSmaller(lowDim.start, highDim.start) 
                && BeClearBigger(lowDim.end, highDim.start) 
                && BeClearSmaller(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eLeftOutAndRightInside;
             }
            // The lowDim left on the high dim
            else if (BeFuzzyEqual(lowDim.start, highDim.start)
                && BeClearBigger(lowDim.end, highDim.start)
                && BeClearSmaller(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eLeftOnAndRightInside;
            }

            // The lowDim equal
            else if (BeFuzzyEqual(lowDim.start, highDim.start)
                && BeFuzzyEqual(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eOverlap;               
            }

            // lowDim left equal with high dim left, lowDim right bigger than high dir right
            else if (BeFuzzyEqual(lowDim.start, highDim.start)
                && BeClearBigger(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eLeftOnAndRightOutside;
            }

            // lowDim right together with high dim right, lowDim left outside
            else if (BeClearSmaller(lowDim.start, highDim.start)
                && BeFuzzyEqual(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eRightOnAndLeftOutside;
            }

            // The lowDim within on the right
            else if (BeClearBigger(lowDim.start, highDim.start)
                && BeClearSmaller(lowDim.start, highDim.end)
                && BeFuzzyEqual(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eRightOnAndLeftInside;
            }

            // The lowDim left inside, right outside
            else if (BeClearBigger(lowDim.start, highDim.start)
                && BeClearSmaller(lowDim.start, highDim.end)
                && BeClearBigger(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eRightOutAndLeftInside;
            }

            // The lowDim within total in high Dim
            else if (BeClearBigger(lowDim.start, highDim.start)
                && BeClearSmaller(lowDim.start, highDim.end)
                && BeClearBigger(lowDim.end, highDim.start)
                && BeClearSmaller(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eTotalInside;
            }

            // The lowDim cover total the high dim
            else if (BeClearSmaller(lowDim.start, highDim.start)
                && BeClearBigger(lowDim.end, highDim.end))
            {
                retrunVal = DimRelationship.eTotalCover;
            }
            else
            {
                retrunVal = DimRelationship.eOther;
            }

            return retrunVal;

        }


    }
}
