 /*
  * Attached property that lets a binding supply a TextBlock's inline runs. Whenever the value
  * changes, the TextBlock's existing inlines are replaced by the new sequence.
  */
 using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    public static class TextBlockExtensions
    {
        public static readonly DependencyProperty InlinesProperty =
            DependencyProperty.RegisterAttached(
                "Inlines",
                typeof(IEnumerable<Inline>),
                typeof(TextBlockExtensions),
                new PropertyMetadata(null, OnInlinesChanged)
            );

        public static IEnumerable<Inline> GetInlines(DependencyObject obj)
        {
            return (IEnumerable<Inline>)obj.GetValue(InlinesProperty);
        }

        public static void SetInlines(DependencyObject obj, IEnumerable<Inline> value)
        {
            obj.SetValue(InlinesProperty, value);
        }

        private static void OnInlinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBlock textBlock)
            {
                var inlines = e.NewValue as IEnumerable<Inline>;
                // A null new value, or use on anything other than a TextBlock, leaves the current
                // inlines untouched rather than clearing them.
                if (inlines != null)
                {
                    // Clearing first means a rebind replaces the content instead of appending to
                    // it.
                    textBlock.Inlines.Clear();
                    textBlock?.Inlines.AddRange(inlines);
                }
            }
        }
    }
}
