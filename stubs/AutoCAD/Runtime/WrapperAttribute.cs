// Stand-in for the CAD host's WrapperAttribute (Autodesk.AutoCAD.Runtime.WrapperAttribute): names the native class a
// managed wrapper wraps. The stand-in's drawing file names such objects by that native class and opens them through
// the wrapper (see NativeClass).
namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = false)]
    public sealed class WrapperAttribute : Attribute
    {
        public WrapperAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}
