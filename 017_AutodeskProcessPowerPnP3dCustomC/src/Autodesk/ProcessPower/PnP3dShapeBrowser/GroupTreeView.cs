/*
 * A WPF TreeView that copies its selected item into a bindable SelectedGroup dependency property,
 * so a view model can bind to the current selection. The constructor hooks SelectedItemChanged and
 * stores each new item in that property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dShapeBrowser
{
    public class GroupTreeView : TreeView
    {
        public GroupTreeView()
        {
            this.SelectedItemChanged += new RoutedPropertyChangedEventHandler<Object>(GroupTreeView_SelectedItemChanged);
        }

        void GroupTreeView_SelectedItemChanged(Object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            // The value flows only from the tree to the property: setting SelectedGroup does not
            // select anything in the tree.
            SelectedGroup = e.NewValue;
        }

        //------------------------------------------------------------
        public Object SelectedGroup
        {
            get
            {
                return base.GetValue(SelectedGroupProperty);
            }
            set
            {
                base.SetValue(SelectedGroupProperty, value);
            }
        }
        /// <summary>
        /// Registered as object with a default of null and no change callback.
        /// </summary>
        public static readonly DependencyProperty SelectedGroupProperty =
            DependencyProperty.Register("SelectedGroup",
                                        typeof(Object),
                                        typeof(GroupTreeView),
                                        new PropertyMetadata());

    }
}
