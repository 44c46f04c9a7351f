using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dPipeRoutingUI.PropertyGrid
{
    /// <summary>
    /// The frame of a property grid: a title, a two-column grid (m_Grid) for label and value
    /// controls, and below it the content object a derived grid puts there. Its resources hold the
    /// styles of the grid's labels and value boxes (PropLabelStyle, PropValueComboBoxStyle,
    /// PropValueTextBoxStyle, PropValueCheckBoxStyle).
    /// </summary>
    public class PropertyGridBase : UserControl
    {
        internal Grid m_Grid = new Grid();
        private TextBlock m_title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(2) };
        private ContentPresenter m_content = new ContentPresenter();

        public PropertyGridBase()
        {
            m_Grid.ColumnDefinitions.Add(new ColumnDefinition());
            m_Grid.ColumnDefinitions.Add(new ColumnDefinition());
            Resources["PropLabelStyle"] = MarginStyle(typeof(Label));
            Resources["PropValueComboBoxStyle"] = MarginStyle(typeof(ComboBox));
            Resources["PropValueTextBoxStyle"] = MarginStyle(typeof(TextBox));
            Resources["PropValueCheckBoxStyle"] = MarginStyle(typeof(CheckBox));
            StackPanel panel = new StackPanel();
            panel.Children.Add(m_title);
            panel.Children.Add(m_Grid);
            panel.Children.Add(m_content);
            Content = panel;
        }

        public string Title
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public object ContentObject
        {
            get { return m_content.Content; }
            set { m_content.Content = value; }
        }

        private static Style MarginStyle(Type controlType)
        {
            Style style = new Style(controlType);
            style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(2)));
            return style;
        }
    }
}
