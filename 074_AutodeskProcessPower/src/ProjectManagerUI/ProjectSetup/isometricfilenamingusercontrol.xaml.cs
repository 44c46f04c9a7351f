/*
 * Lets the user build the isometric file name from property tokens followed by a fixed suffix
 * token in a token text box, and keeps a sample name and the stored settings in step. The owner
 * calls UpdateModelItems to supply the known and candidate property lists and the last attribute
 * id, and UpdateTokenTextBox to load tokens and append the suffix. Each edit (drop, token removal,
 * added property, lost focus) runs Update, which trims anything after the suffix, reads property
 * and delimiter pairs from the document, refreshes the sample text and writes the pairs to the
 * settings. Properties added through the dialog get new attribute entries that SaveAttributes
 * later writes to the attribute table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using AdWin = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPIsoCore;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using System.Xml.Serialization;

using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnP3dIsoUI.UI;

using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.PnPFileExtension;

using Autodesk.ProcessPower.Iso.Config;
using PnPSetting = Autodesk.ProcessPower.ProjectManager.PnPSetting;

using Autodesk.ProcessPower.Windows;

using Autodesk.ProcessPower.PnP3dAppServices;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    using static Autodesk.ProcessPower.PnP3dIsoUI.PnPIsoSettingsAccess;

    /// <summary>
    /// Interaction logic for IsometricFileNamingUserControl.xaml
    /// </summary>
    public partial class IsometricFileNamingUserControl : UserControl
    {
        /// <summary>
        /// Properties already mapped to attributes; CacheNewItem appends to it, so the list object
        /// passed to UpdateModelItems grows too.
        /// </summary>
        List<ModelPropertyItem> m_existingItems = null;
        /// <summary>
        /// Every selectable property, searched when a chosen property is not in the existing list.
        /// </summary>
        List<ModelPropertyItem> m_allItems = null;
        /// <summary>
        /// Attribute entries created since the last save; SaveAttributes writes and then clears
        /// them.
        /// </summary>
        List<ATRData> m_newAddedProperties = new List<ATRData>();
        private IsometricPaths m_parent = null;
        /// <summary>
        /// Combo index of the suffix token, used to pick the suffix sample; it starts at 0 and
        /// changes only when the combo selection changes.
        /// </summary>
        private int m_suffixIndex;

        public const string SuffixTokenName = "Suffix";

        /// <summary>
        /// Highest attribute id handed out so far; each new property increments it before building
        /// its entry, so ids stay unique within this control.
        /// </summary>
        private int m_attributeId;
        private const string P3dLineGroupClassName = "P3dLineGroup"; // this is the className for all pipe
        public IsometricFileNamingUserControl(IsometricPaths parent)
        {
            InitializeComponent();

            ExtraInitialize();

            m_parent = parent;
        }

        /// <summary>
        /// Stores the list references, not copies, and resets the attribute id counter; it must run
        /// before properties are added, or new ones cannot be looked up or cached.
        /// </summary>
        public void UpdateModelItems(List<ModelPropertyItem> items, List<ModelPropertyItem> allItems, int attributeId)
        {
            m_existingItems = items;
            m_allItems = allItems;
            m_attributeId = attributeId;
        }

        public void ExtraInitialize()
        {
            TokenTextBox?.SetTokenActions(OnRemoveBtnClicked, null, null);

            TokenTextBox.PreviewDragOver += TokenTextBox_PreviewDragOver;
            TokenTextBox.Drop += TokenTextBox_Drop;

            TokenTextBox.ComboBoxTokenSelectionChanged += TokenTextBox_ComboBoxTokenSelectionChanged;
        }

        private void TokenTextBox_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (!(sender is IsoTokenTextBox tb))
                return;

            Update(tb);

        }
        /// <summary>
        /// The suffix combo selection decides the sheet numbering style; the format is written back
        /// only when it differs from the stored one.
        /// </summary>
        private void TokenTextBox_ComboBoxTokenSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ComboBox de))
                return;

            m_suffixIndex = de.SelectedIndex;

            if (m_parent != null)
            {
                IsoSettingsInteractor.FileNamingUI fnUI = IsometricPaths.ConvertIndexToFileNamingUI(m_suffixIndex);

                if (fnUI != IsoSettingsInteractor.GetFileNamingFormat())
                    IsoSettingsInteractor.SetFileNamingFormat(!m_parent.IsSpoolDwg, fnUI);
            }

        }
        private void TokenTextBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (!(sender is IsoTokenTextBox tb))
                return;

            // A drag carrying the suffix token is refused, so only the one built-in suffix token
            // can exist.
            Inline il = (e.Data?.GetData("IsoTokenData") as List<Inline>)?.Find(i => IsSuffixToken(i));
            if (il != null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // 2. 獲取鼠標所在的位置
            Point pos = e.GetPosition(tb);
            TextPointer tp1 = tb.GetPositionFromPoint(pos, true);
            // Dropping at or after the start of the suffix token is refused, so property tokens
            // always stay in front of the suffix.
            if (IsPositionAfterSuffixToken(tp1, tb, out Inline inline))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            return;
        }

        /// <summary>
        /// Looks up the first suffix token in the first paragraph; a negative offset from pos to
        /// the suffix start means the suffix begins before pos, so pos lies after it. The suffix is
        /// returned through the out parameter whenever it is found, even when the result is false.
        /// </summary>
        private bool IsPositionAfterSuffixToken(TextPointer pos, IsoTokenTextBox tb, out Inline suffix)
        {
            suffix = null;
            if (pos == null || tb == null)
                return false;

            Paragraph para = tb.Document?.Blocks?.FirstBlock as Paragraph;
            if (para == null)
                return false;

            suffix = para.Inlines?.Where(i => IsSuffixToken(i))?.FirstOrDefault();
            if (suffix == null)
                return false;

            if (pos.GetOffsetToPosition(suffix.ContentStart) < 0)
                return true;

            return false;
        }

        /// <summary>
        /// A suffix token is recognised by a combo box token whose name matches SuffixTokenName
        /// case-insensitively, not by its position.
        /// </summary>
        private bool IsSuffixToken(Inline inline)
        {
            if (inline == null || inline.Tag == null)
                return false;

            if (inline.Tag is TokenItem ti && ti.ControlType == TokenControlType.ComboBox
                && string.Compare(ti.Name, SuffixTokenName, StringComparison.OrdinalIgnoreCase) == 0)
                return true;

            return false;
        }

        public void UpdateTokenTextBox(List<TokenItem> tokens)
        {
            TokenTextBox?.InitializeTokenTextBox(tokens);
            // Runs after the tokens are loaded, so the suffix token is added to the freshly built
            // first paragraph.
            AddSuffixToken();
        }

        private void AddSuffixToken()
        {
            // we add the suffix token
            int index = IsometricPaths.ConvertFileNamingUIToIndex(IsoSettingsInteractor.GetFileNamingFormat());

            // The suffix token has no remove button and cannot be removed; its Tag holds the combo
            // index of the stored naming format, while property tokens carry a ModelPropertyItem
            // as Tag.
            TokenItem ti = new TokenItem()
            {
                Name = SuffixTokenName,
                DisplayName = Local_Resources.Isometric_Filenaming_Suffix_Prefix,
                HasRemoveButton = false,
                Removable = false,
                ControlType = TokenControlType.ComboBox,
                DropDownItems = new List<TokenComboBoxItem>()
                {
                    new TokenComboBoxItem(){DisplayName = LocalResources.IDS_ISO_LINENUMBERSHEETNUMBERNUM,Prefix=Local_Resources.Isometric_Filenaming_Suffix_Prefix},
                    new TokenComboBoxItem(){DisplayName = LocalResources.IDS_ISO_LINENUMBERSHEETNUMBERALPHA,Prefix=Local_Resources.Isometric_Filenaming_Suffix_Prefix}
                },
                Tag = index
            };
            Paragraph para = TokenTextBox?.Document?.Blocks?.FirstBlock as Paragraph;
            TokenTextBox?.AddToken(ti, TokenTextBox, para);
        }

        /// <summary>
        /// Does nothing until properties have been added; empty property names are skipped, and
        /// spaces are stripped before each entry is appended to the table and all changes are
        /// saved. The pending list is cleared afterwards, so a second call writes nothing.
        /// </summary>
        public void SaveAttributes()
        {
            if (m_newAddedProperties == null || m_newAddedProperties.Count <= 0)
                return;

            if (m_parent == null || m_parent.ATRSettingsMgr == null)
                return;

            // Entries are added to this list in place, so they reach the settings manager only
            // when it is the manager's own table object.
            ArrayList atrs = m_parent.ATRSettingsMgr.ATRTable;
            if (atrs == null)
                atrs = new ArrayList();

            foreach (ATRData atrData in m_newAddedProperties)
            {
                string property = atrData.Property;
                if (string.IsNullOrEmpty(property))
                    continue;

                atrData.Property = property.Replace(" ", "");
                atrs.Add(atrData);
            }

            m_parent.ATRSettingsMgr.SaveAllChanges();

            m_newAddedProperties.Clear();
        }

        private bool DoesPropertyExistInAtrTable(ArrayList atrs, string property)
        {
            if (atrs == null || atrs.Count <= 0 || string.IsNullOrEmpty(property))
                return false;

            bool exist = false;
            foreach(object o in atrs)
            {
                ATRData atrData = o as ATRData;
                if (atrData == null)
                    continue;

                string p = atrData.Property;
                if (string.IsNullOrEmpty(p))
                    continue;

                if (string.Compare(p, property, StringComparison.OrdinalIgnoreCase) == 0)
                    exist = true;
            }
            return exist;
        }

        /// <summary>
        /// The button's Tag holds its own InlineUIContainer; the handler stops unless that
        /// container still sits in a paragraph.
        /// </summary>
        private void OnRemoveBtnClicked(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn))
                return;

            if (!(btn.Tag is InlineUIContainer container))
                return;

            if (!(container.Parent is Paragraph paragraph))
                return;

            InlineCollection inlines = paragraph.Inlines;

            if (inlines == null || inlines.Count <= 0)
                return;

            if (!inlines.Contains(container))
                return;

            if (container != null)
            {
                if (container.Child is StackPanel sp)
                    sp.Children?.Clear();
            }

            // Removing a token leaves the text runs around it, so the neighbouring delimiters join
            // onto the previous property's delimiter at the next Update.
            paragraph.Inlines.Remove(container);

            Update(TokenTextBox);
        }

        /// <summary>
        /// Offers only properties of the pipe line group class, with the symbols tab hidden;
        /// cancelling the dialog or choosing nothing leaves the document unchanged.
        /// </summary>
        private void AddTokenBtn_Click(object sender, RoutedEventArgs e)
        {
            IsometricAddProperty frmAddAttribute = new IsometricAddProperty(new List<string>() { P3dLineGroupClassName }, Local_Resources.Isometric_Add_Property_PCF, m_existingItems);
            frmAddAttribute.IsSymbolsTabVisible = false;
            bool? result = AdWin.Application.ShowModalWindow(AdWin.Application.MainWindow.Handle, frmAddAttribute);
            if (result == null || !result.Value)
                return;

            List<ClassPropertyItem> lcp = frmAddAttribute.AddedProperties;
            if (lcp == null || lcp.Count <= 0)
                return;

            TextPointer tp1 = TokenTextBox.CaretPosition;
            // If the caret is after the suffix, new tokens are inserted at the suffix start so
            // they land in front of it.
            if (IsPositionAfterSuffixToken(tp1, TokenTextBox, out Inline inline))
            {
                TokenTextBox.CaretPosition = inline.ContentStart;
            }

            // Each chosen property becomes a token and is linked to a model property before the
            // single Update at the end.
            lcp.ForEach((p) =>
            {
                TokenItem ti = TokenUtils.BuildToken(p.PropertyName, p.ClassName, p.PropertyDisplayName);
                TokenTextBox?.AddToken(ti, TokenTextBox, null);

                CacheNewItem(p, ti);
            });

            Update(TokenTextBox);
        }

        /// <summary>
        /// Links a token to its model property. A ModelPropertyItem already in the dialog item's
        /// Tag is used as is. Otherwise the existing list is searched; failing that, the full list
        /// is searched, and a match gets a new attribute. Example: id 5, category Pipe, property
        /// Size gives ATRData(6) with Property "Pipe.Size", and the item's GlobalName becomes the
        /// new attribute name.
        /// </summary>
        private void CacheNewItem(ClassPropertyItem cp, TokenItem tItem)
        {
            if (cp == null)
                return;

            ModelPropertyItem newItem = null;

            if (cp.Tag != null)
            {
                ModelPropertyItem item = cp.Tag as ModelPropertyItem;
                if (item != null)
                {
                    if (tItem != null)
                        tItem.Tag = item;
                    return;
                }
            }

            // The category is ignored when the dialog item has no class name; the property name
            // still has to match case-insensitively.
            bool bNoClass = string.IsNullOrEmpty(cp.ClassName);
            // The property name must match; the category is ignored when there is no class name.
            var existingItem = m_existingItems?.Find(e => (bNoClass || string.Compare(e.CategoryName, cp.ClassName, StringComparison.OrdinalIgnoreCase) == 0) &&
                    string.Compare(e.PropertyName, cp.PropertyName, StringComparison.OrdinalIgnoreCase) == 0);
            if (existingItem == null)
            {
                newItem = GetItemFromAll(cp);
                if (newItem != null)
                {
                    m_attributeId++;
                    ATRData atr = new ATRData(m_attributeId);

                    newItem.GlobalName = atr.Attribute;
                    if (string.IsNullOrEmpty(newItem.CategoryName))
                        atr.Property = newItem.PropertyName;
                    else
                        atr.Property = newItem.CategoryName + "." + newItem.PropertyName;

                    m_newAddedProperties?.Add(atr);
                    // Adding the item to the existing list makes a second pick of the same
                    // property reuse it instead of creating another attribute.
                    m_existingItems?.Add(newItem);
                }
            }
            else
                newItem = existingItem;

            if (tItem != null && newItem != null)
                tItem.Tag = newItem;
        }

        /// <summary>
        /// Matches property names case-insensitively with all spaces removed, so "Line Number"
        /// matches "LineNumber"; the category is compared only when a class name is given.
        /// </summary>
        private ModelPropertyItem GetItemFromAll(ClassPropertyItem cp)
        {
            if (cp == null)
                return null;

            bool bNoClass = string.IsNullOrEmpty(cp.ClassName);
            return m_allItems?.Find(ai => string.Compare(cp.PropertyName?.Replace(" ", ""), ai.PropertyName?.Replace(" ", ""), StringComparison.OrdinalIgnoreCase) == 0 &&
                    (bNoClass || string.Compare(cp.ClassName, ai.CategoryName, StringComparison.OrdinalIgnoreCase) == 0));
        }

        private void TokenTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is IsoTokenTextBox tb))
                return;

            Update(tb);
        }
        /// <summary>
        /// Rebuilds the property list from the document, refreshes the sample name and stores the
        /// global names with their delimiters as the file name prefix.
        /// </summary>
        private void Update(IsoTokenTextBox tb)
        {
            if (tb == null)
                return;

            // Update sample file name
            List<ModelPropertyItem> lmpi = GetModelPropertyItems(tb);

            UpdateSampleTextBox(lmpi);

            List<IsoModelPropertyInName> ipa = lmpi?.Select(i => new IsoModelPropertyInName() { Name = i.GlobalName, Delimiter = i.Delimeter }).ToList();

            // Any exception from the settings call is caught and discarded, so Update always
            // returns normally.
            try
            {
                IsoSettingsInteractor?.SetPrefixPropertiesToFileNameFormat(ipa);
            }
            catch { }
        }

        /// <summary>
        /// Each property with a non-empty value adds that value and its delimiter; empty values
        /// drop their delimiter too. Example: values "L100" with "-" and "A1" with "_" give
        /// "L100-A1_", followed by the suffix sample for the current combo index.
        /// </summary>
        private void UpdateSampleTextBox(List<ModelPropertyItem> mProps)
        {
            string sampleFileName = string.Empty;
            string prefix = string.Empty;
            mProps?.ForEach(p =>
            {
                string css = m_parent?.GetPropertyValue(p);
                if (!string.IsNullOrEmpty(css))
                    prefix = prefix + css + p.Delimeter;
            });

            if (!string.IsNullOrEmpty(prefix))
                sampleFileName += prefix;

            string suffix = m_parent?.CachedSampleInfo?.GetSampleLabelValue(m_suffixIndex);
            if (!string.IsNullOrEmpty(suffix))
                sampleFileName += suffix;

            SampleFileNameTextBlock.Text = sampleFileName;
        }

        public void UpdateSampleTextBox()
        {
            List<ModelPropertyItem> properties = GetModelPropertyItems();
            UpdateSampleTextBox(properties);
        }

        public List<ModelPropertyItem> GetModelPropertyItems()
        {
            return GetModelPropertyItems(TokenTextBox);
        }
        /// <summary>
        /// Returns null when there is no first paragraph, no inlines or no suffix token. Otherwise
        /// it changes the document, deleting every inline after the suffix, and then pairs each
        /// property token with the text that follows it.
        /// </summary>
        private List<ModelPropertyItem> GetModelPropertyItems(IsoTokenTextBox tb)
        {
            if (tb == null)
                return null;

            Paragraph para = tb.Document?.Blocks?.FirstBlock as Paragraph;
            if (para == null || para.Inlines == null || para.Inlines.Count <= 0)
                return null;

            // now we remove all one after the suffix Token
            Inline suffix = para.Inlines?.Where(i => IsSuffixToken(i)).FirstOrDefault();

            if (suffix == null)
                return null;

            //now remove the inline after the suffix
            Inline nInline = suffix.NextInline;

            //remove it from the current suffix, then get the next inline
            //  if it is not null, remove it

            while (nInline != null)
            {
                // The loop reads the suffix's next inline again after each removal, because
                // removing an inline changes which inline follows the suffix.
                para.Inlines.Remove(nInline);

                nInline = suffix.NextInline;
            }

            // new list

            List<ModelPropertyItem> props = new List<ModelPropertyItem>();

            ModelPropertyItem currentItem = null;

            for (int i = 0; i < para.Inlines.Count; i++)
            {
                Inline inline = para.Inlines.ElementAt(i);

                // Any UI container ends the property being read. For [A]"-"[B]"_"[Suffix], A gets
                // "-" and B gets "_". The suffix token's Tag is an int, so it starts no new
                // property, and the trailing text is already gone.
                if (inline is InlineUIContainer)
                {
                    if (currentItem != null)
                    {
                        // A copy is added, so later changes to the list do not reach the cached
                        // item, although its Delimeter has already been changed in place.
                        props.Add(new ModelPropertyItem() { GlobalName = currentItem.GlobalName, CategoryName = currentItem.CategoryName, PropertyName = currentItem.PropertyName, DisplayName = currentItem.DisplayName, Delimeter = currentItem.Delimeter });
                        currentItem = null;
                    }

                    if (inline.Tag != null)
                    {
                        TokenItem ti = inline.Tag as TokenItem;
                        if (ti == null)
                            continue;

                        if (ti.Tag != null)
                        {
                            ModelPropertyItem mp = ti.Tag as ModelPropertyItem;
                            if (mp != null)
                            {
                                currentItem = mp;
                                // The delimiter is reset on the shared cached item and rebuilt
                                // from the runs that follow.
                                currentItem.Delimeter = string.Empty;
                            }
                        }
                    }
                }
                else
                {
                    Run run = inline as Run;

                    if (run != null && currentItem != null)
                        currentItem.Delimeter += run.Text;
                }
            }
            // Flushes the last property in case no UI container follows it.
            if (currentItem != null)
                props.Add(new ModelPropertyItem() { GlobalName = currentItem.GlobalName, CategoryName = currentItem.CategoryName, PropertyName = currentItem.PropertyName, DisplayName = currentItem.DisplayName, Delimeter = currentItem.Delimeter });

            return props;
        }
    }
}
