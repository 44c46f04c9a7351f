// Stands in for DevExpress.XtraPrinting.ExportOptionsBase (DevExpress is not served): options of
// one export kind; Assign copies another's settings of the same kind.
namespace DevExpress.XtraPrinting
{
    public abstract class ExportOptionsBase
    {
        public void Assign(ExportOptionsBase source)
        {
            foreach (var property in GetType().GetProperties())
                if (property.CanRead && property.CanWrite && property.DeclaringType.IsInstanceOfType(source))
                    property.SetValue(this, property.GetValue(source));
        }
    }
}
