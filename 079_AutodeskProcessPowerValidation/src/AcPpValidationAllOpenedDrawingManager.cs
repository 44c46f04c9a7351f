using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Validation
{
    public sealed class AcPpValidationAllOpenedDrawingManager : IAcPpValidationDrawingManager
    {
        private IList<Database> m_drawings;

        public AcPpValidationAllOpenedDrawingManager()
        {
            m_drawings = new List<Database>();
        }

        /// <summary>
        /// The index is a position in the list from 0 to Count - 1; anything outside throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Database AcquireDrawing(Int32 dwgInx)
        {
            return m_drawings[dwgInx];
        }

        /// <summary>
        /// Nothing to release: the drawings were already open when added, so closing or disposing
        /// them here would close them under the user.
        /// </summary>
        private void ReleaseDrawing(Int32 dwgInx)
        {
            return;
        }

        public Converter<Int32, Database> AcquireDrawingAction
        {
            get { return AcquireDrawing; }
        }

        public Int32 Count
        {
            get { return m_drawings.Count; }
        }

        public Action<Int32> ReleaseDrawingAction
        {
            get { return ReleaseDrawing; }
        }

        /// <summary>
        /// Drawings are kept in the order added, which fixes each one's index; duplicates are not
        /// rejected.
        /// </summary>
        public void Add(Database drawing)
        {
            m_drawings.Add(drawing);
        }
    }
}
