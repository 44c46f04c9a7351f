/*
 * Extends RichTextBox with a searchedText dependency property, and every change to it
 * re-highlights the document. The change callback passes the control to ApplyHighlight. That
 * method clears all background and bold formatting, then compiles the trimmed text as a
 * case-insensitive regular expression. It walks the document's text runs with a TextPointer and
 * collects one TextRange per match, and only then paints each range yellow. Matching is done run
 * by run, so a match that crosses a formatting boundary is not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

// http://stackoverflow.com/questions/4622860/highlight-text-in-a-wpf-richtextbox
namespace IsoConfigEditor
{
  public class HighlightRichTextBox:RichTextBox
  {
    public HighlightRichTextBox()
      : base()
    {
    }
    public string searchedText
    {
      get { return (string)GetValue(searchedTextProperty); }
      set { SetValue(searchedTextProperty, value); }
    }

    public static readonly DependencyProperty searchedTextProperty;
    static HighlightRichTextBox()
    {
      searchedTextProperty = DependencyProperty.Register(
           "searchedText", typeof(string), typeof(HighlightRichTextBox),
           new FrameworkPropertyMetadata(string.Empty,
               FrameworkPropertyMetadataOptions.AffectsRender, UpdateHighlighting));
    }
      
    static void UpdateHighlighting(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ApplyHighlight(d as HighlightRichTextBox);
    }


    public static void ApplyHighlight(HighlightRichTextBox rtb)
    {
      // Surrounding spaces are ignored, so "  abc " is searched as "abc".
      string searchedText = rtb.searchedText.Trim();
      // Resetting the whole document first removes earlier highlights even when the new text is
      // filtered out or fails to compile.
      rtb.SelectAll();
      rtb.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.BackgroundProperty, new SolidColorBrush(System.Windows.Media.Colors.Transparent));
      rtb.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.FontWeightProperty, FontWeights.Normal);

      if (!searchedText.Equals(Properties.Resources.IDS_ISO_SEARCH) &&     // filter search dialog stuff
          !searchedText.Equals("\\"))                                     // also filter one backslash
      {

        Regex regEx;
        try
        {
          regEx = new Regex(searchedText, System.Text.RegularExpressions.RegexOptions.IgnoreCase | 
                                          System.Text.RegularExpressions.RegexOptions.Compiled);
        }
        catch (ArgumentException)
        {
          // Text that is not a valid pattern, such as an unclosed bracket, leaves the document
          // unhighlighted.
          return;
        }
        TextPointer navigator = rtb.Document.ContentStart;
        List<TextRange> highlights = new List<TextRange>(); 

        while (navigator != null)
        {
          if (navigator.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
          {
            var textRun = navigator.GetTextInRun(LogicalDirection.Forward);
            // Match indices are relative to the run, so searching the run "xabyab" for "ab" yields
            // offsets 1 and 4 from the navigator, each of length 2.
            foreach (Match regExMatch in regEx.Matches(textRun))
            {
              var rangeTextStarts = navigator.GetPositionAtOffset(regExMatch.Index);
              var rangeTextEnds = rangeTextStarts.GetPositionAtOffset(regExMatch.Length);
              var textRange = new TextRange(rangeTextStarts, rangeTextEnds);
              highlights.Add(textRange);              
            }
          }
          navigator = navigator.GetNextContextPosition(LogicalDirection.Forward);
        }


        // Formatting is applied only after the walk, so splitting runs cannot change the document
        // under the navigator.
        foreach (var range in highlights)
        {
          range.ApplyPropertyValue(System.Windows.Documents.TextElement.BackgroundProperty, new SolidColorBrush(System.Windows.Media.Colors.Yellow));
        }
      }
    }

    private void ClearHighlight()
    {
      SelectAll();
    }

  }
}
