// Stand-in for the CAD host's plug-in entry interface (Autodesk.AutoCAD.Runtime.IExtensionApplication):
// the host runner calls Initialize after loading a plug-in assembly and Terminate before it exits.
namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>Names the extension application class of an assembly; the runner prefers it to a type scan.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    /// <summary>Names a class holding command methods; the runner scans every public type anyway.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }
}
