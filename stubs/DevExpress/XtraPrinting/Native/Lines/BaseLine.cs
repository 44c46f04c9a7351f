// Stands in for DevExpress.XtraPrinting.Native.Lines.BaseLine (DevExpress is not served): a line
// of an options dialog editing one property of the options (a caption and a box; a bare rule for
// a separator).
using System;
using System.Reflection;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting.Native.Lines
{
    public class BaseLine : FlowLayoutPanel, ILine
    {
        private readonly object m_options;
        private readonly PropertyInfo m_property;
        private readonly Control m_editor;

        public BaseLine(object options, PropertyInfo property)
        {
            m_options = options;
            m_property = property;
            AutoSize = true;
            if (property == null)
            {
                Controls.Add(new Label { BorderStyle = BorderStyle.Fixed3D, Height = 2, Width = 240 });
                return;
            }
            Controls.Add(new Label { Text = property.Name, AutoSize = true });
            object value = property.GetValue(options);
            if (property.PropertyType.IsEnum)
            {
                ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                box.Items.AddRange(Enum.GetNames(property.PropertyType));
                box.SelectedItem = value.ToString();
                m_editor = box;
            }
            else
                m_editor = new TextBox { Text = Convert.ToString(value) };
            Controls.Add(m_editor);
        }

        public void Apply()
        {
            if (m_property == null)
                return;
            // Only enum and string properties are written back here, so an edit to the image
            // Format is dropped; the DevExpress dialog does set the format.
            if (m_property.PropertyType.IsEnum)
                m_property.SetValue(m_options, Enum.Parse(m_property.PropertyType, (string)((ComboBox)m_editor).SelectedItem));
            else if (m_property.PropertyType == typeof(string))
                m_property.SetValue(m_options, m_editor.Text);
        }
    }
}
