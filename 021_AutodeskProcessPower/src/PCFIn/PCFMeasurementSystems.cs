/*
 * Stores a PCFMeasurementInfo for each of four measurement kinds (coordinates, size, bolt
 * diameter, bolt length) and lets callers fetch one by MeasurementType through a read-only
 * indexer.
 */
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.PCFIn
{
    /// <summary>
    /// A class where it stores Units information for each kind of measurement.
    /// </summary>
    public class PCFMeasurementSystems
    {
        public PCFMeasurementInfo Coordinates { get; set; }
        public PCFMeasurementInfo Size { get; set; }
        public PCFMeasurementInfo BoltDiameter { get; set; }
        public PCFMeasurementInfo BoltLength { get; set; }
        public PCFMeasurementSystems() { }

        /// <summary>
        /// Copies the four values from obj, which must not be null. Because PCFMeasurementInfo is a
        /// struct, setting a property on the new instance later leaves obj unchanged.
        /// </summary>
        public PCFMeasurementSystems(PCFMeasurementSystems obj)
        {
            Coordinates = obj.Coordinates;
            Size = obj.Size;
            BoltDiameter = obj.BoltDiameter;
            BoltLength = obj.BoltLength;
        }
        /// <summary>
        /// Any type other than size, bolt diameter or bolt length, including unlisted values, falls
        /// back to Coordinates.
        /// </summary>
        public PCFMeasurementInfo this[MeasurementType type]
        {
            get
            {
                if (type == MeasurementType.Measurement_Size)
                {
                    return Size;
                }
                else if (type == MeasurementType.Measurement_BoltDiameter)
                {
                    return BoltDiameter;
                }
                else if (type == MeasurementType.Measurement_BoltLength)
                {
                    return BoltLength;
                }
                else return Coordinates;
            }
        }
    }
    /// <summary>
    /// A default instance holds the default PCFUnits value.
    /// </summary>
    public struct PCFMeasurementInfo
    {
        public PCFUnits Unit { get; set; }

        public PCFMeasurementInfo(PCFUnits unitInput)
        {
            Unit = unitInput;
        }
    }
}
