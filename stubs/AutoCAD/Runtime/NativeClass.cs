// Stand-in for the CAD host's native class registry (a native class with its pseudo-constructor and its
// dwgOutFields/dwgInFields), as far as the stand-in's drawing file needs it. A plug-in's native side describes each
// native class its wrappers name with [Wrapper("...")] by a NativeClass subclass (with a parameterless constructor) in
// the wrapper's assembly. A drawing file line names such an object by its native class; the drawing file makes the
// native object, opens it through the wrapper's (IntPtr, bool) constructor and files its fields through the NativeClass.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class NativeClass
    {
        protected NativeClass(string name) { Name = name; }

        /// <summary>The native class name, as the wrapper's [Wrapper] names it.</summary>
        public string Name { get; }

        /// <summary>A new native object of the class.</summary>
        public abstract IntPtr Create();

        public abstract void WriteFields(IntPtr obj, DrawingFileWriter writer);

        public abstract void ReadFields(IntPtr obj, DrawingFileReader reader);
    }
}
