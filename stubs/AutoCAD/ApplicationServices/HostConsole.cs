// The stand-in's command line (no such class in the host): prompts read their answers from In, messages go to Out.
// The host runner points these at standard input and output (or at a test's reader and writer).
namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class HostConsole
    {
        public static TextReader In { get; set; } = Console.In;
        public static TextWriter Out { get; set; } = Console.Out;
    }
}
