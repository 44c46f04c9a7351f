// Stand-in for the CAD host's data record (Autodesk.AutoCAD.DatabaseServices.Xrecord): a list of typed values kept
// in a dictionary.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Xrecord : DBObject
    {
        private TypedValue[] m_data;

        /// <summary>A copy of the values; setting replaces them (the object must be open for write).</summary>
        public ResultBuffer Data
        {
            get => m_data == null ? null : new ResultBuffer(m_data);
            set
            {
                AssertWriteEnabled();
                m_data = value?.AsArray();
            }
        }

        public bool XlateReferences { get; set; } = true;

        internal override void WriteFields(DrawingFileWriter writer) => writer.AddValues("data", m_data);
        internal override void ReadFields(DrawingFileReader reader) => m_data = reader.Values("data") ?? m_data;
    }
}
