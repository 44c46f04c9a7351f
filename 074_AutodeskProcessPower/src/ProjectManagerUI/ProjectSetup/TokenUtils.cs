/*
 * Converts a label format into TokenItem lists for a WPF flow-document token editor, and back
 * again. The format is a string holding numbered placeholders, line-break markers and four-digit
 * code points, stored next to a separate list of field names. ParseTokens and
 * ParseUnicodePointsToTokens build tokens from format and fields, and
 * BuildFormatAndFieldsFromTokens writes them back. The remaining helpers read a Paragraph's
 * inlines: InlineUIContainers host token controls, Runs carry plain text, and Figures tagged with
 * TokenItems hold sub-token paragraphs, which ShowSubItems adds after an inserted LineBreak. Small
 * item classes and a value converter for combo boxes and dialogs close the file.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.TemplatePathHelper;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI.PnP3dLogging.Helpers;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.LinkedSupport;
using Autodesk.ProcessPower.ProjectManagerUI.Progress;
using Autodesk.ProcessPower.ProjectManagerUI.SinglePageWindow;
using Autodesk.ProcessPower.ProjectManagerUI.ValidationDialog;
using Autodesk.ProcessPower.ProjectPartsMgd;
using Autodesk.ProcessPower.ProjectViewsManager;
using Autodesk.ProcessPower.ProjectViewsManagerUI;
using Autodesk.ProcessPower.ProjectViewsManagerUI.PathDialogs;
using Autodesk.ProcessPower.ProjectViewsManagerUI.ProjectViewsSelection;
using Autodesk.ProcessPower.ProjectViewsManagerUI.UserControls;
using Autodesk.ProcessPower.ToolsManagement;
using Autodesk.ProcessPower.ToolsManagement.Menus.View_Models;
using Autodesk.ProcessPower.ToolsManagement.Views;
using Microsoft.Win32;
using PnIDCommandsUI;
using PnP3dProjectManagerUI.ProjectSetup;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using ContextMenu = System.Windows.Controls.ContextMenu;
using FileDialog = System.Windows.Forms.FileDialog;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using RadioButton = System.Windows.Controls.RadioButton;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using Separator = System.Windows.Controls.Separator;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class TokenUtils
    {
        /// <summary>
        /// Marker that separates lines inside a stored format; ParseTokens splits on it and
        /// BuildFormatAndFieldsFromTokens writes it for each line-break token.
        /// </summary>
        public const string LineBreak = "\\P";
        /// <summary>
        /// Joins class and property into one token name ("Class.Prop"); BuildToken writes it and
        /// GetDisplayName splits on it.
        /// </summary>
        public const string Connector = ".";
        public const string Whitespaces = "  ";
        public const string Lt = "&lt;";
        public const string Gt = "&gt;";
        /// <summary>
        /// Its length is what ConvertToUnicodeCharacter skips before reading the hex digits.
        /// </summary>
        public const string UnicodePrefix = @"\U+";
        private const string RegexPatternUnicode = @"(?i)\\U\+[A-Fa-f0-9]{4}";

        /// <summary>
        /// Lazily loaded cache shared by all callers; AddSubTokens reads the sub-token background
        /// brush from it.
        /// </summary>
        private static ResourceDictionary mResources;
        public static ResourceDictionary Resources
        {
            get
            {
                // Loaded on first access only; if the load does not yield a ResourceDictionary the
                // field stays null and the load is tried again on the next access.
                if (mResources == null)
                {
                    mResources = Application.LoadComponent(
                        new Uri("/PnP3dProjectManagerUI;component/ProjectSetup/Iso/IsometricTokenResources.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                return mResources;
            }
        }

        public static Figure GetFigure(TokenItem mainToken, Paragraph mPara)
        {
            if (mPara == null)
            {
                return null;
            }
            // Only Figure inlines are passed on, because sub-token blocks are stored as Figures
            // inside the main paragraph.
            var figures = mPara.Inlines?.Where(i => i is Figure)?.ToList();
            return GetFigure(mainToken, figures);
        }
        public static Figure GetFigure(TokenItem mainToken, List<Inline> figures)
        {
            if (mainToken == null || figures == null || figures.Count <= 0)
            {
                return null;
            }
            // Matching is by the figure's TokenItem KeyName against the main token's Name,
            // ignoring case; the first match wins and untagged figures or figures with other tags
            // never match.
            var fig = figures.Find(f =>
            {
                if (f.Tag != null)
                {
                    var tk = f.Tag as TokenItem;
                    if (tk != null)
                    {
                        return String.Compare(tk.KeyName, mainToken.Name, StringComparison.OrdinalIgnoreCase) == 0;
                    }
                }
                return false;
            }) as Figure;
            if (fig != null)
            {
                return fig;
            }
            return null;
        }
        /// <summary>
        /// Expects the layout used for token controls: an InlineUIContainer whose child is a
        /// StackPanel. Returns the first TextBlock among its children, or null when the container,
        /// panel or children are missing.
        /// </summary>
        public static TextBlock GetTokenNameControl(InlineUIContainer ic)
        {
            StackPanel panel = null;
            if (ic != null && ic.Child != null)
            {
                panel = ic.Child as StackPanel;
                if (panel != null && panel.Children != null && panel.Children.Count > 0)
                {
                    //get the token text block
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            TextBlock tokenName = null;
            foreach (var c in panel.Children)
            {
                TextBlock ctrl = c as TextBlock;
                if (ctrl != null)
                {
                    tokenName = ctrl;
                    break;
                }
            }
            return tokenName;
        }
        /// <summary>
        /// Same lookup as GetTokenNameControl, but returns the first ComboBox child of the hosted
        /// StackPanel.
        /// </summary>
        public static ComboBox GetComboBoxControl(InlineUIContainer ic)
        {
            StackPanel panel = null;
            if (ic != null && ic.Child != null)
            {
                panel = ic.Child as StackPanel;
                if (panel != null && panel.Children != null && panel.Children.Count > 0)
                {
                    //get the combox
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            ComboBox comboCtrl = null;
            foreach (var c in panel.Children)
            {
                ComboBox ctrl = c as ComboBox;
                if (ctrl != null)
                {
                    comboCtrl = ctrl;
                    break;
                }
            }
            return comboCtrl;
        }

        /// <summary>
        /// Joins display names in order and puts Environment.NewLine for each line-break token,
        /// e.g. ["Size", LB, "Spec"] gives "Size", newline, "Spec". Null or empty input gives null,
        /// not an empty string.
        /// </summary>
        public static string BuildTokenString(List<TokenItem> tokens)
        {
            if (tokens == null || tokens.Count <= 0)
            {
                return null;
            }
            string str = string.Empty;
            tokens.ForEach(t =>
            {
                if (t.IsLineBreak)
                {
                    str += System.Environment.NewLine;
                }
                else
                {
                    str += t.DisplayName;
                }
            });

            return str;
        }

        /// <summary>
        /// Builds in two passes: first the format is cut into ConnectionItems (literal text,
        /// placeholder or line break), then each is turned into a TokenItem. Example: format
        /// "A{0}B\P{1}" with fields [f0, f1] gives text "A", a field token, text "B", a line break,
        /// then a field token. Placeholders take fields strictly in the order they appear; the
        /// number inside the braces is not read.
        /// </summary>
        public static List<TokenItem> ParseTokens(string format, List<string> fields, bool supportSubItem = true)
        {
            if (String.IsNullOrWhiteSpace(format))
            {
                return null;
            }
            List<TokenItem> tokens = new List<TokenItem>();
            if (!String.IsNullOrEmpty(format))
            {
                List<string> descSplitStrs = new List<string>();
                // RemoveEmptyEntries drops empty segments, so two markers in a row or a leading
                // marker add no empty line.
                if (format.Contains(LineBreak))
                {
                    descSplitStrs = format.Split(new string[] { LineBreak }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
                else
                {
                    descSplitStrs.Add(format);
                }
                List<ConnectionItem> connItems = new List<ConnectionItem>();
                // Matches braces around zero or more digits, so "{}" also counts as a placeholder.
                string pattern = "[{]\\d*[}]";
                Regex regexKeyWord = new Regex(pattern);
                int nIndex = 0;
                descSplitStrs.ForEach(s =>
                {
                    int nDescIndex = 0;
                    // A line-break item goes between segments, never before the first, so N
                    // segments produce N-1 breaks.
                    if (nIndex > 0)
                    {
                        connItems.Add(new ConnectionItem() { IsLineBreak = true, IsToken = false });
                    }
                    var matches = regexKeyWord.Matches(s);

                    if (matches == null || matches.Count <= 0)
                    {
                        connItems.Add(new ConnectionItem() { IsToken = false, Item = s.Trim() });
                    }
                    else
                    {
                        // removeLen is where the previous match ended. For "A{0}B": the match is
                        // at 1, sub1 = "A", text "A" is added, then the token, and removeLen = 1 +
                        // 3 = 4; the tail s.Remove(0, 4) = "B" becomes trailing text.
                        int removeLen = 0;
                        for (int j = 0; j < matches.Count; j++)
                        {
                            var m = matches[j];
                            string sub1 = s.Remove(m.Index);
                            string subStrTemp = sub1;
                            if (removeLen > 0)
                            {
                                subStrTemp = sub1.Remove(0, removeLen);
                            }
                            // Text between placeholders is trimmed, and text that is blank after
                            // trimming is dropped, so spaces around placeholders do not survive a
                            // parse.
                            if (!string.IsNullOrEmpty(subStrTemp.Trim()))
                            {
                                connItems.Add(new ConnectionItem() { IsToken = false, Item = subStrTemp.Trim() });
                            }
                            connItems.Add(new ConnectionItem() { IsToken = true, Item = m.Value });
                            removeLen = sub1.Length + m.Value.Length;
                        }
                        string subStr = s.Remove(0, removeLen);
                        if (!string.IsNullOrEmpty(subStr.Trim()))
                        {
                            connItems.Add(new ConnectionItem() { IsToken = false, Item = subStr.Trim() });
                        }
                    }
                    nIndex++;
                });
                int fieldIndex = 0;
                connItems.ForEach(s =>
                {
                    if (s.IsToken)
                    {
                        string nm = string.Empty;
                        // fieldIndex moves on for every placeholder, even when no field is left or
                        // the resolved name is empty, which keeps later placeholders matched to
                        // their own positions; such a placeholder adds no token.
                        if (fields.Count > fieldIndex)
                        {
                            nm = ATRUtils.GetProperty(fields[fieldIndex]);
                        }
                        fieldIndex++;
                        if (!string.IsNullOrEmpty(nm))
                        {
                            // Field tokens get a remove button. Their display name comes from
                            // GetDisplayName, and IsKey is set only for the two client key names
                            // when supportSubItem is true.
                            tokens.Add(new TokenItem()
                            {
                                Name = nm,
                                DisplayName = GetDisplayName(nm),
                                HasRemoveButton = true,
                                ControlType = TokenControlType.General,
                                IsKey = IsClientKey(nm, supportSubItem)
                            });
                        }
                    }
                    else
                    {
                        if (s.IsLineBreak)
                        {
                            // Line breaks are kept as tokens so that
                            // BuildFormatAndFieldsFromTokens can write the marker back.
                            tokens.Add(new TokenItem()
                            {
                                IsLineBreak = true,
                                HasRemoveButton = false //not intended to be manually removed
                            });
                        }
                        else
                        {
                            //search unicode points if have
                            if (!string.IsNullOrEmpty(s.Item))
                            {
                                // Literal text is split further so that embedded code points
                                // become their own symbol tokens.
                                var subToks = ParseUnicodePointsToTokens(s.Item);
                                tokens.AddRange(subToks);
                            }
                        }
                    }
                });
            }
            return tokens;
        }

        /// <summary>
        /// Splits text into plain-text tokens and code-point symbol tokens, using the same
        /// cut-by-match-offset walk as ParseTokens. Example: "ab\U+0041cd" gives "ab", a symbol
        /// named "\U+0041" that displays "A", and "cd". With no match, the whole string becomes one
        /// token with no remove button. Null or empty input gives null.
        /// </summary>
        public static List<TokenItem> ParseUnicodePointsToTokens(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            List<TokenItem> tokens = new List<TokenItem>();
            Regex expr = new Regex(RegexPatternUnicode);
            MatchCollection matches = expr.Matches(name);
            if (matches == null || matches.Count <= 0)
            {
                tokens.Add(new TokenItem() { Name = name, DisplayName = name, HasRemoveButton = false });
                return tokens;
            }

            int removeLen = 0;
            for (int j = 0; j < matches.Count; j++)
            {
                var m = matches[j];
                string sub1 = name.Remove(m.Index);
                string subStrTemp = sub1;
                if (removeLen > 0)
                {
                    subStrTemp = sub1.Remove(0, removeLen);
                }
                if (!string.IsNullOrEmpty(subStrTemp.Trim()))
                {
                    tokens.Add(new TokenItem() { Name = subStrTemp.Trim(), DisplayName = subStrTemp.Trim() });
                }
                // The symbol keeps the raw escape as its Name, so BuildFormatAndFieldsFromTokens
                // writes it back into the format unchanged; only DisplayName holds the real
                // character.
                tokens.Add(new TokenItem()
                {
                    Name = m.Value,
                    DisplayName = ConvertToUnicodeCharacter(m.Value),
                    IsUnicodeSymbol = true,
                    ControlType = TokenControlType.General,
                });
                removeLen = sub1.Length + m.Value.Length;
            }
            string subStr = name.Remove(0, removeLen);
            if (!string.IsNullOrEmpty(subStr.Trim()))
            {
                tokens.Add(new TokenItem() { Name = subStr.Trim(), DisplayName = subStr.Trim() });
            }
            return tokens;
        }

        /// <summary>
        /// Trims, skips the prefix length, and parses the rest as hex under the invariant culture,
        /// e.g. "\U+0041" gives 0x41 = 65, which becomes "A". If parsing or conversion fails, the
        /// input is returned unchanged.
        /// </summary>
        public static string ConvertToUnicodeCharacter(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            string unicode = name;
            int decValue = 0;
            if (int.TryParse(name.Trim().Substring(UnicodePrefix.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out decValue))
            {
                try
                {
                    unicode = new string(Convert.ToChar(decValue), 1);
                }
                catch { };
            }
            return unicode;
        }

        /// <summary>
        /// True when the text contains at least one four-digit code-point escape.
        /// </summary>
        public static bool HasUnicodePoint(string name)
        {
            Regex expr = new Regex(RegexPatternUnicode);
            MatchCollection matches = expr.Matches(name);
            if (matches == null || matches.Count <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// With bCheck false the result is always false; otherwise the name must equal one of the
        /// two reference names, ignoring case.
        /// </summary>
        public static bool IsClientKey(string name, bool bCheck = true)
        {
            return bCheck && (string.Compare(name, "PIPELINE-REFERENCE", StringComparison.OrdinalIgnoreCase) == 0 ||
                   string.Compare(name, "CONNECTION-REFERENCE", StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// A name with exactly two non-empty parts around the connector, e.g. "Pipe.Size", is
        /// resolved through PnP3dUtils.GetDisplayName(class, property); a name with no connector or
        /// another part count, e.g. "A.B.C", is returned as is.
        /// </summary>
        private static string GetDisplayName(string name)
        {
            if (name.Contains(TokenUtils.Connector))
            {
                string[] strs = name.Split(new string[] { TokenUtils.Connector }, StringSplitOptions.RemoveEmptyEntries);
                if (strs == null || strs.Length != 2)
                {
                    return name;
                }
                return PnP3dUtils.GetDisplayName(strs[0], strs[1]);
            }
            else
            {
                return name;
            }
        }
        /// <summary>
        /// Reports whether the inline next to the caret on each side is a hosted token control, so
        /// the caller can tell whether spacing is needed on that side. Tokens with ControlType None
        /// always get (false, false).
        /// </summary>
        public static (bool bLeftWhiteSpace, bool bRightWhiteSpace) CheckWhitespaces(TextPointer curPos, TokenItem t)
        {
            if (t.ControlType == TokenControlType.None)
            {
                return (false, false);
            }
            bool bLeftWhiteSpace = false;
            bool bRightWhiteSpace = false;
            Inline left = null;
            Inline right = null;
            DependencyObject father = curPos.Parent;
            if (father == null)
            {
                return (bLeftWhiteSpace, bRightWhiteSpace);
            }


            // With the caret directly in a paragraph, the neighbours are the adjacent elements
            // themselves.
            if (father is Paragraph)
            {
                left = curPos.GetAdjacentElement(LogicalDirection.Backward) as Inline;

                right = curPos.GetAdjacentElement(LogicalDirection.Forward) as Inline;
            }

            Run run = father as Run;
            if (run != null)
            {
                // The offset from the caret back to the run start is zero or negative, hence Abs,
                // and that gives the caret's character index in the run. Example: caret after "ab"
                // in "abcd" gives index 2, left "ab" and right "cd".
                int nIndex = Math.Abs(curPos.GetOffsetToPosition(run.ContentStart));
                string leftStr2 = run.Text.Substring(0, nIndex);
                string rightStr2 = run.Text.Remove(0, nIndex);

                // Only when the caret sits at a run edge is the neighbour a real inline
                // (PreviousInline or NextInline); inside the text the neighbour is a new Run built
                // from the split half, which is never an InlineUIContainer.
                if (string.IsNullOrEmpty(leftStr2))
                {
                    left = run.PreviousInline;
                }
                else
                {
                    left = new Run(leftStr2);
                    (left as Run).Foreground = run.Foreground;
                }

                if (string.IsNullOrEmpty(rightStr2))
                {
                    right = run.NextInline;
                }
                else
                {
                    right = new Run(rightStr2);
                    (right as Run).Foreground = run.Foreground;
                }
            }
            if (left != null && left is InlineUIContainer)
            {
                bLeftWhiteSpace = true;
            }

            if (right != null && right is InlineUIContainer)
            {
                bRightWhiteSpace = true;
            }
            return (bLeftWhiteSpace, bRightWhiteSpace);
        }

        /// <summary>
        /// True only when the paragraph's last inline is an InlineUIContainer, that is, the text
        /// would be appended right after a token control; ControlType None, a null paragraph and an
        /// empty paragraph give false.
        /// </summary>
        public static bool CheckWhitespaces(Paragraph para, TokenItem t)
        {
            if (t.ControlType == TokenControlType.None)
            {
                return false;
            }
            if (para == null)
            {
                return false;
            }
            if (para.Inlines == null || para.Inlines.Count == 0)
            {
                return false;
            }

            //check if the previous tokens have white space
            if (para.Inlines.Count > 0 && para.Inlines.LastInline is InlineUIContainer)
            {
                //have white space, such as tab
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts one block of sub-tokens per profile under the token whose toggle button was
        /// pressed. The Figure is passed by ref, so the first profile creates it and each later
        /// profile adds a paragraph to the same figure.
        /// </summary>
        public static void ShowSubItems(ToggleButton btn, TokenItem item, List<TokenProfile> profiles)
        {
            var tb = PrepareAddingSubTokens(btn, item);
            if (tb == null)
            {
                return;
            }
            Figure fig = null;
            profiles?.ForEach(p =>
            {
                AddTokenProfile(item, tb, p, ref fig);
            });
        }
        /// <summary>
        /// Same as the profile overload, but with a single token list and therefore one
        /// sub-paragraph.
        /// </summary>
        public static void ShowSubItems(ToggleButton btn, TokenItem item, List<TokenItem> tokens)
        {
            var tb = PrepareAddingSubTokens(btn, item);
            if (tb == null)
            {
                return;
            }
            Figure fig = null;
            AddSubTokens(item, tb, tokens, ref fig);
        }

        /// <summary>
        /// Walks up from the toggle button: button, then StackPanel, then InlineUIContainer, and
        /// the panel's Tag must hold the IsoTokenTextBox. Any missing link returns null and nothing
        /// is inserted.
        /// </summary>
        private static IsoTokenTextBox PrepareAddingSubTokens(ToggleButton btn, TokenItem item)
        {
            if (btn == null || item == null)
            {
                return null;
            }
            //find its panel
            var parent = btn.Parent as StackPanel;
            if (parent == null)
            {
                return null;
            }
            var uiItem = parent.Parent as InlineUIContainer;
            if (uiItem == null)
            {
                return null;
            }

            var tb = parent.Tag as IsoTokenTextBox;
            if (tb == null || tb.Document == null)
            {
                return null;
            }
            // The caret goes right after the token's container so that the line break, and then
            // the figure, follow that token.
            tb.CaretPosition = uiItem.ContentEnd;

            // The break is tagged as a sub item whose KeyName is the parent token's name;
            // GetTokenItem skips such tags when it collects main tokens.
            TokenItem tag = new TokenItem() { IsSubItem = true, KeyName = item.Name, Name = item.Name }; //NOTE: here KeyName is set to client key

            //add a line break to ensure the token is on a new line
            var nlb = new LineBreak(tb.CaretPosition.GetInsertionPosition(LogicalDirection.Forward));

            nlb.Tag = tag;

            // The caret is left after the break, and AddSubTokens inserts the figure at that
            // caret.
            tb.CaretPosition = nlb.ContentEnd;
            return tb;
        }
        public static void AddTokenProfile(TokenItem item, IsoTokenTextBox tb, TokenProfile profile, ref Figure figure)
        {
            if (item == null || tb == null || profile == null)
            {
                return;
            }
            AddSubTokens(item, tb, profile.Tokens, ref figure);
        }
        /// <summary>
        /// Builds a paragraph from the sub-tokens and puts it into a Figure anchored left at the
        /// paragraph top. The figure is created at the caret when the ref is null, otherwise the
        /// paragraph is appended to the existing figure. The figure's Tag carries KeyName = parent
        /// name, which is what GetFigure and FindSubParagraph(key) match on.
        /// </summary>
        private static void AddSubTokens(TokenItem item, IsoTokenTextBox tb, List<TokenItem> subTokens, ref Figure figure)
        {
            if (item == null || tb == null)
            {
                return;
            }
            //start new paragraph
            Paragraph subPara = new Paragraph
            {
                Tag = item,
                FontFamily = new FontFamily("/Fonts/#Artifakt Element"),
                FontSize = 12
            };
            subPara.LineHeight += 5;

            tb.AddTokensToParagraph(subTokens, subPara);
            //add a sub-item
            TokenItem subTag = new TokenItem() { IsSubItem = true, KeyName = item.Name, Name = item.Name, IsEnabled = item.IsEnabled };

            if (figure == null)
            {
                figure = new Figure(subPara, tb.CaretPosition.GetInsertionPosition(LogicalDirection.Forward));
                figure.HorizontalAnchor = FigureHorizontalAnchor.ColumnLeft;
                figure.VerticalAnchor = FigureVerticalAnchor.ParagraphTop;
                figure.Background = Resources["SubTokenBackgroundBrush"] as SolidColorBrush;
                figure.Tag = subTag;
                figure.Width = new FigureLength(10000, FigureUnitType.Page);
            }
            else
            {
                figure.Blocks.Add(subPara);
            }

            // Enabled state follows the parent token on every call, also when an existing figure
            // is reused.
            figure.IsEnabled = item.IsEnabled;
            //set caret at the end of the figure
            tb.CaretPosition = figure.ContentEnd;
        }

        /// <summary>
        /// Returns null when propName is empty. With a class the name becomes "Class.Prop" through
        /// the connector, which is the form GetDisplayName splits again; without a class it is just
        /// the property name.
        /// </summary>
        public static TokenItem BuildToken(string propName, string className, string displayName, bool bIsSymbol = false)
        {
            if (string.IsNullOrEmpty(propName))
            {
                return null;
            }
            TokenItem it = new TokenItem();
            it.ControlType = TokenControlType.General;
            if (string.IsNullOrEmpty(className))
            {
                it.Name = propName;
            }
            else
            {
                it.Name = className + TokenUtils.Connector + propName;
            }
            it.DisplayName = displayName;
            //check if it is a unicode symbol
            it.IsUnicodeSymbol = bIsSymbol;
            return it;
        }

        /// <summary>
        /// Get token item from span(Inline)
        /// </summary>
        /// <param name="inline"></param>
        /// <returns></returns>
        public static TokenItem GetTokenItem(Inline inline, bool bForMain = true)
        {
            if (inline == null)
            {
                return null;
            }
            TokenItem it = null;
            var tag = inline.Tag;
            if (tag == null)
            {
                Run run = inline as Run;
                if (run != null)
                {
                    TokenItem itm = new TokenItem() { HasRemoveButton = false, DisplayName = run.Text, Name = run.Text };
                    run.Tag = itm;
                    it = itm;
                }
            }
            else
            {
                TokenItem tk = tag as TokenItem;
                if (tk != null)
                {
                    // When collecting main tokens, sub-item tags (line breaks and figures inserted
                    // by PrepareAddingSubTokens and AddSubTokens) are left out.
                    if (bForMain && tk.IsSubItem)
                    {
                        return it;
                    }
                    Run run = inline as Run;
                    if (run != null)
                    {
                        // A tagged whitespace Run gives null, so it never becomes a token.
                        if (tk.IsWhitespace)
                        {
                            return it;
                        }
                        else
                        {
                            // For any other tagged Run the tag is replaced by a new text token
                            // built from the current Run text, so edits typed into the run are
                            // picked up.
                            tk = new TokenItem() { Name = run.Text, DisplayName = run.Text, HasRemoveButton = false };
                            run.Tag = tk;
                        }
                    }
                    it = tk;
                }
            }
            return it;
        }

        /// <summary>
        /// Figures are skipped for main tokens, and inlines that give no token are dropped. Null or
        /// empty input gives null rather than an empty list.
        /// </summary>
        public static List<TokenItem> GetTokenItems(List<Inline> inlines, bool bForMain = true)
        {
            if (inlines == null || inlines.Count <= 0)
            {
                return null;
            }
            List<TokenItem> tokens = new List<TokenItem>();
            foreach (var i in inlines)
            {
                if (bForMain && i is Figure)
                {
                    continue;
                }
                TokenItem it = GetTokenItem(i, bForMain);
                if (it != null)
                {
                    tokens.Add(it);
                }
            }
            return tokens;
        }

        public static List<TokenItem> GetTokenItems(InlineCollection inlines, bool bForMain = true)
        {
            return GetTokenItems(inlines?.ToList(), bForMain);
        }


        /// <summary>
        /// Get subparagraph of paragraph with specific type
        /// </summary>
        /// <param name="parentPara"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Paragraph FindSubParagraph(Paragraph parentPara, KeyTokenType type)
        {
            if (parentPara == null)
            {
                return null;
            }
            Paragraph subPara = null;
            if (parentPara != null && parentPara.Inlines != null &parentPara.Inlines.Count > 0)
            {
                foreach (var t in parentPara.Inlines)
                {
                    Figure fig = t as Figure;
                    if (fig != null && fig.Tag != null)
                    {
                        var tag = fig.Tag as TokenItem;
                        if (tag != null && tag.KeyType == type)
                        {
                            subPara = fig.Blocks?.FirstBlock as Paragraph;
                            break;
                        }
                    }
                }
            }
            return subPara;
        }

        /// <summary>
        /// Get all subparagraph of paragraph
        /// </summary>
        /// <param name="parentPara"></param>
        /// <returns></returns>
        public static List<Paragraph> FindParagraphsForKeys(Paragraph parentPara)
        {
            if (parentPara == null)
            {
                return null;
            }
            List<Paragraph> paras = new List<Paragraph>();
            if (parentPara != null && parentPara.Inlines != null & parentPara.Inlines.Count > 0)
            {
                foreach (var t in parentPara.Inlines)
                {
                    Figure fig = t as Figure;
                    if (fig != null)
                    {
                        var para = fig.Blocks?.FirstBlock as Paragraph;
                        if (para != null)
                        {
                            paras.Add(para);
                        }
                    }
                }
            }
            return paras;
        }

        /// <summary>
        /// Check if key exists in a paragraph
        /// </summary>
        /// <param name="parentPara"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool DoesKeyTokenExist(Paragraph parentPara, string key)
        {
            if (parentPara == null || string.IsNullOrEmpty(key))
            {
                return false;
            }
            // Only main tokens are checked, because figures and sub-item inlines are filtered out;
            // names are compared ignoring case.
            var tokens = TokenUtils.GetTokenItems(parentPara.Inlines);
            if (tokens == null || tokens.Count <= 0)
            {
                return false;
            }
            return tokens.Any(t => string.Compare(t.Name, key, StringComparison.OrdinalIgnoreCase) == 0);
        }


        /// <summary>
        /// Get subparagraph of paragraph with specific key name
        /// </summary>
        /// <param name="parentPara"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static Paragraph FindSubParagraph(Paragraph parentPara, string key)
        {
            if (parentPara == null)
            {
                return null;
            }
            Paragraph subPara = null;
            if (parentPara != null && parentPara.Inlines != null & parentPara.Inlines.Count > 0)
            {
                foreach (var t in parentPara.Inlines)
                {
                    Figure fig = t as Figure;
                    if (fig != null && fig.Tag != null)
                    {
                        var tag = fig.Tag as TokenItem;
                        if (tag != null && string.Compare(tag.KeyName, key, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            subPara = fig.Blocks?.FirstBlock as Paragraph;
                            break;
                        }
                    }
                }
            }
            return subPara;
        }

        /// <summary>
        /// Fields like class.property/&lt;\P&gt;
        /// </summary>
        /// <param name="tokens"></param>
        /// <returns></returns>
        public static (string Format, Collection<string> Fields) BuildFormatAndFieldsFromTokens(List<TokenItem> tokens)
        {
            string format = string.Empty;
            Collection<string> fields = new Collection<string>();
            if (tokens == null || tokens.Count <= 0)
            {
                // Empty input gives a single space as the format, as does an empty result further
                // down.
                return (" ", fields);
            }

            int nToken = 0;//token index
            bool bIsPreLinebreak = false;
            tokens.ForEach(t =>
            {
                // Unicode symbols need a ControlType other than None to reach this branch, which
                // ParseUnicodePointsToTokens sets; they take no placeholder and no field slot.
                if (t.ControlType != TokenControlType.None)
                {
                    if (t.IsUnicodeSymbol)
                    {
                        format += t.Name;
                    }
                    else
                    {
                        fields.Add(t.Name);
                        //build format
                        string idx = "{" + nToken.ToString() + "}";
                        if (bIsPreLinebreak)
                        {
                            format += idx;
                            bIsPreLinebreak = false;
                        }
                        else
                        {
                            format += idx;
                        }
                        nToken++;
                    }
                }
                else
                {
                    if (t.IsLineBreak)
                    {
                        // Trailing whitespace before a line break is trimmed, so a line never ends
                        // with spaces in the stored format.
                        format = format.TrimEnd(); //trim the format to ensure line break doesn't have extra space
                        format += LineBreak;
                        bIsPreLinebreak = true;
                    }
                    else
                    {
                        format += t.Name; //plain text
                    }
                }

            });
            if (string.IsNullOrEmpty(format))
            {
                format = " ";
            }
            return (format, fields);
        }
    }

    /// <summary>
    /// Combo-box entry for tokens; ToString returns DisplayName, so that is the text shown.
    /// </summary>
    public class TokenComboBoxItem : DataSourceItem
    {
        public string DisplayName { get; set; }
        public string Prefix { get; set; }
        private bool m_bIsEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return m_bIsEnabled;
            }
            // Raises the change notification on every set, even when the value is unchanged.
            set
            {
                m_bIsEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
    public class PropertyValueItem
    {
        public string PickListName { get; set; }
        public string Value { get; set; }
        public string DisplayValue { get; set; }
        /// <summary>
        /// Only the "NominalDiameters" pick list (ordinal, case-sensitive) shows DisplayValue;
        /// every other list shows the raw Value.
        /// </summary>
        public override string ToString()
        {
            if (string.Compare(PickListName, "NominalDiameters", StringComparison.Ordinal) == 0)
            {
                return DisplayValue;
            }
            else
            {
                return Value;
            }
        }
    }

    public class EndTypeItem : IAddDialogToken
    {
        public string Name
        {
            get
            {
                // Name is looked up in the end-type dictionary by the current DisplayName and is
                // empty when that name is not a key.
                if (StaticResource.EndTypeDictionary.ContainsKey(DisplayName))
                {
                    return StaticResource.EndTypeDictionary[DisplayName];
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string DisplayName { get; set; }
        /// <summary>
        /// DisplayName comes from the end-type name list at the given index; when the index is past
        /// the end it stays null.
        /// </summary>
        public EndTypeItem(int displayIndex = 0)
        {
            if (StaticResource.EndTypeNames.Count > displayIndex)
            {
                this.DisplayName = StaticResource.EndTypeNames[displayIndex];
            }
        }
    }

    public class OperatorItem : IAddDialogToken
    {
        public string Name { get; set; }
        /// <summary>
        /// Static field set from localized resources, holding the text of the "or" operator.
        /// </summary>
        public static string OR = Local_Resources.Isometric_Anchors_Operator_Or;
        public OperatorItem(string operatorName)
        {
            Name = operatorName;
        }
    }
    public class PropertyValueConverter : IValueConverter
    {
        /// <summary>
        /// Binds a PropertyValueItem as its display string, following the pick-list rule in its
        /// ToString; other values pass through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PropertyValueItem item = value as PropertyValueItem;
            if (item != null)
            {
                return item.ToString();
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Value is set, so PickListName is null and ToString on the result returns Value.
            return new PropertyValueItem() { Value = value.ToString() };
        }
    }

}
