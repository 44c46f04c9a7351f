/*
 * Displays a review page whose bindings all resolve against the object the caller passes in as
 * context.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for SyncReviewControl.xaml
    /// </summary>
    public partial class SyncReviewControl : UserControl
    {

        public SyncReviewControl(Object context)
        {
            InitializeComponent();
            DataContext = context;

        }

    }
}
