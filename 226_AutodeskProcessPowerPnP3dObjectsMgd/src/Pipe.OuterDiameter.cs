/*
 * Stores a pipe's outside diameter as extended data under its own application name, and reads it
 * back as 0 when that data is absent.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>The pipe's outside diameter, kept as xdata of its own application (0 when not set).</summary>
    public partial class Pipe
    {
        public const string OuterDiameterApplication = "AcPp3dPipeOD";

        public double OuterDiameter
        {
            get
            {
                ResultBuffer data = GetXDataForApplication(OuterDiameterApplication);
                TypedValue[] values = data == null ? new TypedValue[0] : data.AsArray();
                // Entry 0 holds the application name and entry 1 holds the diameter, so a buffer
                // of just the name gives 0, and (name, 2.5) gives 2.5.
                return values.Length > 1 ? System.Convert.ToDouble(values[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0.0;
            }
            set
            {
                XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, OuterDiameterApplication), new TypedValue((int)DxfCode.ExtendedDataReal, value));
            }
        }
    }
}
