// Stand-in for the CAD host's interop helpers (Autodesk.AutoCAD.Runtime.Interop): turns a native status into an exception.
namespace Autodesk.AutoCAD.Runtime
{
    public static class Interop
    {
        public static void Check(ErrorStatus errorStatus)
        {
            if (errorStatus != ErrorStatus.OK)
                throw new Exception(errorStatus);
        }
    }
}
