/*
 * Keeps one shared instance that remembers the branch table's selected fitting and zoom slider
 * value, reached through getInstance or the static zoom setter.
 */
using Autodesk.ProcessPower.PartsRepository.Specification;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    internal class BranchTableControlState
    {
        private BranchTableControlState()
        {
        }
        /// <summary>
        /// Created at type initialization; with the constructor private, every caller shares this
        /// one instance.
        /// </summary>
        static BranchTableControlState m_self = new BranchTableControlState();

        public BranchFittingItem SelectedFittingItem { get; set; }
        public double ZoomSliderlBarValue { get; set; }

        public void Clear()
        {
            SelectedFittingItem = null;
            ZoomSliderlBarValue = 0;
        }

        public static void SetZoomSliderValue(double val)
        {
            m_self.ZoomSliderlBarValue = val;
        }
        public static BranchTableControlState getInstance()
        {
            return m_self;
        }

    }
}
