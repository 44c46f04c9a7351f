/*
 * A WPF user control that edits one isometric annotation scheme. When a different list item is
 * assigned, it resolves the scheme behind that item and rebuilds the data, leader-option,
 * placement and grouping grids, plus the token text box that holds the label format. Three image
 * combo boxes (enclosure, placement and leader line style) share one SelectionChanged handler.
 * That handler writes the choice into CurrentScheme and into the annotation and leader style
 * collections of the current iso settings, adding a new style when no stored one matches. Grid
 * rows carry UpdateAction closures that write straight into the scheme or leader style they were
 * built for. The block list and block preview images are static caches shared by all instances and
 * reset by ClearBlocks.
 */
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.ProcessPower.DataObjects;


namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricAnnotationStyleUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the specified property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // When no name is passed, the caller's member name is used. The item-changed callback
            // passes the CurrentAnnotationStyle name explicitly because it calls from a static
            // lambda, not from that property.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Annotation style name the scheme had just before the latest enclosure pick. The
        /// enclosure branch reads it to carry over the old expand (resize) state and to know which
        /// stored style to retarget when no matching style exists.
        /// </summary>
        private string m_lastAnnotationStyle;

        /// <summary>
        /// Raised by the add-component button with the current scheme as argument, which may be
        /// null when no item has resolved a scheme yet.
        /// </summary>
        public event AddGroupSchemeEventHandler GroupedComponentAdded;

        /// <summary>
        /// Occurs when [refresh group scheme changed].
        /// </summary>
        public event RefreshGroupSchemeEventHandler RefreshGroupSchemeChanged;

        /// <summary>
        /// The m_block images
        /// </summary>
        private static Dictionary<string, BitmapImage> m_blockImages = new Dictionary<string, BitmapImage>();

        /// <summary>
        /// Gets or sets the blocks.
        /// </summary>
        /// <value>The blocks.</value>
        private static List<BlockInfo> m_blocks = new List<BlockInfo>();

        /// <summary>
        /// Gets or sets the blocks.
        /// </summary>
        /// <value>The blocks.</value>
        private static List<BlockInfo> Blocks
        {
            get
            {
                // Each read goes through GetBlocks, so the static list is loaded on first use and
                // reloaded whenever it is null or empty. Index 0 is the empty-name placeholder
                // that GetBlockFromName returns for standard enclosures.
                GetBlocks();
                return m_blocks;
            }
        }

        /// <summary>
        /// Clears the blocks.
        /// </summary>
        public static void ClearBlocks()
        {
            // Resets both static caches, which are shared by every instance, so the next Blocks or
            // GetImage call asks AnnotationUtils again. The null-conditional covers a block list
            // left null by a load that returned nothing.
            m_blocks?.Clear();
            m_blockImages.Clear();
        }
     

        /// <summary>
        /// Initializes a new instance of the <see cref="IsometricAnnotationStyleUserControl" /> class.
        /// </summary>
        public IsometricAnnotationStyleUserControl()
        {
            // InitialData runs before InitializeComponent because the image lists are plain
            // properties with no change notification. Any binding the markup makes to them must
            // therefore find them already filled on its first read.
            InitialData();
            InitializeComponent();
            // Runs after InitializeComponent so that TryFindResource can see resources declared in
            // the loaded markup.
            SetLocalFont();
        }

        /// <summary>
        /// Gets or sets the annotation indexes.
        /// </summary>
        /// <value>The annotation indexes.</value>
        public IEnumerable<AnnotationIndexEnum> AnnotationIndexes { get; set; }

        /// <summary>
        /// Gets or sets the enclosure images.
        /// </summary>
        /// <value>The enclosure images.</value>
        public IEnumerable<ImageItem> EnclosureImages { get; set; }

        /// <summary>
        /// Gets or sets the plane images.
        /// </summary>
        /// <value>The plane images.</value>
        public IEnumerable<ImageItem> PlaneImages
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the leader line style images.
        /// </summary>
        /// <value>The leader line style images.</value>
        public IEnumerable<ImageItem> LeaderLineStyleImages
        {
            get;
            set;
        }

        public void SetLocalFont()
        {
            string uiLanguage = Autodesk.ProcessPower.Common.RegUtils.ProductUILanguage;
            // Only a zh-CN UI language, compared without regard to case, changes anything. For
            // every other language the FontFamilyToLocalize resource keeps whatever the markup
            // set.
            if (uiLanguage.Equals("zh-CN", StringComparison.InvariantCultureIgnoreCase))
            {
                var fontResource = this.TryFindResource("ChineseFontFamily") as System.Windows.Media.FontFamily;
                if (fontResource != null)
                {
                    // Writing into this control's own Resources overrides the key for elements
                    // below it that look it up through DynamicResource. A missing
                    // ChineseFontFamily resource leaves the font unchanged.
                    this.Resources["FontFamilyToLocalize"] = fontResource;
                }
            }
        }

        /// <summary>
        /// Initials the data.
        /// </summary>
        private void InitialData()
        {
            // Seven enclosure choices. Data holds the AnnotationStyleEnum that the enclosure
            // branch of ComboBox_SelectionChanged casts back and that InitialEmptyStyle matches
            // against the default. ImagePath is a relative resource path for the picture.
            this.EnclosureImages = new List<ImageItem>()
            {

                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_TextOnly, Data = AnnotationStyleEnum.Standard, ImagePath ="../../Resources/isometric-annotation-enclosure-textonly.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Circle, Data = AnnotationStyleEnum.AnnoCircle, ImagePath ="../../Resources/isometric-annotation-enclosure-circle.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Rectangle, Data = AnnotationStyleEnum.AnnoRect, ImagePath ="../../Resources/isometric-annotation-enclosure-rectangle.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Diamond, Data = AnnotationStyleEnum.AnnoDiamond, ImagePath ="../../Resources/isometric-annotation-enclosure-diamond.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Hexagon, Data = AnnotationStyleEnum.AnnoHexa, ImagePath ="../../Resources/isometric-annotation-enclosure-hexagon.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Oval, Data = AnnotationStyleEnum.AnnoEllipse, ImagePath ="../../Resources/isometric-annotation-enclosure-oval.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Customer, Data = AnnotationStyleEnum.Customer, ImagePath ="../../Resources/isometric-annotation-enclosure-customer.png"}
            };

            // Data holds the Alignment that the placement branch writes to the scheme unchanged;
            // InitialEmptyStyle also selects entries by this value.
            this.PlaneImages = new List<ImageItem>()
            {
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Alignment_FlatHorizontal, Data = Alignment.Flat_Horizontal, ImagePath ="../../Resources/isometric-annotation-alignment-flathorizontal.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Alignment_FlatAligned, Data = Alignment.Flat_Aligned, ImagePath ="../../Resources/isometric-annotation-alignment-flataligned.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Alignment_IsoPlane, Data = Alignment.Isomatric_Plane, ImagePath ="../../Resources/isometric-annotation-alignment-isoplane.png"},
            };

            // Order matters here: the leader branch of ComboBox_SelectionChanged decodes
            // SelectedIndex 0 to 3 into usage and arrow flags, and treats any other index, here
            // the NoLeader entry at 4, as no leader. The first pair and the second pair share
            // pictures and differ by SubImageDescription and Data.
            this.LeaderLineStyleImages = new List<ImageItem>()
            {
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_Always, Data = LeaderLineStyleEnum.AlwaysNonArrowed, ImagePath ="../../Resources/isometric-annotation-leader-no-arrow.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_Only_Needed, Data = LeaderLineStyleEnum.AlwaysNonArrowedOnlyNeed, ImagePath ="../../Resources/isometric-annotation-leader-no-arrow.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_Always, SubImageDescription=Local_Resources.Isometric_Annotation_Leader_Sub_Title, Data = LeaderLineStyleEnum.Always, ImagePath ="../../Resources/isometric-annotation-leader-always.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_Only_Needed, SubImageDescription=Local_Resources.Isometric_Annotation_Leader_Sub_Title, Data = LeaderLineStyleEnum.AlwaysOnlyNeed, ImagePath ="../../Resources/isometric-annotation-leader-always.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_No, Data = LeaderLineStyleEnum.NoLeader, ImagePath ="../../Resources/isometric-annotation-leader-no.png"}
            };
        }

        /// <summary>
        /// Current Scheme
        /// </summary>
        public IsoAnnoScheme CurrentScheme { get; set; }

        /// <summary>
        /// The has un removable tokens property
        /// </summary>
        public static readonly DependencyProperty HasUnremovableTokensProperty =
            DependencyProperty.Register("HasUnremovableTokens", typeof(bool), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata(false, (obj, evg) =>
            {
                // Forwards the flag to the token text box. The item-changed callback sets it to
                // true for table items and for line-number schemes, and to false otherwise.
                var ctrl = obj as IsometricAnnotationStyleUserControl;
                if (ctrl == null)
                {
                    return;
                }

                ctrl.TokenTextBox.HasUnRemovableTokens = (bool)evg.NewValue;
            }));

        /// <summary>
        /// Gets or sets the has un removable tokens.
        /// </summary>
        /// <value>The has un removable tokens.</value>
        public bool HasUnremovableTokens
        {
            get { return (bool)GetValue(HasUnremovableTokensProperty); }
            set { SetValue(HasUnremovableTokensProperty, value); }
        }

        /// <summary>
        /// The indexing images property
        /// </summary>
        public static readonly DependencyProperty IndexingImagesProperty =
            DependencyProperty.Register("IndexingImages", typeof(IEnumerable<ImageItem>), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the indexing images.
        /// </summary>
        /// <value>The indexing images.</value>
        public IEnumerable<ImageItem> IndexingImages
        {
            // Replaced by the item-changed callback only for table items whose aggregated list is
            // found; any other item leaves the previous list in place.
            get { return (IEnumerable<ImageItem>)GetValue(IndexingImagesProperty); }
            set { SetValue(IndexingImagesProperty, value); }
        }

        /// <summary>
        /// The show annotation common data property
        /// </summary>
        public static readonly DependencyProperty ShowAnnotationCommonDataProperty =
            DependencyProperty.Register("ShowAnnotationCommonData", typeof(bool), typeof(IsometricAnnotationStyleUserControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether [show annotation common data].
        /// </summary>
        /// <value><c>true</c> if [show annotation common data]; otherwise, <c>false</c>.</value>
        public bool ShowAnnotationCommonData
        {
            get { return (bool)GetValue(ShowAnnotationCommonDataProperty); }
            set { SetValue(ShowAnnotationCommonDataProperty, value); }
        }

        /// <summary>
        /// The show placemnent property
        /// </summary>
        public static readonly DependencyProperty ShowPlacementProperty =
            DependencyProperty.Register("ShowPlacement", typeof(bool), typeof(IsometricAnnotationStyleUserControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether [show placement].
        /// </summary>
        /// <value><c>true</c> if [show placement]; otherwise, <c>false</c>.</value>
        public bool ShowPlacement
        {
            get { return (bool)GetValue(ShowPlacementProperty); }
            set { SetValue(ShowPlacementProperty, value); }
        }

        /// <summary>
        /// The show annotation enclosure property
        /// </summary>
        public static readonly DependencyProperty ShowAnnotationEnclosureProperty =
            DependencyProperty.Register("ShowAnnotationEnclosure", typeof(bool), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether [show annotation enclosure].
        /// </summary>
        /// <value><c>true</c> if [show annotation enclosure]; otherwise, <c>false</c>.</value>
        public bool ShowAnnotationEnclosure
        {
            get { return (bool)GetValue(ShowAnnotationEnclosureProperty); }
            set { SetValue(ShowAnnotationEnclosureProperty, value); }
        }

        /// <summary>
        /// The show piping property
        /// </summary>
        public static readonly DependencyProperty ShowPipingProperty =
            DependencyProperty.Register("ShowPiping", typeof(bool), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether [show piping].
        /// </summary>
        /// <value><c>true</c> if [show piping]; otherwise, <c>false</c>.</value>
        public bool ShowPiping
        {
            get { return (bool)GetValue(ShowPipingProperty); }
            set { SetValue(ShowPipingProperty, value); }
        }

        /// <summary>
        /// The show annotation leader style property
        /// </summary>
        public static readonly DependencyProperty ShowAnnotationLeaderStyleProperty =
            DependencyProperty.Register("ShowAnnotationLeaderStyle", typeof(bool), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether [show annotation leader style].
        /// </summary>
        /// <value><c>true</c> if [show annotation leader style]; otherwise, <c>false</c>.</value>
        public bool ShowAnnotationLeaderStyle
        {
            get { return (bool)GetValue(ShowAnnotationLeaderStyleProperty); }
            set { SetValue(ShowAnnotationLeaderStyleProperty, value); }
        }

        /// <summary>
        /// The current annotation style property
        /// </summary>
        public static readonly DependencyProperty CurrentAnnotationStyleProperty =
            DependencyProperty.Register("CurrentAnnotationStyle", typeof(string), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the current annotation style.
        /// </summary>
        /// <value>The current annotation style.</value>
        public string CurrentAnnotationStyle
        {
            // Mirrors the scheme's AnnotationStyle name. The item-changed callback and the
            // expand-enclosure toggle set it after they change the scheme.
            get { return (string)GetValue(CurrentAnnotationStyleProperty); }
            set { SetValue(CurrentAnnotationStyleProperty, value); }
        }

        /// <summary>
        /// The current iso annotation item property
        /// </summary>
        public static readonly DependencyProperty CurrentIsoAnnotationItemProperty =
            DependencyProperty.Register("CurrentIsoAnnotationItem", typeof(IsoListItem), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata(null, (obj, evg) =>
            {
                // Runs when a different item is assigned, since dependency property callbacks fire
                // only on a changed value. The scheme is resolved by item type: AnnotationItem
                // carries it in Scheme, and PipingAnnotationItem and IsoTableIDItem carry it in
                // Tag. Any other item is matched by Name, ignoring case, against the current
                // theme's annotation schemes.
                var userCtrl = obj as IsometricAnnotationStyleUserControl;
                // The name falls back to an empty string, so the name lookup and the data grid
                // never receive null.
                string currentName = (userCtrl?.CurrentIsoAnnotationItem?.Name) ?? string.Empty;
                string currentDispalyName = userCtrl?.CurrentIsoAnnotationItem?.DisplayName ?? string.Empty;
                IsoAnnoScheme currentScheme = null;
                AnnotationItem annotationItem = (userCtrl?.CurrentIsoAnnotationItem) as AnnotationItem;
                PipingAnnotationItem groupItem;
                IsoTableIDItem tableItem;
                if (annotationItem != null)
                {
                    currentScheme = annotationItem.Scheme;
                }
                else if ((groupItem = (userCtrl?.CurrentIsoAnnotationItem) as PipingAnnotationItem) != null)
                {
                    currentScheme = groupItem.Tag as IsoAnnoScheme;
                }
                else if ((tableItem = (userCtrl?.CurrentIsoAnnotationItem) as IsoTableIDItem) != null)
                {
                    currentScheme = tableItem.Tag as IsoAnnoScheme;
                }
                else
                {
                    // This fallback reads PnPIsoSettingsAccess.CurrentTheme, whereas the style
                    // collection properties further down read the default theme of
                    // CurrentIsoTypeSettings.
                    currentScheme = PnPIsoSettingsAccess.CurrentTheme?.Annotations?.AnnotationSchemes?.FirstOrDefault(c => string.Compare(c.Name, currentName, StringComparison.OrdinalIgnoreCase) == 0) ?? null;
                }

                // With no scheme, the callback stops before touching any grid, so CurrentScheme
                // and the grids of the previous item stay as they were.
                if (currentScheme == null)
                {
                    return;
                }
                if (userCtrl != null)
                {
                    userCtrl.CurrentScheme = currentScheme;
                    // Setting this fires the HasUnremovableTokens callback, which pushes the flag
                    // into TokenTextBox before the token rows are rebuilt further down.
                    userCtrl.HasUnremovableTokens = userCtrl.CurrentIsoAnnotationItem is IsoTableIDItem || currentScheme is IsoLineAnnoScheme;
                }
                // Grids are rebuilt in this order. The data rows show the item name. The leader
                // grid may register a new leader style on the scheme. The placement grid follows.
                // Last comes the grouped-components row, whose value is the inverse of
                // DefaultGroupMultiBlocks.
                userCtrl.CreateAnnotationDataGrid(currentName);
                userCtrl.CreateAnnotationOptionGrid(currentScheme);
                userCtrl.CreateAnnotationPlacmentGrid(currentScheme);
                userCtrl.CreateAnnotationGroupedComponents(!PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.DefaultGroupMultiBlocks);

                // Clearing the enclosure selection means that picking any entry afterwards, even
                // the one shown before, raises SelectionChanged against the new scheme.
                userCtrl.EnclosureCBX.SelectedIndex = -1;

                userCtrl.CurrentAnnotationStyle = currentScheme.AnnotationStyle;
                userCtrl.NotifyPropertyChanged(nameof(IsometricAnnotationStyleUserControl.CurrentAnnotationStyle));

                // ReadAttributeText acts only for table items. It rebuilds the index tokens and
                // rewrites Format before the indexing choices below are set.
                userCtrl.ReadAttributeText();

                #region 赋值给dynamixset,根据属性判断可选的若安定选项。

                if (userCtrl?.CurrentIsoAnnotationItem is IsoTableIDItem tableItem1)
                {
                    // The aggregated list is matched here by exact, case-sensitive name, unlike
                    // the case-insensitive lookup in ReadAttributeText and in the token combo
                    // handler.
                    var dataListConfig = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Data.AggregatedLists.FirstOrDefault(c => c.Name == tableItem1.IndexName);
                    if (dataListConfig != null)
                    {
                        // A list whose index is named WeldNumber gets a third choice that takes
                        // the index from a model property. Every other list offers only numeric
                        // and alphabetic indexing.
                        if (dataListConfig.Index.Name == "WeldNumber")
                        {
                            userCtrl.IndexingImages = new List<ImageItem>()
                                {
                                        new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Index_Numeric, Data = AnnotationIndexEnum.Numeric, ImagePath ="../../Resources/isometric-annotation-indexing-numeric.png"},
                                      new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Index_Alphabetic, Data = AnnotationIndexEnum.Alphabetic, ImagePath ="../../Resources/isometric-annotation-indexing-alphabetical.png"},
                                      new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Index_Property, Data = AnnotationIndexEnum.PropertyFromModel, ImagePath ="../../Resources/isometric-annotation-indexing-property.png"}
                                };
                        }
                        else
                        {
                            userCtrl.IndexingImages = new List<ImageItem>()
                                {
                                        new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Index_Numeric, Data = AnnotationIndexEnum.Numeric, ImagePath ="../../Resources/isometric-annotation-indexing-numeric.png"},
                                      new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Index_Alphabetic, Data = AnnotationIndexEnum.Alphabetic, ImagePath ="../../Resources/isometric-annotation-indexing-alphabetical.png"},
                                };
                        }
                    }
                }

                #endregion
            }));
        /// <summary>
        /// Gets or sets the current iso annotation item.
        /// </summary>
        /// <value>The current iso annotation item.</value>
        public IsoListItem CurrentIsoAnnotationItem
        {
            // Assigning the same item again raises no callback, because dependency properties
            // report only changed values; the grids are rebuilt only when the item actually
            // changes.
            get { return (IsoListItem)GetValue(CurrentIsoAnnotationItemProperty); }
            set { SetValue(CurrentIsoAnnotationItemProperty, value); }
        }

        /// <summary>
        /// The leader title property
        /// </summary>
        public static readonly DependencyProperty LeaderTitleProperty =
            DependencyProperty.Register("LeaderTitle", typeof(string), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata("Leader"));

        /// <summary>
        /// Gets or sets the leader title.
        /// </summary>
        /// <value>The leader title.</value>
        public string LeaderTitle
        {
            get { return (string)GetValue(LeaderTitleProperty); }
            set { SetValue(LeaderTitleProperty, value); }
        }

        /// <summary>
        /// The show annotation grouped components property
        /// </summary>
        public static readonly DependencyProperty ShowAnnotationGroupedComponentsProperty =
            DependencyProperty.Register("ShowAnnotationGroupedComponents", typeof(Visibility), typeof(IsometricAnnotationStyleUserControl), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Gets or sets a value indicating whether [show annotation grouped components].
        /// </summary>
        /// <value><c>true</c> if [show annotation grouped components]; otherwise, <c>false</c>.</value>
        public Visibility ShowAnnotationGroupedComponents
        {
            get { return (Visibility)GetValue(ShowAnnotationGroupedComponentsProperty); }
            set { SetValue(ShowAnnotationGroupedComponentsProperty, value); }
        }

        /// <summary>
        /// Gets the annotation styles.
        /// </summary>
        /// <value>The annotation styles.</value>
        private Collection<IsoAnnoStyle> AnnotationStyles
        {
            // Read afresh on each access from the default theme of the current iso type settings,
            // and null when any link in that chain is missing. Styles this control adds go into
            // this shared collection.
            get { return PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationStyles; }
        }

        /// <summary>
        /// Gets the annotation leader styles.
        /// </summary>
        /// <value>The annotation leader styles.</value>
        private Collection<Autodesk.ProcessPower.Iso.Config.IsoAnnoLeaderStyle> AnnotationLeaderStyles
        {
            get { return PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationLeaderStyles; }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // One handler serves all three image combo boxes. OriginalSource and the box's Name
            // pick the branch, and any other box reaches the default case and returns.
            var comboBox = e.OriginalSource as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            var imageData = comboBox.SelectedItem as ImageItem;

            if (imageData == null)
            {
                return;
            }

            // Nothing is written unless both an item and its resolved scheme exist. Once they do,
            // the scheme takes the item's Enabled flag on each selection.
            if (null == CurrentIsoAnnotationItem)
            {
                return;
            }

            if (null == CurrentScheme) return;
            CurrentScheme.Enabled = CurrentIsoAnnotationItem.Enabled;

            // Index tokens and Format are re-read from the current table item before each branch,
            // so the Standard enclosure branch below overwrites a freshly rebuilt Format.
            ReadAttributeText();

            switch (comboBox.Name)
            {
                //enclosure
                case "EnclosureCBX":
                    {
                        // Captured before any change so the non-standard path can tell whether the
                        // old style was expandable.
                        m_lastAnnotationStyle = CurrentScheme.AnnotationStyle;
                        AnnotationStyleEnum imagedata = (AnnotationStyleEnum)imageData.Data;
                        // Style changes happen only when the options grid already has content.
                        // Otherwise only the waypoint, the grid visibility and the token refresh
                        // run.
                        if (this.annotationStyleOptionsDataGrid.Content != null)
                        {
                            var items = this.annotationStyleOptionsDataGrid.Content;

                            if (IsStandardEnclosure(imagedata))
                            {
                                // Standard means text only. The enum's description string, when
                                // not empty, becomes the Format, and the scheme points at the
                                // style named Standard, whose BlockName is set to null.
                                string str = imagedata.ToDescriptionString();
                                if (!string.IsNullOrEmpty(str))
                                {
                                    CurrentScheme.Format = str;
                                    CurrentScheme.FormatSpecified = true;
                                }

                                CurrentScheme.AnnotationStyle = "Standard";

                                var styleTmp = this.AnnotationStyles.FirstOrDefault(s => string.Compare(s.Name, "Standard", StringComparison.OrdinalIgnoreCase) == 0);
                                if (styleTmp != null)
                                {
                                    styleTmp.BlockName = null;
                                }
                            }
                            else
                            {
                                // A non-standard pick looks for a style whose BlockName equals the
                                // enum name and whose ResizeBlock matches the old style: Allow if
                                // the old style was expandable, Disallow otherwise. For example,
                                // an expandable old style plus the Rectangle entry looks for
                                // BlockName AnnoRect with ResizeBlock Allow.
                                var isOriginalStandardStyle = IsExpandEnclosure(m_lastAnnotationStyle);
                                var resizeBlock = isOriginalStandardStyle ? ResizeBlock.Allow : ResizeBlock.Disallow;
                                var validStyle = AnnotationStyles.FirstOrDefault(c => c.BlockName == imagedata.ToString() && c.ResizeBlock == resizeBlock);

                                if (validStyle == null)
                                {
                                    // Without such a style, the previous stored style itself is
                                    // retargeted to the new block name. This change lands on that
                                    // shared style entry, not on this scheme alone. For Customer
                                    // the block is left as it was until OnBlockChanged picks one.
                                    var curStyle = AnnotationStyles.FirstOrDefault(s => string.Compare(s.Name, m_lastAnnotationStyle, StringComparison.OrdinalIgnoreCase) == 0);
                                    if (curStyle != null)
                                    {
                                        if (imagedata != AnnotationStyleEnum.Customer)
                                        {
                                            curStyle.BlockName = imagedata.ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    // With a match, only the scheme's style name changes; the
                                    // stored styles stay as they are.
                                    CurrentScheme.AnnotationStyle = validStyle.Name;
                                }
                            }
                        }
                        IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "ENCLOSURE").AddIsoAttribute(IsoWayPointOperation.SELECT, imagedata).LogIsoCIP();

                        // The block options grid is hidden for Standard and for the two
                        // no-enclosure styles, and shown for every shaped or custom enclosure.
                        this.annotationStyleOptionsDataGrid.Visibility = (IsStandardEnclosure(imagedata) || HasNotEnclosure(imagedata)) ? Visibility.Collapsed : Visibility.Visible;
                        bool isCustom = imagedata == AnnotationStyleEnum.Customer;
                        // Tokens are refreshed from a different block in each case. Customer reads
                        // the block of the scheme's current style. Standard uses the empty
                        // placeholder at index 0 of the block list. A shape uses the block named
                        // after the enum value.
                        if (isCustom)
                        {
                            this.UpdateAttributeToken();
                        }
                        else if(IsStandardEnclosure(imagedata))
                        {
                            this.UpdateAttributeToken(imagedata.ToString(),true);
                        }
                        else
                        {
                            this.UpdateAttributeToken(imagedata.ToString(), false);
                        }
                        // Rebuilt last so the grid shows either the custom block picker and
                        // preview, or the expand toggle for the style the scheme now has.
                        this.CreateAnnotationStyleOptionGrid(this.CurrentScheme, isCustom);
                        break;
                    }
                //placement
                case "PanelCBX":
                    {
                        // Alignment is written together with its Specified flag, as other edits in
                        // this control do for optional scheme values.
                        CurrentScheme.Alignment = (Alignment)imageData.Data;
                        CurrentScheme.AlignmentSpecified = true;
                        IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "PLACEMENT").AddIsoAttribute(IsoWayPointOperation.SELECT, CurrentScheme.Alignment).LogIsoCIP();
                        break;
                    }
                //leaderstyle
                case "LeaderStyleCBX":
                    {
                        this.annotationOptionsDataGrid.Visibility = Visibility.Visible;
                        // The index decoding below works on the object returned by Clone, not on
                        // the stored named style. CreateAnnotationOptionGrid then finds an equal
                        // stored style or adds this object under a new name.
                        var leaderStyle = this.AnnotationLeaderStyles.FirstOrDefault(c => c.Name == CurrentScheme.LeaderStyle)?.Clone();

                        if (leaderStyle != null)
                        {
                            this.annotationOptionsDataGrid.IsEnabled = true;
                            this.annotationOptionsDataGrid.Visibility = Visibility.Visible;
                            // Decoding follows the order of LeaderLineStyleImages. 0 is always,
                            // without arrow; 1 is when needed, without arrow; 2 is always, with
                            // arrow; 3 is when needed, with arrow. Anything else, such as 4 for no
                            // leader, sets usage None and hides and disables the leader options
                            // grid.
                            if (comboBox.SelectedIndex == 0)
                            {
                                leaderStyle.LeaderUsage = LeaderUsage.AlwaysUsed;
                                leaderStyle.UseArrow = false;
                            }
                            else if (comboBox.SelectedIndex == 1)
                            {
                                leaderStyle.LeaderUsage = LeaderUsage.UsedWhenNeeded;
                                leaderStyle.UseArrow = false;
                            }
                            else if (comboBox.SelectedIndex == 2)
                            {
                                leaderStyle.LeaderUsage = LeaderUsage.AlwaysUsed;
                                leaderStyle.UseArrow = true;
                            }
                            else if (comboBox.SelectedIndex == 3)
                            {
                                leaderStyle.LeaderUsage = LeaderUsage.UsedWhenNeeded;
                                leaderStyle.UseArrow = true;
                            }
                            else
                            {
                                this.annotationOptionsDataGrid.IsEnabled = false;
                                this.annotationOptionsDataGrid.Visibility = Visibility.Collapsed;
                                leaderStyle.LeaderUsage = LeaderUsage.None;
                                leaderStyle.UseArrow = false;
                            }
                        }

                        // When no named style matched, leaderStyle is null here and
                        // CreateAnnotationOptionGrid resolves one from the scheme itself. The
                        // waypoint is logged only when a style was decoded.
                        CreateAnnotationOptionGrid(this.CurrentScheme, leaderStyle);
                        if (leaderStyle != null) IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "LEADERSTYLE").AddIsoAttribute(IsoWayPointOperation.SELECT, leaderStyle.LeaderUsage).LogIsoCIP();
                        break;
                    }
                default:
                    return;
            }
        }

        /// <summary>
        /// Creates the annotation data grid.
        /// </summary>
        /// <param name="schemeName">Name of the scheme.</param>
        private void CreateAnnotationDataGrid(string schemeName)
        {
            if (CurrentScheme == null)
                return;

            // Only schemes that implement IFilterDefinition have a filter; an empty filter is
            // shown as an ellipsis.
            string filter = string.Empty;
            var tmp = CurrentScheme as IFilterDefinition;
            if (tmp != null)
            {
                filter = tmp.Filter;
            }

            // All three rows are read-only: the item name, the filter, and the localized kind of
            // scheme from GetSchemeName.
            var dataList = new BindingList<DisplaySetting>
            {
                new DisplaySetting(){DisplayName=Local_Resources.Isometric_Annotation_Options_AnnotationName, Value=schemeName, IsReadOnly = true },
                new DisplaySetting(){DisplayName= Local_Resources.Isometric_Annotation_Options_AnnotationFilter, Value= string.IsNullOrEmpty(filter)?"...":filter, IsReadOnly = true},
                new DisplaySetting(){DisplayName=Local_Resources.Isometric_Annotation_Options_AnnotationScheme, Value = GetSchemeName(), IsReadOnly = true}
            };
            this.annotationDataGrid.Content = dataList;
        }

        /// <summary>
        /// Gets the name of the scheme.
        /// </summary>
        /// <returns></returns>
        private string GetSchemeName()
        {
            string schemeName = string.Empty;
            // Type tests run in order and the first match wins, so a scheme type derived from an
            // earlier-tested type gets that earlier label. A type not listed yields an empty
            // string.
            if (CurrentScheme is IsoCompAnnoScheme)
            {
                schemeName = Local_Resources.Isometric_Annotation_Component_Name;
            }
            else if (CurrentScheme is IsoElevationAnnoScheme)
            {
                schemeName = Local_Resources.Isometric_Annotation_Elevation_Name;
            }
            else if (CurrentScheme is IsoPropChangeAnnoScheme)
            {
                schemeName = Local_Resources.Isometric_Annotation_PropertyChange_Name;
            }
            else if (CurrentScheme is IsoPropLimitScheme)
            {
                schemeName = Local_Resources.Isometric_Annotation_PropertyLimit_Name;
            }
            else if (CurrentScheme is IsoGroupAnnoScheme)
            {
                schemeName = Local_Resources.Isometric_Annotation_Group_Name;
            }
            else if (CurrentScheme is IsoMapAnnoScheme)
            {
                schemeName = Local_Resources.Isometric_Annotation_Map_Name;
            }
            else if (CurrentScheme is IsoPulledPipeAnnoScheme)
            {
                schemeName = Local_Resources.Isometric_Annotation_PulledPipe_Name;
            }
            else if ((CurrentScheme is IsoAnnoEndConnectionScheme))
            {
                schemeName = Local_Resources.Isometric_Annotation_EndConnection_Name;
            }
            else if ((CurrentScheme is IsoLineAnnoScheme))
            {
                schemeName = Local_Resources.Isometric_Annotation_LineNumber_Name;
            }
            else if(CurrentScheme is IsoPropBreakerAnnoScheme)
            {
                schemeName = Local_Resources.Isometric_Annotation_PropertyBreaker_Name;
            }
            return schemeName;
        }

        /// <summary>
        /// Creates the annotation option grid.
        /// </summary>
        /// <param name="annotationScheme">The annotation scheme.</param>
        /// <param name="leaderStyle">The leaderstyle.</param>
        private void CreateAnnotationOptionGrid(IsoAnnoScheme annotationScheme,
            Autodesk.ProcessPower.Iso.Config.IsoAnnoLeaderStyle leaderStyle = null)
        {
            // A leader style passed in by the combo box wins. Otherwise the placeholder name
            // new_created builds a style from the cached default settings for the current iso
            // style, and moves the leader combo box to the default line style, using that enum's
            // numeric value as the list position. Any other name is looked up among the stored
            // leader styles.
            if (leaderStyle == null)
            {
                if (annotationScheme.LeaderStyle == "new_created")
                {
                    var setting= DefaultNewAnnotationStyleSetting.GetOrCreateCachedDefaultSetting(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
                    leaderStyle = new Autodesk.ProcessPower.Iso.Config.IsoAnnoLeaderStyle()
                    {
                        LeaderConnectionPoint = (Autodesk.ProcessPower.Iso.Data.LeaderConnectionPoint)setting.LeaderConnectionPoint,
                        LeaderConnectsTo = (Autodesk.ProcessPower.Iso.Config.LeaderConnectsTo)setting.LeaderConnectionToComponent,
                        MLeaderStyle = setting.MLeader,
                        LandingEnabled = (setting.UseLeaderLanding)
                    };
           
                    this.LeaderStyleCBX.SelectedIndex = (int)setting.LeaderLineStyle;
                }
                else
                {
                    leaderStyle = this.AnnotationLeaderStyles.FirstOrDefault(c => c.Name == annotationScheme.LeaderStyle);
                }
            }

            // Drop-down source for the MLeader row: each distinct MLeader style name that some
            // stored leader style already uses.
            var linenames = this.AnnotationLeaderStyles.Select(c => c.MLeaderStyle).Distinct().ToList();
            // Called before the rows are built, so the scheme's LeaderStyle already names a stored
            // style equal to the current settings. This replaces new_created, or a name whose
            // settings no longer match.
            this.CreateOrGetLeaderStyle(annotationScheme, leaderStyle);

            var dataList = new BindingList<DisplaySetting>();

            // Each row's UpdateAction writes the new value into this same leaderStyle object,
            // re-runs CreateOrGetLeaderStyle so the scheme points at a stored style equal to the
            // edited settings, and logs a waypoint. Once that object sits in the stored
            // collection, later edits change the stored entry itself.
            dataList.Add(new DisplaySetting()
            {
                DisplayName = Local_Resources.Isometric_Annotation_Options_LeaderConnectionPoint,
                Value = EnumExtensions.ToDisplayString(leaderStyle.LeaderConnectionPoint),
                Source = System.Enum.GetValues(typeof(LeaderConnectionPointEnum)).Cast<LeaderConnectionPointEnum>().Select(c => c.ToDescriptionString()).ToList(),
                UpdateAction = newval =>
                {
                    leaderStyle.LeaderConnectionPoint = EnumExtensions.ToEnum<LeaderConnectionPointEnum, Autodesk.ProcessPower.Iso.Data.LeaderConnectionPoint>(newval.ToString());
                    this.CreateOrGetLeaderStyle(annotationScheme, leaderStyle);

                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "LEADERCONNECTION").AddIsoAttribute(IsoWayPointOperation.SELECT, newval).LogIsoCIP();
                }
            });

            dataList.Add(new DisplaySetting()
            {
                DisplayName = Local_Resources.Isometric_Annotation_Options_ConnectToComponent,
                Value = EnumExtensions.ToDisplayString(leaderStyle.LeaderConnectsTo),
                Source = System.Enum.GetValues(typeof(LeaderConnectToComponentEnum)).Cast<LeaderConnectToComponentEnum>().Select(c => c.ToDescriptionString()).ToList(),
                UpdateAction = newval =>
                {
                    leaderStyle.LeaderConnectsTo = EnumExtensions.ToEnum<LeaderConnectToComponentEnum, Autodesk.ProcessPower.Iso.Config.LeaderConnectsTo>(newval.ToString());
                    this.CreateOrGetLeaderStyle(annotationScheme, leaderStyle);

                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "LEADERCONNECTCOMPONENT").AddIsoAttribute(IsoWayPointOperation.SELECT, newval).LogIsoCIP();
                }
            });

            // MLeader choices come from linenames, so only names already used by some leader style
            // can be picked.
            dataList.Add(new DisplaySetting() { DisplayName = Local_Resources.Isometric_Annotation_Options_MLeader, Value = (leaderStyle.MLeaderStyle), Source = linenames, UpdateAction = newval => { leaderStyle.MLeaderStyle = newval.ToString(); this.CreateOrGetLeaderStyle(annotationScheme, leaderStyle);
                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "LEADERMLEADER").AddIsoAttribute(IsoWayPointOperation.SELECT, newval).LogIsoCIP();
                } });
            // Landing is a plain boolean row; the new value is cast straight to bool.
            dataList.Add(new DisplaySetting() { DisplayName = Local_Resources.Isometric_Annotation_Options_LeaderLanding, Value = leaderStyle.LandingEnabled, UpdateAction = newval => { leaderStyle.LandingEnabled = (bool)newval; this.CreateOrGetLeaderStyle(annotationScheme, leaderStyle);
                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "LEADERLANDING").AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();
                } });

            this.annotationOptionsDataGrid.Content = dataList;
        }


        /// <summary>
        /// Creates the annotation style option grid.
        /// </summary>
        /// <param name="annotationScheme">The annotation scheme.</param>
        /// <param name="IsCustom">if set to <c>true</c> [is custom].</param>
        private void CreateAnnotationStyleOptionGrid(IsoAnnoScheme annotationScheme, bool IsCustom = false)
        {
            var settings = new BindingList<DisplaySetting>();
            // Custom enclosures get a block picker and a preview row; every other enclosure gets
            // the single expand toggle.
            if (IsCustom)
            {
                // The picker starts on the block of the scheme's current style. It is null when
                // the scheme has no style or its block is not in the list. OnBlockChanged later
                // finds the preview row by its display text, so that text must stay unique in this
                // list.
                var currentBlock = GetAnnotationStyleBlockName();
                settings.Add(new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_PropertyChanges_BlockName,
                    Source = GetBlocks(),
                    Value = currentBlock,
                    UpdateAction = newValue => OnBlockChanged(newValue)
                });

                settings.Add(new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_PropertyChanges_BlockPreview,
                    IsImage = true,
                    Value = GetImage(currentBlock?.Name)
                });
            }
            else
            {
                settings.Add(new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_Options_ExpandEnclosures,
                    Value = IsExpandEnclosure(annotationScheme.AnnotationStyle),
                    UpdateAction = newval =>
                    {
                        // Turning expand on renames the style to its expanded form with an S
                        // prefix; the localized hexagon and oval names map to SHexa and SEllipse.
                        // For example, Circle becomes SCircle. Turning it off strips the first
                        // character, so SCircle returns to Circle.
                        if ((bool)newval)
                        {
                            // Style names are hardcoded exceptions when specified in style node
                            if (annotationScheme.AnnotationStyle == Local_Resources.Isometric_Annotation_Enclosure_Hexagon)
                            {
                                annotationScheme.AnnotationStyle = "SHexa";
                            }
                            else if (annotationScheme.AnnotationStyle == Local_Resources.Isometric_Annotation_Enclosure_Oval)
                            {
                                annotationScheme.AnnotationStyle = "SEllipse";
                            }
                            else
                            {
                                annotationScheme.AnnotationStyle = "S" + annotationScheme.AnnotationStyle;
                            }

                            // If the expanded name exists but does not allow resizing, a copy with
                            // ResizeBlock Allow and the same name is appended. If no style with
                            // that name exists, nothing is added.
                            var currentStyle = this.AnnotationStyles.FirstOrDefault(c => c.Name == annotationScheme.AnnotationStyle);

                            // Annotation styles do not always exist for expand/collapse options. Need to clone current style, modify the clone, and add it
                            if (currentStyle != null && currentStyle.ResizeBlock != ResizeBlock.Allow)
                            {
                                var newStyle = currentStyle.Clone();
                                newStyle.ResizeBlock = ResizeBlock.Allow;

                                this.AnnotationStyles.Add(newStyle);
                            }
                        }
                        else
                        {
                            // Style names are hardcoded exceptions when specified in style node
                            if (annotationScheme.AnnotationStyle == "SHexa")
                            {
                                annotationScheme.AnnotationStyle = Local_Resources.Isometric_Annotation_Enclosure_Hexagon;
                            }
                            else if (annotationScheme.AnnotationStyle == "SEllipse")
                            {
                                annotationScheme.AnnotationStyle = Local_Resources.Isometric_Annotation_Enclosure_Oval;
                            }
                            else
                            {
                                annotationScheme.AnnotationStyle = annotationScheme.AnnotationStyle.Substring(1);
                            }

                            // Collapsing never adds a style. It only sets the found style to
                            // Disallow, which applies to that shared entry for every scheme naming
                            // it.
                            var currentStyle = this.AnnotationStyles.FirstOrDefault(c => c.Name == annotationScheme.AnnotationStyle);

                            // Just set resize option to disallow
                            if (currentStyle != null)
                            {
                                currentStyle.ResizeBlock = ResizeBlock.Disallow;
                            }
                        }
                        IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "ENCOLSURESCALE").AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();

                        // After each toggle, the data grid and CurrentAnnotationStyle are
                        // refreshed with the scheme's new style name.
                        this.CreateAnnotationDataGrid(annotationScheme.Name);
                        CurrentAnnotationStyle = annotationScheme.AnnotationStyle;
                    }
                });
            }

            this.annotationStyleOptionsDataGrid.Content = settings;
        }


        /// <summary>
        /// Creates the annotation placmentGrid.
        /// </summary>
        /// <param name="annotationScheme">The annotation scheme.</param>
        private void CreateAnnotationPlacmentGrid(IsoAnnoScheme annotationScheme)
        {
            var dataList = new BindingList<DisplaySetting>();
            // Built before the other rows so the grouping row's closure can enable or disable it,
            // and appended last. A GroupingOrder above zero reads as checked, and edits store 1 or
            // 0.
            var groupOrder = new DisplaySetting()
            {
                DisplayName = Local_Resources.Isometric_Annotation_Options_GroupingOrder,
                IsEnabled = annotationScheme.Grouping,
                Value = annotationScheme.GroupingOrder > 0,
                UpdateAction = newval =>
                {
                    annotationScheme.GroupingOrder = ((bool)newval) ? 1 : 0;
                    annotationScheme.GroupingOrderSpecified = true;

                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "GROUPINGORDER").AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();
                }
            };

            // Maps each Positioning enum name to its localized label. The label is what the row
            // shows and what comes back in newval.
            var sourceDict = new Dictionary<string, string>()
            {
                {"Anywhere", Local_Resources.Isometric_Annotation_Placement_Position_Anywhere},
                {"Above",Local_Resources.Isometric_Annotation_Placement_Position_Above },
                {"Below",Local_Resources.Isometric_Annotation_Placement_Position_Below }
            };

            dataList.Add(new DisplaySetting()
            {
                DisplayName = Local_Resources.Isometric_Annotation_Options_Placement_Position,
                Source = new List<string>() { Local_Resources.Isometric_Annotation_Placement_Position_Anywhere, Local_Resources.Isometric_Annotation_Placement_Position_Above, Local_Resources.Isometric_Annotation_Placement_Position_Below },
                Value = sourceDict.ContainsKey(annotationScheme.Positioning.ToString()) ? sourceDict[annotationScheme.Positioning.ToString()] : string.Empty,
                UpdateAction = newval =>
                {
                    // Reverse lookup by label; for example, the localized Above label finds key
                    // Above, which Enum.Parse turns into the enum value. With no match, the
                    // default pair has a null Key, so the scheme is left unchanged but the
                    // waypoint is still logged.
                    var dict = sourceDict.FirstOrDefault(c => c.Value == newval.ToString());
                    if (dict.Key != null)
                    {
                        annotationScheme.Positioning = (Autodesk.ProcessPower.Iso.Data.Positioning)Enum.Parse(typeof(Autodesk.ProcessPower.Iso.Data.Positioning), dict.Key);
                        annotationScheme.PositioningSpecified = true;
                    }

                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "PLACEMENTPOSITION").AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();
                }
            });
            dataList.Add(new DisplaySetting()
            {
                DisplayName = Local_Resources.Isometric_Annotation_Options_Grouping_Placement,
                Value = annotationScheme.Grouping,
                UpdateAction = newval =>
                {
                    // Grouping is written without a Specified flag, and toggling it also flips the
                    // grouping-order row's IsEnabled.
                    annotationScheme.Grouping = (bool)newval;
                    groupOrder.IsEnabled = annotationScheme.Grouping;

                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "ENABLEGROUPING").AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();
                }
            });
            dataList.Add(groupOrder);

            this.annotationPlacementDataGrid.Content = dataList;
        }

        /// <summary>
        /// Creates the annotation grouped components.
        /// </summary>
        /// <param name="allinoneblock">if set to <c>true</c> [allinoneblock].</param>
        private void CreateAnnotationGroupedComponents(bool allinoneblock)
        {
            // The row's value means all in one block, the inverse of the stored multi-block flag.
            // Ticking it gives newval true, so false is raised through RefreshGroupSchemeChanged
            // and stored as DefaultGroupMultiBlocks.
            this.annotationGroupedComponents.Content = new BindingList<DisplaySetting>()
                                                       {
                                                           new DisplaySetting()
                                                           {
                                                               DisplayName = Local_Resources.Isometric_Annotation_Options_Grouping,
                                                               Value = allinoneblock,
                                                               UpdateAction = new Action<object>(newval =>
                                                               {
                                                                   var tmp = !(bool)newval;
                                                                   RefreshGroupSchemeChanged.Invoke(tmp);   //if multi block then refresh the grouped components
                                                                   PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.DefaultGroupMultiBlocks = tmp;
                                                                IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "ENABLEGROUPING").AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();
                                                               })
                                                           }
                                                       };
            // Raised once at build time with the current multi-block value, so subscribers match
            // the setting before any edit.
            RefreshGroupSchemeChanged?.Invoke(!allinoneblock);
        }


        /// <summary>
        /// Gets the blocks.
        /// </summary>
        /// <returns>System.String[].</returns>
        private static List<BlockInfo> GetBlocks()
        {
            // Loads lazily and reloads whenever the cached list is null or empty. The empty-name
            // entry at index 0 gives the picker a blank choice and is what GetBlockFromName
            // returns for standard enclosures.
            if (m_blocks == null || m_blocks.Count <= 0)
            {
                m_blocks = AnnotationUtils.GetBlocks();
                m_blocks?.Insert(0, new BlockInfo() { Name = string.Empty });
            }

            return m_blocks;
        }

        /// <summary>
        /// Gets the name of the annotation style block.
        /// </summary>
        /// <returns>System.String.</returns>
        private BlockInfo GetAnnotationStyleBlockName()
        {
            // Null when there is no scheme or it names no style; otherwise the style's block is
            // resolved by the style name.
            if ((CurrentScheme == null) || string.IsNullOrEmpty(CurrentScheme.AnnotationStyle))
            {
                return null;
            }

            return GetAnnotationStyleBlockName(CurrentScheme.AnnotationStyle);
        }

        /// <summary>
        /// Gets the block from name.
        /// </summary>
        /// <param name="blockName">Name of the block.</param>
        /// <returns></returns>
        private BlockInfo GetBlockFromName(string blockName, bool bIsStandard = false)
        {
            if (bIsStandard)
            {
                // For standard enclosures the name is ignored and the placeholder at index 0 is
                // returned, or null if the block list could not be loaded.
                return Blocks?[0];
            }

            if (string.IsNullOrEmpty(blockName))
            {
                return null;
            }

            // Block names compare without regard to case. An unknown name gives null, which makes
            // UpdateTokenTextBox return without changes.
            return Blocks?.Find(b => string.Compare(b.Name, blockName, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Gets the name of the annotation style block.
        /// </summary>
        /// <returns>System.String.</returns>
        private BlockInfo GetAnnotationStyleBlockName(string stylename)
        {
            if (string.IsNullOrEmpty(stylename))
            {
                return null;
            }

            // The first style whose name matches, ignoring case, supplies the block name. No such
            // style gives a null name and so a null block.
            string blockName = AnnotationStyles?.ToList()?.Find(a => string.Compare(a.Name, stylename, StringComparison.OrdinalIgnoreCase) == 0)?.BlockName;

            return GetBlockFromName(blockName);
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="blockName">Name of the block.</param>
        /// <returns>BitmapImage.</returns>
        private BitmapImage GetImage(string blockName)
        {
            if (string.IsNullOrEmpty(blockName))
            {
                return null;
            }

            // Previews are cached by block name in a static dictionary shared across instances and
            // rendered at 200 by 150. A render that returns null is not cached, so it is tried
            // again on the next request.
            if (m_blockImages.ContainsKey(blockName))
            {
                return m_blockImages[blockName];
            }

            BitmapImage biturnaround = AnnotationUtils.GetBlockImage(blockName, 200, 150);

            if (biturnaround != null && !m_blockImages.ContainsKey(blockName))
            {
                m_blockImages.Add(blockName, biturnaround);
            }

            return biturnaround;
        }

        /// <summary>
        /// Reads the attribute text.
        /// </summary>
        private void ReadAttributeText()
        {
            #region 
            // Tokens are rebuilt only for table items; every other item type returns at once and
            // keeps its tokens.
            var curItem = this.CurrentIsoAnnotationItem;
            var tableItem = curItem as IsoTableIDItem;
            if (tableItem == null)
            {
                return;
            }
            List<TokenItem> tokenItems = null;

            // The Spools list shows one fixed, non-removable spool ID token, and the spool name
            // prefix and suffix in the config are set to empty.
            if (tableItem.IndexName == "Spools")
            {
                tokenItems = new List<TokenItem>
                    {
                        new TokenItem(){DisplayName=Local_Resources.Isometric_Annotation_Index_ID_Spool,ControlType= TokenControlType.General, HasRemoveButton = false, Removable=false}
                    };
                PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Split.Spool.SpoolNameFormat.Prefix= string.Empty;
                PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Split.Spool.SpoolNameFormat.Suffix = string.Empty;
            }
            else
            {
                var indexConfig = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Data.AggregatedLists.FirstOrDefault(c => string.Compare(c.Name, tableItem.IndexName, StringComparison.OrdinalIgnoreCase) == 0)?.Index;

                if (indexConfig == null)
                {
                    return;
                }

                // Other lists get a combo-box token with Numeric and Alphabetical entries, plus a
                // weld-number entry for the Welds, ShopWelds and FieldWelds lists.
                List<TokenComboBoxItem> dropDownItems = new List<TokenComboBoxItem>() { new TokenComboBoxItem() { DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Numeric }, new TokenComboBoxItem() { DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Alphabetical } };
                int selectIndex = -1;
                if (tableItem.IndexName == "Welds" || tableItem.IndexName == "ShopWelds" || tableItem.IndexName == "FieldWelds")
                {
                    dropDownItems.Add(new TokenComboBoxItem() { DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Weld });
                }

                // Preselection reads the index config. A model-specified index selects entry 2; no
                // characters selects Numeric at 0; exactly A to Z, ignoring case, selects
                // Alphabetical at 1; any other character set leaves -1. Entry 2 exists only for
                // the three weld lists.
                if (indexConfig.ModelSpecified)
                {
                    selectIndex = 2;
                }
                else if (string.IsNullOrEmpty(indexConfig.Characters))
                {
                    selectIndex = 0;
                }
                else if (string.Compare(indexConfig.Characters, "ABCDEFGHIJKLMNOPQRSTUVWXYZ", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    selectIndex = 1;
                }

                tokenItems = new List<TokenItem>
                        {
                        new TokenItem(){ControlType=TokenControlType.ComboBox, HasRemoveButton = false,Removable=false,DropDownItems=dropDownItems, Tag=selectIndex,CombobboxWidth=200}
                        };
            }

            var format = CurrentScheme.Format;
            if (!string.IsNullOrEmpty(format))
            {
                // The old Format is split on the {0} placeholder, and exactly two parts become
                // literal tokens around the index token. For example, W-{0}/A gives W- before and
                // /A after. A format with no {0}, or with more than one, adds no literals.
                List<string> backups = format.Split(new string[] { "{0}" }, StringSplitOptions.None).ToList();
                if (backups.Count == 2)
                {
                    tokenItems.Insert(0, new TokenItem { DisplayName = backups[0], Name = backups[0], ControlType = TokenControlType.None, HasRemoveButton = false });
                    tokenItems.Add(new TokenItem { DisplayName = backups[1], Name = backups[1], ControlType = TokenControlType.None, HasRemoveButton = false });
                }
            }

            // The token list is stored on the item, loaded into the text box, and turned back into
            // Format, so Format is rebuilt from the tokens each time this runs.
            tableItem.Tokens = tokenItems;
            this.TokenTextBox.InitializeTokenTextBox(tokenItems);

            var tokenstring = TokenUtils.BuildFormatAndFieldsFromTokens(tokenItems).Item1;
            this.CurrentScheme.Format = tokenstring;
            this.CurrentScheme.FormatSpecified = true;

            // Finally refreshes the block attribute tokens for the scheme's current style.
            UpdateAttributeToken();
            #endregion
        }

        /// <summary>
        /// Handles the OnFloatingBlockChanged event of the Control.
        /// </summary>
        /// <param name="block">The block.</param>
        private void OnBlockChanged(object block)
        {
            // The waypoint is logged before the argument is checked, so a non-block value is
            // recorded too.
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "CUSTOMBLOCKCHANGE").AddIsoAttribute(IsoWayPointOperation.SELECT, true).LogIsoCIP();

            var blockitem = block as BlockInfo;
            if (blockitem == null)
            {
                return;
            }

            var blockName = blockitem.Name;
            if (CurrentScheme != null)
            {
                // Reuses the first stored style that already uses this block, ignoring case.
                // Otherwise a new style is added, named from the block with an AnnotationStyle-
                // prefix and a -New suffix; for block Tag that is AnnotationStyle-Tag-New.
                var tmp = this.AnnotationStyles?.ToList()?.FirstOrDefault(c => string.Compare(c.BlockName, blockName, StringComparison.OrdinalIgnoreCase) == 0);
                if (tmp != null)
                {
                    CurrentScheme.AnnotationStyle = tmp.Name;
                }
                else
                {
                    var styleTmp = new IsoAnnoStyle { BlockName = blockName, Name = "AnnotationStyle-" + blockName + "-New", TextStyle = "AdskIsoAnnotation" };
                    AnnotationStyles.Add(styleTmp);
                    CurrentScheme.AnnotationStyle = styleTmp.Name;
                }
            }
            if (this.annotationStyleOptionsDataGrid != null)
            {
                // The preview row is found by its localized display name and given the new block's
                // image. Choosing the empty placeholder block clears the preview, because GetImage
                // returns null for an empty name.
                var items = this.annotationStyleOptionsDataGrid.Content as BindingList<DisplaySetting>;
                var imageSource = items?.Where(d => d.DisplayName == Local_Resources.Isometric_Annotation_PropertyChanges_BlockPreview)?.FirstOrDefault();
                if (imageSource != null)
                {
                    imageSource.Value = GetImage(blockName);
                }
            }
            // Token rows then follow the attributes of the chosen block.
            this.UpdateTokenTextBox(blockitem);
        }

        /// <summary>
        /// Gets the cached tokens.
        /// </summary>
        /// <returns></returns>
        private List<TokenItem> GetCachedTokens()
        {
            // Tokens are handed out only when both an item and a resolved scheme exist.
            if (this.CurrentIsoAnnotationItem == null || CurrentScheme == null)
            {
                return null;
            }

            return CurrentIsoAnnotationItem?.Tokens;
        }

        private Dictionary<string, List<TokenItem>> GetCachedGroupTokens()
        {
            if (this.CurrentIsoAnnotationItem == null)
            {
                return null;
            }

            // Only piping items keep per-key sub-token lists; every other item type yields null.
            var tmpItem = CurrentIsoAnnotationItem as PipingAnnotationItem;

            if (tmpItem == null)
            {
                return null;
            }

            return tmpItem.SubTokenDic;
        }

        /// <summary>
        /// Updates the attribute token.
        /// </summary>
        /// <param name="blockName">Name of the block.</param>
        public void UpdateAttributeToken(string blockName, bool bIsStandard = false)
        {
            // Entry point for a known block name. With bIsStandard the name is ignored and the
            // placeholder block is used, which also skips the attribute-count checks in
            // UpdateTokenTextBox.
            var info = GetBlockFromName(blockName, bIsStandard);
            this.UpdateTokenTextBox(info, bIsStandard);
        }
        public void UpdateAttributeToken()
        {
            // This overload takes the block from the scheme's current annotation style.
            var info = GetAnnotationStyleBlockName();
            this.UpdateTokenTextBox(info);
        }

        /// <summary>
        /// Updates the attribute token.
        /// </summary>
        /// <param name="info"></param>
        private void UpdateTokenTextBox(BlockInfo info, bool bIsStandard = false)
        {
            // Nothing changes without a block, a token box with a document, and a current scheme.
            if (info == null || this.TokenTextBox == null || this.TokenTextBox.Document == null)
            {
                return;
            }

            if (CurrentScheme == null)
            {
                return;
            }

            var firstPara = this.TokenTextBox.Document.Blocks?.FirstBlock as Paragraph;

            try
            {
                // The text-changed handler is off while rows are rebuilt, so loading tokens is not
                // processed as a user edit. The finally block turns it back on at every exit,
                // including the early returns and any exception caught below.
                this.TokenTextBox.TextChangedHandlerDisabled = true;
                this.TokenTextBox.IsInInformationStatus = false;

                firstPara?.Inlines?.Clear();

                if (!bIsStandard)
                {
                    // Except for standard enclosures, a block without attributes shows an
                    // information message instead of tokens, and a property-breaker scheme needs
                    // at least two attributes.
                    if (info.Attributes == null || info.Attributes.Count <= 0)
                    {
                        this.TokenTextBox.ShowInformation(Local_Resources.Isometric_Annotation_PropertyChanges_No_Block_Attributes, firstPara);
                        return;
                    }

                    if (CurrentScheme is IsoPropBreakerAnnoScheme && info.Attributes.Count < 2)
                    {
                        string tmp = string.Format(Local_Resources.Isometric_Annotation_PropertyChanges_Attribute_Number_Not_Matched, CurrentScheme.Name);
                        this.TokenTextBox.ShowInformation(tmp, firstPara);
                        return; //if Breaker annotation can distinguish the first Break Type and the last End Segment, else return.
                    }
                }

                if (CurrentScheme is IsoMapAnnoScheme)
                {
                    // Map schemes get one key token per block attribute; each token takes a full
                    // row and cannot be removed.
                    List<TokenItem> newTokens = new List<TokenItem>();
                    info.Attributes.ForEach(a =>
                                            {
                                                var tokenitem = new TokenItem { Name = a, DisplayName = a, IsKey = true, ShowSubItemsByDefault = true, HasRemoveButton = false, ControlType = TokenControlType.General, OccupyOneRow = true, Removable = false };
                                                newTokens.Add(tokenitem);

                                            });
                    var tmpItem = CurrentIsoAnnotationItem as PipingAnnotationItem;
                    if (tmpItem != null)
                    {
                        tmpItem.Tokens = newTokens;
                        var subTokenDic = tmpItem.SubTokenDic;
                        if (subTokenDic != null && subTokenDic.Count > 0)
                        {
                            // Existing sub-token lists are re-keyed by position: the i-th entry
                            // moves to the i-th attribute, and each of its tokens gets that
                            // KeyName. For example, old keys A, B and C with attributes X and Y
                            // give X with A's tokens and Y with B's, and C is dropped. Extra
                            // attributes get no entry, and an empty or null dictionary is left as
                            // it is.
                            Dictionary<string, List<TokenItem>> newDicTokens = new Dictionary<string, List<TokenItem>>();
                            for (int i = 0; i < info.Attributes.Count; i++)
                            {
                                if (i < subTokenDic.Count)
                                {
                                    var item = subTokenDic.ElementAt(i);
                                    var value = item.Value;
                                    var newKey = info.Attributes[i];
                                    value?.ForEach(ct =>
                                    {
                                        ct.KeyName = newKey;
                                    });
                                    newDicTokens.Add(newKey, value);
                                }
                            }
                            tmpItem.SubTokenDic = newDicTokens;
                        }
                    }

                    this.TokenTextBox?.InitializeTokenTextBox(newTokens);
                }
                else
                {
                    IsoPropBreakerAnnoScheme tmpBre = CurrentScheme as IsoPropBreakerAnnoScheme;
                    if (tmpBre != null)
                    {
                        // Breaker schemes reload the item's cached tokens and store the first two
                        // attribute names, joined by a space, as the scheme Tag; attributes START
                        // and END give START END.
                        var tokens = GetCachedTokens();
                        this.TokenTextBox?.InitializeTokenTextBox(tokens);

                        if (info.Attributes != null && info.Attributes.Count >= 2)
                        {
                            string tag1 = info.Attributes[0] + " " + info.Attributes[1];
                            tmpBre.Tag = tag1;
                        }
                    }
                    else
                    {
                        // All other schemes reload the cached tokens and store the first attribute
                        // name as the scheme Tag.
                        var tokens = GetCachedTokens();
                        this.TokenTextBox?.InitializeTokenTextBox(tokens);

                        if (info.Attributes != null && info.Attributes.Count > 0)
                        {
                            string tag = info.Attributes[0];
                            CurrentScheme.Tag = tag;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                this.TokenTextBox.TextChangedHandlerDisabled = false;
            }
        }

        /// <summary>
        /// Determines whether [is expand encolosure] [the specified annotation style name].
        /// </summary>
        /// <param name="annotationStyleName">Name of the annotation style.</param>
        /// <returns></returns>
        private bool IsExpandEnclosure(string annotationStyleName)
        {
            // Expanded means the named style exists and allows resizing; an empty or unknown name
            // counts as not expanded.
            if (string.IsNullOrEmpty(annotationStyleName))
            {
                return false;
            }

            var anno = this.AnnotationStyles.FirstOrDefault(c => c.Name == annotationStyleName);
            if (anno == null)
            {
                return false;
            }
            return anno.ResizeBlock == ResizeBlock.Allow;
        }

        /// <summary>
        /// Determines whether [is standard enclosure] [the specified style].
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns></returns>
        private bool IsStandardEnclosure(AnnotationStyleEnum style)
        {
            return (style == AnnotationStyleEnum.Standard);
        }

        private bool HasNotEnclosure(AnnotationStyleEnum style)
        {
            // These two styles hide the enclosure options grid in the same way as Standard.
            return (style == AnnotationStyleEnum.AnnoLimit || style == AnnotationStyleEnum.AnnoSpecBreaker);
        }

        /// <summary>
        /// Creates the or get leader style.
        /// </summary>
        /// <param name="annotationScheme"></param>
        /// <param name="newLeaderStyle"></param>
        private void CreateOrGetLeaderStyle(IsoAnnoScheme annotationScheme, Autodesk.ProcessPower.Iso.Config.IsoAnnoLeaderStyle newLeaderStyle = null)
        {
            // A null style leaves the scheme's LeaderStyle untouched.
            if (newLeaderStyle == null)
            {
                return;
            }

            Autodesk.ProcessPower.Iso.Config.IsoAnnoLeaderStyle existedLeaderStyle = null;

            // A stored style is reused when all six settings match, with the MLeader name compared
            // case-sensitively. Style names take no part in the comparison, and the first match
            // wins.
            foreach (Autodesk.ProcessPower.Iso.Config.IsoAnnoLeaderStyle item in AnnotationLeaderStyles)
            {
                if (newLeaderStyle.LandingEnabled == item.LandingEnabled
                    && newLeaderStyle.LeaderUsage == item.LeaderUsage
                    && newLeaderStyle.LeaderConnectionPoint == item.LeaderConnectionPoint
                    && newLeaderStyle.LeaderConnectsTo == item.LeaderConnectsTo
                    && newLeaderStyle.UseArrow == item.UseArrow
                    && string.Compare(newLeaderStyle.MLeaderStyle, item.MLeaderStyle, StringComparison.Ordinal) == 0)
                {
                    existedLeaderStyle = item;
                    break;
                }
            }

            if (existedLeaderStyle == null)
            {
                // Otherwise the style is named from its usage and arrow flag, for example
                // Leader-UsedWhenNeeded-NewArrowedStyle, and made unique against the existing
                // names. The passed object itself is then added to the collection.
                string name;
                if (newLeaderStyle.UseArrow)
                {
                    name = $"Leader-{newLeaderStyle.LeaderUsage}-NewArrowedStyle";
                }
                else
                {
                    name = $"Leader-{newLeaderStyle.LeaderUsage}-NewStyle";
                }
                name = NameCheck.GenerateUniqueName(name, this.AnnotationLeaderStyles.Select(c => c.Name));

                newLeaderStyle.Name = name;
                this.AnnotationLeaderStyles.Add(newLeaderStyle);
                existedLeaderStyle = newLeaderStyle;
            }

            // The scheme refers to its leader style by name only.
            annotationScheme.LeaderStyle = existedLeaderStyle.Name;
        }

        private void AddComponent_Click(object sender, RoutedEventArgs e)
        {
            this.GroupedComponentAdded?.Invoke(this.CurrentScheme);
        }

        /// <summary>
        /// Handles the InformationStatusChanged event of the tokenbox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void attribute_TokenBox_InformationStatusChanged(object sender, RoutedEventArgs e)
        {
            var textbox = sender as IsoTokenTextBox;
            if (textbox == null)
            {
                return;
            }

            // Adding tokens is blocked while the box shows an information message instead of
            // tokens.
            this.AddTokenBtn.IsEnabled = !textbox.IsInInformationStatus;
        }

        /// <summary>
        /// Handles the LostFocus event of the attribute_TokenBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void attribute_TokenBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SaveAttribute();
        }

        /// <summary>
        /// Saves the attribute.
        /// </summary>
        private void SaveAttribute()
        {
            // Tokens are read from the first paragraph only, and their format string replaces the
            // scheme's Format. The iso style is then flagged as modified. Runs when the token box
            // loses focus and from Save.
            var firstPara = this.TokenTextBox.Document.Blocks.FirstBlock as Paragraph;
            if (firstPara == null)
            {
                return;
            }
            var tokenstring = TokenUtils.BuildFormatAndFieldsFromTokens(TokenUtils.GetTokenItems(firstPara.Inlines, true)).Item1;
            this.CurrentScheme.Format = tokenstring;
            this.CurrentScheme.FormatSpecified = true;
            PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified= true;
        }


        public void InitialEmptyStyle()
        {
            // Prepares the control for a brand-new style: the token box is emptied, and a new
            // component scheme is filled from the cached default settings for the current iso
            // style.
            var firstPara = this.TokenTextBox.Document.Blocks?.FirstBlock as Paragraph;
            if (firstPara != null)
            {
                firstPara.Inlines.Clear();
            }


            Autodesk.ProcessPower.Iso.Config.IsoAnnoScheme annotationScheme = new IsoCompAnnoScheme();
            DefaultNewAnnotationStyleSetting defaultAnnoStyle = DefaultNewAnnotationStyleSetting.GetOrCreateCachedDefaultSetting(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
            annotationScheme.Alignment = defaultAnnoStyle.Placement;
            annotationScheme.Positioning = defaultAnnoStyle.Positioning;
            annotationScheme.Grouping = defaultAnnoStyle.Grouping;
            annotationScheme.GroupingOrder = 1;

            var newLeaderStyle = new Autodesk.ProcessPower.Iso.Config.IsoAnnoLeaderStyle
            {
                LeaderConnectionPoint = (Autodesk.ProcessPower.Iso.Data.LeaderConnectionPoint)defaultAnnoStyle.LeaderConnectionPoint,
                LeaderConnectsTo = (Autodesk.ProcessPower.Iso.Config.LeaderConnectsTo)defaultAnnoStyle.LeaderConnectionToComponent,
                MLeaderStyle = defaultAnnoStyle.MLeader,
                LandingEnabled = defaultAnnoStyle.UseLeaderLanding
            };

            //EnclosureStyle
            foreach (ImageItem item in this.EnclosureCBX.Items)
            {
                // Each combo box is moved to the entry whose Data equals the default. Those
                // selections raise SelectionChanged, which works on CurrentScheme and returns
                // early when no item is current, not on the local scheme built here.
                if ((AnnotationStyleEnum)item.Data == defaultAnnoStyle.EnclosureStyle)
                {
                    this.EnclosureCBX.SelectedItem = item;
                    break;
                }
            }

            //panel
            foreach (ImageItem item in this.PanelCBX.Items)
            {
                if ((Alignment)item.Data == defaultAnnoStyle.Placement)
                {
                    this.PanelCBX.SelectedItem = item;
                    break;
                }
            }

            //LeaderStyle
            foreach (ImageItem item in this.LeaderStyleCBX.Items)
            {
                if ((LeaderLineStyleEnum)item.Data == defaultAnnoStyle.LeaderLineStyle)
                {
                    this.LeaderStyleCBX.SelectedItem = item;
                    break;
                }
            }

            // The local scheme then gets its placement grid, a registered leader style built from
            // the defaults, and the expand toggle. It is not stored on the control, so only these
            // grids' closures keep working on it.
            this.CreateAnnotationPlacmentGrid(annotationScheme);
            this.CreateOrGetLeaderStyle(annotationScheme, newLeaderStyle);
            this.CreateAnnotationStyleOptionGrid(annotationScheme);

        }

        public void Save()
        {
            // Pushes pending token edits into the scheme, the same as when the token box loses
            // focus.
            this.SaveAttribute();
        }

        /// <summary>
        /// Handles the SelectionChanged event of the attribute_TokenBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void attribute_TokenBox_ComboBoxTokenSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var curItem = this.CurrentIsoAnnotationItem;
            var tableItem = curItem as IsoTableIDItem;
            if (tableItem == null)
            {
                return;
            }

            // Reverse of the preselection in ReadAttributeText: the chosen entry, matched by its
            // localized text, sets the index config. ModelSpecified is reset first. Numeric clears
            // Characters, Alphabetical sets A to Z, and the weld entry sets ModelSpecified back to
            // true and keeps Characters.
            var indexConfig = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Data.AggregatedLists.FirstOrDefault(c => string.Compare(c.Name, tableItem.IndexName, StringComparison.OrdinalIgnoreCase) == 0)?.Index;
            if (indexConfig == null)
            {
                return;
            }

            var item = e.AddedItems[0] as TokenComboBoxItem;
            if (item != null)
            {
                indexConfig.ModelSpecified = false;
                if (item.DisplayName == Local_Resources.Isometric_Annotation_Index_ID_Numeric)
                {
                    indexConfig.Characters = string.Empty;
                    return;
                }

                if (item.DisplayName == Local_Resources.Isometric_Annotation_Index_ID_Alphabetical)
                {
                    indexConfig.Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                    return;
                }

                if (item.DisplayName == Local_Resources.Isometric_Annotation_Index_ID_Weld)
                {
                    indexConfig.ModelSpecified = true;
                }
            }
        }
    }
}
