using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// A wizard: its pages (one shown at a time) and the Back / Next / Finish / Cancel buttons. Moving to another
    /// page raises BeforeSwitchPages first; a handler that sets Cancel keeps the current page.
    /// </summary>
    public class GenericWizard : UserControl
    {
        public class BeforeSwitchPagesEventArgs : CancelEventArgs
        {
            public BeforeSwitchPagesEventArgs(int oldIndex, int newIndex)
            {
                OldIndex = oldIndex;
                NewIndex = newIndex;
            }

            public int OldIndex { get; private set; }

            /// <summary>The page to show; a handler may point it elsewhere.</summary>
            public int NewIndex { get; set; }
        }

        public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);

        private readonly WizardPagesCollection m_pages;
        private readonly Panel m_pagePanel = new Panel() { Dock = DockStyle.Fill };
        private readonly Button m_btnBack = new Button() { Text = "< Back" };
        private readonly Button m_btnNext = new Button() { Text = "Next >" };
        private readonly Button m_btnFinish = new Button() { Text = "Finish" };
        private readonly Button m_btnCancel = new Button() { Text = "Cancel" };
        private int m_selectedIndex = -1;

        public event BeforeSwitchPagesEventHandler BeforeSwitchPages;
        public event EventHandler AfterSwitchPages;
        public event CancelEventHandler Finish;
        public event EventHandler Cancel;

        public GenericWizard()
        {
            m_pages = new WizardPagesCollection(this);
            FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { m_btnCancel, m_btnFinish, m_btnNext, m_btnBack });
            Controls.Add(m_pagePanel);
            Controls.Add(buttons);
            m_btnBack.Click += (s, e) => Back();
            m_btnNext.Click += (s, e) => Next();
            m_btnFinish.Click += (s, e) => OnFinish();
            m_btnCancel.Click += (s, e) => Cancel?.Invoke(this, EventArgs.Empty);
        }

        public WizardPagesCollection Pages
        {
            get { return m_pages; }
        }

        /// <summary>The page shown; -1 when there is none. Setting it shows that page without asking the handlers.</summary>
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                m_selectedIndex = value;
                m_pagePanel.Controls.Clear();
                if (value >= 0 && value < m_pages.Count)
                {
                    GenericWizardPage page = m_pages[value];
                    page.Dock = DockStyle.Fill;
                    m_pagePanel.Controls.Add(page);
                }
                m_btnBack.Enabled = value > 0;
                m_btnNext.Enabled = value < m_pages.Count - 1;
            }
        }

        public GenericWizardPage SelectedPage
        {
            get { return m_selectedIndex >= 0 && m_selectedIndex < m_pages.Count ? m_pages[m_selectedIndex] : null; }
        }

        public Button BackButton { get { return m_btnBack; } }
        public Button NextButton { get { return m_btnNext; } }
        public Button FinishButton { get { return m_btnFinish; } }
        public Button CancelButton { get { return m_btnCancel; } }

        /// <summary>Moves to page newIndex when the handlers let it; returns whether it moved.</summary>
        public bool SwitchToPage(int newIndex)
        {
            if (newIndex < 0 || newIndex >= m_pages.Count)
                return false;
            BeforeSwitchPagesEventArgs e = new BeforeSwitchPagesEventArgs(m_selectedIndex, newIndex);
            BeforeSwitchPages?.Invoke(this, e);
            if (e.Cancel)
                return false;
            SelectedIndex = e.NewIndex;
            AfterSwitchPages?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool Next()
        {
            return SwitchToPage(m_selectedIndex + 1);
        }

        public bool Back()
        {
            return SwitchToPage(m_selectedIndex - 1);
        }

        /// <summary>Raises Finish; returns false when a handler cancelled it.</summary>
        public bool OnFinish()
        {
            CancelEventArgs e = new CancelEventArgs();
            Finish?.Invoke(this, e);
            return !e.Cancel;
        }
    }

    /// <summary>A page of a GenericWizard, with its title and description.</summary>
    public class GenericWizardPage : Panel
    {
        public string Title { get; set; }

        public string Description { get; set; }
    }
}
