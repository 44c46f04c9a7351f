// Stands in for the CAD host's RuntimeSystem: a program hosting the drawing database names its host
// services (HostApplicationServices.Current) for the run.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public static class RuntimeSystem
    {
        public static int LocaleId { get; private set; }

        public static void Initialize(HostApplicationServices services, int localeId)
        {
            HostApplicationServices.Current = services ?? throw new System.ArgumentNullException(nameof(services));
            LocaleId = localeId;
        }

        public static void Terminate()
        {
            HostApplicationServices.Current = new HostApplicationServices();
            LocaleId = 0;
        }
    }
}
