/*
 * Shared class and property name strings that the settings code uses as lookup keys and in name
 * comparisons.
 */
namespace Autodesk.ProcessPower.PnPCommonUIMgdCs;

public class HelperStringUtils
{
    public static string EngineeringItems = "EngineeringItems";
    public static string Equipment = "Equipment";
    public static string Nozzle = "Nozzle";
    public static string DefaultOperator = "DefaultOperator";
}
