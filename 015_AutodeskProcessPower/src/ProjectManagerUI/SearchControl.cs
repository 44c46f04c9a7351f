using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The WPF search box of the open-project lists (frmOpenFromVault, the P360 project list): a text box whose every
    /// change is passed on as SearchTextChanged, with the text box as sender.
    /// </summary>
    public class SearchControl : UserControl
    {
        private readonly TextBox m_textBox = new TextBox();

        public event TextChangedEventHandler SearchTextChanged;

        public SearchControl()
        {
            m_textBox.VerticalContentAlignment = VerticalAlignment.Center;
            m_textBox.TextChanged += (s, e) => SearchTextChanged?.Invoke(m_textBox, e);
            Content = m_textBox;
        }

        public string SearchText
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value; }
        }
    }
}
