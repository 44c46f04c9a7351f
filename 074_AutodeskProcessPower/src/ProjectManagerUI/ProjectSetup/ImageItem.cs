/*
 * List item pairing an image path with two descriptions and arbitrary data, plus a hide flag that
 * raises a change notification every time it is set, even to an unchanged value.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class ImageItem : IsoListItem
    {
        public string ImagePath { get; set; }
        public string ImageDescription { get; set; }
        public string SubImageDescription { get; set; }
        public object Data { get; set; }

        private bool m_isHide = false;
        public bool IsHide
        {
            get
            {
                return m_isHide;
            }
            set
            {
                m_isHide = value;
                NotifyPropertyChanged("IsHide");
            }
        }
    }
}
