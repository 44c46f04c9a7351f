/*
 * Adds optional cue text to a combo box: a grey, disabled first item shown while nothing real is
 * selected. Setting CueText to a non-null string turns the cue on and creates or retitles its
 * item, and at EndInit the list is cleared and the cue inserted and selected. The cue is removed
 * while the drop-down is open and reinserted if it closes with no selection, while ValidIndex
 * keeps the last real index, or -1 when the cue is showing. Programmatic changes run with
 * m_bInitalizing set so their SelectionChanged events are marked handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public partial class SCEditorCueComboBox : ComboBox
    {
        public SCEditorCueComboBox()
        {
            InitializeComponent();
        }

        public int ValidIndex
        {
            get
            {
                return this.m_validIndex;
            }
        }

        public string CueText
        {
            get
            {
                return this.m_cueText;
            }
            // Null turns cue handling off but keeps the old text and leaves any cue item already
            // in the list.
            set
            {
                if (value == null)
                {
                    this.bNeedCueText = false;
                }
                else
                {
                    this.m_cueText = value;
                    this.bNeedCueText = true;
                }

                this.UpdateCueText();
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            this.ExtraInitializeComponent();
        }
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (this.m_bInitalizing)
                e.Handled = true;
            
            base.OnSelectionChanged(e);
        }
        protected override void OnDropDownOpened(System.EventArgs e)
        {
            if (bNeedCueText)
            {
                if (Items.Contains(m_cbiComboTip))
                {
                    m_bInitalizing = true;
                    Items.Remove(m_cbiComboTip);
                    m_bInitalizing = false;
                }
            }

            base.OnDropDownOpened(e);
        }

        protected override void OnDropDownClosed(System.EventArgs e)
        {
            if (bNeedCueText)
            {
                // The cue was removed when the list opened, so this index counts real items from
                // 0.
                if (SelectedIndex == -1)
                {
                    this.AddCueComboItem();
                }
                else
                {
                    this.m_validIndex = SelectedIndex;
                }
            }
            else
            {
                // Without a cue the real items start at 0, so the index is recorded as it is.
                this.m_validIndex = base.SelectedIndex;
            }

            base.OnDropDownClosed(e);
        }

        /// <summary>
        /// Removing before inserting keeps a single copy of the cue at index 0, and ValidIndex
        /// becomes -1 because nothing real is selected; does nothing when cue text is off.
        /// </summary>
        private void AddCueComboItem()
        {
            if (bNeedCueText)
            {
                m_bInitalizing = true;
                Items.Remove(m_cbiComboTip);
                Items.Insert(0, m_cbiComboTip);
                SelectedItem = m_cbiComboTip;
                this.m_validIndex = -1;
                m_bInitalizing = false;
            }
        }

        /// <summary>
        /// Hides the base property, so only calls through this type reach it; with a cue, -1
        /// reselects the cue instead of clearing, and any other value is also stored as ValidIndex.
        /// </summary>
        new public int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }
            set
            {
                if (bNeedCueText)
                {
                    if (value == -1)
                    {
                        this.AddCueComboItem();
                    }
                    else
                    {
                        base.SelectedIndex = value;
                        this.m_validIndex = value;
                    }
                }
                else
                {
                    base.SelectedIndex = value;
                    this.m_validIndex = value;
                }

            }

        }

        new public object SelectedItem
        {
            get
            {
                return base.SelectedItem;
            }
            set
            {
                // Null reselects the cue; with no cue text the current selection stays unchanged
                // rather than being cleared.
                if (value == null)
                {
                    this.AddCueComboItem();
                }
                else
                {
                    base.SelectedItem = value;
                }
            }
        }

        private void UpdateCueText()
        {
            if (bNeedCueText)
            {
                if (m_cbiComboTip != null)
                {
                    TextBlock tb = m_cbiComboTip.Content as TextBlock;
                    if (tb != null)
                    {
                        tb.Text = CueText;
                    }
                }
                else
                {
                    InitCueComboBoxItem();
                }
                // Goes through the hiding setter: -1 inserts and selects the cue, and any other
                // index is recorded in ValidIndex.
                this.SelectedIndex = base.SelectedIndex;
            } 
        }

        private void InitCueComboBoxItem()
        {
            TextBlock tb = new TextBlock();
            tb.FontWeight = FontWeights.Thin;
            tb.Foreground = Brushes.Gray;
            tb.Width = Width;
            tb.Height = Height;
            tb.Text = CueText;

            m_cbiComboTip = new ComboBoxItem();
            m_cbiComboTip.Content = tb;
            m_cbiComboTip.IsEnabled = false;
            
        }


        /// <summary>
        /// With a cue, any items declared before EndInit are cleared so the list holds only the
        /// cue; without one, ValidIndex just takes the current base index.
        /// </summary>
        private void ExtraInitializeComponent()
        {

            if (bNeedCueText)
            {
                this.InitCueComboBoxItem();

                m_bInitalizing = true;

                Items.Clear();

                this.AddCueComboItem();

                m_bInitalizing = false;
            }
            else
            {
                this.m_validIndex = base.SelectedIndex;
            }
        }

        private ComboBoxItem m_cbiComboTip = null;
        private bool m_bInitalizing = false;
        private int m_validIndex = -1;
        /// <summary>
        /// Set only by the CueText setter; the cue is added or removed only while it is true.
        /// </summary>
        private bool bNeedCueText = false;
        private string m_cueText = null;
    }
}
