/*
 * Backs a WPF settings page that lists the table-ID annotation schemes found in the current iso
 * theme and lets the user edit group annotation schemes as tokens in a rich-text token box. The
 * group schemes whose MultipleBlocks matches the current mode become key tokens. Each key token
 * has a Figure whose paragraphs are its grouped components, built from the scheme's formats.
 * Drop-down commands on the tokens enable, disable or remove groups, and add, reorder or remove
 * components. Write turns the token box back into the config: it takes this mode's group schemes
 * out of AnnotationSchemes, re-adds them in token order with formats rebuilt from each figure, and
 * flags the style as modified. The three private fields are shared between building the tokens and
 * writing them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Config;
using Autodesk.ProcessPower.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PnP3dIsoCore;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using MessageBox = System.Windows.MessageBox;
using Binding = System.Windows.Data.Binding;
using Local_Resources = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
	public partial class IsometricAnnotationTableID : UserControl, IRefresh
	{
		/// <summary>
		/// Keyed by group token name. Each value holds one TokenProfile per component, named after
		/// that component and in figure order. GetTokenFromGroupScheme and Write fill it, and
		/// OnArrowBtnChecked reads it to show a group's sub-items.
		/// </summary>
		private Dictionary<string, List<TokenProfile>> m_subtokenDic = new Dictionary<string, List<TokenProfile>>();
		/// <summary>
		/// Group schemes behind the current tokens. Enable, disable and remove commands look
		/// schemes up here by token name, ignoring case.
		/// </summary>
		private List<IsoGroupAnnoScheme> m_cachedGroupSchemes = new List<IsoGroupAnnoScheme>();
		/// <summary>
		/// GetTokensFromConfig returns this list unchanged while it is non-empty. Anything that
		/// must reload from config has to clear it first.
		/// </summary>
		private List<TokenItem> m_cachedGroupSchemeTokens = new List<TokenItem>();

		/// <summary>
		/// Six scheme names in list order, each with its localized label. InitialData keeps only
		/// the names found in the theme, and the label becomes the item's DisplayName.
		/// </summary>
		public static readonly List<(string Name, string ToolTip)> IDS = new List<(string Name, string ToolTip)>
		{
			("PartNumber", Local_Resources.Isometric_Annotation_Tab_List_Component),
			("PartNumberAligned", Local_Resources.Isometric_Annotation_Tab_List_Pipe),
			("CutPieceNumber", Local_Resources.Isometric_Annotation_Tab_List_CutPiece),
			("SpoolNumber", Local_Resources.Isometric_Annotation_Tab_List_Spool),
			("WeldNumberShop", Local_Resources.Isometric_Annotation_Tab_List_Shop),
			("WeldNumberField", Local_Resources.Isometric_Annotation_Tab_List_Field),
		};

		#region Constructor

		public IsometricAnnotationTableID()
		{
			// InitialData runs before InitializeComponent so AnnotationIDs is already set when the
			// XAML bindings are created. ExtraInitialization needs the named child control that
			// InitializeComponent assigns, so it must come last.
			InitialData();
			InitializeComponent();
			ExtraInitialization();
		}

		#endregion

		#region Initialization

		private void InitialData()
		{
			Name = "IsometricAnnotationTableID";

			var ids = IDS.Select(c => c.Name);
			var aggrelist= PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Data.AggregatedLists;
			// The Select/Where chain is deferred. Each enumeration, such as Refresh's Count(),
			// runs it again and creates new IsoTableIDItem objects from the live config.
			AnnotationIDs = ids.Select(k =>
			{
				var scheme = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations
					.AnnotationSchemes.FirstOrDefault(s => s.Name == k);
				// Names from IDS that are missing in the theme yield null here, and the final
				// Where drops them.
				if (scheme == null)
				{
					return null;
				}

				var indexName = string.Empty;
				if (scheme is IsoCompAnnoScheme annoScheme)
				{
					// A component scheme is linked to the aggregated list whose index name equals
					// the scheme's first field. With no match, IndexName becomes null rather than
					// empty.
					indexName = aggrelist.FirstOrDefault(a => a.Index.Name == annoScheme.Fields.FirstOrDefault())?.Name;
				}
				else if (scheme is IsoPropChangeAnnoScheme pccScheme && pccScheme.Field == "SpoolNumber")
				{
					indexName = "Spools";
				}

				// The ToolTip lookup always finds an entry, because scheme.Name equals one of the
				// IDS names it was searched by.
				return new IsoTableIDItem()
				{
					Name = scheme.Name,
					DisplayName = IDS.FirstOrDefault(d => d.Name == scheme.Name).ToolTip,
					IndexName = indexName,
					Enabled = scheme.Enabled,
					Tag = scheme
				};
			}).Where(c => c != null);
		}

		private void ExtraInitialization()
		{
			var tb = AnnotationTableIDStyleUserControl?.annotationGroupDetails;
			if (tb != null)
			{
				// The remove button, arrow toggle and combo box of every token route to this
				// class's handlers.
				tb.SetTokenActions(OnRemoveBtnClicked, OnArrowBtnChecked, OnArrowBtnUnChecked);
				tb.ComboBoxTokenSelectionChanged += annotationGroupDetails_ComboBoxTokenSelectionChanged;
				tb.LostFocus += Tb_LostFocus;
				tb.HasUnRemovableTokens = true;
				tb.PreviewKeyDown += groupTokenTextBox_PreviewKeyDown;
			}

			// Builds the tokens for the theme's current single-block or multiple-block mode.
			RefreshTokenTextBox(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.DefaultGroupMultiBlocks);
		}

		private void groupTokenTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (sender is not IsoTokenTextBox tb || tb.CaretPosition == null)
			{
				return;
			}

			// Keys are filtered only when the caret is in a top-level paragraph, not in a
			// component paragraph inside a group's Figure. There only Back, Escape, Enter and
			// Delete pass, so no free text can be typed between group tokens.
			if (tb.CaretPosition.Parent is Paragraph para && para.Parent is not Figure)
			{
				if (e.Key is Key.Back or Key.Escape or Key.Enter or Key.Delete)
				{
					return;
				}

				e.Handled = true;
			}
		}

		private void RefreshTokenTextBox(bool multiblocks)
		{
			var tb = AnnotationTableIDStyleUserControl?.annotationGroupDetails;
			if (tb == null)
			{
				return;
			}

			// Without this clear, GetTokensFromConfig would hand back the old token list instead
			// of reading the config.
			m_cachedGroupSchemeTokens.Clear();
			var tokens = GetTokensFromConfig(multiblocks);
			tb.InitializeTokenTextBox(tokens);

			tb.IsEnabled = true;
			// With no group for this mode, the first paragraph shows a message and the box is
			// disabled until a group is added.
			if (tokens == null || tokens.Count <= 0)
			{
				var para = tb.Document?.Blocks?.FirstBlock as Paragraph;
				tb.ShowInformation(Local_Resources.Isometric_Annotation_Index_ID_No_Group_Msg, para);
				tb.IsEnabled = false;
			}
		}

		private void AnnotationTableIDStyleUserControl_GroupedComponentAdded(IsoAnnoScheme scheme)
		{
			var tb = AnnotationTableIDStyleUserControl?.annotationGroupDetails;
			if (tb == null)
			{
				return;
			}

			// While the information message fills the first paragraph, it is removed before a real
			// token is added there.
			if (tb.IsInInformationStatus)
			{
				tb.IsInInformationStatus = false;
				var para = tb.Document?.Blocks?.FirstBlock as Paragraph;
				if (para != null)
				{
					para.Inlines?.Clear();
				}
			}

			// The dialog is seeded with the first cached group scheme, or null if there is none.
			// The last argument is false here and true in HandleAddComponent, where only the
			// chosen components are read back.
			var addUI = new IsometricAddGroupedAnnotation(m_cachedGroupSchemes.FirstOrDefault(), new List<string>(), AnnotationSchemeType.PipingComponnet, false);
			Application.ShowModalWindow(Application.MainWindow.Handle, addUI);
			if (addUI.DialogResult != null)
			{
				if ((bool)addUI.DialogResult && addUI.GroupScheme != null)
				{
					// add new group scheme to annotation config
					// Get theme model
					var gscheme = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes.FirstOrDefault(c => c.LeaderStyle == "new_created" && c is IsoGroupAnnoScheme);
					// The config scheme marked with LeaderStyle "new_created" gets the style,
					// leader and alignment of the scheme passed in. Copying LeaderStyle overwrites
					// that marker. The scheme is also cached so the group commands can find it.
					if (gscheme != null)
					{
						gscheme.AnnotationStyle = scheme.AnnotationStyle;
						gscheme.LeaderStyle = scheme.LeaderStyle;
						gscheme.Alignment = scheme.Alignment;
						gscheme.AlignmentSpecified = true;
						m_cachedGroupSchemes.Add(gscheme as IsoGroupAnnoScheme);
					}

					// add token item
					var token = GetTokenFromGroupScheme(addUI.GroupScheme);
					var pointer = tb.CaretPosition;
					// If the caret is inside another group's figure, it is moved past the figure
					// so the new group token lands at the top level instead of among that group's
					// components.
					if (pointer.Paragraph != null && pointer.Paragraph.Tag != null && pointer.Paragraph.Tag is TokenItem)
					{
						if (pointer.Paragraph.Parent is Figure figure)
						{
							tb.CaretPosition = figure.ElementEnd;
						}
					}

					tb.AddToken(token);
					tb.IsEnabled = true;
					Write(tb);
				}
			}
		}

		private void Tb_LostFocus(object sender, RoutedEventArgs e)
		{
			if (sender is not IsoTokenTextBox tb)
			{
				return;
			}

			// Losing focus commits edits such as reordered or added components, which are not
			// written when they happen.
			Write(tb);
		}

		private string SwitchAnnotationStyleToScaleType(string annotationName, IsoAnnotationConfig config)
		{
			var names = config.AnnotationStyles.Where(c => c.ResizeBlock == ResizeBlock.Scale).Select(c => c.Name);
			// Example: "Oval" gives "SEllipse". "Circle" gives "SCircle" only if a Scale-resize
			// style with exactly that name exists, otherwise "SRectangle". The three fixed names
			// match ignoring case, but the prefixed lookup is case-sensitive.
			if (string.Compare(annotationName, "Oval", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return "SEllipse";
			}
			else if (string.Compare(annotationName, "Hexagon", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return "SHexa";
			}
			else if (string.Compare(annotationName, "Standard", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return annotationName;
			}

			var styleName = $"S{annotationName}";
			return names.Contains(styleName) ? styleName : "SRectangle";
		}

		private void HandleGroupSchemeEnableStatusChanged(bool bEnabled, InlineUIContainer ic)
		{
			// Non-group tokens, and groups already in the requested state, are left alone. Calling
			// this for every container, as UpdateGroupTokens does, therefore only touches groups
			// whose state differs.
			if (ic == null || ic.Tag is not TokenItem token || !token.IsKey || token.IsEnabled == bEnabled)
			{
				return;
			}

			var gscheme = m_cachedGroupSchemes?.Find(gs => String.Compare(gs.Name, token.Name, StringComparison.OrdinalIgnoreCase) == 0);
			var tokenNameCtrl = TokenUtils.GetTokenNameControl(ic);
			var groupcbx = TokenUtils.GetComboBoxControl(ic);
			TokenComboBoxItem cbxItem = null;
			// Group combo boxes have three items: add component, the enable/disable toggle and
			// remove group. Index 1 is the toggle, whose text flips.
			if (groupcbx != null && groupcbx.Items != null && groupcbx.Items.Count == 3)
			{
				cbxItem = groupcbx.Items[1] as TokenComboBoxItem;
			}

			HandleGroupSchemeEnableStatusChanged(bEnabled, token, gscheme, ic, tokenNameCtrl, groupcbx, cbxItem);
		}

		private void HandleGroupSchemeEnableStatusChanged(bool bEnabled, TokenItem token, IsoGroupAnnoScheme gscheme, InlineUIContainer ic, TextBlock tokenNameCtrl, ComboBox groupcbx, TokenComboBoxItem cbxItem)
		{
			// Without a cached scheme, neither the config nor the UI changes.
			if (gscheme == null)
			{
				return;
			}

			if (gscheme.Enabled != bEnabled)
			{
				gscheme.Enabled = bEnabled;
				gscheme.EnabledSpecified = true;
			}

			// Example: disabling group "G1" shows "G1" followed by a space and the localized
			// disabled suffix. Enabling shows the plain name again.
			var displayName = bEnabled ? gscheme.Name : gscheme.Name + " " + Local_Resources.Isometric_Annotation_Index_ID_Group_Disabled;
			if (token != null)
			{
				token.IsEnabled = bEnabled;
				token.DisplayName = displayName;
			}

			if (tokenNameCtrl != null)
			{
				tokenNameCtrl.Text = displayName;
			}

			if (ic != null)
			{
				if (ic.Parent is Paragraph para)
				{
					var figure = TokenUtils.GetFigure(token, para);
					if (figure != null)
					{
						// Disabling the figure greys out all of the group's component paragraphs
						// along with the key token.
						figure.IsEnabled = bEnabled;
					}
				}
			}

			if (groupcbx != null && cbxItem != null)
			{
				// The toggle always offers the opposite of the new state, and the list is
				// refreshed so it shows the changed text.
				var name = bEnabled ? Local_Resources.Isometric_Annotation_Index_ID_Disable_Group : Local_Resources.Isometric_Annotation_Index_ID_Enable_Group;
				cbxItem.DisplayName = name;
				groupcbx.Items.Refresh();
			}
		}

		private void annotationGroupDetails_ComboBoxTokenSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (sender is not ComboBox cbx)
			{
				return;
			}

			// Resetting SelectedIndex to -1 at the end raises this event again with no added
			// items, and this check ends that call.
			if (e.AddedItems == null || e.AddedItems.Count <= 0)
			{
				return;
			}
			
			var item = e.AddedItems[0] as TokenComboBoxItem;
			if (item == null)
			{
				return;
			}

			// The combo box sits in a StackPanel whose parent InlineUIContainer carries the
			// TokenItem in its Tag.
			var stackPanel = cbx.Parent as StackPanel;
			if (stackPanel == null)
			{
				return;
			}

			var ic = stackPanel.Parent as InlineUIContainer;
			if (ic == null || ic.Tag is not TokenItem token)
			{
				return;
			}

			if (token.IsKey)
			{
				var annotationConfig = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations;
				var handleGroup = false;

				TextBlock tokenNameCtrl = null;
				// Child 1 is taken as the name TextBlock only when the panel has more than two
				// children.
				if (stackPanel.Children.Count > 2)
				{
					tokenNameCtrl = stackPanel.Children[1] as TextBlock;
				}

				var gscheme = m_cachedGroupSchemes?.Find(gs => String.Compare(gs.Name, token.Name, StringComparison.OrdinalIgnoreCase) == 0);
				if (String.Compare(item.DisplayName, Local_Resources.Isometric_Annotation_Index_ID_Enable_Group, StringComparison.OrdinalIgnoreCase) == 0)
				{
					HandleGroupSchemeEnableStatusChanged(true, token, gscheme, ic, tokenNameCtrl, cbx, item);
					if (annotationConfig != null)
					{
						// Enabling a group also makes it the theme's default group scheme.
						annotationConfig.DefaultGroupScheme = gscheme.Name;
					}

					handleGroup = true;
				}
				else if (String.Compare(item.DisplayName, Local_Resources.Isometric_Annotation_Index_ID_Disable_Group, StringComparison.OrdinalIgnoreCase) == 0)
				{
					HandleGroupSchemeEnableStatusChanged(false, token, gscheme, ic, tokenNameCtrl, cbx, item);
					handleGroup = true;
				}
				else if (String.Compare(item.DisplayName, Local_Resources.Isometric_Annotation_Index_ID_Remove_Group, StringComparison.OrdinalIgnoreCase) == 0)
				{
					var para = ic.Parent as Paragraph;
					if (para != null)
					{
						if (stackPanel.Children != null && stackPanel.Children.Count > 0)
						{
							// Unchecking the arrow toggle before removal lets its unchecked
							// handler take down the sub-items shown for this group.
							if (stackPanel.Children[0] is ToggleButton btn)
							{
								btn.IsChecked = false;
							}
						}

						if (para.Inlines != null && para.Inlines.Contains(ic))
						{
							para.Inlines.Remove(ic);
							// Once no token container remains, the paragraph is emptied and shows
							// the no-group message again.
							if (para.Inlines.Count == 0 || !para.Inlines.ToList().Any(i => i is InlineUIContainer))
							{
								para.Inlines.Clear();
								AnnotationTableIDStyleUserControl?.annotationGroupDetails?.ShowInformation(Local_Resources.Isometric_Annotation_Index_ID_No_Group_Msg, para);
							}
						}
					}

					// remove group
					if (annotationConfig != null && annotationConfig.AnnotationSchemes != null && gscheme != null)
					{
						if (annotationConfig.AnnotationSchemes.Contains(gscheme))
						{
							annotationConfig.AnnotationSchemes.Remove(gscheme);
							annotationConfig.AnnotationSchemesSpecified = true;
						}
					}

					// Both caches are pruned so the removed group is neither looked up nor
					// returned again.
					if (m_cachedGroupSchemes.Contains(gscheme))
					{
						m_cachedGroupSchemes.Remove(gscheme);
						var ct = m_cachedGroupSchemeTokens.Find(t => String.Compare(t.Name, gscheme.Name, StringComparison.OrdinalIgnoreCase) == 0);
						if (ct != null)
						{
							m_cachedGroupSchemeTokens.Remove(ct);
						}
					}

					handleGroup = true;
				}

				if (handleGroup)
				{
					// Clearing the selection lets the same command be picked again. Group commands
					// end here and never reach the component handling below.
					cbx.SelectedIndex = -1;
					return;
				}
			}

			Paragraph tokenPara = null;
			// For a group token, the component commands act on the figure's last paragraph. "Add
			// component" from the group menu therefore behaves as if chosen on the last component.
			if (token.IsKey)
			{
				var para = ic.Parent as Paragraph;
				if (para != null)
				{
					var figure = TokenUtils.GetFigure(token, para);
					if (figure != null)
					{
						tokenPara = figure.Blocks?.LastBlock as Paragraph;
					}
				}
			}
			else
			{
				tokenPara = ic.Parent as Paragraph;
			}

			if (tokenPara == null)
			{
				return;
			}

			if (String.Compare(item.DisplayName, Local_Resources.Isometric_Annotation_Index_ID_Component_Move_Up, StringComparison.OrdinalIgnoreCase) == 0)
			{
				HandleComponentMoveUp(tokenPara);
			}
			else if (String.Compare(item.DisplayName, Local_Resources.Isometric_Annotation_Index_ID_Component_Move_Down, StringComparison.OrdinalIgnoreCase) == 0)
			{
				HandleComponentMoveDown(tokenPara);
			}
			else if (String.Compare(item.DisplayName, Local_Resources.Isometric_Annotation_Index_ID_Add_Component, StringComparison.OrdinalIgnoreCase) == 0)
			{
				HandleAddComponent(tokenPara);
			}
			else if (String.Compare(item.DisplayName, Local_Resources.Isometric_Annotation_Index_ID_Remove_Component, StringComparison.OrdinalIgnoreCase) == 0)
			{
				HandleRemoveComponent(tokenPara);
			}
			// after handling, reset status
			cbx.SelectedIndex = -1;
		}

		/// <summary>
		/// Create a component item.
		/// </summary>
		/// <param name="component">ComponentItem instance</param>
		/// <returns></returns>
		private TokenItem CreateComponentItem(ComponentItem component)
		{
			if (component == null || string.IsNullOrEmpty(component.Name))
			{
				return null;
			}

			// The " ID" suffix matches the extra token name that GetTokenFromGroupScheme passes to
			// ParseTokens for the same component.
			var subToken = new TokenItem()
			{
				Name = component.Name,
				DisplayName = component.DisplayName + " ID",
				ControlType = TokenControlType.General,
			};

			// Because ControlType is General, SetComponentItem only marks this token as a fixed
			// sub-item and tags it with the component name.
			SetComponentItem(subToken, component.Name);

			return subToken;
		}

		private void SetComponentItem(TokenItem compItem, string component, bool IsRemoveItemEnabled = true)
		{
			if (compItem == null && string.IsNullOrEmpty(component))
			{
				return;
			}

			compItem.IsSubItem = true;
			compItem.HasRemoveButton = false;
			compItem.Removable = false;
			// Non-General tokens become a five-item menu: move up, move down, a blank entry, add,
			// and remove. GetRemoveComponentItem relies on exactly five items with Remove at index
			// 4.
			if (compItem.ControlType != TokenControlType.General)
			{
				compItem.ControlType = TokenControlType.ComboBox;
				compItem.DropDownItems = new List<TokenComboBoxItem>
				{
					new TokenComboBoxItem(){ DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Component_Move_Up },
					new TokenComboBoxItem(){ DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Component_Move_Down },
					new TokenComboBoxItem(){ DisplayName = string.Empty },
					new TokenComboBoxItem(){ DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Add_Component },
					new TokenComboBoxItem(){ DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Remove_Component, IsEnabled = IsRemoveItemEnabled},
				};
				compItem.ShowSelectionBoxInComboBox = false;
			}

			// GetSubTokenProfiles reads this Tag back to name each profile, which becomes the
			// Component of each written format.
			compItem.Tag = component;
		}

		private void HandleAddComponent(Paragraph para)
		{
			if (para == null || para.Tag == null || para.Tag is not TokenItem pItem)
			{
				return;
			}

			if (para.Parent is not Figure figure)
			{
				return;
			}

			// The final true asks the dialog for components to add to the existing group in this
			// paragraph's figure.
			var addUI = new IsometricAddGroupedAnnotation(m_cachedGroupSchemes.FirstOrDefault(), new List<string>(), AnnotationSchemeType.PipingComponnet, true);
			Application.ShowModalWindow(Application.MainWindow.Handle, addUI);
			if (addUI.DialogResult != null)
			{
				if ((bool)addUI.DialogResult && addUI.Components != null && addUI.Components.Count > 0)
				{
					var profiles = new List<TokenProfile>();
					addUI.Components.ForEach(c => 
					{
						profiles.Add(new TokenProfile()
						{
							Name = c.Name,
							Tokens = new List<TokenItem>() { CreateComponentItem(c) }
						});
					});

					profiles.ForEach(p => 
					{
						// AddTokenProfile takes the figure by ref, so the block-count check below
						// uses whatever figure it leaves.
						TokenUtils.AddTokenProfile(pItem, AnnotationTableIDStyleUserControl?.annotationGroupDetails, p, ref figure);
					});
				}
			}

			// Example: a group with one component gains a second, giving two blocks. The first
			// component's Remove item, disabled while it was alone, is then enabled.
			if (figure.Blocks.Count == 2)
			{
				var ipara = figure.Blocks.FirstBlock as Paragraph;
				if (ipara != null && ipara.Tag != null && ipara.Tag is TokenItem)
				{
					var cbxItem = GetRemoveComponentItem(ipara);
					if (cbxItem != null)
					{
						cbxItem.IsEnabled = true;
					}
				}
			}
		}

		private void HandleComponentMoveUp(Paragraph para)
		{
			if (para == null)
			{
				return;
			}

			var figure = para.Parent as Figure;
			if (figure == null)
			{
				return;
			}

			// The first component cannot move up, and nothing happens.
			if (para == figure.Blocks.FirstBlock || para.PreviousBlock == null)
			{
				return;
			}

			var pre = para.PreviousBlock as Paragraph;
			if (pre == null)
			{
				return;
			}

			// A block belongs to only one collection, so it is removed before being reinserted
			// ahead of its predecessor. The new order reaches the config on the next Write.
			figure.Blocks.Remove(para);
			figure.Blocks.InsertBefore(pre, para);
		}

		private void HandleComponentMoveDown(Paragraph para)
		{
			if (para == null)
			{
				return;
			}

			var figure = para.Parent as Figure;
			if (figure == null)
			{
				return;
			}

			if (para == figure.Blocks.LastBlock || para.NextBlock == null)
			{
				return;
			}

			var next = para.NextBlock as Paragraph;
			if (next == null)
			{
				return;
			}

			// Same swap as moving up, but mirrored: the paragraph is reinserted after its
			// successor, and the last one stays put.
			figure.Blocks.Remove(para);
			figure.Blocks.InsertAfter(next, para);
		}

		private void HandleRemoveComponent(Paragraph para)
		{
			if (para == null)
			{
				return;
			}

			var figure = para.Parent as Figure;
			if (figure == null)
			{
				return;
			}

			figure.Blocks.Remove(para);
			// At least one component is kept: when one paragraph is left, its Remove item is
			// disabled.
			if (figure.Blocks.Count == 1)
			{
				var fpara = figure.Blocks.FirstBlock as Paragraph;
				if (fpara != null && fpara.Tag != null && fpara.Tag is TokenItem)
				{
					var cbxItem = GetRemoveComponentItem(fpara);
					if (cbxItem != null)
					{
						cbxItem.IsEnabled = false;
					}
				}
			}

			// Unlike moves and additions, a removal is written to the config at once.
			Write(AnnotationTableIDStyleUserControl?.annotationGroupDetails);
		}

		private TokenComboBoxItem GetRemoveComponentItem(Paragraph para)
		{
			if (para == null)
			{
				return null;
			}

			// Only the first token container is checked. Its first combo box with exactly five
			// items is the component menu, so three-item group menus never match.
			var ii = para.Inlines?.ToList()?.Find(i => i is InlineUIContainer);
			if (ii == null)
			{
				return null;
			}

			TokenComboBoxItem cbxItem = null;
			if (ii is InlineUIContainer ic)
			{
				if (ic.Child is StackPanel stackPanel)
				{
					if (stackPanel.Children != null && stackPanel.Children.Count > 0)
					{
						foreach (var child in stackPanel.Children)
						{
							if (child is ComboBox cbx && cbx.Items != null && cbx.Items.Count == 5)
							{
								cbxItem = cbx.Items.GetItemAt(4) as TokenComboBoxItem;
								break;
							}
						}
					}
				}
			}

			return cbxItem;
		}

		private void OnArrowBtnChecked(object sender, RoutedEventArgs e)
		{
			if (sender is not ToggleButton cbx || cbx.Tag == null)
			{
				return;
			}

			var token = cbx.Tag as TokenItem;
			if (token == null)
			{
				return;
			}

			var subProfiles = new List<TokenProfile>();
			// Groups without stored profiles show no sub-items.
			if (m_subtokenDic.TryGetValue(token.Name, out subProfiles))
			{
				TokenUtils.ShowSubItems(cbx, token, subProfiles);
			}
		}

		private void OnArrowBtnUnChecked(object sender, RoutedEventArgs e)
		{
			if (sender is not ToggleButton cbx)
			{
				return;
			}

			var token = cbx.Tag as TokenItem;
			if (token == null)
			{
				return;
			}

			// Sub-items are shown in the document's first paragraph. They are matched to the group
			// by KeyName, ignoring case.
			var para = AnnotationTableIDStyleUserControl?.annotationGroupDetails?.Document?.Blocks?.FirstBlock as Paragraph;
			if (para == null || para.Inlines == null || para.Inlines.Count <= 0)
			{
				return;
			}

			// The matches are collected first and removed afterwards, so the inline collection is
			// not changed during the foreach.
			var remove = new List<Inline>();
			foreach (var i in para.Inlines)
			{
				var t = i.Tag as TokenItem;
				if (t != null)
				{
					if (t.IsSubItem && string.Compare(t.KeyName, token.Name, StringComparison.OrdinalIgnoreCase) == 0)
					{
						remove.Add(i);
					}
				}
			}

			remove.ForEach(s => { para.Inlines.Remove(s); });
		}

		private void OnRemoveBtnClicked(object sender, RoutedEventArgs e)
		{
			if (sender is not Button btn)
			{
				return;
			}

			var ic = btn.Tag as InlineUIContainer;
			if (ic == null)
			{
				return;
			}

			IsoTokenTextBox tb = null;
			if (ic.Child is StackPanel sp)
			{
				if (sp.Children != null && sp.Children.Count > 0)
				{
					if (sp.Children[0] is ToggleButton tbtn)
					{
						// Collapses the token's shown sub-items before the container is emptied.
						tbtn.IsChecked = false;
					}
				}

				// The box to write back is taken from the panel's Tag. If there is none, Write
				// returns without touching the config.
				if (sp.Tag != null)
				{
					if (sp.Tag is IsoTokenTextBox itb)
					{
						tb = itb;
					}
				}
			}

			var para = ic.Parent as Paragraph;
			if (para == null)
			{
				return;
			}

			var inlines = para.Inlines;
			if (inlines == null || inlines.Count <= 0)
			{
				return;
			}

			if (inlines.Contains(ic))
			{
				(ic.Child as StackPanel)?.Children?.Clear();
				// After the container is removed, Write drops the matching scheme from the config,
				// because only schemes with a token are re-added.
				para.Inlines.Remove(ic);
				Write(tb);
			}
		}

		// Token item name: scheme name;
		// Token group name: scheme name
		private TokenItem GetTokenFromGroupScheme(IsoGroupAnnoScheme gscheme)
		{
			// Null or unnamed schemes yield no token, and GetTokensFromConfig skips them.
			if (gscheme == null ||	string.IsNullOrEmpty(gscheme.Name))
			{
				return null;
			}

			var name = gscheme.Name;
			var displayName = Local_Resources.Isometric_Annotation_Index_ID_Disable_Group;
			// A disabled group shows the suffix on its name and offers Enable in its menu instead
			// of Disable.
			if (!gscheme.Enabled)
			{
				name = gscheme.Name + " " + Local_Resources.Isometric_Annotation_Index_ID_Group_Disabled;
				displayName = Local_Resources.Isometric_Annotation_Index_ID_Enable_Group;
			}

			// Name stays the bare scheme name for all lookups, while DisplayName may carry the
			// suffix. The three menu items keep the order that the index-1 lookup relies on.
			var group = new TokenItem()
			{
				Name = gscheme.Name,
				DisplayName = name,
				IsKey = true,
				ShowSubItemsByDefault = true,
				OccupyOneRow = true,
				HasRemoveButton = false,
				Removable = false,
				ControlType = TokenControlType.ComboBox,
				ShowExpandArrowButton = false,
				DropDownItems = new List<TokenComboBoxItem>
				{
					new TokenComboBoxItem(){DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Add_Component},
					new TokenComboBoxItem(){DisplayName = displayName},
					new TokenComboBoxItem(){DisplayName = Local_Resources.Isometric_Annotation_Index_ID_Remove_Group},
				},
				ShowSelectionBoxInComboBox = false,
				IsEnabled = gscheme.Enabled
			};

			var profiles = new List<TokenProfile>();
			gscheme.Formats?.ToList()?.ForEach(f =>
			{
				var profile = new TokenProfile();
				profile.Name = f.Component;
				// Each format becomes one profile named after its component. The component's " ID"
				// name is passed so it parses as a token. Remove is enabled only when the group
				// has more than one component.
				var tokens = TokenUtils.ParseTokens(f.Format
					, new List<string>() { f.Component + " ID" }
					, supportSubItem: true);
				tokens?.ForEach(t => { SetComponentItem(t, f.Component, gscheme.Components.Count > 1); });
				profile.Tokens = tokens;
				profiles.Add(profile);
			});

			// The entry is replaced rather than added, so rebuilding an existing group does not
			// fail on a duplicate key.
			if (m_subtokenDic.ContainsKey(group.Name))
			{
				m_subtokenDic[group.Name] = profiles;
			}
			else
			{
				m_subtokenDic.Add(group.Name, profiles);
			}

			return group;
		}

		private List<TokenItem> GetTokensFromConfig(bool multiblocks)
		{
			// Once filled, the cache is returned as is. With no groups it stays empty, so each
			// call reads the config again.
			if (m_cachedGroupSchemeTokens.Count > 0)
			{
				return m_cachedGroupSchemeTokens;
			}

			try
			{
				// Get theme model
				m_cachedGroupSchemes.Clear();
				var config = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme;
				if (config == null)
				{
					return m_cachedGroupSchemeTokens;
				}

				// Get all group schemes
				var annotationConfig = config.Annotations;
				if (annotationConfig == null)
				{
					return m_cachedGroupSchemeTokens;
				}

				var schemes = annotationConfig.AnnotationSchemes;
				if (schemes == null)
				{
					return m_cachedGroupSchemeTokens;
				}

				// Only group schemes whose MultipleBlocks matches the requested mode become
				// tokens.
				var groupSchemes = schemes.Where(s => s is IsoGroupAnnoScheme ggs && ggs.MultipleBlocks == multiblocks);
				if (groupSchemes == null)
				{
					return m_cachedGroupSchemeTokens;
				}

				groupSchemes.ToList()?.ForEach(gs =>
				{
					var group = gs as IsoGroupAnnoScheme;
					var token = GetTokenFromGroupScheme(group);
					if (token != null)
					{
						// Here the scheme and its token are added together, keeping both caches in
						// the same order.
						m_cachedGroupSchemes.Add(group);
						m_cachedGroupSchemeTokens.Add(token);
					}
				});
			}
			catch
			{
			}

			// Exceptions while loading are swallowed, and the tokens built so far are returned.
			// The result is the cache list itself, not a copy.
			return m_cachedGroupSchemeTokens;
		}

		private void Write(IsoTokenTextBox tb)
		{
			var para = tb?.Document?.Blocks?.FirstBlock as Paragraph;
			if (para == null)
			{
				return;
			}

			// General tokens, the component sub-items, are excluded, leaving the group tokens in
			// document order.
			var tokens = TokenUtils.GetTokenItems(para.Inlines, true)?.Where(t => (t.ControlType != TokenControlType.General))?.ToList();
			var annotationConfig = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations;
			var cachedGroupSchemes = new List<IsoGroupAnnoScheme>();
			annotationConfig?.AnnotationSchemes?.ToList()?.ForEach(s =>
			{
				var gs = s as IsoGroupAnnoScheme;
				if (gs != null && gs.MultipleBlocks == annotationConfig?.DefaultGroupMultiBlocks)
				{
					cachedGroupSchemes.Add(gs);
				}
			});

			var bModified = false;
			// All group schemes of the current mode are taken out and re-added below in token
			// order. The config order thus follows the token box, and schemes without a token are
			// dropped.
			cachedGroupSchemes?.ForEach(cg =>
			{
				annotationConfig.AnnotationSchemes?.Remove(cg);
			});
			annotationConfig.AnnotationSchemesSpecified = true;

			// Having no tokens counts as a change only if group schemes existed before.
			if (tokens == null || tokens.Count <= 0)
			{
				m_subtokenDic?.Clear();
				if (cachedGroupSchemes != null && cachedGroupSchemes.Count > 0)
				{
					bModified = true;
				}
			}
			else
			{
				if (cachedGroupSchemes == null || cachedGroupSchemes.Count <= 0)
				{
					bModified = true;
				}
				else
				{
					var names = cachedGroupSchemes.Select(cg => cg.Name).ToList();
					var tnames = tokens.Select(t => t.Name);
					// Example: config ["A","B"] with tokens ["B","A"] fails SequenceEqual and
					// counts as modified. This comparison is ordinal, while the lookups below
					// ignore case.
					if (!names.SequenceEqual(tnames))
					{
						bModified = true;
					}
				}

				tokens.ForEach(mt =>
				{
					var scheme = cachedGroupSchemes?.Find(gs => String.Compare(gs.Name, mt.Name, StringComparison.OrdinalIgnoreCase) == 0);
					// find figure
					var figure = TokenUtils.GetFigure(mt, para);
					// A token without a figure keeps its scheme unchanged and only re-adds it in
					// order. With no scheme either, it is dropped.
					if (figure == null)
					{
						if (scheme != null)
						{
							annotationConfig.AnnotationSchemes?.Add(scheme);
							annotationConfig.AnnotationSchemesSpecified = true;
						}

						return;
					}

					// The sub-token profiles are rebuilt from the figure as currently shown,
					// replacing any older entry.
					if (m_subtokenDic.ContainsKey(mt.Name))
					{
						m_subtokenDic.Remove(mt.Name);
					}

					var profiles = GetSubTokenProfiles(mt, figure);
					if (profiles != null && profiles.Count > 0)
					{
						m_subtokenDic.Add(mt.Name, profiles);
					}

					// Gives one format per component paragraph, in figure order, so moving a
					// component changes the format order.
					var groupFormats = GetFormats(profiles);
					// save to cache
					if (scheme == null)
					{
						var newScheme = new IsoGroupAnnoScheme();
						newScheme.Name = mt.Name;
						newScheme.Enabled = mt.IsEnabled;
						newScheme.EnabledSpecified = true;
						groupFormats?.ForEach(f => { newScheme.Formats.Add(f); });
						groupFormats?.Select(f => f.Component)?.ToList()?.ForEach(c => { newScheme.Components.Add(c); });
						if (newScheme.Components.Count > 0)
						{
							newScheme.GroupFormats.Clear();
							// Example: three components give GroupFormats with Count 1, 2 and 3,
							// using GetGroupFormat(0), (1) and (2).
							for (var i = 0; i < newScheme.Components.Count; i++)
							{
								newScheme.GroupFormats.Add(new IsoGroupFormat()
								{
									Count = i + 1,
									Format = AnnotationUtils.GetGroupFormat(i),
								});
							}
						}

						annotationConfig.AnnotationSchemes?.Add(newScheme);
						annotationConfig.AnnotationSchemesSpecified = true;
						bModified = true;
					}
					else
					{
						scheme.Enabled = mt.IsEnabled;
						scheme.EnabledSpecified = true;
						scheme.Formats.Clear();
						scheme.FormatSpecified = true;
						groupFormats?.ForEach(f => { scheme.Formats.Add(f); });
						scheme.Components.Clear();
						groupFormats?.Select(f => f.Component)?.ToList()?.ForEach(c => { scheme.Components.Add(c); });
						// set singleblock, the grouped component is modified.
						if (!scheme.MultipleBlocks)
						{
							scheme.GroupFormats.Clear();
							// Example: two components with IncludeMate give three entries.
							// Multiple-block schemes keep their existing GroupFormats.
							var count = scheme.IncludeMate ? (scheme.Components.Count + 1) : scheme.Components.Count;
							for (var i = 0; i < count; i++)
							{
								scheme.GroupFormats.Add(new IsoGroupFormat()
								{
									Count = i + 1,
									Format = AnnotationUtils.GetGroupFormat(i),
								});
							}
						}

						// An existing scheme that still has a figure always counts as modified.
						bModified = true;
						annotationConfig.AnnotationSchemes?.Add(scheme);
						annotationConfig.AnnotationSchemesSpecified = true;
					}
				});
			}

			if (bModified && PnPIsoSettingsAccess.CurrentIsoTypeSettings != null)
			{
				// Marks the style settings as changed whenever any scheme above was added,
				// changed, reordered or dropped.
				PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified = true;
			}
		}

		/// <summary>
		/// Get group grand item
		/// </summary>
		/// <param name="mainToken">Token group name</param>
		/// <param name="figure">Figure instance for token</param>
		/// <returns></returns>
		private List<TokenProfile> GetSubTokenProfiles(TokenItem mainToken, Figure figure)
		{
			if (mainToken == null || figure == null || figure.Blocks == null || figure.Blocks.Count <= 0)
			{
				return null;
			}

			var profiles = new List<TokenProfile>();
			foreach (var b in figure.Blocks)
			{
				var componentPara = b as Paragraph;
				if (componentPara != null)
				{
					var tokens = TokenUtils.GetTokenItems(componentPara.Inlines, false);
					// The component's combo token, the one carrying a Tag, names the profile. The
					// profile keeps all tokens of that paragraph, so the format includes the
					// surrounding tokens too.
					var cItem = tokens?.Find(t => t.ControlType == TokenControlType.ComboBox && t.Tag != null);
					if (cItem != null)
					{
						var component = cItem.Tag.ToString();
						profiles.Add(new TokenProfile()
						{
							Name = component,
							Tokens = tokens,
						});
					}
				}
			}

			return profiles;
		}

		private List<IsoAnnoFormat> GetFormats(List<TokenProfile> profiles)
		{
			var formats = new List<IsoAnnoFormat>();
			if (profiles == null || profiles.Count <= 0)
			{
				return formats;
			}

			profiles.ForEach(p =>
			{
				(var format, var fields) = TokenUtils.BuildFormatAndFieldsFromTokens(p.Tokens);
				formats.Add(new IsoAnnoFormat()
				{
					Component = p.Name,
					Format = format,
				});
			});

			return formats;
		}

		#endregion

		#region Dependency Properties

		public static readonly DependencyProperty DisplayNameProperty =
			DependencyProperty.Register("DisplayName", typeof(string), typeof(IsometricAnnotationTableID),
				new PropertyMetadata(string.Empty));

		public string DisplayName
		{
			get { return (string)GetValue(DisplayNameProperty); }
			set { SetValue(DisplayNameProperty, value); }
		}

		/// <summary>
		/// Holds the deferred query from InitialData, not a materialized list.
		/// </summary>
		public static readonly DependencyProperty AnnotationIDsProperty = DependencyProperty.Register(
			"AnnotationIDs", typeof(IEnumerable<IsoListItem>), typeof(IsometricAnnotationTableID),
			new PropertyMetadata(default(IEnumerable<IsoListItem>)));

		public IEnumerable<IsoListItem> AnnotationIDs
		{
			get { return (IEnumerable<IsoListItem>)GetValue(AnnotationIDsProperty); }
			set { SetValue(AnnotationIDsProperty, value); }
		}

		#endregion

		#region Implement IRefresh
		public void Refresh()
		{
			InitialData();

			// Count() runs the query once more to decide whether the first item can be selected.
			annotationListView.SelectedIndex = AnnotationIDs.Count() > 0 ? 0 : -1;
			RefreshTokenTextBox(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.DefaultGroupMultiBlocks);
		}

		public void Save()
		{
			// The child control saves first. Its current scheme's leader and alignment then go to
			// every group scheme, but only while grouped components are shown. Multiple-block
			// groups keep their own annotation style.
			AnnotationTableIDStyleUserControl.Save();
			var annotationConfig = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations;
			var scheme = AnnotationTableIDStyleUserControl.CurrentScheme;
			if (scheme != null && annotationConfig != null && AnnotationTableIDStyleUserControl.ShowAnnotationGroupedComponents == Visibility.Visible)
			{
				foreach (var gs in annotationConfig.AnnotationSchemes.Where(c => c is IsoGroupAnnoScheme).OfType<IsoGroupAnnoScheme>())
				{
					if (!gs.MultipleBlocks)
					{
						gs.AnnotationStyle = scheme.AnnotationStyle;
					}

					gs.LeaderStyle = scheme.LeaderStyle;
					gs.Alignment = scheme.Alignment;
					gs.AlignmentSpecified = true;
				}
			}
		}

		#endregion

		#region Event Handlers for static controls on UI

		private void EnableTableIDUIButton_Click(object sender, RoutedEventArgs e)
		{
			// Acts only while the first list entry is selected.
			if (annotationListView?.SelectedIndex != 0)
			{
				return;
			}

			if (e.Source is CheckBox cbx)
			{
				if (cbx.IsChecked != null)
				{
					// The change is logged before it is applied to the group tokens.
					IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "TABLEIDTABENABLE").AddIsoAttribute(IsoWayPointOperation.CHANGE, (bool)cbx.IsChecked).LogIsoCIP();
					UpdateGroupTokens((bool)cbx.IsChecked);
				}
			}
		}

		private void UpdateGroupTokens(bool bEnabled)
		{
			var tb = AnnotationTableIDStyleUserControl?.annotationGroupDetails;
			if (tb == null)
			{
				return;
			}

			var para = tb.Document?.Blocks?.FirstBlock as Paragraph;
			if (para == null || para.Inlines == null || para.Inlines.Count <= 0)
			{
				return;
			}

			// ToList takes a copy of the inlines before walking them, and each token container is
			// then enabled or disabled.
			para.Inlines.ToList().ForEach(i => 
			{
				if (i is InlineUIContainer ic)
				{
					HandleGroupSchemeEnableStatusChanged(bEnabled, ic);
				}
			});
		}

		private void AnnotationTableIDStyleUserControl_RefreshGroupSchemeChanged(bool multiblocks)
		{
			// A change of block mode reloads the tokens from the config for the new mode.
			RefreshTokenTextBox(multiblocks);
		}

		#endregion
	}
}
