// Stand-in for the host document's graphics manager and DBMOD stack (Document.GraphicsManager, PushDbmod/PopDbmod:
// work done between them, such as a preview in a side database, leaves the drawing's modified flag as it was).
namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        private readonly Stack<bool> m_dbmods = new Stack<bool>();
        private GraphicsSystem.Manager m_graphicsManager;

        public GraphicsSystem.Manager GraphicsManager => m_graphicsManager ?? (m_graphicsManager = new GraphicsSystem.Manager(this));

        public void PushDbmod() => m_dbmods.Push(Database.IsModified);

        public void PopDbmod()
        {
            if (m_dbmods.Count > 0)
                Database.IsModified = m_dbmods.Pop();
        }
    }
}
