// Stand-in for the CAD host's multiline style (Autodesk.AutoCAD.DatabaseServices.MlineStyle): an entry of the
// ACAD_MLINESTYLE dictionary with its name.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class MlineStyle : DBObject
    {
        private string m_name;

        public string Name
        {
            get => m_name;
            set { AssertWriteEnabled(); m_name = value; }
        }
    }
}
