using System.ComponentModel;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// A row of the mapping grid: the template each of its two cells is
    /// shown with (the cell template selectors read them).
    /// </summary>
    public class DataGridRowSourceItem : INotifyPropertyChanged
    {
        private CellTemplateType m_cell1TemplateType;
        private CellTemplateType m_cell2TemplateType;

        public event PropertyChangedEventHandler PropertyChanged;

        public CellTemplateType Cell1TemplateType
        {
            get { return m_cell1TemplateType; }
            set
            {
                m_cell1TemplateType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Cell1TemplateType)));
            }
        }

        public CellTemplateType Cell2TemplateType
        {
            get { return m_cell2TemplateType; }
            set
            {
                m_cell2TemplateType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Cell2TemplateType)));
            }
        }
    }
}
