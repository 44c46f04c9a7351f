using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsoTokenTextBox
    {
        /// <summary>
        /// Puts a token as a control in the text: an InlineUIContainer tagged with the token, holding a StackPanel (tagged
        /// with the text box) of the token's name (TextBlock), its drop-down (ComboBox, for ComboBox tokens), the arrow that
        /// shows its sub-items and its remove button, as TokenUtils reads them back. The token goes at the end of para, or
        /// at tb's caret (which then moves after it) when para is null.
        /// </summary>
        public void AddToken(TokenItem t, RichTextBox tb, Paragraph para = null)
        {
            if (t == null || tb == null)
                return;
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Tag = tb, IsEnabled = t.IsEnabled };
            panel.Children.Add(new TextBlock { Text = t.DisplayName, VerticalAlignment = VerticalAlignment.Center });
            if (t.ControlType == TokenControlType.ComboBox && t.DropDownItems != null)
            {
                var combo = new ComboBox { ItemsSource = t.DropDownItems, DisplayMemberPath = "DisplayName", Tag = t };
                if (t.CombobboxWidth > 0)
                    combo.Width = t.CombobboxWidth;
                combo.Visibility = t.ShowSelectionBoxInComboBox ? Visibility.Visible : Visibility.Collapsed;
                combo.SelectionChanged += ComboBox_SelectionChanged;
                panel.Children.Add(combo);
            }
            if (t.IsKey && t.ShowExpandArrowButton)
            {
                var arrow = new ToggleButton { Content = "\u25BE", Tag = t, IsChecked = t.ShowSubItemsByDefault };
                arrow.Checked += (s, e) => ArrowBtnCheckedAction?.Invoke(s, e);
                arrow.Unchecked += (s, e) => ArrowBtnUnCheckedAction?.Invoke(s, e);
                panel.Children.Add(arrow);
            }
            if (t.HasRemoveButton && t.Removable)
            {
                var remove = new Button { Content = "\u00D7", Tag = t };
                remove.Click += (s, e) => RemoveBtnClickedAction?.Invoke(s, e);
                panel.Children.Add(remove);
            }
            InlineUIContainer container;
            if (para != null)
            {
                container = new InlineUIContainer(panel);
                para.Inlines.Add(container);
            }
            else
            {
                container = new InlineUIContainer(panel, tb.CaretPosition.GetInsertionPosition(LogicalDirection.Forward));
                tb.CaretPosition = container.ContentEnd;
            }
            container.BaselineAlignment = BaselineAlignment.Center;
            container.Tag = t;
        }
    }
}
