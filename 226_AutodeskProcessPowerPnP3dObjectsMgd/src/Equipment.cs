using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>
    /// An equipment: a part whose ports are its nozzles ("N1", "N2" ...). Its tag and its equipment type (as the
    /// equipment module writes it) are kept as xdata "AcPp3dEquipment" (1000 tag, 1000 type data).
    /// </summary>
    public class Equipment : Part
    {
        public const string EquipmentApplication = "AcPp3dEquipment";

        public string Tag
        {
            get { return Value(1); }
            set { XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, EquipmentApplication), new TypedValue((int)DxfCode.ExtendedDataAsciiString, value ?? string.Empty), new TypedValue((int)DxfCode.ExtendedDataAsciiString, TypeData)); }
        }

        public string TypeData
        {
            get { return Value(2); }
            set { XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, EquipmentApplication), new TypedValue((int)DxfCode.ExtendedDataAsciiString, Tag), new TypedValue((int)DxfCode.ExtendedDataAsciiString, value ?? string.Empty)); }
        }

        private string Value(int index)
        {
            ResultBuffer data = GetXDataForApplication(EquipmentApplication);
            TypedValue[] values = data == null ? new TypedValue[0] : data.AsArray();
            return values.Length > index ? (string)values[index].Value : string.Empty;
        }
    }
}
