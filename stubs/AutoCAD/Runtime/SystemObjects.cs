// Stands in for the host's system variable objects (Autodesk.AutoCAD.Runtime.SystemObjects.Variables, Variable):
// a named system variable; Reset gives it back its start value (a variable the host did not start with is dropped,
// so its next read goes to whoever provides it).
namespace Autodesk.AutoCAD.Runtime
{
    public static class SystemObjects
    {
        public static Variables Variables { get; } = new Variables();
    }

    public class Variables
    {
        public Variable this[string name]
        {
            get { return string.IsNullOrEmpty(name) ? null : new Variable(name); }
        }
    }

    public class Variable
    {
        internal Variable(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public object Value
        {
            get => ApplicationServices.Core.Application.GetSystemVariable(Name);
            set => ApplicationServices.Core.Application.SetSystemVariable(Name, value);
        }

        public void Reset()
        {
            ApplicationServices.Core.Application.ResetSystemVariable(Name);
        }
    }
}
