/*
 * Holds the wizard's fixed page list, a welcome page followed by a projects page, along with the
 * index of the page shown. Changing the index through the setter raises PropertyChanged for both
 * currentPageNumber and currentPageContent, so bindings to either refresh. nextPage and
 * previousPage move the index by one within range and report whether it moved.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;

namespace Autodesk.ProcessPower.NewTabPage
{
	internal class AcPpNtpGsPages : INotifyPropertyChanged
    {
		public event PropertyChangedEventHandler PropertyChanged;

// Constructors

		public AcPpNtpGsPages()
        {
			m_pageNum = 0;
        }

// Properties

		public uint currentPageNumber { get { return m_pageNum;  }
			set
            {
				// Setting the same value raises no notifications.
				if (value == m_pageNum)
                {
					return;
                }

				// Rejects out-of-range values; with two pages, only 0 and 1 are accepted.
				if (value >= m_pages.Length)
				{
					throw new ArgumentException("currentPageNumber set beyond last page.");
				}

				m_pageNum = value;
                NotifyPropertyChanged("currentPageNumber");
                NotifyPropertyChanged("currentPageContent");
            }
        }

		public System.Windows.Controls.UserControl currentPageContent { get { return m_pages[currentPageNumber]; } }

		public bool nextPage()
        {
			uint nextPageNumber = currentPageNumber + 1;
			if (nextPageNumber < pageCount)
            {
				currentPageNumber = nextPageNumber;
				return true;
            }

			return false;
        }

		public uint pageCount { get { return (uint)m_pages.Length; } }

		public bool previousPage()
        {
			uint previousPageNumber = currentPageNumber;
			// Checked before subtracting because the index is unsigned; 0 - 1 would wrap to
			// uint.MaxValue and then be rejected by the setter.
			if (previousPageNumber > 0)
            {
				currentPageNumber = previousPageNumber - 1;
				return true;
            }

			return false;
        }

// Public methods

		public void NotifyPropertyChanged(String name)
        {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

// Private members

		private uint m_pageNum;
		private UserControl[] m_pages = new System.Windows.Controls.UserControl[] { new AcPpNtpGsWelcome(), new AcPpNtpGsProjects() };
	}
}
