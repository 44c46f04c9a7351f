using System.Collections.Generic;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A component's or model's attributes by name (PCF attribute lines), as read from the PCF.
    /// </summary>
    public class AttributeDictionary : NameValueCollection
    {
        public AttributeDictionary()
        {
        }

        public AttributeDictionary(NameValueCollection attributes)
            : base(attributes)
        {
        }
    }

    /// <summary>
    /// Objects by name, e.g. a model's materials by item code.
    /// </summary>
    public class NameObjectDictionary<T> : Dictionary<string, T>
    {
    }

    public enum MeasurementType
    {
        Measurement_Coordinates,
        Measurement_Size,
        Measurement_BoltDiameter,
        Measurement_BoltLength,
        // the kinds of measurement a drawing writes, in the coordinates' units
        GENERAL,
        Dimemsion,
        Linear,
        Angle
    }

    /// <summary>
    /// The unit system of one kind of measurement in a PCF (UNITS-CO-ORDS, UNITS-BORE ...).
    /// </summary>
    public class MeasurementSystem
    {
        public MeasurementSystem()
        {
        }

        public MeasurementSystem(string unit)
        {
            Unit = unit;
        }

        public string Unit { get; set; }

        public bool IsMetric => Unit != null && Unit.StartsWith("MM", System.StringComparison.OrdinalIgnoreCase);
    }

    public class MeasurementSystems
    {
        public MeasurementSystem Coordinates { get; set; } = new MeasurementSystem();

        public MeasurementSystem Size { get; set; } = new MeasurementSystem();

        public MeasurementSystem BoltDiameter { get; set; } = new MeasurementSystem();

        public MeasurementSystem BoltLength { get; set; } = new MeasurementSystem();

        public MeasurementSystem this[MeasurementType type]
        {
            get
            {
                switch (type)
                {
                    case MeasurementType.Measurement_Size: return Size;
                    case MeasurementType.Measurement_BoltDiameter: return BoltDiameter;
                    case MeasurementType.Measurement_BoltLength: return BoltLength;
                    default: return Coordinates;
                }
            }
        }
    }
}
