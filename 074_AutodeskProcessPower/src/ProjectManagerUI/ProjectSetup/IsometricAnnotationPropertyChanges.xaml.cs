/*
 * Edits the property-change annotation schemes of the current isometric style's default theme. The
 * constructor builds the XAML, adds two enclosure images to the style control, borrows its token
 * text box and creates the data source used as DataContext. Selecting a list item loads that
 * scheme's tokens into the text box. Typing or using the add-token dialog flows through
 * UpdateTokenCache into WriteTokens, which copies Format and Field back to the scheme and sets
 * IsoStyleModified. Every programmatic edit of the text box sets TextChangedHandlerDisabled on it
 * first, so TokenTextBox_TextChanged does not handle edits the code makes itself.
 */
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnIDGUIUtil;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Waypoint = Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricAnnotationPropertyChanges : UserControl, IRefresh
    {
        /// <summary>
        /// Bound as DataContext; supplies AnnotationItems and SelectedAnnoItem, which the delete,
        /// add-token and add-scheme paths read.
        /// </summary>
        AnnotationPropertyChangesDataSource m_dataSource;
        /// <summary>
        /// Taken from the style control in ExtraInitialization and stays null if that control has
        /// none, in which case the token handlers return early.
        /// </summary>
        IsoTokenTextBox TokenTextBox;
        /// <summary>
        /// UpdateData puts this name and the filter below on a new scheme when the dialog picked a
        /// filter starting with PipeRunComponent or EngineeringItems.
        /// </summary>
        const string GeneralFilterName = "PipeRunComponentFilter";
        const string GeneralFilterValue = "Type <> 'FLOW-ARROW' AND Type <> 'BOLT' AND Type NOT LIKE '*Weld' AND NOT (Type='support')";
        /// <summary>
        /// Field values, matched case-insensitively, for which the add-token dialog hides both the
        /// Plant3D and PCF tabs, as it does for elevation schemes.
        /// </summary>
        static List<string> ConcretFields = new List<string>()
            {"HasInsulation"};

        public IsometricAnnotationPropertyChanges()
        {
            // Must run before ExtraInitialization, which reads the named XAML elements this call
            // creates.
            InitializeComponent();
            ExtraInitialization();
            this.Name = "IsometricAnnotationPropertyChanges";
            m_dataSource = new AnnotationPropertyChangesDataSource();
            this.DataContext = m_dataSource;
        }

        private void ExtraInitialization()
        {
            if (PropertyChangesAnnotationStyleCtrl == null)
            {
                return;
            }

            // New images go just before the last entry so that entry stays last. With 3 images,
            // index is 2: limit goes to 2, breaker to 3, and the old last image moves to 4.
            if (PropertyChangesAnnotationStyleCtrl.EnclosureImages is List<ImageItem> list && list.Count > 0)
            {
                int index = list.Count - 1;
                list.Insert(index, new ImageItem() { ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Limit, Data = AnnotationStyleEnum.AnnoLimit, ImagePath = @"../../Resources/isometric-annotation-enclosure-limit.png" });
                list.Insert(index+1, new ImageItem() { ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Breaker, Data = AnnotationStyleEnum.AnnoSpecBreaker, ImagePath = @"../../Resources/isometric-annotation-enclosure-breaker.png" });
                // A plain List raises no change events, so bindings to EnclosureImages are told to
                // re-read it.
                PropertyChangesAnnotationStyleCtrl.NotifyPropertyChanged("EnclosureImages");
            }

            if (PropertyChangesAnnotationStyleCtrl.TokenTextBox != null)
            {
                TokenTextBox = PropertyChangesAnnotationStyleCtrl.TokenTextBox;
                // The remove handler registered here expects a Button whose Tag is the
                // InlineUIContainer holding the token.
                TokenTextBox.SetTokenActions(OnRemoveBtnClicked);
                // Routes user typing through sanitizing and the write-back to the selected scheme.
                TokenTextBox.TextChanged += TokenTextBox_TextChanged;

                TokenTextBox.HasUnRemovableTokens = true;
            }
            if (PropertyChangesAnnotationStyleCtrl.AddTokenBtn != null)
            {
                PropertyChangesAnnotationStyleCtrl.AddTokenBtn.Click += AddTokenBtn_Click;
            }

        }

        private void PropertyChangesAnnotationStyleCtrl_UpdateList(object sender, CollectionChangeEventArgs e)
        {
            
        }

        /// <summary>
        /// Removes the first scheme with this name from the theme config and the first item with
        /// this name from the UI list; each side is handled on its own, so a missing config still
        /// lets the UI item go.
        /// </summary>
        private void DeleteAnnotation(string annoname)
        {
            // Any null level in this chain leaves annotationList null, and the config removal is
            // then skipped.
            var annotationList = PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes;
            var annoconfigitem = annotationList?.FirstOrDefault(c => c.Name == annoname);
            if (annoconfigitem != null)
            {
                annotationList.Remove(annoconfigitem);
            }

            var uiitem = m_dataSource.AnnotationItems.FirstOrDefault(c => c.Name == annoname);
            if (uiitem != null)
            {
                m_dataSource.AnnotationItems.Remove(uiitem);
                // Selecting index 0 while the list is empty sets no item. The dispatched call
                // then skips the scroll if the last item was just removed.
                PropertyChangesItemsListView.SelectedIndex = 0;
                // Scrolling is queued on the dispatcher so it runs after the list view has
                // processed the removal and the new selection.
                Dispatcher.InvokeAsync(() => { if (m_dataSource.AnnotationItems.Any()) PropertyChangesItemsListView.ScrollIntoView(m_dataSource.AnnotationItems.First()); });
            }
        }

        /// <summary>
        /// Opens the add-token dialog for the selected scheme and inserts the chosen properties as
        /// tokens, then writes the result back to the scheme once.
        /// </summary>
        private void AddTokenBtn_Click(object sender, RoutedEventArgs e)
        {
            // No token box, or a box in information status, means there is nothing to edit.
            if (TokenTextBox == null || TokenTextBox.IsInInformationStatus)
            {
                return;
            }

            // Only list items whose Tag is an IsoAnnoScheme can receive tokens.
            IsoAnnoScheme annoConfig = m_dataSource?.SelectedAnnoItem?.Tag as IsoAnnoScheme;
            if (annoConfig == null)
            {
                return;
            }
            var winToken = new ProjectSetup.IsometricAddProperty(ClassType.Pipe, null, true, true);
            //This conditiona means the annotation is Elevation or Split,which can not have property list, which is [Material, Size,Catalog Description, End Preparation,Rating] (Non-concreted)
            //for other property changed annotation, we need the same new created token find with the original token, which try to prevent user chage the token from [Material, Size,Catalog Description, End Preparation,Rating] to other existed token
            if ((annoConfig is IsoElevationAnnoScheme)
                || ConcretFields.Contains(annoConfig.GetType().GetProperty("Field")?.GetValue(annoConfig)?.ToString(), StringComparer.InvariantCultureIgnoreCase))
            {
                winToken.IsPlant3DTabVisible = false;
                winToken.IsPCFTabVisible = false;
            }
            //Plant3D token can not be applied to breake or propertychange, which arch team request
            else if ((annoConfig is IsoPropChangeAnnoScheme) || (annoConfig is IsoPropBreakerAnnoScheme))
            {
                winToken.IsPCFTabVisible = false;
            }
            var dr = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, winToken);
            // Returns unless the dialog was accepted with true and at least one property was
            // chosen.
            if (!(dr.HasValue && dr.Value && winToken.AddedProperties != null && winToken.AddedProperties.Count > 0))
            {
                return;
            }

            var properties = new List<ClassPropertyItem>();
            var tokens = new List<TokenItem>();

            // Keeps every symbol property but only the first non-symbol one. Example: picks [Size,
            // sym1, Material, sym2] give [Size, sym1, sym2].
            bool bAdded = false;
            // The first pick is always kept, either as a symbol or as the first non-symbol, so
            // properties and tokens end up non-empty and the Aggregate below has input.
            winToken.AddedProperties.ForEach(p =>
            {
                // PIC implementation requirement
                // for 2 token at the same time
                if(p.IsSymbol == true)
                {
                    properties.Add(p);
                }
                else
                {
                    if(bAdded == false)
                    {
                        properties.Add(p);
                        bAdded = true;
                    }
                }
                
            });

            // Without this flag, AddToken and the inline removal would raise TextChanged and
            // re-enter the handler mid-loop; the cache is updated once after the loop instead.
            TokenTextBox.TextChangedHandlerDisabled = true;
            properties.ForEach(p =>
            {
                // Tokens built here that are not unicode symbols are locked against removal.
                var token = TokenUtils.BuildToken(p.PropertyName, p.ClassName, p.PropertyDisplayName, p.IsSymbol);
                if (token != null && token.IsUnicodeSymbol == false)
                {
                    //user can not remove system token, thus set HasRemoveButton and Removable to false
                    token.HasRemoveButton = false;
                    token.Removable = false;
                }
                // A non-symbol property replaces the field token: the first inline holding a token
                // that is neither a unicode symbol nor General is removed, after the caret is set
                // to where that token started.
                if (!p.IsSymbol)
                {
                    //remove existed token text due to there are some items invalid
                    if (TokenTextBox.Document?.Blocks?.FirstBlock is Paragraph paragraph)
                    {
                        if (paragraph.Inlines != null)
                        {
                            var item = paragraph.Inlines.Where(i => i.Tag != null && i.Tag is TokenItem tokenItem && tokenItem.IsUnicodeSymbol == false && tokenItem.ControlType != TokenControlType.General).FirstOrDefault();
                            if (item != null)
                            {
                                TokenTextBox.CaretPosition = item.ElementStart;
                                paragraph?.Inlines.Remove(item);
                            }
                        }
                    }
                }
                //add token text
                TokenTextBox.AddToken(token);
                tokens.Add(token);
            });
            // Re-enabled only after every token is in place, so normal typing is handled again.
            TokenTextBox.TextChangedHandlerDisabled = false;
            // Saves the box's tokens to the selected item and writes Format and Field to its
            // scheme.
            UpdateTokenCache(TokenTextBox);
            // Joins token names with underscores for the log entry, e.g. "Size" and "Material"
            // give "Size_Material".
            string tokenstring = tokens.Select(x => x.Name).Aggregate((a, b) => { return a + "_" + b; });
            Waypoint.IsoWayPoint.CreateIsoWayPoint(Waypoint.IsoWayPointType.Annotation, "TOKEN").AddIsoAttribute(Waypoint.IsoWayPointOperation.ADD, tokenstring)
                .LogIsoCIP();
        }

        /// <summary>
        /// Removes the token container that owns the clicked remove button; any mismatch in the
        /// chain from button to paragraph returns without change.
        /// </summary>
        private void OnRemoveBtnClicked(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button removeBtn))
            {
                return;
            }

            if (!(removeBtn.Tag is InlineUIContainer container))
            {
                return;
            }

            if (!(container.Parent is Paragraph paragraph))
            {
                return;
            }

            if (paragraph.Inlines == null || paragraph.Inlines.Count <= 0)
            {
                return;
            }

            if (paragraph.Inlines.Contains(container))
            {
                (container.Child as StackPanel)?.Children?.Clear();
                // The StackPanel inside the container is emptied, then the container itself is
                // taken out of the paragraph.
                paragraph.Inlines.Remove(container);
            }
        }

        /// <summary>
        /// Handles user typing: a run whose text holds unicode points is replaced by parsed tokens,
        /// and the box's tokens are then saved to the selected scheme.
        /// </summary>
        private void TokenTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skips programmatic edits, flagged by TextChangedHandlerDisabled, and boxes in
            // information status.
            if (!(sender is IsoTokenTextBox tb) || tb.TextChangedHandlerDisabled || tb.IsInInformationStatus)
            {
                return;
            }

            try
            {
                //wrong token will only be entered by inputing, so only check it when text changed
                if (tb.CaretPosition.Parent is Run run)
                {
                    var item = TokenUtils.GetTokenItem(run);
                    // SanitizeToken returns true only when the run's text contained unicode
                    // points; its tokens are then the replacement list.
                    if (SanitizeToken(item, out var tokens))
                    {
                        if (!(run.Parent is Paragraph paragraph))
                        {
                            return;
                        }
                        //RemoveTokenText will lead "TextChanged" event, so we need to skip the handling using bool option
                        tb.TextChangedHandlerDisabled = true;
                        // The caret is set to the run's start before the run is removed.
                        tb.CaretPosition = run.ContentStart;
                        paragraph.Inlines.Remove(run);
                        tokens?.ForEach(t => { tb.AddToken(t); });
                        tb.TextChangedHandlerDisabled = false;
                    }
                }
                // Runs after every handled change, sanitized or not, so the scheme always matches
                // the box.
                UpdateTokenCache(tb);
            }
            catch
            {
            }
        }

        /* write tokens to AnnoScheme
         * Element field with extra text will be formatted to work with iso core
         * { AHO.PnPISO_DATA_FIELD } { MAT: { AHO.PnPISO_CATALOG_DESCR } : { CTU.UNITSTR } }
         * let iso core to get AHO.PnPISO_DATA_FIELD as key
         */
        private void WriteTokens(PipingAnnotationItem item, List<TokenItem> tokens)
        {
            // Writes the format and first field built from the tokens into the item's scheme and
            // marks the style modified only when a value actually changed.
            if (item == null || item.Tag == null)
            {
                return;
            }
            if (!(item.Tag is IsoAnnoScheme annoConfig))
            {
                return;
            }

            // Item1 is the format string and Item2 the field list; only the first field is used
            // below.
            var tuple = TokenUtils.BuildFormatAndFieldsFromTokens(tokens);
            bool bModified = false;
            // Case-insensitive, so a change in letter case alone does not count as a modification.
            if (string.Compare(annoConfig.Format, tuple.Item1, StringComparison.OrdinalIgnoreCase) != 0)
            {
                annoConfig.Format = tuple.Item1;
                annoConfig.FormatSpecified = true;
                bModified = true;
            }
            //Elevation don't have field
            if (!(annoConfig is IsoElevationAnnoScheme))
            {
                //field
                string field = tuple.Item2?.FirstOrDefault();
                // Field is read by reflection because not every scheme type has it; the result is
                // null when the property is absent or empty.
                string orignalfield = annoConfig.GetType().GetProperty("Field")?.GetValue(annoConfig)?.ToString();
                string newField = field;
                // A dotted field name is registered with ATRUtils and reformatted; an empty
                // formatted result keeps the raw field.
                if(field != null && field.Contains("."))
                {
                    ATRUtils.WriteAttributes(new List<string>() { field });
                    var tup = AnnotationUtils.FormatFields(new Collection<string>() { field });
                    var formattedfield = tup?.ElementAt(0);
                    if (string.IsNullOrEmpty(formattedfield) == false)
                    {
                        newField = formattedfield;
                    }
                }

                // string.Compare treats two nulls as equal, so a scheme without Field and no token
                // field is left unchanged.
                if (string.Compare(newField, orignalfield, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // SetValue is skipped when the scheme type has no Field property.
                    annoConfig.GetType().GetProperty("Field")?.SetValue(annoConfig, newField);
                    bModified = true;
                }
            }

            //if any field changed, we need to mark the scheme is modified
            if (bModified)
            {
                // The flag is only ever set to true here, never cleared.
                if (PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings != null)
                {
                    PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified = true;
                }
            }
        }

        public string DisplayName
        {
            // Backed by the dependency property below, whose default value is an empty string.
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DisplayName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(IsometricAnnotationPropertyChanges), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Reads the tokens from the box's first paragraph, caches them on the list view's selected
        /// item and writes them to its scheme.
        /// </summary>
        private void UpdateTokenCache(IsoTokenTextBox tb)
        {
            if (tb == null || tb.IsInInformationStatus)
            {
                return;
            }

            // Uses the list view's selection, which SelectionChanged also uses, rather than the
            // data source's SelectedAnnoItem.
            var annoitem = PropertyChangesItemsListView?.SelectedItem as PipingAnnotationItem;
            if (annoitem == null)
            {
                return;
            }

            if (!(tb?.Document?.Blocks?.FirstBlock is Paragraph paragraph))
            {
                return;
            }

            var tokens = TokenUtils.GetTokenItems(paragraph.Inlines);
            // Caching here makes GetTokensFromConfig return these tokens when the item is selected
            // again, instead of re-parsing the config.
            annoitem.Tokens = tokens;

            //write token config
            WriteTokens(annoitem, tokens);
        }

        public void Refresh()
        {
            // Reloads items from the data source, then either selects the first item or clears and
            // disables the editor when the list is empty.
            m_dataSource.Refresh();

            //display the first item in the property changes anntation
            if (PropertyChangesItemsListView.Items.Count > 0)
            {
                // When this changes the selection, SelectionChanged loads that item's tokens.
                PropertyChangesItemsListView.SelectedIndex = 0;
                PropertyChangesAnnotationStyleCtrl.IsEnabled = true;
                this.PropertyChangesAnnotaionCheckbox.IsEnabled = true;
            }
            else
            {
                // With no items the style control is reset and both it and the checkbox are
                // disabled, so nothing can be edited without a selection.
                PropertyChangesAnnotationStyleCtrl.InitialEmptyStyle();
                PropertyChangesAnnotationStyleCtrl.IsEnabled = false;
                this.PropertyChangesAnnotaionCheckbox.IsEnabled = false;
            }
        }

        #region UI switch
        private void PropertyChangesAnnotaionCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateAnnotationEnableStatus();
        }

        private void PropertyChangesAnnotaionCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateAnnotationEnableStatus();
        }

        /// <summary>
        /// Logs the checkbox state, then copies it to the selected list item and its scheme.
        /// </summary>
        private void UpdateAnnotationEnableStatus()
        {
            if (PropertyChangesAnnotaionCheckbox == null)
            {
                return;
            }

            Waypoint.IsoWayPoint.CreateIsoWayPoint(Waypoint.IsoWayPointType.Annotation, "PROPETYCHANGETABENABLE").AddIsoAttribute(Waypoint.IsoWayPointOperation.CHANGE, PropertyChangesAnnotaionCheckbox.IsChecked)
                .LogIsoCIP();

            var selectItem = PropertyChangesItemsListView.SelectedItem;
            if (selectItem != null)
            {
                if (selectItem is IsoListItem item)
                {
                    // A null IsChecked counts as false.
                    var value = PropertyChangesAnnotaionCheckbox.IsChecked.GetValueOrDefault() ? true : false;
                    item.Enabled = value;
                    if (item.Tag != null)
                    {
                        var anno = item.Tag as IsoAnnoScheme;
                        // The scheme is written only when its value differs, so EnabledSpecified
                        // is set only on a real change.
                        if (anno != null && anno.Enabled != value)
                        {
                            anno.Enabled = value;
                            anno.EnabledSpecified = true;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads the newly selected item's tokens into the box and shows or hides the remove-scheme
        /// button for that scheme type.
        /// </summary>
        private void PropertyChangesItemsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListView list))
            {
                return;
            }
            if (list.SelectedItem is PipingAnnotationItem annoitem)
            {
                m_dataSource.UpdateEnableStatus(annoitem);

                if (TokenTextBox != null)
                {
                    // Filling the box raises TextChanged; the flag stops that from writing the
                    // freshly loaded tokens back to the scheme.
                    TokenTextBox.TextChangedHandlerDisabled = true;
                    var tokens = GetTokensFromConfig(annoitem);
                    TokenTextBox.InitializeTokenTextBox(tokens);
                    PropertyChangesAnnotationStyleCtrl?.UpdateAttributeToken();
                    TokenTextBox.TextChangedHandlerDisabled = false;
                }

                if (annoitem.Tag != null)
                {
                    var anno = annoitem.Tag as IsoAnnoScheme;
                    if (anno != null)
                    {
                        //Remove button should be enabled for all annotationscheme, Elevation schme should be invalid
                        this.SetRemoveAnnotationSchemeBtnVis(true);
                        if (anno is IsoElevationAnnoScheme)
                        {
                            this.SetRemoveAnnotationSchemeBtnVis(false);
                        }
                    }
                }
            }
        }

        private void SetRemoveAnnotationSchemeBtnVis(bool bVisible)
        {
            if (bVisible)
            {
                RemoveAnnotationSchemeBtn.Visibility = Visibility.Visible;
            }
            else
            {
                RemoveAnnotationSchemeBtn.Visibility = Visibility.Collapsed;
            }
        }

        //field is removed from tokens, so tokens are sanitized only to deal with unicode point at present
        private bool SanitizeToken(TokenItem item, out List<TokenItem> tokens)
        {
            // tokens is set to an empty list first, so the out value is never null, even when
            // false is returned.
            tokens = new List<TokenItem>();
            if (item == null)
            {
                return false;
            }

            bool bSanitized = false;
            //parse token since it may unicode point
            var text = item.Name;
            // Only text with unicode points is parsed; other text returns false and stays as it
            // is.
            if (TokenUtils.HasUnicodePoint(text))
            {
                tokens = TokenUtils.ParseUnicodePointsToTokens(text);
                bSanitized = true;
            }

            return bSanitized;
        }

        /// <summary>
        /// Returns the item's cached tokens, or parses them from the scheme's Format and Field,
        /// marking fixed tokens as not removable, and caches the result on the item.
        /// </summary>
        private List<TokenItem> GetTokensFromConfig(PipingAnnotationItem item)
        {
            if (item == null || item.Tag == null)
            {
                return null;
            }
            //already has tokens
            if (item.Tokens != null && item.Tokens.Count > 0)
            {
                return item.Tokens;
            }

            if (!(item.Tag is IsoAnnoScheme annoConfig))
            {
                return null;
            }
            var tokens = new List<TokenItem>();
            if (annoConfig is IsoElevationAnnoScheme annoItem)
            {
                // For elevation, the localized elevation name stands in as the field, and its
                // General token is locked so it cannot be removed.
                tokens = TokenUtils.ParseTokens(annoItem.Format, new List<string>() { Local_Resources.Isometric_Annotation_PropertyChanges_Elevation }, true);
                tokens?.ForEach(t =>
                {
                    if (t.ControlType == TokenControlType.General && string.Compare(t.Name, Local_Resources.Isometric_Annotation_PropertyChanges_Elevation, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        t.Removable = false;
                        t.HasRemoveButton = false;
                    }
                });
            }
            else if ((annoConfig is IsoPropChangeAnnoScheme) || (annoConfig is IsoPropBreakerAnnoScheme) || (annoConfig is IsoPropLimitScheme))
            {
                //here is some scheme defined in previous version which are not has Field property
                string field = annoConfig.GetType().GetProperty("Field")?.GetValue(annoConfig)?.ToString();
                if (field == null)
                {
                    field = string.Empty;
                }
                tokens = TokenUtils.ParseTokens(annoConfig.Format, new List<string>() { field }, true);
                tokens?.ForEach(t =>
                {
                    // Field tokens, i.e. non-General and non-symbol, are locked; General text and
                    // unicode symbols stay removable.
                    if ((t.ControlType != TokenControlType.General) && (t.IsUnicodeSymbol == false))
                    {
                        t.HasRemoveButton = false;
                        t.Removable = false;
                    }
                });
            }
            // Any other scheme type gets and caches an empty list.
            item.Tokens = tokens;
            return tokens;
        }

        /// <summary>
        /// Prepares the dialog result for a new scheme: maps broad component filters to the general
        /// filter and registers and formats the chosen fields.
        /// </summary>
        private void UpdateData(AddDialogItem dItem)
        {
            if (dItem == null || string.IsNullOrEmpty(dItem.FilterName))
            {
                return;
            }
            // Example: a filter named "PipeRunComponentXYZ" or "engineeringitems..." becomes
            // PipeRunComponentFilter with the general filter expression.
            if (dItem.FilterName.StartsWith("PipeRunComponent", StringComparison.InvariantCultureIgnoreCase) ||
                dItem.FilterName.StartsWith("EngineeringItems", StringComparison.InvariantCultureIgnoreCase))
            {
                dItem.FilterName = GeneralFilterName;
                dItem.Filter = GeneralFilterValue;
            }
            if (dItem.Fields != null)
            {
                ATRUtils.WriteAttributes(dItem.Fields);
                // The fields are replaced by their formatted form; a null result from FormatFields
                // leaves Fields null.
                dItem.Fields = AnnotationUtils.FormatFields(new Collection<string>(dItem.Fields))?.ToList();
            }
        }

        /// <summary>
        /// Creates a new property-change scheme from the dialog's data, adds it and its filter to
        /// the config, then refreshes and selects it.
        /// </summary>
        private void AddAnnotationSchemeBtn_Click(object sender, RoutedEventArgs e)
        {
            Waypoint.IsoWayPoint.CreateIsoWayPoint(Waypoint.IsoWayPointType.Annotation, "PROPETYCHANGEANNOTATIONSCHEME").AddIsoAttribute(Waypoint.IsoWayPointOperation.ADD, true).LogIsoCIP();
            // The dialog gets the names of the existing schemes; a null chain passes null instead.
            var dialogWin = new IsometricAddNewPropertyChangeAnnotationWindow(PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes.Select(c => { return c.Name; }), AnnotationSchemeType.PropertyChange);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dialogWin);
            // Only an accepted dialog, DialogResult true, adds a scheme; cancel or close does
            // nothing.
            if (dialogWin.DialogResult.HasValue)
            {
                if (dialogWin.DialogResult.Value)
                {
                    var res = dialogWin.Data;
                    //update data
                    UpdateData(res);
                    //create key value pair
                    var defaultSetting = DefaultNewAnnotationStyleSetting.GetOrCreateCachedDefaultSetting(PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
                    var scheme = new IsoPropChangeAnnoScheme()
                    {
                        Name = res.Name,
                        Filter = res.FilterName,
                        FormatSpecified = true,
                        Field = res.Fields.FirstOrDefault(),
                        AnnotationStyle = "SpecBreak",
                        LeaderStyle = "new_created",
                        Alignment = defaultSetting.Placement,
                        AlignmentSpecified = true,
                        Grouping = defaultSetting.Grouping,
                        GroupingSpecified = true,
                        GroupingOrder = defaultSetting.GroupingPriority ? 2 : 0,
                        GroupingOrderSpecified = true,
                        Positioning = defaultSetting.Positioning,
                        Enabled = true,
                        EnabledSpecified = true
                    };

                    // A theme without annotations gets a new container and an empty scheme
                    // collection before the add.
                    if (PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations == null)
                    {
                        PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations = new IsoAnnotationConfig();
                        PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationSchemes = new Collection<IsoAnnoScheme>();
                    }
                    PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.Enabled = true;
                    PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationSchemesSpecified = true;
                    PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationLeaderStylesSpecified = true;
                    PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationStylesSpecified = true;
                    PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.AnnotationSchemes.Add(scheme);
                    var filters = PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.Filters;
                    // A filter is added unless one with the same name and expression, compared
                    // case-insensitively, is already registered.
                    var filter = filters?.FirstOrDefault(f => string.Compare(f.Name, res.FilterName, StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(f.Filter, res.Filter, StringComparison.OrdinalIgnoreCase) == 0);
                    if (filter == null)
                    {
                        filters?.Add(new IsoFilter()
                        {
                            Filter = res.Filter,
                            Name = res.FilterName
                        });
                    }
                    //update ui
                    Refresh();
                    var newAdded = this.m_dataSource.AnnotationItems.FirstOrDefault(c => c.Name == scheme.Name);
                    if (newAdded != null)
                    {
                        PropertyChangesItemsListView.SelectedItem = newAdded;
                        // The scroll is queued so it runs after the list view has realized the new
                        // selection.
                        Dispatcher.InvokeAsync(() => { PropertyChangesItemsListView.ScrollIntoView(newAdded); });
                    }
                    
                }
            }
        }
    }
}
