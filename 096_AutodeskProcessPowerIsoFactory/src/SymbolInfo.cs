/*
 * Holds placement data for one symbol (alignment flag, rotation angle, name suffix, coordinate
 * system and block id) and maps an axonometric view direction plus a pair of axis directions to a
 * block-name suffix taken from Resources. GetSymbolSuffix picks one of four static tables by
 * testing the view vector against (1,-1,1), (-1,-1,1), (1,1,1) and (-1,1,1). It builds the chosen
 * table on first use and then looks up the SymbolStatus key in it. The tables are shared by all
 * instances and stay built for the life of the process. The instance properties are plain settable
 * values whose defaults are set in the constructor.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Properties;

namespace Autodesk.ProcessPower.Iso.Factory
{    
    /// <summary>
    /// The holder of information for symbol.
    /// </summary>
    public class SymbolInfo
    {
        #region Static fields

        // These tables are used for determing the casting to be used based on its directionality, so when symbol # 1 is reversed 
        // has symbol #2. 
        private static Dictionary<SymbolStatus, string> SE;
        /// <summary>
        /// SW, NE and NW, like SE, stay null until GetSymbolSuffix first meets their view
        /// direction, so any new code in this class must run the matching Init method before
        /// reading one.
        /// </summary>
        private static Dictionary<SymbolStatus, string> SW;
        private static Dictionary<SymbolStatus, string> NE;
        private static Dictionary<SymbolStatus, string> NW;

        #endregion

        #region Cnstrction - creation - Ctor

        /// <summary>
        /// Defaults are unaligned, no rotation, an empty suffix and a null block id; CoordSys is
        /// not assigned here and keeps its type's default.
        /// </summary>
        public SymbolInfo()
        {
            this.IsAligned = false;
            this.RotateAngle = 0.0;
            this.NameSuffix = string.Empty;
            // ObjectId.Null marks that no block has been resolved yet, so callers should test
            // IsNull before using BlockId.
            this.BlockId = ObjectId.Null;
        }

        #endregion

        #region Public, Static Methods

        /// <summary>
        /// Branches are tried in the order SE, SW, NE, NW, and only the first one that Util accepts
        /// is consulted. If that table lacks the key, no other table is tried and the result is
        /// string.Empty, as it is for a view matching none of the four. Example: a view accepted as
        /// codirectional with (1,-1,1) and syms = (X, Z) yields BlockNameSuffixRight1, while the
        /// same syms under (-1,-1,1) yields BlockNameSuffixRight2.
        /// </summary>
        public static string GetSymbolSuffix(Vector3d viewDir, SymbolStatus syms)
        {
            /// The view directions are axonometric, and check in what quadrand we are.
            if (Util.IsApproxCodirectionalTo(viewDir, new Vector3d(1, -1, 1)))
            {
                // The null test is the only trigger for the one-time fill, so the table is built
                // on the first request for this view and reused afterwards.
                if (SE == null) 
                    InitSETable();

                // ContainsKey guards the indexer, which would throw KeyNotFoundException for a
                // missing pair; a miss drops through to the empty-string return.
                if (SE.ContainsKey(syms))
                    return SE[syms];
            }
            else if (Util.IsApproxCodirectionalTo(viewDir, new Vector3d(-1, -1, 1)))
            {
                if (SW == null)
                    InitSWTable();

                if (SW.ContainsKey(syms))
                    return SW[syms];
            }
            else if (Util.IsApproxCodirectionalTo(viewDir, new Vector3d(1, 1, 1)))
            {
                // Same lazy pattern as SE and SW; the NE table is never built if no caller passes
                // a view matching (1,1,1).
                if (NE == null)
                    InitNETable();

                if (NE.ContainsKey(syms))
                    return NE[syms];
            }
            else if (Util.IsApproxCodirectionalTo(viewDir, new Vector3d(-1, 1, 1)))
            {
                if (NW == null)
                    InitNWTable();

                if (NW.ContainsKey(syms))
                    return NW[syms];
            }
            // Empty means no suffix applies: either the view is not one of the four axonometric
            // directions, or the pair has no entry, for example any pair whose two directions
            // share an axis, such as (X, NX), which no table contains.
            return string.Empty;
        }

        #endregion

        #region Static, private methods

        /// <summary>
        /// Fills the table for view (1,-1,1) with 24 pairs, four for each first direction. In every
        /// table the rows for NX, NY or NZ first equal the rows for X, Y or Z, so only the axis of
        /// the first direction matters. Flipping the sign of the second direction swaps suffix 1
        /// with 2 and keeps Left or Right, for example (Y, X) gives Right1 and (Y, NX) gives
        /// Right2.
        /// </summary>
        private static void InitSETable()
        {
            // The 12 is only an initial capacity; the dictionary grows to hold the 24 entries
            // added below.
            SE = new Dictionary<SymbolStatus, string>(12);
            // Add throws ArgumentException when a key compares equal to one already present, so
            // each (first, second) pair may appear only once per table under SymbolStatus
            // equality.
            SE.Add(new SymbolStatus(VectorDir.Y, VectorDir.X), Resources.BlockNameSuffixRight1);
            SE.Add(new SymbolStatus(VectorDir.Y, VectorDir.NX), Resources.BlockNameSuffixRight2);
            SE.Add(new SymbolStatus(VectorDir.Y, VectorDir.Z), Resources.BlockNameSuffixLeft1);
            SE.Add(new SymbolStatus(VectorDir.Y, VectorDir.NZ), Resources.BlockNameSuffixLeft2);

            SE.Add(new SymbolStatus(VectorDir.NY, VectorDir.X), Resources.BlockNameSuffixRight1);
            SE.Add(new SymbolStatus(VectorDir.NY, VectorDir.NX), Resources.BlockNameSuffixRight2);
            SE.Add(new SymbolStatus(VectorDir.NY, VectorDir.Z), Resources.BlockNameSuffixLeft1);
            SE.Add(new SymbolStatus(VectorDir.NY, VectorDir.NZ), Resources.BlockNameSuffixLeft2);

            // With X first and Y second this table gives Left2, as SW does, whereas NE and NW give
            // Left1 for the same pair.
            SE.Add(new SymbolStatus(VectorDir.X, VectorDir.Y), Resources.BlockNameSuffixLeft2);
            SE.Add(new SymbolStatus(VectorDir.X, VectorDir.NY), Resources.BlockNameSuffixLeft1);
            SE.Add(new SymbolStatus(VectorDir.X, VectorDir.Z), Resources.BlockNameSuffixRight1);
            SE.Add(new SymbolStatus(VectorDir.X, VectorDir.NZ), Resources.BlockNameSuffixRight2);

            SE.Add(new SymbolStatus(VectorDir.NX, VectorDir.Y), Resources.BlockNameSuffixLeft2);
            SE.Add(new SymbolStatus(VectorDir.NX, VectorDir.NY), Resources.BlockNameSuffixLeft1);
            SE.Add(new SymbolStatus(VectorDir.NX, VectorDir.Z), Resources.BlockNameSuffixRight1);
            SE.Add(new SymbolStatus(VectorDir.NX, VectorDir.NZ), Resources.BlockNameSuffixRight2);

            // Rows with Z first are where all four tables differ: for second directions X and Y,
            // SE gives Left1 and Right2, SW gives Left2 and Right1, NE gives Left1 and Right1, and
            // NW gives Left2 and Right2.
            SE.Add(new SymbolStatus(VectorDir.Z, VectorDir.X), Resources.BlockNameSuffixLeft1);
            SE.Add(new SymbolStatus(VectorDir.Z, VectorDir.NX), Resources.BlockNameSuffixLeft2);
            SE.Add(new SymbolStatus(VectorDir.Z, VectorDir.Y), Resources.BlockNameSuffixRight2);
            SE.Add(new SymbolStatus(VectorDir.Z, VectorDir.NY), Resources.BlockNameSuffixRight1);

            SE.Add(new SymbolStatus(VectorDir.NZ, VectorDir.X), Resources.BlockNameSuffixLeft1);
            SE.Add(new SymbolStatus(VectorDir.NZ, VectorDir.NX), Resources.BlockNameSuffixLeft2);
            SE.Add(new SymbolStatus(VectorDir.NZ, VectorDir.Y), Resources.BlockNameSuffixRight2);
            SE.Add(new SymbolStatus(VectorDir.NZ, VectorDir.NY), Resources.BlockNameSuffixRight1);
        }

        /// <summary>
        /// Compared with SE, suffixes 1 and 2 are exchanged where X or NX meets Z or NZ and in
        /// every row with Z or NZ first. The Y and NY rows, and the X and NX entries paired with Y
        /// or NY, are identical to SE.
        /// </summary>
        private static void InitSWTable()
        {
            SW = new Dictionary<SymbolStatus, string>(12);
            SW.Add(new SymbolStatus(VectorDir.Y, VectorDir.X), Resources.BlockNameSuffixRight1);
            SW.Add(new SymbolStatus(VectorDir.Y, VectorDir.NX), Resources.BlockNameSuffixRight2);
            SW.Add(new SymbolStatus(VectorDir.Y, VectorDir.Z), Resources.BlockNameSuffixLeft1);
            SW.Add(new SymbolStatus(VectorDir.Y, VectorDir.NZ), Resources.BlockNameSuffixLeft2);

            SW.Add(new SymbolStatus(VectorDir.X, VectorDir.Y), Resources.BlockNameSuffixLeft2);
            SW.Add(new SymbolStatus(VectorDir.X, VectorDir.NY), Resources.BlockNameSuffixLeft1);
            SW.Add(new SymbolStatus(VectorDir.X, VectorDir.Z), Resources.BlockNameSuffixRight2);
            SW.Add(new SymbolStatus(VectorDir.X, VectorDir.NZ), Resources.BlockNameSuffixRight1);

            SW.Add(new SymbolStatus(VectorDir.Z, VectorDir.X), Resources.BlockNameSuffixLeft2);
            SW.Add(new SymbolStatus(VectorDir.Z, VectorDir.NX), Resources.BlockNameSuffixLeft1);
            SW.Add(new SymbolStatus(VectorDir.Z, VectorDir.Y), Resources.BlockNameSuffixRight1);
            SW.Add(new SymbolStatus(VectorDir.Z, VectorDir.NY), Resources.BlockNameSuffixRight2);

            SW.Add(new SymbolStatus(VectorDir.NY, VectorDir.X), Resources.BlockNameSuffixRight1);
            SW.Add(new SymbolStatus(VectorDir.NY, VectorDir.NX), Resources.BlockNameSuffixRight2);
            SW.Add(new SymbolStatus(VectorDir.NY, VectorDir.Z), Resources.BlockNameSuffixLeft1);
            SW.Add(new SymbolStatus(VectorDir.NY, VectorDir.NZ), Resources.BlockNameSuffixLeft2);

            SW.Add(new SymbolStatus(VectorDir.NX, VectorDir.Y), Resources.BlockNameSuffixLeft2);
            SW.Add(new SymbolStatus(VectorDir.NX, VectorDir.NY), Resources.BlockNameSuffixLeft1);
            SW.Add(new SymbolStatus(VectorDir.NX, VectorDir.Z), Resources.BlockNameSuffixRight2);
            SW.Add(new SymbolStatus(VectorDir.NX, VectorDir.NZ), Resources.BlockNameSuffixRight1);

            SW.Add(new SymbolStatus(VectorDir.NZ, VectorDir.X), Resources.BlockNameSuffixLeft2);
            SW.Add(new SymbolStatus(VectorDir.NZ, VectorDir.NX), Resources.BlockNameSuffixLeft1);
            SW.Add(new SymbolStatus(VectorDir.NZ, VectorDir.Y), Resources.BlockNameSuffixRight1);
            SW.Add(new SymbolStatus(VectorDir.NZ, VectorDir.NY), Resources.BlockNameSuffixRight2);
        }

        /// <summary>
        /// Compared with SE, this table differs exactly where the second direction is Y or NY, and
        /// those entries swap suffix 1 and 2. Every entry whose second direction is X, NX, Z or NZ
        /// matches SE.
        /// </summary>
        private static void InitNETable()
        {
            NE = new Dictionary<SymbolStatus, string>(12);
            NE.Add(new SymbolStatus(VectorDir.Y, VectorDir.X), Resources.BlockNameSuffixRight1);
            NE.Add(new SymbolStatus(VectorDir.Y, VectorDir.NX), Resources.BlockNameSuffixRight2);
            NE.Add(new SymbolStatus(VectorDir.Y, VectorDir.Z), Resources.BlockNameSuffixLeft1);
            NE.Add(new SymbolStatus(VectorDir.Y, VectorDir.NZ), Resources.BlockNameSuffixLeft2);

            NE.Add(new SymbolStatus(VectorDir.X, VectorDir.Y), Resources.BlockNameSuffixLeft1);
            NE.Add(new SymbolStatus(VectorDir.X, VectorDir.NY), Resources.BlockNameSuffixLeft2);
            NE.Add(new SymbolStatus(VectorDir.X, VectorDir.Z), Resources.BlockNameSuffixRight1);
            NE.Add(new SymbolStatus(VectorDir.X, VectorDir.NZ), Resources.BlockNameSuffixRight2);

            NE.Add(new SymbolStatus(VectorDir.Z, VectorDir.X), Resources.BlockNameSuffixLeft1);
            NE.Add(new SymbolStatus(VectorDir.Z, VectorDir.NX), Resources.BlockNameSuffixLeft2);
            NE.Add(new SymbolStatus(VectorDir.Z, VectorDir.Y), Resources.BlockNameSuffixRight1);
            NE.Add(new SymbolStatus(VectorDir.Z, VectorDir.NY), Resources.BlockNameSuffixRight2);

            NE.Add(new SymbolStatus(VectorDir.NY, VectorDir.X), Resources.BlockNameSuffixRight1);
            NE.Add(new SymbolStatus(VectorDir.NY, VectorDir.NX), Resources.BlockNameSuffixRight2);
            NE.Add(new SymbolStatus(VectorDir.NY, VectorDir.Z), Resources.BlockNameSuffixLeft1);
            NE.Add(new SymbolStatus(VectorDir.NY, VectorDir.NZ), Resources.BlockNameSuffixLeft2);

            NE.Add(new SymbolStatus(VectorDir.NX, VectorDir.Y), Resources.BlockNameSuffixLeft1);
            NE.Add(new SymbolStatus(VectorDir.NX, VectorDir.NY), Resources.BlockNameSuffixLeft2);
            NE.Add(new SymbolStatus(VectorDir.NX, VectorDir.Z), Resources.BlockNameSuffixRight1);
            NE.Add(new SymbolStatus(VectorDir.NX, VectorDir.NZ), Resources.BlockNameSuffixRight2);

            NE.Add(new SymbolStatus(VectorDir.NZ, VectorDir.X), Resources.BlockNameSuffixLeft1);
            NE.Add(new SymbolStatus(VectorDir.NZ, VectorDir.NX), Resources.BlockNameSuffixLeft2);
            NE.Add(new SymbolStatus(VectorDir.NZ, VectorDir.Y), Resources.BlockNameSuffixRight1);
            NE.Add(new SymbolStatus(VectorDir.NZ, VectorDir.NY), Resources.BlockNameSuffixRight2);
        }

        /// <summary>
        /// Relates to SW as NE does to SE: entries whose second direction is Y or NY swap suffix 1
        /// and 2 against SW, and all others match SW. For example, (X, Z) gives Right2 in both SW
        /// and NW, while (X, Y) gives Left2 in SW and Left1 here.
        /// </summary>
        private static void InitNWTable()
        {
            NW = new Dictionary<SymbolStatus, string>(12);
            NW.Add(new SymbolStatus(VectorDir.Y, VectorDir.X), Resources.BlockNameSuffixRight1);
            NW.Add(new SymbolStatus(VectorDir.Y, VectorDir.NX), Resources.BlockNameSuffixRight2);
            NW.Add(new SymbolStatus(VectorDir.Y, VectorDir.Z), Resources.BlockNameSuffixLeft1);
            NW.Add(new SymbolStatus(VectorDir.Y, VectorDir.NZ), Resources.BlockNameSuffixLeft2);

            NW.Add(new SymbolStatus(VectorDir.X, VectorDir.Y), Resources.BlockNameSuffixLeft1);
            NW.Add(new SymbolStatus(VectorDir.X, VectorDir.NY), Resources.BlockNameSuffixLeft2);
            NW.Add(new SymbolStatus(VectorDir.X, VectorDir.Z), Resources.BlockNameSuffixRight2);
            NW.Add(new SymbolStatus(VectorDir.X, VectorDir.NZ), Resources.BlockNameSuffixRight1);

            NW.Add(new SymbolStatus(VectorDir.Z, VectorDir.X), Resources.BlockNameSuffixLeft2);
            NW.Add(new SymbolStatus(VectorDir.Z, VectorDir.NX), Resources.BlockNameSuffixLeft1);
            NW.Add(new SymbolStatus(VectorDir.Z, VectorDir.Y), Resources.BlockNameSuffixRight2);
            NW.Add(new SymbolStatus(VectorDir.Z, VectorDir.NY), Resources.BlockNameSuffixRight1);

            NW.Add(new SymbolStatus(VectorDir.NY, VectorDir.X), Resources.BlockNameSuffixRight1);
            NW.Add(new SymbolStatus(VectorDir.NY , VectorDir.NX), Resources.BlockNameSuffixRight2);
            NW.Add(new SymbolStatus(VectorDir.NY , VectorDir.Z), Resources.BlockNameSuffixLeft1);
            NW.Add(new SymbolStatus(VectorDir.NY , VectorDir.NZ), Resources.BlockNameSuffixLeft2);

            NW.Add(new SymbolStatus(VectorDir.NX , VectorDir.Y), Resources.BlockNameSuffixLeft1);
            NW.Add(new SymbolStatus(VectorDir.NX , VectorDir.NY), Resources.BlockNameSuffixLeft2);
            NW.Add(new SymbolStatus(VectorDir.NX , VectorDir.Z), Resources.BlockNameSuffixRight2);
            NW.Add(new SymbolStatus(VectorDir.NX , VectorDir.NZ), Resources.BlockNameSuffixRight1);

            NW.Add(new SymbolStatus(VectorDir.NZ , VectorDir.X), Resources.BlockNameSuffixLeft2);
            NW.Add(new SymbolStatus(VectorDir.NZ , VectorDir.NX), Resources.BlockNameSuffixLeft1);
            NW.Add(new SymbolStatus(VectorDir.NZ , VectorDir.Y), Resources.BlockNameSuffixRight2);
            NW.Add(new SymbolStatus(VectorDir.NZ , VectorDir.NY), Resources.BlockNameSuffixRight1);
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Nothing in this class reads the instance properties; they carry values set and read
        /// elsewhere and start from the constructor defaults.
        /// </summary>
        public bool IsAligned { get; set; }

        public double RotateAngle { get; set; }

        /// <summary>
        /// Defaults to empty, the same value GetSymbolSuffix returns when no suffix applies.
        /// </summary>
        public string NameSuffix { get; set; }

        /// <summary>
        /// Not assigned by the constructor, so it holds its type's default until a caller sets it.
        /// </summary>
        public CoordinateSystem3d CoordSys { get; set; }

        /// <summary>
        /// Stays ObjectId.Null until a caller assigns a block.
        /// </summary>
        public ObjectId BlockId { get; set; }

        #endregion
    }
}
