/*
 * Provides the piping annotation page of the isometric setup: a list of annotation schemes read
 * from the current iso type's default theme, and a token text box where the selected scheme's
 * format is edited as tokens. Selecting a list item turns the scheme's format and fields into
 * tokens, caches them on the item and loads them into the box. Typing, focus loss, adding tokens
 * and removing tokens turn the first paragraph's tokens back into the scheme's format, fields,
 * line/component formats or field map, and then flag the iso style as modified. Key tokens of
 * line-number and map schemes keep their sub-tokens in the item's SubTokenDic, which the arrow
 * buttons expand and collapse. Code that edits the box sets its TextChangedHandlerDisabled flag
 * around the change so the write-back handlers do not run in the middle of an edit.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManager.Config;
using Autodesk.ProcessPower.ProjectManager.PnIDCIP.Iso;
using Autodesk.ProcessPower.ProjectManager.PnIDUtilMgd;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Interaction logic for IsometricAnnotationPiping.xaml
    /// </summary>
    public partial class IsometricAnnotationPiping : UserControl, INotifyPropertyChanged, IRefresh
    {
        /// <summary>
        /// Token names compared case-insensitively in GetTokensFromConfig; component-scheme tokens
        /// with one of these names get no remove button and are marked not removable.
        /// </summary>
        private static List<string> SpecialFields = new List<string>() { "Offset", "Text", "SupportStandard" };
        /// <summary>
        /// Token editor taken from the style control in ExtraInitialization; it stays null if the
        /// control exposes none, which is why most handlers test it before use.
        /// </summary>
        private IsoTokenTextBox TokenTextBox;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised explicitly with nameof(TokenTextVisibility) from the selection handler, because
        /// that property is computed on each read and has no setter to raise the notification
        /// itself.
        /// </summary>
        protected internal void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing store for the list view's items; InitialData replaces the whole collection on
        /// every Refresh instead of editing it in place, so item references do not survive a
        /// refresh.
        /// </summary>
        public static readonly DependencyProperty AnnotationIDsProperty =
                DependencyProperty.Register("AnnotationIDs",
                typeof(ObservableCollection<PipingAnnotationItem>),
                typeof(IsometricAnnotationPiping),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayNameProperty =
               DependencyProperty.Register("DisplayName",
               typeof(string),
               typeof(IsometricAnnotationPiping),
               new PropertyMetadata(string.Empty));
        public ObservableCollection<PipingAnnotationItem> AnnotationIDs
        {
            get => (ObservableCollection<PipingAnnotationItem>)GetValue(AnnotationIDsProperty);
            set => SetValue(AnnotationIDsProperty, value);
        }
        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }
        /// <summary>
        /// Set only by UpdateRemoveAnnotationBtnVisibility; its dependency property starts as
        /// Hidden.
        /// </summary>
        private Visibility ShowRemoveAnnotationBtn
        {
            get => (Visibility)GetValue(ShowRemoveAnnotationBtnProperty);
            set => SetValue(ShowRemoveAnnotationBtnProperty, value);
        }

        /// <summary>
        /// Hidden for group and map schemes and visible for every other scheme, and also when
        /// nothing is selected; nothing caches it, so listeners only see a new value when change
        /// notification is raised on selection change.
        /// </summary>
        public Visibility TokenTextVisibility
        {
            get
            {
                Visibility visibility = Visibility.Visible;
                if (annotationListView.SelectedItem is PipingAnnotationItem item)
                {
                    switch (item.Tag)
                    {
                        case IsoGroupAnnoScheme groupScheme:
                        case IsoMapAnnoScheme mapScheme:
                            visibility = Visibility.Hidden;
                            break;
                        default:
                            break;
                    }
                }
                return visibility;
            }
        }
        /// <summary>
        /// Default Hidden keeps the remove button out of view until a selection that is not a
        /// line-number scheme is made.
        /// </summary>
        private static readonly DependencyProperty ShowRemoveAnnotationBtnProperty =
               DependencyProperty.Register("ShowRemoveAnnotationBtn",
               typeof(Visibility),
               typeof(IsometricAnnotationPiping),
               new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// InitializeComponent creates annotationListView and AnnotationStyleCtrl, so
        /// ExtraInitialization, which wires their events, must come after it; InitialData runs
        /// first so AnnotationIDs already exists when the XAML is loaded.
        /// </summary>
        public IsometricAnnotationPiping()
        {
            InitialData();
            InitializeComponent();
            ExtraInitialization();
            SetLocalFont();
        }

        /// <summary>
        /// Only when the product UI language is zh-CN (compared case-insensitively) and a
        /// ChineseFontFamily resource can be found does it override the local FontFamilyToLocalize
        /// resource; otherwise the resource is left as the XAML defines it.
        /// </summary>
        public void SetLocalFont()
        {
            if (RegUtils.ProductUILanguage.Equals("zh-CN", StringComparison.InvariantCultureIgnoreCase))
            {
                if (TryFindResource("ChineseFontFamily") is FontFamily fontFamily)
                {
                    Resources["FontFamilyToLocalize"] = fontFamily;
                }
            }
        }

        /// <summary>
        /// Builds the list as line-number schemes first, then component schemes, each group sorted
        /// by name, with one blank separator item between the groups. Component schemes whose names
        /// appear in IsometricAnnotationTableID.IDS are left out. Example: line scheme "B" plus
        /// component schemes "C" and "A" gives B, blank, A, C.
        /// </summary>
        private void InitialData()
        {
            Name = "IsometricAnnotationPiping";

            // With no annotation configuration the list is set to an empty collection and nothing
            // else is read.
            if (PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations == null)
            {
                AnnotationIDs = new ObservableCollection<PipingAnnotationItem>();
                return;
            }

            var isoConfigSchemes = new List<IsoAnnoScheme>();

            // The names are sorted once here, so both filtered groups below keep alphabetical
            // order.
            var orderedSchemes = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes?.
                OrderBy(c => c.Name);
            if (orderedSchemes != null)
            {
                var lineSchemes = orderedSchemes.Where(c => c is IsoLineAnnoScheme).ToList();
                var componentSchemes = orderedSchemes.Where(c => !IsometricAnnotationTableID.IDS.Select(d => d.Item1).Contains(c.Name)
                                                                 && c is IsoCompAnnoScheme).ToList();
                isoConfigSchemes.AddRange(lineSchemes);
                // A null entry is added only when both groups have members, so the separator never
                // appears first or last; index 0 of a non-empty list is therefore always a real
                // scheme.
                if (isoConfigSchemes.Count > 0 && componentSchemes.Count() > 0)
                {
                    isoConfigSchemes.Add(null);
                }
                isoConfigSchemes.AddRange(componentSchemes);
            }

            AnnotationIDs = new ObservableCollection<PipingAnnotationItem>(
                isoConfigSchemes.Select(c =>
                {
                    // The null separator becomes a blank PipingAnnotationItem with no Tag;
                    // handlers that need a scheme return early when it is selected.
                    if (c != null)
                    {
                        return new PipingAnnotationItem()
                        {
                            DisplayName = c.Name,
                            Name = c.Name,
                            Enabled = c.Enabled,
                            Tag = c
                        };
                    }
                    return new PipingAnnotationItem();
                }));
        }

        /// <summary>
        /// Loads tokens for whatever is selected, then hands the token box its remove and arrow
        /// callbacks and subscribes to its text, selection, focus and key events so edits flow back
        /// into the configuration.
        /// </summary>
        private void ExtraInitialization()
        {
            InitializeFromConfig(annotationListView);
            TokenTextBox = AnnotationStyleCtrl?.TokenTextBox;
            TokenTextBox?.SetTokenActions(OnRemoveBtnClicked, OnArrowBtnChecked, OnArrowBtnUnChecked);
            if (TokenTextBox != null)
            {
                TokenTextBox.LostFocus += TokenTextBox_LostFocus;
                TokenTextBox.TextChanged += TokenTextBox_TextChanged;
                TokenTextBox.SelectionChanged += TokenTextBox_SelectionChanged;
                TokenTextBox.PreviewKeyDown += TokenTextBox_PreviewKeyDown;
            }

            if (AnnotationStyleCtrl.AddTokenBtn != null)
            {
                AnnotationStyleCtrl.AddTokenBtn.Click += AddTokenBtn_Click;
            }
        }

        /// <summary>
        /// For map schemes only, typing is blocked in the top-level paragraph: the key event is
        /// marked handled unless the caret's parent is not a paragraph, the caret is in a paragraph
        /// inside a Figure (a sub-token area), or the key is Delete, Enter, Escape or Backspace.
        /// Other schemes pass every key through.
        /// </summary>
        private void TokenTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is IsoTokenTextBox tokenTextBox
                && tokenTextBox.CaretPosition != null
                && annotationListView != null
                && annotationListView.SelectedItem != null
                && annotationListView.SelectedItem is PipingAnnotationItem item
                && item.Tag != null
                && item.Tag is IsoMapAnnoScheme)
            {
                var para = tokenTextBox.CaretPosition.Parent as Paragraph;
                if (para == null || para.Parent is Figure)
                {
                    return;
                }

                if (e.Key == Key.Delete || e.Key == Key.Enter || e.Key == Key.Escape || e.Key == Key.Back)
                {
                    return;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Caret moves change which paragraph the caret is in, which decides the Add Token button
        /// state for line-number and map schemes.
        /// </summary>
        private void TokenTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateAddTokenBtnEnableStatus();
        }

        /// <summary>
        /// Writes the document back on each user edit; skipped while code has set
        /// TextChangedHandlerDisabled or the box is in information status.
        /// </summary>
        private void TokenTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is IsoTokenTextBox tokenTextBox && !tokenTextBox.TextChangedHandlerDisabled
                    && !tokenTextBox.IsInInformationStatus)
            {
                Write(tokenTextBox.Document);
                UpdateAddTokenBtnEnableStatus();
            }
        }

        /// <summary>
        /// Returns without touching the button when there is no button, box, selected scheme item
        /// or scheme. Otherwise the button starts enabled only if the scheme is enabled and the box
        /// is not in information status. With the caret in the top-level paragraph, a line-number
        /// scheme then disables it once it has two or more non-General tokens, and a map scheme
        /// always disables it; with the caret inside a Figure the first rule stands, so sub-tokens
        /// can still be added.
        /// </summary>
        private void UpdateAddTokenBtnEnableStatus()
        {
            Button addTokenBtn = AnnotationStyleCtrl.AddTokenBtn;
            if (addTokenBtn == null || TokenTextBox == null)
            {
                return;
            }
            object item = annotationListView?.SelectedItem;
            if (item == null || !(item is PipingAnnotationItem annoItem) || !(annoItem.Tag is IsoAnnoScheme scheme))
            {
                return;
            }
            addTokenBtn.IsEnabled = scheme.Enabled && !TokenTextBox.IsInInformationStatus;
            if (scheme is IsoLineAnnoScheme)
            {
                var para = TokenTextBox.CaretPosition?.Paragraph;
                if (para == null || (para != null && para.Parent is Figure))
                {
                    return;
                }
                var res = annoItem.Tokens?.Where(t => t.ControlType != TokenControlType.General)?.ToList();
                if (res != null && res.Count >= 2)
                {
                    addTokenBtn.IsEnabled = false;
                }
            }
            else if (scheme is IsoMapAnnoScheme)
            {
                var para = TokenTextBox.CaretPosition?.Paragraph;
                if (para == null || (para != null && para.Parent is Figure))
                {
                    return;
                }
                addTokenBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Refreshes the label of a collapsed key token from its expanded sub-tokens. It works only
        /// when the caret sits in a paragraph inside a Figure whose Tag is a TokenItem with a
        /// KeyName.
        /// </summary>
        private void UpdateLineNumberTokenNames(IsoTokenTextBox tb)
        {
            if (tb == null)
            {
                return;
            }

            var caretPara = tb.CaretPosition?.Paragraph;
            if (caretPara != null)
            {
                Figure figure = caretPara.Parent as Figure;
                if (figure == null || figure.Tag == null)
                {
                    return;
                }
                var item = figure.Tag as TokenItem;
                if (item == null || string.IsNullOrEmpty(item.KeyName))
                {
                    return;
                }
                var parentPara = tb?.Document?.Blocks?.FirstBlock as Paragraph;
                if (parentPara == null)
                {
                    return;
                }
                var inlines = parentPara.Inlines;
                if (inlines != null && inlines.Count > 0)
                {
                    // Finds the key token in the top-level paragraph whose TokenItem Name matches
                    // the Figure's KeyName, case-insensitively.
                    var inlineUIContainer = inlines.ToList().Find(i => i.Tag != null && i.Tag is TokenItem t && string.Compare(t.Name, item.KeyName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (inlineUIContainer != null)
                    {
                        var container = inlineUIContainer as InlineUIContainer;
                        if (container == null)
                        {
                            return;
                        }
                        var panel = container.Child as StackPanel;
                        // The key token's UI is a StackPanel whose second child is the text label;
                        // panels with fewer than two children are skipped.
                        if (panel != null && panel.Children != null && panel.Children.Count >= 2)
                        {
                            var tb2 = panel.Children[1] as TextBlock;
                            if (tb2 == null)
                            {
                                return;
                            }
                            // The label becomes the token string of the sub-token inlines in the
                            // caret's paragraph, and is set to a single space when that string is
                            // empty.
                            var tokenstring = TokenUtils.BuildTokenString(TokenUtils.GetTokenItems(caretPara.Inlines));
                            if (string.IsNullOrEmpty(tokenstring))
                            {
                                tokenstring = " ";
                            }
                            // The flag is set while the label changes so this edit does not
                            // trigger Write again through TextChanged.
                            tb.TextChangedHandlerDisabled = true;
                            tb2.Text = tokenstring;
                            tb.TextChangedHandlerDisabled = false;
                        }
                    }
                }
            }
        }

        private void AnnotationStyleCtrl_UpdateList1(object sender, CollectionChangeEventArgs e)
        {
        }

        /// <summary>
        /// Removes the first scheme with this exact name from the configuration and the first list
        /// item with that name. It then selects index 0 and queues the scroll to the first item
        /// through the dispatcher, so it runs after the list view has processed the removal.
        /// </summary>
        private void DeleteAnnotation(string annoname)
        {
            Collection<IsoAnnoScheme> isoAnnoSchemes = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes;
            IsoAnnoScheme current = isoAnnoSchemes?.FirstOrDefault(c => c.Name == annoname);
            if (current != null)
            {
                isoAnnoSchemes.Remove(current);
            }
            PipingAnnotationItem target = AnnotationIDs.FirstOrDefault(c => c.Name == annoname);
            if (target != null)
            {
                AnnotationIDs.Remove(target);
                annotationListView.SelectedIndex = 0;
                Dispatcher.InvokeAsync(() =>
                {
                    var first = AnnotationIDs.FirstOrDefault();
                    if (first != null)
                    {
                        annotationListView.ScrollIntoView(first);
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilds the list from configuration, enables the style control and the enable check box
        /// only when items exist, and selects the first item, or nothing at all. With an empty list
        /// the style control is reset to an empty style, because no selection handler will load
        /// one.
        /// </summary>
        public void Refresh()
        {
            InitialData();

            AnnotationStyleCtrl.IsEnabled = AnnotationIDs.Count() > 0;
            EnableUICheckBox.IsEnabled = AnnotationIDs.Count() > 0;
            annotationListView.SelectedIndex = AnnotationIDs.Count() > 0 ? 0 : -1;
            if (annotationListView.SelectedIndex < 0)
            {
                AnnotationStyleCtrl?.InitialEmptyStyle();
            }
        }

        /// <summary>
        /// Flushes the token box into the selected scheme before persisting, so edits not yet
        /// written by TextChanged or LostFocus are saved too; WriteTokens returns without writing
        /// while the box is busy or in information status.
        /// </summary>
        public void Save()
        {
            WriteTokens();
            ISOUIUtils.ATRSettingsMgr.SaveAllChanges();
        }
        /// <summary>
        /// Logs the action, then shows a modal dialog given the existing scheme names. On OK it
        /// builds a new component scheme from the dialog result and the cached default style
        /// settings and adds it to the configuration, creating the annotation configuration if it
        /// is absent. It then refreshes and selects the new item.
        /// </summary>
        private void AddAnnotationButton_Click(object sender, RoutedEventArgs e)
        {
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "PININGANNOTATIONSCHEME")
                .AddIsoAttribute(IsoWayPointOperation.ADD, true)
                .LogIsoCIP();

            var names = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes?.
                Select(c => c.Name);
            var dialog = new IsometricAddNewAnnotationWindow(names, AnnotationSchemeType.PipingComponnet);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(
                Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dialog);

            if (dialog.DialogResult.HasValue && dialog.DialogResult.Value)
            {
                var res = dialog.AddAnnotationItem;

                var defaultSetting = DefaultNewAnnotationStyleSetting.GetOrCreateCachedDefaultSetting(
                        PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName, null);

                // Picks the annotation style: when the default enclosure style is "Standard"
                // (case-insensitive) the first style in the list matches; otherwise the first
                // style whose BlockName equals the enclosure style name. With no match the scheme
                // gets an empty style name.
                var defaultAnnoStyleNameValue = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.
                    AnnotationStyles?.
                    FirstOrDefault(c =>
                    {
                        var rStyleName = defaultSetting.EnclosureStyle.ToString();
                        if (string.Compare(rStyleName, "Standard", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                        else
                        {
                            return string.Compare(rStyleName, c.BlockName, StringComparison.OrdinalIgnoreCase) == 0;
                        }
                    });

                var scheme = new IsoCompAnnoScheme()
                {
                    Name = res.Name,
                    Filter = res.FilterName,
                    FormatSpecified = true,
                    Fields = res.Fields == null ? new Collection<string>() : new Collection<string>(res.Fields),
                    AnnotationStyle = defaultAnnoStyleNameValue?.Name ?? string.Empty,
                    LeaderStyle = "new_created",
                    Alignment = defaultSetting.Placement,
                    AlignmentSpecified = true,
                    Grouping = defaultSetting.Grouping,
                    GroupingSpecified = true,
                    GroupingOrder = defaultSetting.GroupingPriority ? 2 : 0,
                    GroupingOrderSpecified = true,
                    Positioning = defaultSetting.Positioning,
                    Enabled = true,
                    EnabledSpecified = true,
                };
                // InitialData treats a missing Annotations object as an empty list, so the first
                // scheme added creates it here, together with an empty scheme collection.
                if (PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations == null)
                {
                    PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations = new IsoAnnotationConfig();
                    PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationSchemes = new Collection<IsoAnnoScheme>();
                }
                // These enabled and specified flags are set on every add, not only when the
                // configuration was just created.
                PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.Enabled = true;
                PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationSchemesSpecified = true;
                PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationLeaderStylesSpecified = true;
                PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationStylesSpecified = true;

                PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationSchemes.Add(scheme);

                // The filter is added only if no filter with exactly this name (ordinal,
                // case-sensitive) exists, so repeated adds with the same filter name keep the
                // first definition.
                if (!PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Filters.Any(c => string.Compare(c.Name, res.FilterName, StringComparison.Ordinal) == 0))
                    PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Filters.Add(new IsoFilter()
                    {
                        Filter = res.Filter,
                        Name = res.FilterName
                    });

                // Refresh replaces every list item, so the new item is looked up again by name;
                // the scroll is queued so it runs after the list has regenerated its items.
                Refresh();

                var newAdded = AnnotationIDs.FirstOrDefault(c => c.Name == scheme.Name);
                if (newAdded != null)
                {
                    annotationListView.SelectedItem = newAdded;
                    Dispatcher.InvokeAsync(() => annotationListView.ScrollIntoView(newAdded));
                }

            }
        }

        /// <summary>
        /// Order matters: tokens for the new selection are loaded first, then bindings of
        /// TokenTextVisibility are notified, then the remove button visibility is updated.
        /// </summary>
        private void annotationListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listView = sender as ListView;

            InitializeFromConfig(listView);
            NotifyPropertyChanged(nameof(TokenTextVisibility));
            UpdateRemoveAnnotationBtnVisibility(listView);
        }

        /// <summary>
        /// The remove button is hidden with no selection and for line-number schemes, and shown for
        /// any other selected item, including the blank separator.
        /// </summary>
        private void UpdateRemoveAnnotationBtnVisibility(ListView listView)
        {
            if (listView == null || listView.SelectedItem == null)
            {
                ShowRemoveAnnotationBtn = Visibility.Hidden;
                return;
            }

            if (listView.SelectedItem is PipingAnnotationItem item
                   && item.Tag != null && item.Tag is IsoLineAnnoScheme)
            {
                ShowRemoveAnnotationBtn = Visibility.Hidden;
                return;
            }

            ShowRemoveAnnotationBtn = Visibility.Visible;
        }

        /// <summary>
        /// Loads the selected item's tokens into the box with TextChangedHandlerDisabled set, so
        /// rebuilding the document does not write the new content into the scheme through
        /// TextChanged. The Add Token button then follows the item's Enabled flag.
        /// </summary>
        private void InitializeFromConfig(ListView lv)
        {
            if (lv == null || lv.SelectedItem == null)
            {
                return;
            }

            var item = lv.SelectedItem as PipingAnnotationItem;
            if (TokenTextBox != null)
            {
                // GetTokensFromConfig returns the item's cached tokens when it has them, so
                // unsaved edits survive switching between items.
                var tokenItems = GetTokensFromConfig(item);
                TokenTextBox.TextChangedHandlerDisabled = true;
                TokenTextBox.InitializeTokenTextBox(tokenItems);
                TokenTextBox.TextChangedHandlerDisabled = false;
            }
            AnnotationStyleCtrl?.UpdateAttributeToken();

            if (AnnotationStyleCtrl?.AddTokenBtn != null)
            {
                AnnotationStyleCtrl.AddTokenBtn.IsEnabled = item.Enabled;
            }
        }

        /// <summary>
        /// Adds the selected properties as tokens to the selected annotation's token text box.
        /// </summary>
        private void AddTokenBtn_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is added while the box shows information text or when no scheme item is
            // selected.
            var tb = TokenTextBox;
            if (tb == null || tb.IsInInformationStatus)
            {
                return;
            }
            object item = annotationListView?.SelectedItem;
            if (item == null || !(item is PipingAnnotationItem annoItem) || !(annoItem.Tag is IsoAnnoScheme scheme))
            {
                return;
            }
            var isLineNo = scheme is IsoLineAnnoScheme;

            #region initial parameters
            var insideToken = false;
            var keyName = string.Empty;

            // The caret's paragraph decides where tokens go: inside a Figure tagged with a
            // TokenItem they become sub-tokens of that key; with no paragraph the box creates a
            // token paragraph first.
            var para = tb.CaretPosition.Paragraph;
            if (para == null)
            {
                para = tb.CreateTokenParagraph();
            }
            else
            {
                Figure figure = para.Parent as Figure;
                if(figure != null && figure.Tag != null)
                {
                    var tokenItem = figure.Tag as TokenItem;
                    if(tokenItem != null)
                    {
                        insideToken = true;
                        keyName = tokenItem.KeyName;
                    }    
                }
            }
            // Default dialog lists pipe-class properties for the scheme; inside a "Line" key it is
            // replaced by one limited to P3dLineGroup.
            var addPropDlg = new IsometricAddProperty(ClassType.Pipe, scheme, true, true, true);
            if (insideToken && string.Compare(keyName, "Line", StringComparison.OrdinalIgnoreCase) == 0)
            {
                addPropDlg = new IsometricAddProperty(new List<string>() { "P3dLineGroup" });
            }
            // For plain component schemes (not map schemes) that already hold a non-General TEXT
            // token, the Plant 3D tab of the dialog is hidden.
            if (scheme is IsoCompAnnoScheme && !(scheme is IsoMapAnnoScheme) 
                && annoItem.Tokens != null && annoItem.Tokens.Count > 0)
            {
                var textTokenExsit = annoItem.Tokens.Any(t => t.ControlType != TokenControlType.General && string.Compare(t.Name, "TEXT", StringComparison.OrdinalIgnoreCase) == 0);
                if (textTokenExsit)
                {
                    addPropDlg.IsPlant3DTabVisible = false;
                }
            }
            #endregion

            var res = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(
                Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, addPropDlg);
            if (!res.HasValue || !res.Value)
            {
                return;
            }

            var properties = addPropDlg.AddedProperties;
            if (properties == null || properties.Count <= 0)
            {
                return;
            }

            var tokens = new List<TokenItem>();
            // Properties for which BuildToken returns null are skipped.
            properties.ForEach(p =>
            {
                var t = TokenUtils.BuildToken(
                            p.PropertyName, p.ClassName, p.PropertyDisplayName, p.IsSymbol);
                if (t != null)
                {
                    tokens.Add(t);
                }
            });

            // The flag stays set for all insertions so TextChanged does not write partial states;
            // the single WriteTokens after clearing it writes the final result.
            tb.TextChangedHandlerDisabled = true;
            if (insideToken)
            {
                // Inside a key, each new token is tagged with that key name and marked as a
                // sub-item before it is inserted at the caret.
                tokens?.ForEach(t =>
                {
                    t.KeyName = keyName;
                    t.IsSubItem = true;

                    TokenTextBox?.AddToken(t, tb);
                });
            }
            else if (isLineNo)
            {
                // At the top level of a line-number scheme the new tokens are grouped under a new
                // "Component" key token; any cached Component sub-tokens are replaced, not merged.
                // The key's label becomes their token string when that string is not empty.
                var key = "Component";
                tokens.ForEach(t =>
                {
                    t.KeyName = key;
                    t.IsSubItem = true;
                });
                var tokenItem = new TokenItem()
                {
                    Name = key,
                    DisplayName = key,
                    IsKey = true,
                    ControlType = TokenControlType.General
                };

                if (annoItem.SubTokenDic.ContainsKey(key))
                {
                    annoItem.SubTokenDic[key] = tokens;
                }
                else
                {
                    annoItem.SubTokenDic.Add(key, tokens);
                }
                var tokenDisplayName = TokenUtils.BuildTokenString(tokens);
                if (!string.IsNullOrEmpty(tokenDisplayName))
                {
                    tokenItem.DisplayName = tokenDisplayName;
                }

                TokenTextBox?.AddToken(tokenItem, tb);
            }
            else
            {
                // Any other scheme gets the tokens inserted directly.
                tokens?.ForEach(t => TokenTextBox?.AddToken(t, tb));
            }

            tb.TextChangedHandlerDisabled = false;

            WriteTokens();
            UpdateAddTokenBtnEnableStatus();

            // Joins the new token names with underscores for the log entry, e.g. names PartSize
            // and Material give "PartSize_Material".
            var attributes = tokens.Select(c => c.Name).Aggregate((a, b) => a + "_" + b);
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "TOKEN")
                            .AddIsoAttribute(IsoWayPointOperation.ADD, attributes)
                            .LogIsoCIP();
        }

        /// <summary>
        /// Flushes edits when the box loses focus, under the same guards as TextChanged.
        /// </summary>
        private void TokenTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is IsoTokenTextBox tokenTextBox && !tokenTextBox.IsInInformationStatus
                && !tokenTextBox.TextChangedHandlerDisabled)
            {
                Write(tokenTextBox.Document);
            }
        }

        /// <summary>
        /// Public entry used by Save and by the token handlers; it returns early while the box is
        /// busy or in information status.
        /// </summary>
        public void WriteTokens()
        {
            if (TokenTextBox == null || TokenTextBox.IsInInformationStatus || TokenTextBox.TextChangedHandlerDisabled)
            {
                return;
            }

            Write(TokenTextBox?.Document);
        }

        /// <summary>
        /// Writes the first paragraph's tokens back into the selected scheme. Empty documents and
        /// selections without a scheme are ignored. The top-level tokens are cached on the item,
        /// then each scheme kind writes its own parts, and any change marks the iso style as
        /// modified.
        /// </summary>
        private void Write(FlowDocument doc)
        {
            if (doc == null)
            {
                return;
            }
            var para = doc.Blocks?.FirstBlock as Paragraph;
            if (para == null)
            {
                return;
            }
            var inlines = para.Inlines;
            if (inlines == null || inlines.Count <= 0)
            {
                return;
            }
            var annoItem = annotationListView?.SelectedItem as PipingAnnotationItem;
            if (annoItem == null || annoItem.Tag == null || !(annoItem.Tag is IsoAnnoScheme scheme))
            {
                return;
            }

            var tokensAll = TokenUtils.GetTokenItems(inlines, true);
            annoItem.Tokens = tokensAll;
            var builtResult = TokenUtils.BuildFormatAndFieldsFromTokens(tokensAll);

            var writeChanged = false;
            // Map schemes keep their format in the field map, so only other schemes compare and
            // update Format here, case-insensitively.
            if (!(scheme is IsoMapAnnoScheme) &&
                string.Compare(scheme.Format, builtResult.Format, StringComparison.OrdinalIgnoreCase) != 0)
            {
                scheme.Format = builtResult.Format;
                scheme.FormatSpecified = true;
                writeChanged = true;
            }

            if (scheme is IsoLineAnnoScheme lscheme)
            {
                // Key-token labels are refreshed first, and the Line and Component sub-formats are
                // written separately; either one changing counts as a change.
                UpdateLineNumberTokenNames(TokenTextBox);
                //write Line format
                if (WriteLineNumberFormats(para, "Line", annoItem, lscheme))
                {
                    writeChanged = true;
                }

                //write Component format
                if (WriteLineNumberFormats(para, "Component", annoItem, lscheme))
                {
                    writeChanged = true;
                }
            }
            else if (scheme is IsoMapAnnoScheme mapScheme)
            {
                if (WriteMapSchemeFormats(para, annoItem, mapScheme))
                {
                    writeChanged = true;
                }
            }
            else if (scheme is IsoCompAnnoScheme compScheme)
            {
                // Fields are the formatted token fields plus the item's ConcretFields, which
                // GetTokensFromConfig filled with configured fields that have no token, so those
                // fields survive the rewrite.
                var newFields = AnnotationUtils.FormatFields(builtResult.Fields);
                annoItem.ConcretFields?.ForEach(cf =>
                {
                    if (newFields == null)
                    {
                        newFields = new Collection<string>();
                    }
                    newFields.Add(cf);
                });
                // Comparison ignores case; attribute registration happens only when the fields
                // actually differ.
                if (!compScheme.Fields.SequenceEqual(newFields, StringComparer.InvariantCultureIgnoreCase))
                {
                    compScheme.Fields = newFields;
                    writeChanged = true;

                    var newAtrs = new List<string>();
                    // Only field names containing a dot are passed to ATRUtils.WriteAttributes.
                    builtResult.Fields?.Where(p => p.Contains("."))?.ToList()?.
                        ForEach(p => newAtrs.Add(p));
                    ATRUtils.WriteAttributes(newAtrs, false);
                }
            }

            if (writeChanged && PnPIsoSettingsAccess.CurrentIsoTypeSettings != null)
            {
                PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified = true;
            }
        }


        /// <summary>
        /// Builds one IsoAnnotationField per key token of the map scheme. When the key's sub-token
        /// paragraph is shown, its tokens are read, cached in SubTokenDic and their dotted fields
        /// registered; otherwise the cached sub-tokens are used, or an empty list if there are
        /// none. Key tokens with an empty name are skipped.
        /// </summary>
        private bool WriteMapSchemeFormats(Paragraph para, PipingAnnotationItem annoItem, IsoMapAnnoScheme scheme)
        {
            if (para == null || annoItem == null || scheme == null)
            {
                return false;
            }

            var newFieldMap = new List<IsoAnnotationField>();
            annoItem.Tokens?.Where(t => t.IsKey)?.ToList()?.
            ForEach(mt =>
            {
                var key = mt.Name;
                if (!mt.IsKey || string.IsNullOrEmpty(key))
                {
                    return;
                }

                IsoAnnotationField field = null;

                var subParagraph = TokenUtils.FindSubParagraph(para, key);
                if (subParagraph == null)
                {
                    var tokens = new List<TokenItem>();
                    if (annoItem.SubTokenDic.ContainsKey(key))
                    {
                        tokens = annoItem.SubTokenDic[key];
                    }
                    var formatAndFields = TokenUtils.BuildFormatAndFieldsFromTokens(tokens);
                    field = new IsoAnnotationField()
                    {
                        Tag = key,
                        Format = formatAndFields.Format,
                        FormatSpecified = true,
                        Fields = AnnotationUtils.FormatFields(formatAndFields.Fields)
                    };
                }
                else
                {
                    var tokens = TokenUtils.GetTokenItems(subParagraph.Inlines);
                    if (annoItem.SubTokenDic.ContainsKey(key))
                    {
                        annoItem.SubTokenDic[key] = tokens;
                    }
                    else
                    {
                        annoItem.SubTokenDic.Add(key, tokens);
                    }

                    var formatAndFields = TokenUtils.BuildFormatAndFieldsFromTokens(tokens);
                    var newAtrs = new List<string>();
                    formatAndFields.Fields?.Where(prop => prop.Contains("."))?.
                        ToList()?.ForEach(prop => newAtrs.Add(prop));
                    ATRUtils.WriteAttributes(newAtrs, false);

                    field = new IsoAnnotationField()
                    {
                        Tag = key,
                        Format = formatAndFields.Format,
                        FormatSpecified = true,
                        Fields = AnnotationUtils.FormatFields(formatAndFields.Fields)
                    };
                }

                if (field != null)
                {
                    newFieldMap.Add(field);
                }
            });

            var changed = false;
            // FieldMap is cleared and refilled only when the new list differs according to
            // IsoAnnotationFieldComparer; the return value tells Write whether that happened.
            if (!newFieldMap.SequenceEqual(scheme.FieldMap, new IsoAnnotationFieldComparer()))
            {
                scheme.FieldMap?.Clear();
                newFieldMap?.ForEach(nf =>
                {
                    scheme.FieldMap.Add(nf);
                });
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Rebuilds one sub-format of a line-number scheme, "Line" or "Component", from that key's
        /// sub-tokens. If the key token is absent from the paragraph, the token list stays empty,
        /// so that part's format and fields are rebuilt from nothing. Returns whether the format or
        /// fields changed.
        /// </summary>
        private bool WriteLineNumberFormats(Paragraph parentPara, string key, PipingAnnotationItem annoItem, IsoLineAnnoScheme scheme)
        {
            if (parentPara == null || annoItem == null || scheme == null || string.IsNullOrEmpty(key))
            {
                return false;
            }
            var tokens = new List<TokenItem>();
            if (TokenUtils.DoesKeyTokenExist(parentPara, key))
            {
                // A shown sub-paragraph is the current source and refreshes the cache; a collapsed
                // key falls back to its cached sub-tokens.
                var subParagraph = TokenUtils.FindSubParagraph(parentPara, key);
                if (subParagraph == null)
                {
                    if (annoItem.SubTokenDic.ContainsKey(key))
                    {
                        tokens = annoItem.SubTokenDic[key];
                    }
                }
                else
                {
                    tokens = TokenUtils.GetTokenItems(subParagraph.Inlines);
                    if (annoItem.SubTokenDic.ContainsKey(key))
                    {
                        annoItem.SubTokenDic[key] = tokens;
                    }
                    else
                    {
                        annoItem.SubTokenDic.Add(key, tokens);
                    }
                }
            }

            var changed = false;
            var formatAndFields = TokenUtils.BuildFormatAndFieldsFromTokens(tokens);
            var newAtrs = new List<string>();
            formatAndFields.Fields?.Where(p => p.Contains("."))?.ToList()?.
                ForEach(p => newAtrs.Add(p));

            // Line fields are registered as pipe line group attributes, component fields as
            // ordinary attributes; a key other than these two changes nothing.
            if (key == "Line")
            {
                ATRUtils.WritePipeLineGroupAttributes(newAtrs, false);

                if (string.Compare(scheme.LineFormat, formatAndFields.Format, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    scheme.LineFormat = formatAndFields.Format;
                    changed = true;
                }
                // Fields are compared raw, ignoring case, but the stored values are the output of
                // AnnotationUtils.FormatFields.
                if (!scheme.LineFields.SequenceEqual(formatAndFields.Fields, StringComparer.InvariantCultureIgnoreCase))
                {
                    var lineFields = AnnotationUtils.FormatFields(formatAndFields.Fields);
                    scheme.LineFields.Clear();
                    lineFields?.ToList()?.ForEach(f => scheme.LineFields.Add(f));
                    changed = true;
                }
            }
            else if (key == "Component")
            {
                ATRUtils.WriteAttributes(newAtrs, false);

                if (string.Compare(scheme.ComponentFormat, formatAndFields.Format, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    scheme.ComponentFormat = formatAndFields.Format;
                    changed = true;
                }
                if (!scheme.ComponentFields.SequenceEqual(formatAndFields.Fields, StringComparer.InvariantCultureIgnoreCase))
                {
                    var compFields = AnnotationUtils.FormatFields(formatAndFields.Fields);
                    scheme.ComponentFields.Clear();
                    compFields?.ToList()?.ForEach(f => scheme.ComponentFields.Add(f));
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Returns the item's cached tokens when it has any; for map schemes this also requires a
        /// non-empty SubTokenDic. Otherwise it parses the configuration, fills SubTokenDic and
        /// ConcretFields as needed, and caches the result in item.Tokens. A null item or Tag gives
        /// null.
        /// </summary>
        private List<TokenItem> GetTokensFromConfig(PipingAnnotationItem item)
        {
            if (item == null || item.Tag == null)
            {
                return null;
            }
            if (item.Tokens != null && item.Tokens.Count > 0)
            {
                if (item.Tag is IsoMapAnnoScheme)
                {
                    if (item.SubTokenDic != null && item.SubTokenDic.Count > 0)
                    {
                        return item.Tokens;
                    }
                }
                else
                {
                    return item.Tokens;
                }
            }

            var result = new List<TokenItem>();

            switch (item.Tag)
            {
                case IsoLineAnnoScheme lscheme:
                    // When ComponentFormat is empty, "Component" is removed from the class names,
                    // so only a Line key can be parsed from the format.
                    var classNames = new List<string>() { "Line", "Component" };
                    if (string.IsNullOrEmpty(lscheme.ComponentFormat))
                    {
                        classNames.RemoveAt(1);
                    }
                    result = TokenUtils.ParseTokens(lscheme.Format, classNames, true);
                    result?.ForEach(t =>
                    {
                        // Unicode symbol tokens and General text stay plain; every other token
                        // becomes a key named after itself.
                        if (t.IsUnicodeSymbol || t.ControlType == TokenControlType.General)
                        {
                            return;
                        }
                        t.IsKey = true;
                        t.KeyName = t.Name;
                        var key = t.Name;
                        var format = string.Empty;
                        var fields = new List<string>();
                        if (string.Compare(t.Name, "Line", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The Line key cannot be removed, while a Component key keeps its
                            // default remove behaviour.
                            t.HasRemoveButton = false;
                            t.Removable = false;

                            format = lscheme.LineFormat;
                            fields = lscheme.LineFields?.ToList();
                        }
                        else if (string.Compare(t.Name, "Component", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            format = lscheme.ComponentFormat;
                            fields = lscheme.ComponentFields?.ToList();
                        }
                        // key equals t.Name, so this only skips tokens with an empty name.
                        if (!string.IsNullOrEmpty(key))
                        {
                            var tokens = TokenUtils.ParseTokens(format, fields, false);

                            // Inside the Line key, PIPELINE-REFERENCE sub-tokens (matched
                            // case-insensitively) are made unremovable.
                            if (string.Compare(t.Name, "Line", StringComparison.OrdinalIgnoreCase) == 0 && tokens != null)
                            {
                                //PIPELINE-REFERENCE token should not be removed
                                tokens?.Where(st => string.Compare(st.Name, "PIPELINE-REFERENCE", StringComparison.OrdinalIgnoreCase) == 0)?.
                                    ToList()?.ForEach(st =>
                                    {
                                        st.HasRemoveButton = false;
                                        st.Removable = false;
                                    });
                            }

                            if (item.SubTokenDic.ContainsKey(key))
                            {
                                item.SubTokenDic[key] = tokens;
                            }
                            else
                            {
                                item.SubTokenDic.Add(key, tokens);
                            }

                            // The key token's label shows its sub-tokens' string when that string
                            // is not empty.
                            var tokenDisplayName = TokenUtils.BuildTokenString(tokens);
                            if (!string.IsNullOrEmpty(tokenDisplayName))
                            {
                                t.DisplayName = tokenDisplayName;
                            }
                        }
                    });
                    break;
                case IsoMapAnnoScheme mapScheme:
                    // Each field-map entry becomes a fixed key token that occupies a row and is
                    // expanded by default; its parsed format and fields become that tag's cached
                    // sub-tokens.
                    mapScheme.FieldMap?.ToList()?.ForEach(fm =>
                    {
                        result.Add(new TokenItem()
                        {
                            Name = fm.Tag,
                            DisplayName = fm.Tag,
                            IsKey = true,
                            KeyName = fm.Tag,
                            ShowSubItemsByDefault = true,
                            HasRemoveButton = false,
                            Removable = false,
                            OccupyOneRow = true,
                            ControlType = TokenControlType.General
                        });

                        if (!string.IsNullOrEmpty(fm.Tag))
                        {
                            var mtokens = TokenUtils.ParseTokens(fm.Format, fm.Fields?.ToList(), false);
                            if (item.SubTokenDic.ContainsKey(fm.Tag))
                            {
                                item.SubTokenDic[fm.Tag] = mtokens;
                            }
                            else
                            {
                                item.SubTokenDic.Add(fm.Tag, mtokens);
                            }
                        }
                    });
                    break;
                case IsoCompAnnoScheme compScheme:
                    var format = compScheme?.Format;
                    var fields = compScheme.Fields?.ToList();
                    var tokens = TokenUtils.ParseTokens(format, fields, false);
                    if (tokens != null)
                    {
                        // Fields beyond the non-General tokens become ConcretFields. Example:
                        // three configured fields and one non-General token add Fields[1] and
                        // Fields[2]; no non-General tokens at all add every field.
                        var tk = tokens.Where(t => t.ControlType != TokenControlType.General);
                        if (tk == null || tk.Count() <= 0)
                        {
                            if (compScheme.Fields != null && compScheme.Fields.Count > 0)
                            {
                                compScheme.Fields.ToList().ForEach(f => item.ConcretFields.Add(f));
                            }
                        }
                        else if (tk.Count() < compScheme.Fields.Count)
                        {
                            for (int i = tk.Count(); i < compScheme.Fields.Count; i++)
                            {
                                item.ConcretFields.Add(compScheme.Fields[i]);
                            }
                        }

                        tk?.ToList()?.ForEach(ft =>
                        {
                            if(SpecialFields.Contains(ft.Name, StringComparer.InvariantCultureIgnoreCase))
                            {
                                ft.HasRemoveButton = false;
                                ft.Removable = false;
                            }
                        });

                        result.AddRange(tokens);
                    }
                    break;
            }

            item.Tokens = result;
            return result;
        }

        /// <summary>
        /// Returns the cached sub-tokens for a key, or null when the item has no cache or the key
        /// is missing.
        /// </summary>
        private List<TokenItem> GetCachedSubTokenItems(PipingAnnotationItem item, string key)
        {
            if (item == null || string.IsNullOrEmpty(key))
            {
                return null;
            }
            var dic = item.SubTokenDic;
            if (dic == null || dic.Count <= 0)
            {
                return null;
            }

            List<TokenItem> res = null;
            dic.TryGetValue(key, out res);
            return res;
        }

        /// <summary>
        /// For line-number and map schemes, expands a key token by showing its cached sub-tokens as
        /// sub-items. The earlier flag value is restored rather than cleared, because this can run
        /// while a caller has already set the flag.
        /// </summary>
        private void OnArrowBtnChecked(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton tb) || tb.Tag == null)
            {
                return;
            }
            var item = tb.Tag as TokenItem;
            if (item == null)
            {
                return;
            }

            var sitem = annotationListView?.SelectedItem as PipingAnnotationItem;
            if (sitem == null || sitem.Tag == null)
            {
                return;
            }
            var scheme = sitem.Tag as IsoAnnoScheme;
            if (scheme == null)
            {
                return;
            }

            if (scheme is IsoLineAnnoScheme || scheme is IsoMapAnnoScheme)
            {
                var subTokens = GetCachedSubTokenItems(sitem, item.Name);
                subTokens?.ForEach(t => t.IsSubItem = true);

                bool changed = TokenTextBox.TextChangedHandlerDisabled;
                TokenTextBox.TextChangedHandlerDisabled = true;
                TokenUtils.ShowSubItems(tb, item, subTokens);
                TokenTextBox.TextChangedHandlerDisabled = changed;
            }
        }

        /// <summary>
        /// Collapses a key token by removing every sub-item inline in the first paragraph whose
        /// KeyName matches the key's Name, case-insensitively. Inlines are collected first because
        /// the collection cannot change while it is being enumerated.
        /// </summary>
        private void OnArrowBtnUnChecked(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton tb))
            {
                return;
            }

            var item = tb.Tag as TokenItem;
            if (item == null)
            {
                return;
            }

            var para = TokenTextBox?.Document?.Blocks?.FirstBlock as Paragraph;
            if (para == null || para.Inlines == null || para.Inlines.Count <= 0)
            {
                return;
            }

            var inlinesToDel = new List<Inline>();
            foreach (var i in para.Inlines)
            {
                if (i.Tag != null && i.Tag is TokenItem item1 && item1.IsSubItem && string.Compare(item1.KeyName, item.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    inlinesToDel.Add(i);
                }
            }

            TokenTextBox.TextChangedHandlerDisabled = true;
            inlinesToDel.ForEach(s => para.Inlines.Remove(s));
            TokenTextBox.TextChangedHandlerDisabled = false;

            UpdateAddTokenBtnEnableStatus();
        }

        /// <summary>
        /// The button's Tag holds the token's InlineUIContainer. For a key token its toggle (first
        /// panel child) is unchecked first, which collapses its shown sub-tokens through
        /// OnArrowBtnUnChecked. The panel is then cleared, the inline removed, and the result
        /// written back.
        /// </summary>
        private void OnRemoveBtnClicked(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button bt))
            {
                return;
            }

            var inlineUIContainer = bt.Tag as InlineUIContainer;
            if (inlineUIContainer == null)
            {
                return;
            }
            var para = inlineUIContainer.Parent as Paragraph;
            if (para == null)
            {
                return;
            }
            var inlines = para.Inlines;
            if (inlines == null || inlines.Count <= 0)
            {
                return;
            }
            if (inlines.Contains(inlineUIContainer))
            {
                TokenTextBox.TextChangedHandlerDisabled = true;

                if (inlineUIContainer != null)
                {
                    var container = (InlineUIContainer)inlineUIContainer;
                    var panel = container.Child as StackPanel;
                    if (panel != null && panel.Children != null && panel.Children.Count > 0)
                    {
                        if (container.Tag != null)
                        {
                            var tokenItem = container.Tag as TokenItem;
                            if (tokenItem != null && tokenItem.IsKey)
                            {
                                var toggleBtn = panel.Children[0] as ToggleButton;
                                if (toggleBtn != null)
                                {
                                    toggleBtn.IsChecked = false;
                                }
                            }
                        }
                        panel.Children.Clear();
                    }
                }

                para.Inlines.Remove(inlineUIContainer);
                TokenTextBox.TextChangedHandlerDisabled = false;

                WriteTokens();
                UpdateAddTokenBtnEnableStatus();
            }
        }

        /// <summary>
        /// The Add Token button's enabled state follows the check box, and the new state is logged.
        /// </summary>
        private void EnableUICheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (AnnotationStyleCtrl?.AddTokenBtn != null)
            {
                AnnotationStyleCtrl.AddTokenBtn.IsEnabled = EnableUICheckBox.IsChecked.Value;
            }

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "PIPINGTABENABLE")
                .AddIsoAttribute(IsoWayPointOperation.CHANGE, EnableUICheckBox.IsChecked)
                .LogIsoCIP();
        }
    }
}
