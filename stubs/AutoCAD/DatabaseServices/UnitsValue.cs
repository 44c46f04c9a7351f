// Stand-in for the CAD host's drawing units (Autodesk.AutoCAD.DatabaseServices.UnitsValue, INSUNITS) and
// Autodesk.AutoCAD.DatabaseServices.UnitsConverter (the factor between two of them).
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The values stop at Decimeters. AutoCAD's UnitsValue goes on with more units, such as
    /// Decameters, Hectometers and Parsecs, which this stub cannot express.
    /// </summary>
    public enum UnitsValue
    {
        Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7,
        MicroInches = 8, Mils = 9, Yards = 10, Angstroms = 11, Nanometers = 12, Microns = 13, Decimeters = 14,
    }

    public static class UnitsConverter
    {
        /// <summary>How many "to" units make one "from" unit; 1 when either is undefined.</summary>
        public static double GetConversionFactor(UnitsValue from, UnitsValue to)
        {
            double f = Meters(from), t = Meters(to);
            return f == 0 || t == 0 ? 1.0 : f / t;
        }

        private static double Meters(UnitsValue units)
        {
            switch (units)
            {
                case UnitsValue.Inches: return 0.0254;
                case UnitsValue.Feet: return 0.3048;
                case UnitsValue.Miles: return 1609.344;
                case UnitsValue.Millimeters: return 0.001;
                case UnitsValue.Centimeters: return 0.01;
                case UnitsValue.Meters: return 1.0;
                case UnitsValue.Kilometers: return 1000.0;
                case UnitsValue.MicroInches: return 0.0254e-6;
                case UnitsValue.Mils: return 0.0254e-3;
                case UnitsValue.Yards: return 0.9144;
                case UnitsValue.Angstroms: return 1e-10;
                case UnitsValue.Nanometers: return 1e-9;
                case UnitsValue.Microns: return 1e-6;
                case UnitsValue.Decimeters: return 0.1;
                default: return 0.0;
            }
        }
    }
}
