// Stands in for the CAD host's FindFileHint: the kind of file HostApplicationServices.FindFile looks for.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FindFileHint
    {
        Default,
        FontFile,
        CompiledShapeFile,
        TrueTypeFontFile,
        EmbeddedImageFile,
        XRefDrawing,
        PatternFile,
        ArxApplication,
        FontMapFile,
        UnderlayFile
    }
}
