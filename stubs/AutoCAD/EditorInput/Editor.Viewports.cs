// Stand-in for the host editor's viewport update (Editor.UpdateTiledViewportsInDatabase): the stand-in's views
// are the viewport table's records themselves, so there is nothing to copy back.
namespace Autodesk.AutoCAD.EditorInput
{
    public sealed partial class Editor
    {
        public void UpdateTiledViewportsInDatabase() { }
    }
}
