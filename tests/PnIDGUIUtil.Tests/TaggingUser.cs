using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace PnIDGUIUtil.Tests
{
    /// <summary>The user's side of the tag dialog: each tag dialog that opens is answered, then Assign is clicked.</summary>
    internal sealed class TaggingUser : IDisposable
    {
        private readonly Timer m_timer = new Timer { Interval = 100 };

        public TaggingUser(Action<TaggingDlg> answer)
        {
            m_timer.Tick += (sender, e) =>
            {
                foreach (TaggingDlg dialog in System.Windows.Forms.Application.OpenForms.OfType<TaggingDlg>().ToList())
                {
                    Answered++;
                    answer(dialog);
                    ((Button)dialog.Controls.Find("m_btnOK", true).Single()).PerformClick();
                }
            };
            m_timer.Start();
        }

        /// <summary>How many times a tag dialog was answered.</summary>
        public int Answered { get; private set; }

        /// <summary>Picks the item shown as <paramref name="text"/> in a combo box.</summary>
        public static void Pick(ComboBox combo, string text)
        {
            combo.SelectedIndex = combo.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(text);
        }

        /// <summary>The controls of type T within <paramref name="parent"/>, at any depth.</summary>
        public static System.Collections.Generic.IEnumerable<T> Find<T>(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T found)
                    yield return found;
                foreach (T inner in Find<T>(control))
                    yield return inner;
            }
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
