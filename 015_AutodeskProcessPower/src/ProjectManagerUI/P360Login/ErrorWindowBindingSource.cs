using System.ComponentModel;

namespace Autodesk.ProcessPower.ProjectManagerUI.P360Login
{
    /// <summary>
    /// What the P360 error window shows (its XAML binds each property through ErrorDataSource): the basic view's
    /// heading, instruction and help link, the detail view's heading and instruction, and which view is shown.
    /// </summary>
    public class ErrorWindowBindingSource : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ViewMode m_viewMode;
        private string m_heading;
        private string m_instruction;
        private string m_helpLink;
        private string m_detailHeading;
        private string m_detailInstruction;

        public ViewMode CurrentViewMode { get { return m_viewMode; } set { m_viewMode = value; Changed("CurrentViewMode"); } }
        public string Heading { get { return m_heading; } set { m_heading = value; Changed("Heading"); } }
        public string Instruction { get { return m_instruction; } set { m_instruction = value; Changed("Instruction"); } }
        public string HelpLink { get { return m_helpLink; } set { m_helpLink = value; Changed("HelpLink"); } }
        public string DetailHeading { get { return m_detailHeading; } set { m_detailHeading = value; Changed("DetailHeading"); } }
        public string DetailInstruction { get { return m_detailInstruction; } set { m_detailInstruction = value; Changed("DetailInstruction"); } }

        private void Changed(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
