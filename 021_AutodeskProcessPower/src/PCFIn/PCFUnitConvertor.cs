/*
 * Converts PCF length values between inch-based and millimetre-based units. GetScale returns a
 * multiplier that turns a value in a PCF unit into millimetres for a Metric target, or into inches
 * for English or any other target. ConvertNominalDiameter keeps the diameter in its source unit
 * family, scales it to whole inches or whole millimetres, and labels it with that unit.
 */
namespace Autodesk.ProcessPower.PCFIn
{
    public class PCFUnitConvertor
    {
        private const double InchToMm = 25.4;
        private const double MmToInch = 1.0 / InchToMm;

        public static double GetScale(PCFUnits fromUnit, Autodesk.ProcessPower.PartsRepository.Units toUnit)
        {
            // Starting at 1.0 means a PCF unit not matched below leaves the value unscaled.
            double scale = 1.0;
            switch (toUnit)
            {
                case Autodesk.ProcessPower.PartsRepository.Units.Metric:
                    {
                        if (fromUnit == PCFUnits.Inch)
                            scale = InchToMm;
                        else if (fromUnit == PCFUnits.InchSixteenth)
                            scale = InchToMm / 16.0;
                        else if (fromUnit == PCFUnits.Mm)
                            scale = 1.0;
                        else if (fromUnit == PCFUnits.MmHundredths)
                            scale = 0.01;
                    }
                    break;
                case Autodesk.ProcessPower.PartsRepository.Units.English:
                // Any target other than Metric falls through to here, so the result is in inches.
                default:
                    {
                        if (fromUnit == PCFUnits.Inch)
                            scale = 1.0;
                        else if (fromUnit == PCFUnits.InchSixteenth)
                            scale = 1.0 / 16.0;
                        else if (fromUnit == PCFUnits.Mm)
                            scale = MmToInch;
                        else if (fromUnit == PCFUnits.MmHundredths)
                            scale = MmToInch / 100.0;
                    }
                    break;
            }
            return scale;
        }

        public static Autodesk.ProcessPower.PartsRepository.NominalDiameter ConvertNominalDiameter(PCFUnits ndUnit, double ndVal)
        {
            // These defaults mean an unmatched unit returns the raw value labelled as inches.
            string unit = "in";
            double diameter = ndVal;
            double scale;
            switch (ndUnit)
            {
                case PCFUnits.Inch:
                case PCFUnits.InchSixteenth:
                    {
                        unit = "in";
                        scale = GetScale(ndUnit, Autodesk.ProcessPower.PartsRepository.Units.English);
                        diameter = ndVal * scale;
                    }
                    break;
                case PCFUnits.Mm:
                case PCFUnits.MmHundredths:
                    {
                        unit = "mm";
                        // Example: 5000 hundredths of a millimetre × 0.01 = 50 mm.
                        scale = GetScale(ndUnit, Autodesk.ProcessPower.PartsRepository.Units.Metric);
                        diameter = ndVal * scale;
                    }
                    break;
            }

            return new Autodesk.ProcessPower.PartsRepository.NominalDiameter(unit, diameter);
        }
    }
}
