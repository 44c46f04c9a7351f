// Stand-in for the CAD host's layout (Autodesk.AutoCAD.DatabaseServices.Layout): a paper space or model layout
// of the drawing, by name.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Layout : DBObject
    {
        private string m_layoutName;

        public ObjectId BlockTableRecordId { get; set; }

        public string LayoutName
        {
            get => m_layoutName;
            set { AssertWriteEnabled(); m_layoutName = value; }
        }
    }
}
