// Stand-in for the CAD host's runtime class system (Autodesk.AutoCAD.Runtime.RXObject / RXClass):
// one RXClass per .NET type, derived as the types derive.
using System.Collections.Concurrent;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class RXObject : DisposableWrapper
    {
        protected RXObject() { }
        protected RXObject(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

        public static RXClass GetClass(Type type) => RXClass.For(type);

        public RXClass GetRXClass() => RXClass.For(GetType());

        public virtual object Clone() => MemberwiseClone();
    }

    public sealed class RXClass : RXObject
    {
        private static readonly ConcurrentDictionary<Type, RXClass> s_classes = new ConcurrentDictionary<Type, RXClass>();

        private RXClass(Type type) { ManagedType = type; }

        internal static RXClass For(Type type) => type == null ? null : s_classes.GetOrAdd(type, t => new RXClass(t));

        public Type ManagedType { get; }
        /// <summary>
        /// Unlike AutoCAD, every type gets AcDb: RXObject gives AcDbRXObject, not AcRxObject.
        /// </summary>
        public string Name => "AcDb" + ManagedType.Name;
        /// <summary>
        /// AutoCAD differs for some types: BlockReference is INSERT there.
        /// </summary>
        public string DxfName => ManagedType.Name.ToUpperInvariant();
        public string AppName => "AcMgd";
        public RXClass MyParent => For(ManagedType.BaseType);

        public bool IsDerivedFrom(RXClass other) => other != null && other.ManagedType.IsAssignableFrom(ManagedType);

        public override string ToString() => Name;
    }
}
