using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Autodesk.ProcessPower.PnP3dIsoUI.IsoWizard
{
    /// <summary>
    /// A text line in which each occurrence of Variable (a name such as the page's display name) stands out:
    /// bold when BoldFont is true, else italic. 074's theme page shows the theme filters with it.
    /// </summary>
    public class VariableTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(VariableTextBlock), new PropertyMetadata(string.Empty, OnChanged));
        public static readonly DependencyProperty VariableProperty = DependencyProperty.Register("Variable", typeof(string), typeof(VariableTextBlock), new PropertyMetadata(string.Empty, OnChanged));
        public static readonly DependencyProperty BoldFontProperty = DependencyProperty.Register("BoldFont", typeof(bool), typeof(VariableTextBlock), new PropertyMetadata(true, OnChanged));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Variable
        {
            get => (string)GetValue(VariableProperty);
            set => SetValue(VariableProperty, value);
        }

        public bool BoldFont
        {
            get => (bool)GetValue(BoldFontProperty);
            set => SetValue(BoldFontProperty, value);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = (VariableTextBlock)d;
            var textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap };
            string text = block.Text ?? string.Empty;
            string variable = block.Variable;
            int start = 0;
            if (!string.IsNullOrEmpty(variable))
            {
                int at;
                while ((at = text.IndexOf(variable, start, StringComparison.Ordinal)) >= 0)
                {
                    if (at > start)
                        textBlock.Inlines.Add(new Run(text.Substring(start, at - start)));
                    var run = new Run(variable);
                    textBlock.Inlines.Add(block.BoldFont ? new Bold(run) : (Inline)new Italic(run));
                    start = at + variable.Length;
                }
            }
            if (start < text.Length)
                textBlock.Inlines.Add(new Run(text.Substring(start)));
            block.Content = textBlock;
        }
    }
}
