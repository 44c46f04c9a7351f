/*
 * Declares an internal class with no members beyond an empty parameterless constructor.
 */
namespace Autodesk.ProcessPower.ReportCreator
{
    class Template
    {
        public Template()
        {

        }
    }
}
