using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    // The annotation read from its id (015's 2013->2014 migration asks which object an annotation targets).
    public partial class Annotation
    {
        private readonly ObjectId m_targetId;

        /// <summary>The annotation at id, with the object it annotates; an id that holds no annotation gives an empty one.</summary>
        public Annotation(ObjectId id)
            : this(Read(id))
        {
        }

        private Annotation(Tuple<IntPtr, ObjectId> read)
            : base(read.Item1, false)
        {
            m_targetId = read.Item2;
        }

        private static Tuple<IntPtr, ObjectId> Read(ObjectId id)
        {
            if (id.IsNull || id.Database == null)
                return Tuple.Create(IntPtr.Zero, ObjectId.Null);
            using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Annotation annotation = tr.GetObject(id, OpenMode.ForRead) as Annotation;
                return annotation == null ? Tuple.Create(IntPtr.Zero, ObjectId.Null) : Tuple.Create(annotation.UnmanagedObject, annotation.GetTargetId());
            }
        }

        /// <summary>The object the annotation annotates; null when it stands alone.</summary>
        public ObjectId TargetId => m_targetId;

        /// <summary>The target as the kind of annotation keeps it; none in the base.</summary>
        protected virtual ObjectId GetTargetId() => ObjectId.Null;
    }
}
