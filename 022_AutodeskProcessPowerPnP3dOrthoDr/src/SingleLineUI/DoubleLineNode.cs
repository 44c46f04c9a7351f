using System.ComponentModel;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI
{
    /// <summary>
    /// One checkable item of the double line window's tree (a line number, a property value, the selection or a
    /// size); Value holds what the item stands for when its name does not.
    /// </summary>
    public class DoubleLineNode : INotifyPropertyChanged
    {
        private bool m_checked;

        public SelectDoubleLineWindow Owner { get; set; }
        public DoubleLineCategory Parent { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public object Value { get; set; }

        public bool Checked
        {
            get { return m_checked; }
            set
            {
                if (m_checked == value)
                    return;
                m_checked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Checked)));
                // the window's OK state follows its items
                Owner?.OnPropertyChanged(nameof(SelectDoubleLineWindow.AnythingChanged));
                Owner?.OnPropertyChanged(nameof(SelectDoubleLineWindow.AnythingSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
