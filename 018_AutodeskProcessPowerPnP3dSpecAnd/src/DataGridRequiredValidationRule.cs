/*
 * Refuses a cell value that is null or only whitespace, returning the resource message as the
 * error; every other value passes as valid.
 */
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>The rule of a required property's cell: an empty (or blank) value is refused.</summary>
    public class DataGridRequiredValidationRule : System.Windows.Controls.ValidationRule
    {
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // The test runs on value.ToString(), so a non-string such as the number 0 becomes "0"
            // and passes.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return new System.Windows.Controls.ValidationResult(false,
                    Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_REQUIRED_PROVAL_MSG);
            }
            return System.Windows.Controls.ValidationResult.ValidResult;
        }
    }
}
