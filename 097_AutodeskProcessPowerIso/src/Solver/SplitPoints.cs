using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// How evenly a split shares a model's components out: the smallest part against the largest
    /// (0: the split leaves a part too small, 1: even parts). MinValue is the configured ratio below
    /// which a model is better not split. A better split compares greater.
    /// </summary>
    public class SplitRatio : IComparable<SplitRatio>
    {
        public SplitRatio(double value)
        {
            Value = value;
        }

        public static double MinValue { get; set; }

        public double Value { get; set; }

        public int CompareTo(SplitRatio other) => other == null ? 1 : Value.CompareTo(other.Value);

        public override string ToString() => Value.ToString("0.###");
    }

    /// <summary>
    /// A kind of place a model may be split at, as the split settings name it (a filter on the
    /// components, e.g. flanges or welds), with the points found for it.
    /// </summary>
    public class PreferredSplitPoint
    {
        public PreferredSplitPoint(string filter)
        {
            Filter = filter;
            Points = new List<Point3d>();
        }

        public string Filter { get; set; }

        public List<Point3d> Points { get; private set; }

        public override string ToString() => Filter;
    }
}
