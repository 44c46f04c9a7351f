// Stand-in for the host's selection events (Editor.SelectionAdded/SelectionRemoved, Document.ImpliedSelectionChanged,
// SelectedObject.SelectionMethod/GetSubentities): setting the implied (pickfirst) selection raises SelectionRemoved
// for the objects it drops, SelectionAdded (flag PickfirstSet) for the objects it adds, then ImpliedSelectionChanged.
// Objects are picked whole here (SelectionMethod.PickPoint, no subentities).
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    [Flags]
    public enum SelectionFlags { Normal = 0, PickPoints = 1, Duplicates = 2, NestedEntities = 4, SubEntities = 8, SinglePick = 16, PickfirstSet = 32, PreviousSet = 64, SubSelection = 128, Undo = 256, FailedPickAuto = 512 }

    public enum SelectionMethod { Unavailable = -1, NonGraphical = 0, PickPoint = 1, Window = 2, Crossing = 3, Fence = 4, SubEntity = 5 }

    public class SelectionAddedEventArgs : EventArgs
    {
        public SelectionAddedEventArgs(SelectionSet addedObjects, SelectionFlags flags) { AddedObjects = addedObjects; Flags = flags; }
        public SelectionSet AddedObjects { get; }
        public SelectionFlags Flags { get; }

        /// <summary>Takes the object at the index out of the objects being added.</summary>
        public void Remove(int index) => AddedObjects.RemoveAt(index);
    }

    public class SelectionRemovedEventArgs : EventArgs
    {
        public SelectionRemovedEventArgs(SelectionSet removedObjects, SelectionFlags flags) { RemovedObjects = removedObjects; Flags = flags; }
        public SelectionSet RemovedObjects { get; }
        public SelectionFlags Flags { get; }
    }

    public delegate void SelectionAddedEventHandler(object sender, SelectionAddedEventArgs e);
    public delegate void SelectionRemovedEventHandler(object sender, SelectionRemovedEventArgs e);

    public sealed partial class Editor
    {
        private ObjectId[] m_lastImplied = new ObjectId[0];

        /// <summary>
        /// Here only a changed implied selection raises these; the host also raises SelectionAdded
        /// while GetSelection gathers objects.
        /// </summary>
        public event SelectionAddedEventHandler SelectionAdded;
        public event SelectionRemovedEventHandler SelectionRemoved;

        private void OnImpliedSelectionSet(ObjectId[] ids)
        {
            ObjectId[] removed = m_lastImplied.Except(ids).ToArray();
            ObjectId[] added = ids.Except(m_lastImplied).ToArray();
            m_lastImplied = ids;
            if (removed.Length > 0)
                SelectionRemoved?.Invoke(this, new SelectionRemovedEventArgs(new SelectionSet(removed), SelectionFlags.PickfirstSet));
            if (added.Length > 0)
                SelectionAdded?.Invoke(this, new SelectionAddedEventArgs(new SelectionSet(added), SelectionFlags.PickfirstSet));
            Document.OnImpliedSelectionChanged();
        }
    }

    public partial class SelectedObject
    {
        public SelectionMethod SelectionMethod => SelectionMethod.PickPoint;
        public SelectedSubObject[] GetSubentities() => new SelectedSubObject[0];
    }

    public class SelectedSubObject
    {
        public SelectedSubObject(FullSubentityPath path) { FullSubentityPath = path; }
        public FullSubentityPath FullSubentityPath { get; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        public event EventHandler ImpliedSelectionChanged;
        internal void OnImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
    }
}
