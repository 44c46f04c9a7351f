/*
 * Provides a WPF control for editing end-connection annotations: a list of annotation items beside
 * a token text box whose main paragraph can hold a Figure with client (overlay) tokens. An
 * AnnotationConnectionsDataSource serves as the DataContext. Selecting an item loads its tokens
 * into the text box, and each edit is written back through the data source's Write, with a flag
 * saying whether the paragraph lies inside a Figure. Edits are adding tokens through the property
 * dialog, removing a token, or the text box losing focus. Arrow toggle buttons on key tokens show
 * client sub-items. The enable checkbox copies its state onto the selected item and logs a usage
 * waypoint.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Config;
using System.Windows.Documents;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Interaction logic for IsometricAnnotationConnections.xaml
    /// </summary>
    public partial class IsometricAnnotationConnections : UserControl, IRefresh
    {
        /// <summary>
        /// wpf text alignment can not support more than two whitespaces
        /// http://stackoverflow.com/questions/2124622/why-is-only-one-space-shows-in-my-wpf-textblock
        /// </summary>
        private const string Whitespaces = "  ";
        /// <summary>
        /// Created in the constructor and used as the DataContext, so bindings and the code here
        /// share one instance.
        /// </summary>
        private AnnotationConnectionsDataSource m_dataSource;
        /// <summary>
        /// Taken from the nested style control. When it is null, no token actions or focus handling
        /// are wired up.
        /// </summary>
        private IsoTokenTextBox TokenTextBox;

        /// <summary>
        /// Constructor
        /// </summary>
        public IsometricAnnotationConnections()
        {
            InitializeComponent();
            Name = "IsometricAnnotationConnections";
            m_dataSource = new AnnotationConnectionsDataSource();
            DataContext = m_dataSource;
            TokenTextBox = ConnectionsAnnotationStyleCtrl?.TokenTextBox;
            if (TokenTextBox != null)
            {
                // Hands the remove and arrow callbacks to the text box, which attaches them to the
                // buttons it creates for each token.
                TokenTextBox.SetTokenActions(RemoveBtn_Click, ArrowBtn_Checked, ArrowBtn_Unchecked);
                // Leaving the text box is what commits typed edits to the data source.
                TokenTextBox.LostFocus += TokenTextBox_LostFocus;
            }
            if (ConnectionsAnnotationStyleCtrl?.AddTokenBtn != null)
            {
                ConnectionsAnnotationStyleCtrl.AddTokenBtn.Click += AddTokenButton_Click;
            }
            (ConnectionsAnnotationStyleCtrl.PlaneImages.ElementAt(2) as ImageItem).IsHide = true;
        }

        /// <summary>
        /// Dependency property to set the 'displayName' textblock
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName",
             typeof(string), typeof(IsometricAnnotationConnections), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Display name that you can set from outside for this control
        /// </summary>
        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        /// <summary>
        /// Arrow toggles that are currently checked. It is cleared on selection change because it
        /// tracked the previous item's token buttons.
        /// </summary>
        private List<ToggleButton> m_checkedToggleBtns = new List<ToggleButton>();

        private void HandleAddTokenButtonClick()
        {
            var tb = this.TokenTextBox;
            // Nothing is added while the box is in information status or when no AnnotationItem is
            // selected.
            if (tb == null || tb.IsInInformationStatus) return;

            var item = this.AnnotationItemsListView.SelectedItem;
            if (item == null || !(item is AnnotationItem)) return;

            // Tokens go into the paragraph at the caret; when there is none, a new token paragraph
            // is appended to the document.
            var para = tb.CaretPosition.Paragraph;
            if (para == null)
            {
                para = TokenTextBox.CreateTokenParagraph();
                TokenTextBox.Document.Blocks.Add(para);
            }

            bool bIsClient = false;
            // A paragraph inside a Figure holds client tokens, which changes both the dialog and
            // where Write stores the result.
            if (para.Parent is Figure)
            {
                bIsClient = true;
            }

            bool bIsEquipment = false;
            var a_item = item as AnnotationItem;
            // The Equipment entry is recognised by its localized display name, ignoring case. It
            // switches the dialog to equipment properties; every other item uses pipe properties.
            if (string.Compare(a_item.DisplayName, Local_Resources.Isometric_Annotation_Connections_Equipment, StringComparison.OrdinalIgnoreCase) == 0)
            {
                bIsEquipment = true;
            }
            ClassType classType = ClassType.Pipe;
            if (bIsEquipment)
            {
                classType = ClassType.Equipment;
            }

            IsometricAddProperty addProperty = new IsometricAddProperty(classType, a_item.Scheme, bIsClient, true, true);
            if (!bIsClient)
            {
                // For the main paragraph the Plant 3D tab is hidden in the dialog.
                addProperty.IsPlant3DTabVisible = false;
            }
            addProperty.Name = "PropertyWindowInConnections";
            addProperty.Uid = "PropertyWindowInConnections";
            var ret = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, addProperty);
            // A cancelled or closed dialog (false or null) adds nothing and writes nothing.
            if (!ret.HasValue || !ret.Value) return;
            var p_list = addProperty.AddedProperties;
            if (p_list != null && p_list.Count > 0)
            {
                p_list.ForEach(delegate (ClassPropertyItem p)
                {
                    var v = TokenUtils.BuildToken(p.PropertyName, p.ClassName, p.PropertyDisplayName, p.IsSymbol);
                    if (!bIsClient)
                    {
                        // Only tokens for the main paragraph are marked as keys; key tokens later
                        // get the arrow button that shows client sub-items.
                        v.IsKey = TokenUtils.IsClientKey(p.PropertyName, true);
                    }
                    TokenTextBox?.AddToken(v, tb, null);
                });

                // Written back once, after all chosen properties have been added, and only when at
                // least one was chosen.
                m_dataSource.Write(para, bIsClient);
            }
        }

        private void AddTokenButton_Click(object sender, RoutedEventArgs e)
        {
            HandleAddTokenButtonClick();
            // The waypoint is logged even when the dialog was cancelled or nothing was selected.
            var wp = IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "TOKEN");
            wp.AddIsoAttribute(IsoWayPointOperation.ADD, true);
            wp.LogIsoCIP();
        }

        #region IRefresh Members

        /// <summary>
        /// Reloads the annotation items and selects the first one
        /// </summary>
        public void Refresh()
        {
            m_dataSource.Refresh();

            if (AnnotationItemsListView.Items.Count > 0)
            {
                // Selecting the first item raises SelectionChanged, which loads its tokens into
                // the text box.
                AnnotationItemsListView.SelectedIndex = 0;
            }
        }

        #endregion


        private void AnnotationItemsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView == null) return;

            var annoItem = listView.SelectedItem as AnnotationItem;
            if (annoItem != null)
            {
                // Returns the cached tokens or parses them from the scheme, which also fills the
                // item's client tokens.
                List<TokenItem> tokens = this.m_dataSource.UpdateTokens(annoItem);
                TokenTextBox?.InitializeTokenTextBox(tokens);
                ConnectionsAnnotationStyleCtrl?.UpdateAttributeToken();

                // Copies the item's enabled state into the data source, which updates the bound
                // checkbox.
                m_dataSource.UpdateCheckStatus(annoItem);
            }

            if (m_checkedToggleBtns.Count > 0)
            {
                m_checkedToggleBtns.Clear();
            }
        }

        private void ArrowBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn == null) return;

            // The button is dropped from tracking before anything else, so a later uncheck-all
            // does not touch it again.
            if (m_checkedToggleBtns.Contains(btn))
            {
                m_checkedToggleBtns.Remove(btn);
            }

            TokenItem it = btn.Tag as TokenItem;
            if (it == null) return;

            var para = TokenTextBox?.Document?.Blocks?.FirstBlock as Paragraph;
            if (para != null)
            {
                if (para.Inlines != null && para.Inlines.Count > 0)
                {
                    // Sub-item inlines are collected first and removed afterwards, because the
                    // inline collection cannot change while it is enumerated. Every inline flagged
                    // IsSubItem is removed from the first paragraph, not only those of this
                    // button.
                    List<Inline> sub_inlines = new List<Inline>();
                    foreach (Inline inline in para.Inlines)
                    {
                        TokenItem s_item = inline.Tag as TokenItem;
                        if (s_item != null)
                        {
                            if (s_item.IsSubItem)
                            {
                                sub_inlines.Add(inline);
                            }
                        }
                    }
                    sub_inlines.ForEach(delegate (Inline s) { para.Inlines.Remove(s);});                    
                }
            }
        }

        private void RemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) return;

            // The remove button's Tag carries the InlineUIContainer of its token.
            InlineUIContainer? container = btn.Tag as InlineUIContainer;
            if (container == null) return;

            Paragraph? para = container.Parent as Paragraph;
            if (para == null) return;

            bool bIsClient = false;
            if (para.Parent != null && (para.Parent is Figure))
            {
                bIsClient = true;
            }

            InlineCollection? inlines = para.Inlines;
            if (inlines == null || inlines.Count <= 0) return;

            if (inlines.Contains(container))
            {
                if (container != null)
                {
                    InlineUIContainer previous = container;
                    var sp = previous.Child as StackPanel;
                    if (sp != null)
                    {
                        if (sp.Children != null && sp.Children.Count > 0)
                        {
                            if (previous.Tag != null)
                            {
                                if (previous.Tag is TokenItem item)
                                {
                                    // For a key token the arrow toggle is unchecked first, so
                                    // ArrowBtn_Unchecked removes its sub-items before the
                                    // container disappears.
                                    if (item.IsKey)
                                    {
                                        ToggleButton btn_ = sp.Children[0] as ToggleButton;
                                        if (btn_ != null)
                                        {
                                            btn_.IsChecked = false;
                                        }
                                    }
                                }
                            }
                            sp.Children.Clear();
                        }
                    }
                }
                // The paragraph is written back right away, so removing a token needs no focus
                // change to take effect.
                para.Inlines.Remove(container);
                m_dataSource.Write(para, bIsClient);
            }
        }

        private void ArrowBtn_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn == null) return;

            if (btn.Tag is not TokenItem item) return;
            if (item == null) return;

            try
            {
                if (m_checkedToggleBtns.Count > 0)
                {
                    // The list is copied first because unchecking a button raises
                    // ArrowBtn_Unchecked, which removes it from m_checkedToggleBtns during the
                    // loop. The result is that only one arrow stays checked.
                    m_checkedToggleBtns.ToList().ForEach(delegate (ToggleButton b) { b.IsChecked = false; });
                }
                ShowSubItems(btn, item);

                m_checkedToggleBtns.Add(btn);
            }
            catch
            { }
        }

        private void ShowSubItems(ToggleButton btn, TokenItem item)
        {
            // These are the selected item's cached client tokens and may be null.
            List<TokenItem>? clientTokens = m_dataSource.GetCachedClientTokens();
            TokenUtils.ShowSubItems(btn, item, clientTokens);
        }

        private void ContinuationAnnotaionCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateAnnotationEnableStatus();
        }

        private void ContinuationAnnotaionCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateAnnotationEnableStatus();
        }

        private void UpdateAnnotationEnableStatus()
        {
            if (ContinuationAnnotaionCheckbox == null)
            {
                return;
            }

            // The waypoint records the checkbox state for each change, whether or not an item is
            // selected.
            var wp = IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "CONNECTIONTABENABLE");
            wp.AddIsoAttribute(IsoWayPointOperation.CHANGE, ContinuationAnnotaionCheckbox.IsChecked);
            wp.LogIsoCIP();

            var item = this.AnnotationItemsListView.SelectedItem;
            if (item != null)
            {
                var anno = item as AnnotationItem;
                if (anno != null)
                {
                    // An indeterminate (null) checkbox state counts as disabled.
                    bool val = ContinuationAnnotaionCheckbox.IsChecked ?? false;
                    anno.Enabled = val;
                }
            }
        }

        private void TokenTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            IsoTokenTextBox tb = sender as IsoTokenTextBox;
            if (tb == null || tb.IsInInformationStatus) return;

            // The main paragraph is always written as non-client. A null first block is passed
            // through, and Write ignores it.
            var pMain = tb.Document?.Blocks?.FirstBlock as Paragraph;
            m_dataSource.Write(pMain, false);

            Paragraph? pOvly = null;
            if (pMain != null && pMain.Inlines != null & pMain.Inlines.Count > 0)
            {
                // Only the first Figure inline is taken as the client paragraph; any later Figures
                // are not written.
                foreach (Inline s in pMain.Inlines)
                {
                    var fig = s as Figure;
                    if (fig != null)
                    {
                        pOvly = fig.Blocks?.FirstBlock as Paragraph;
                        break;
                    }
                }
            }
            if (pOvly != null)
            {
                m_dataSource.Write(pOvly, true);
            }
        }

    }
}
