/*
 * A WPF panel that lists the colour-style conflicts of one project category and lets the user
 * accept them. It keeps a list of styles and groups it by GroupName. Selecting a style builds a
 * properties panel and a colour table from that style's child conflicts, localizes their names,
 * and caches both in Controls. Accepting a property can carry the same choice to the conflicts
 * that depend on it. ListAccepted reads or sets acceptance across every style, building the
 * conflict data on the fly for styles that have never been opened. Two value converters turn
 * AutoCAD colours into a string and into a WPF colour.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Collections;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.Colors;
using System.Linq;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
	/// <summary>
	/// Interaction logic for ColorSettingsControl.xaml
	/// </summary>
	public partial class ColorSettingsControl: UserControl, INotifyPropertyChanged
	{
		#region Implemented conflict type to render all of the 
		/// <summary>
		/// Groups the property rows of one style. Accepted is true when any row is accepted, and
		/// AllAccepted only when every row is. With no rows, Accepted is false and AllAccepted is
		/// true.
		/// </summary>
		public class PropertiesConflict: ConflictSource
		{
			public List<PropertiesConflict.PropertyConflict> Data { get; set; } = new List<PropertyConflict>();
			public bool IsModified { get { return this.Type == ConflictType.MODIFIED; } }

			#region PropertiesConflict constructors
			/// <summary>
			/// It has no parent window and takes its Type from the Conflict passed in, which the
			/// populate methods create with the style's own Type.
			/// </summary>
			public PropertiesConflict(Conflict c) : base(c, null) { }
			#endregion

			public override bool Accepted
			{
				get
				{
					return this.Data.Any(x => x.Accepted);
				}
			}
			public override bool AllAccepted
			{
				get
				{
					return this.Data.All(x => x.Accepted);
				}
				set
				{
					// The check skips redundant notifications. Setting true on a partly accepted
					// list accepts every row, and setting false only clears the rows when all of
					// them were accepted.
					if (this.AllAccepted != value)
					{
						this.Data.ForEach(x => x.Accepted = value);
						OnPropertyChanged();
					}
				}
			}

			#region PropertiesConflict.PropertyConflict Type
			/// <summary>
			/// One property row, such as ColorBy, together with the conflicts whose acceptance must
			/// follow it.
			/// </summary>
			public class PropertyConflict: ConflictSource
			{
				#region PropertiesConflict.PropertyConflict members
				public string Value { get; set; } = String.Empty;
				#endregion

				/// <summary>
				/// Filled by the populate methods, for example with the property table and the
				/// colour list of a ColorBy row. Their acceptance is forced to match this row's.
				/// </summary>
				internal List<ConflictSource> Dependencies { get; set; } = new List<ConflictSource>();

				public override bool Accepted
				{
					get { return base.Accepted; }
					set
					{ 
						// The value is only passed on when it actually changes. A ColorsConflict
						// dependency gets AllAccepted, so its own flag and all of its rows change
						// together, while any other dependency gets only Accepted.
						if (base.Accepted != value)
						{
							base.Accepted = value;
							foreach (var dep in Dependencies)
							{
								if (dep is ColorsConflict)
									(dep as ColorsConflict).AllAccepted = value;
								else
									dep.Accepted = value;
							}
						}
					}
				}

				#region PropertiesConflict.PropertyConflict constructors
				public PropertyConflict(Conflict c, CompareWindow parent) : base(c, parent) { }
				#endregion
			}
			#endregion
		}
		
		/// <summary>
		/// The colour table of one style: the ColorBy text shown above it and one ColorConflict per
		/// coloured value.
		/// </summary>
		public class ColorsConflict : ConflictSource
		{
			public string ColorBy { get; set; } = string.Empty;
			public List<ColorConflict> Data { get; set; } = new List<ColorConflict>();
			public bool IsModified { get { return this.Type == ConflictType.MODIFIED; } }


			#region ColorsConflict constructors
			public ColorsConflict(Conflict c) : base(c, null) { }
			#endregion

			#region ColorsConflict.ColorConflict Type
			public class ColorConflict: ConflictSource
			{
				#region ColorsConflict.ColorConflict members
				public Color Color { get; set; }
				/// <summary>
				/// Transparency as a percentage string, set only for P&amp;ID colours; piping
				/// colours leave it empty.
				/// </summary>
				public string Fading { get; set; } = string.Empty;
				#endregion

				#region ColorsConflict.ColorConflict constructors
				public ColorConflict(Conflict c, CompareWindow parent) : base(c, parent) { }
				#endregion
			}
			#endregion

			#region ColorsConflict.cs overrides
			/// <summary>
			/// True only when the table itself and every row are accepted. An accepted table with
			/// no rows counts as all accepted.
			/// </summary>
			public override bool AllAccepted
			{
				get
				{
					if (this.Accepted)
						return this.Data.All(x => x.Accepted);
					return false;
				}
				set
				{
					if (this.AllAccepted != value)
					{
						// The table flag is set before the rows, so the AllAccepted getter already
						// reports the new state when the notification fires.
						this.Accepted = value;
						this.Data.ForEach(x => x.Accepted = value);
						OnPropertyChanged();
					}
				}
			}
			#endregion
		}
		#endregion
		/// <summary>
		/// Source of the project whose string table reader localizes names, and the parent given to
		/// property rows.
		/// </summary>
		CompareWindow MainWindow { get; set; }

		public CompareWindow.ProjectCategory Category { get; set; }
		public string Title
		{
			get
			{
				return this.Category.DisplayName;
			}
		}
		public ConflictSource CurrentStyle { get; set; }

		#region ColorSettingsControl.cs members
		public List<ConflictSource> Conflicts { get; set; } = new List<ConflictSource>();
		/// <summary>
		/// Cache of the two panels built for each style. Either item may be null when that style
		/// has no properties or no colours to show.
		/// </summary>
		internal Dictionary<ConflictSource, Tuple<ColorPropertiesControl, ColorTableControl>> Controls = new Dictionary<ConflictSource, Tuple<ColorPropertiesControl, ColorTableControl>>();
		#endregion

		#region ColorSettingsControl.cs overrides
		/// <summary>
		/// MODIFIED conflicts are added first and all other conflicts after them, each group
		/// keeping its original order.
		/// </summary>
		public ColorSettingsControl(CompareWindow mainWnd, CompareWindow.ProjectCategory category)
		{
			this.MainWindow = mainWnd;
			this.Category = category;

			List<ConflictSource> missing = new List<ConflictSource>();
			category.Conflicts.ForEach(x =>
			{
				var conflict = new ConflictSource(x, mainWnd);
				if (x.Type == ConflictType.MODIFIED)
					Conflicts.Add(conflict);
				else
					missing.Add(conflict);
				// Styles backed by a PainterStyle show that style's display name instead of the
				// default one.
				if (x is ObjectConflict)
				{
					var obj = (x as ObjectConflict).SourceObject as PainterStyle;
					if (obj != null)
						conflict.DisplayName = obj.DisplayName;
				}
			});
			Conflicts.AddRange(missing);
			// Conflicts must already be filled here, because the XAML bindings read it once
			// DataContext is set.
			InitializeComponent();
			this.DataContext = this;

			//Group the styles by their group name
			try
			{
				// If the list view is not found, or its default view cannot take a group
				// description, the exception is swallowed and the list stays ungrouped.
				ItemsControl helper = FindName("ConflictsListView") as ListView;
				helper.ItemsSource = this.Conflicts;
				var view = CollectionViewSource.GetDefaultView(helper.ItemsSource) as CollectionView;
				PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupName");
				view.GroupDescriptions.Add(groupDescription);
			}
			catch (Exception)
			{		
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		#endregion

		#region ColorSettingsControl.xaml events
		/// <summary>
		/// Shows the panels for the newly selected style, building them once and then reusing them
		/// from Controls.
		/// </summary>
		private void OnStyleSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var list = e.AddedItems;
			// An event with no added items, such as a pure deselection, leaves the current style
			// and its panels as they are.
			if (list.Count == 0)
				return;
			var type = list[0] as ConflictSource;
			this.CurrentStyle = type;
			OnPropertyChanged("CurrentStyle");

			Tuple<ColorPropertiesControl, ColorTableControl> control = null;
			if (Controls.ContainsKey(type))
				control = Controls[type];
			else
			{
				Tuple<PropertiesConflict, ColorsConflict> conflicts = null;

				// Only P&ID data-link and piping styles have a populate method.
				if (type._conflict.Category == ConflictCategory.PnPDataLinks)
				{
					conflicts = PopulatePnIDColors(this.CurrentStyle);

				}
				else if (type._conflict.Category == ConflictCategory.PnPPiping)
				{
					conflicts = PopulatePipingColors(this.CurrentStyle);
				}
				control = new Tuple<ColorPropertiesControl, ColorTableControl>(
									conflicts.Item1 == null ? null : new ColorPropertiesControl(this, conflicts.Item1),
									conflicts.Item2 == null ? null : new ColorTableControl(this, conflicts.Item2));
				// The cache key is the ConflictSource itself, so later selections of the same
				// style reuse the same panels and their acceptance state.
				Controls[type] = control;
			}
			// A null item clears that content area, so a style with no colours shows an empty
			// colour table area.
			ContentControl helper = FindName("PropertiesControl") as ContentControl;
			if (helper != null)
				helper.Content = control.Item1;
			helper = FindName("ColorsControl") as ContentControl;
			if (helper != null)
				helper.Content = control.Item2;
		}

		/// <summary>
		/// Builds the property rows and colour rows of a P&amp;ID style from its child conflicts,
		/// matching them by name. It returns (null, null) when the style has no children, and nulls
		/// out either part when it is empty.
		/// </summary>
		private Tuple<PropertiesConflict, ColorsConflict> PopulatePnIDColors(ConflictSource style)
		{
			PropertiesConflict props = null;
			ColorsConflict colors = null;
			if (style._conflict.ChildConflicts != null)
			{
				var project = MainWindow.SourceProject;
				var reader = project.GetStringTableReader();
				PropertiesConflict.PropertyConflict colorBy = null;
				PropertiesConflict.PropertyConflict table = null;
				PropertiesConflict.PropertyConflict description = null;
				PickListTypePropertyInfo pklist = null;
				foreach (var conflict in style._conflict.ChildConflicts.Values)
				{
					ObjectConflict obj = conflict as ObjectConflict;
					if (obj == null)
						continue;
					if (conflict.Name == "ColorBy")
					{
						colorBy = new PropertiesConflict.PropertyConflict(conflict, MainWindow);
						colorBy.DisplayName = LocalResources.IDS_PROJECT_COMPARE_COLORS_PID_COLOR_BY;
						String colorStr = obj.SourceObject as String;
						String localized = null;
						// Falls back to the raw stored keyword when no localized text is found.
						reader.FindLocalizedString(AppStringTableReader.StringTableType.GENERAL_KEYWORD, colorStr, ref localized);
						if (String.IsNullOrEmpty(localized))
							colorBy.Value = colorStr;
						else
							colorBy.Value = localized;
					}
					else if (conflict.Name == "PropertyTableName")
					{
						table = new PropertiesConflict.PropertyConflict(conflict, MainWindow);
						table.DisplayName = LocalResources.IDS_PROJECT_COMPARE_COLORS_PID_TABLE;
						table.Value = obj.SourceObject as String;
						String localized = null;
						reader.FindLocalizedString(AppStringTableReader.StringTableType.GENERAL_KEYWORD, table.Value, ref localized);
						if (!String.IsNullOrEmpty(localized))
							table.Value = localized;
					}
					else if (conflict.Name == "StyleDecription")
					{
						description = new PropertiesConflict.PropertyConflict(conflict, MainWindow);
						description.DisplayName = LocalResources.IDS_PROJECT_COMPARE_COLORS_PID_DESCRIPTION;
						description.Value = obj.SourceObject as String;
					}
					else if (conflict.Name == "PnPPainterColorSettings")
					{
						colors = new ColorsConflict(conflict);
						// A MISSING style has no child conflicts for its colours, so one
						// ObjectConflict is made per ColorSetting. Each copies the parent's Type
						// and Selected, so the rows start in the same state as the list.
						if (conflict.Type == ConflictType.MISSING)
						{
							List<ColorSetting> colorSettings = obj.SourceObject as List<ColorSetting>;
							if (colorSettings != null)
								foreach (var color in colorSettings)
								{
									ColorsConflict.ColorConflict helper = new ColorsConflict.ColorConflict(new ObjectConflict
									{
										Name = color.PropertyValue,
										Type = conflict.Type,
										Selected = conflict.Selected,
										Category = ConflictCategory.PnPColorSettings,
										SourceObject = color.PropertyColor
									}, null);
									helper.DisplayName = color.PropertyValue;
									helper.Color = color.PropertyColor;
									// The P0 format multiplies by 100 with no decimals: 0.25 gives
									// "25%" in en-US (the spacing depends on the culture).
									helper.Fading = String.Format("{0:P0}", color.TransparenceyValue);
									colors.Data.Add(helper);
								}
						}
						else if (conflict.ChildConflicts != null)
							foreach (var child in conflict.ChildConflicts.Values)
							{
								ObjectConflict objc = child as ObjectConflict;
								if (objc == null)
									continue;
								ColorSetting color = objc.SourceObject as ColorSetting;
								if (color == null)
									continue;
								ColorsConflict.ColorConflict helper = new ColorsConflict.ColorConflict(child, null);
								helper.DisplayName = color.PropertyValue;
								helper.Color = color.PropertyColor;
								helper.Fading = String.Format("{0:P0}", color.TransparenceyValue);
								colors.Data.Add(helper);
							}
					}
					else if (conflict.Name == "PnPPickListType")
					{
						pklist = obj.SourceObject as PickListTypePropertyInfo;
					}
				}
				// The lookup first tries a key made of the pick list name and the value, so list
				// "A" with value "B" tries "A-B". It then falls back to the bare value, and keeps
				// the raw name if neither is found.
				if (colors != null)
					colors.Data.ForEach(x =>
					{
						String localized = null;
						if (pklist != null)
							reader.FindLocalizedString(AppStringTableReader.StringTableType.PICKLIST_VALUE, pklist.PickListName + "-" + x.DisplayName, ref localized);
						if (String.IsNullOrEmpty( localized)) 
							reader.FindLocalizedString(AppStringTableReader.StringTableType.PICKLIST_VALUE, x.DisplayName, ref localized);
						if (!String.IsNullOrEmpty(localized))
							x.DisplayName = localized;
					});
				// The property group takes the style's Type, so IsModified on it reflects the
				// style.
				props = new PropertiesConflict(new Conflict() { Type = style.Type });
				if (colorBy != null)
				{
					// ColorBy is shown when the whole style is missing or when ColorBy itself
					// differs, and the table and colours are then tied to it. Otherwise the table
					// row is shown alone if it differs. The table is never shown without a ColorBy
					// conflict.
					if (style.Type == ConflictType.MISSING || colorBy.Type != ConflictType.IDENTICAL)
					{
						props.Data.Add(colorBy);
						if (table != null)
							colorBy.Dependencies.Add(table);
						if (colors != null)
							colorBy.Dependencies.Add(colors);
					}
					else if (table != null && table.Type != ConflictType.IDENTICAL)
						props.Data.Add(table);
					// The colour table always shows the ColorBy value, even when the ColorBy row
					// is hidden as identical.
					if (colors != null)
						colors.ColorBy = colorBy.Value;
				}
				if (description != null)
				{
					if (style.Type == ConflictType.MISSING || description.Type != ConflictType.IDENTICAL)
						props.Data.Add(description);
				}
				// Null parts make the selection handler show an empty area instead of an empty
				// panel.
				if (props.Data.Count == 0)
					props = null;
				// SortColors ignores null, so only a non-empty list is sorted.
				if (colors != null && colors.Data.Count == 0)
					colors = null;
				else
					SortColors(colors);
			}
			return new Tuple<PropertiesConflict, ColorsConflict>(props, colors);
		}

		/// <summary>
		/// Piping counterpart of PopulatePnIDColors. It adds LayerBy and the support layer
		/// template, reads colours from a Hashtable keyed by value, renames rows from pick list
		/// descriptions, and sets no fading.
		/// </summary>
		private Tuple<PropertiesConflict, ColorsConflict> PopulatePipingColors(ConflictSource style)
		{
			PropertiesConflict props = null;
			ColorsConflict colors = null;
			if (style._conflict.ChildConflicts != null)
			{
				var reader = MainWindow.SourceProject.GetStringTableReader();
				PropertiesConflict.PropertyConflict colorBy = null;
				PropertiesConflict.PropertyConflict layerBy = null;
				PropertiesConflict.PropertyConflict supportLayer = null;
				PnPPicklist pklist = null;
				foreach (var conflict in style._conflict.ChildConflicts.Values)
				{
					ObjectConflict obj = conflict as ObjectConflict;
					if (obj == null)
						continue;
					if (conflict.Name == "ColorBy")
					{
						colorBy = new PropertiesConflict.PropertyConflict(conflict, MainWindow);
						colorBy.DisplayName = LocalResources.IDS_PROJECT_COMPARE_COLORS_PIPING_COLOR_BY;
						string colorStr = obj.SourceObject as string;
						String localized = null;
						reader.FindLocalizedString(AppStringTableReader.StringTableType.GENERAL_KEYWORD, colorStr, ref localized);
						if (String.IsNullOrEmpty(localized))
							colorBy.Value = colorStr;
						else
							colorBy.Value = localized;
					}
					else if (conflict.Name == "LayerBy")
					{
						layerBy = new PropertiesConflict.PropertyConflict(conflict, MainWindow);
						layerBy.DisplayName = LocalResources.IDS_PROJECT_COMPARE_COLORS_PIPING_LAYER_BY;
						string layerStr = obj.SourceObject as string;
						String localized = null;
						reader.FindLocalizedString(AppStringTableReader.StringTableType.GENERAL_KEYWORD, layerStr, ref localized);
						if (String.IsNullOrEmpty(localized))
							layerBy.Value = layerStr;
						else
							layerBy.Value = localized;
					}
					else if (conflict.Name == "PipeSupportsLayerTemplate")
					{
						supportLayer = new PropertiesConflict.PropertyConflict(conflict, MainWindow);
						supportLayer.DisplayName = LocalResources.IDS_PROJECT_COMPARE_COLORS_PIPING_SUPPORT_LAYER;
						supportLayer.Value = (conflict as ObjectConflict).SourceObject as String;
					}
					else if (conflict.Name == "ColorSettings")
					{
						colors = new ColorsConflict(conflict);
						if (conflict.Type == ConflictType.MISSING)
						{
							// Hashtable enumeration order is undefined. The SortColors call at the
							// end gives the rows a fixed order.
							var colorDict = obj.SourceObject as Hashtable;
							if (colorDict != null)
								foreach (DictionaryEntry item in colorDict)
								{
									ColorsConflict.ColorConflict helper = new ColorsConflict.ColorConflict(new ObjectConflict
									{
										Name = item.Key as String,
										Type = conflict.Type,
										Selected = conflict.Selected,
										Category = ConflictCategory.PnPColorSettings,
										SourceObject = item.Value
									}, null);
									helper.DisplayName = item.Key as String;
									helper.Color = item.Value as  Color;
									colors.Data.Add(helper);
								}
						}
						else if (conflict.ChildConflicts != null)
							foreach (var child in conflict.ChildConflicts.Values)
							{
								ObjectConflict objc = child as ObjectConflict;
								if (objc == null)
									continue;
								ColorsConflict.ColorConflict helper = new ColorsConflict.ColorConflict(child, null);
								helper.DisplayName = child.Name;
								helper.Color = objc.SourceObject as Color;
								colors.Data.Add(helper);
							}
					}
					else if (conflict.Name == "PnPPickListType")
					{
						pklist = obj.SourceObject as PnPPicklist;
					}
				}

				// A row keeps its key as its name unless the pick list has an item for it with a
				// non-empty description.
				if (pklist != null && colors != null)
					colors.Data.ForEach(x =>
					{
						if (pklist.Contains(x.DisplayName))
						{
							PnPPicklistItem item = pklist[x.DisplayName];
							if (!String.IsNullOrEmpty(item.Description))
								x.DisplayName = item.Description;
						}
					});
				props = new PropertiesConflict(new Conflict() { Type = style.Type });
				if (colorBy != null)
				{
					// Only the colour table depends on ColorBy here. LayerBy and the support layer
					// rows are accepted on their own.
					if (style.Type == ConflictType.MISSING || colorBy.Type != ConflictType.IDENTICAL)
					{
						props.Data.Add(colorBy);
						if (colors != null)
							colorBy.Dependencies.Add(colors);
					}
					if (colors != null)
						colors.ColorBy = colorBy.Value;
				}
				if (layerBy != null)
				{
					if (style.Type == ConflictType.MISSING || layerBy.Type != ConflictType.IDENTICAL)
						props.Data.Add(layerBy);
				}
				if (supportLayer != null)
				{
					if (style.Type == ConflictType.MISSING || supportLayer.Type != ConflictType.IDENTICAL)
						props.Data.Add(supportLayer);
				}
				if (props.Data.Count == 0)
					props = null;
				if (colors != null && colors.Data.Count == 0)
					colors = null;
				else
					SortColors(colors);
			}
			return new Tuple<PropertiesConflict, ColorsConflict>(props, colors);
		}

		/// <summary>
		/// Array.Sort with no comparer uses the elements' own IComparable ordering. It throws if
		/// ColorConflict has none. The result replaces Data with a new list.
		/// </summary>
		private void SortColors(ColorsConflict Colors)
		{
			if (Colors != null && Colors.Data.Count > 0)
			{
				var arr = Colors.Data.ToArray();
				Array.Sort(arr);
				Colors.Data = arr.ToList();
			}
		}

		/// <summary>
		/// Sets the current style's flag. A request to clear it is overridden while either of its
		/// panels still has any accepted item, so the style stays accepted as long as one row does.
		/// ListAccepted is then re-notified.
		/// </summary>
		public void OnAcceptionChanged(bool bAccepted)
		{
			if (this.CurrentStyle != null)
			{
				if (!bAccepted && Controls.ContainsKey(this.CurrentStyle))
				{
					var item = Controls[this.CurrentStyle];
					if (item.Item1 != null && item.Item1.Properties != null && item.Item1.Properties.Accepted)
						bAccepted = true;
					if (item.Item2 != null && item.Item2.Colors != null && item.Item2.Colors.Accepted)
						bAccepted = true;
				}
				this.CurrentStyle.Accepted = bAccepted;
			}
			OnPropertyChanged("ListAccepted");
		}
		#endregion

		#region ColorSettingsControl.xaml members
		/// <summary>
		/// True only when every style is accepted and, for each one, its panels or freshly built
		/// conflicts are all accepted.
		/// </summary>
		public bool ListAccepted
		{
			get
			{
				foreach (var x in this.Conflicts)
				{
					if (!x.Accepted)
						return false;
					Tuple<ColorPropertiesControl, ColorTableControl> item = 
						Controls.TryGetValue(x, out item)? item: null;
					if (item != null)
					{
						if (item.Item1 != null && !item.Item1.AllAccepted)
							return false;
						if (item.Item2 != null && !item.Item2.AllAccepted)
							return false;
						continue;
					}

					// A style that has never been opened has no cached panels, so its conflicts
					// are rebuilt on each read and are not stored in Controls.
					Tuple<PropertiesConflict, ColorsConflict> conflicts = null;

					if (x._conflict.Category == ConflictCategory.PnPDataLinks)
					{
						conflicts = PopulatePnIDColors(x);

					}
					else if (x._conflict.Category == ConflictCategory.PnPPiping)
					{
						conflicts = PopulatePipingColors(x);
					}
					if (conflicts != null)
					{
						if (conflicts.Item1 != null && !conflicts.Item1.AllAccepted)
							return false;
						if (conflicts.Item2 != null && !conflicts.Item2.AllAccepted)
							return false;
					}
				}

				return true;
			}
			// Cached panels are set through their controls. For unopened styles, temporary
			// conflict objects are built, set and then dropped without being cached.
			set
			{
				foreach (var x in this.Conflicts)
				{
					x.Accepted = value;
					Tuple<ColorPropertiesControl, ColorTableControl> item = null;
					if (Controls.TryGetValue(x, out item))
					{
						if (item.Item1 != null)
							item.Item1.AllAccepted = value;
						if (item.Item2 != null)
							item.Item2.AllAccepted = value;
						continue;
					}
					else
					{
						Tuple<PropertiesConflict, ColorsConflict> conflicts = null;

						if (x._conflict.Category == ConflictCategory.PnPDataLinks)
						{
							conflicts = PopulatePnIDColors(x);

						}
						else if (x._conflict.Category == ConflictCategory.PnPPiping)
						{
							conflicts = PopulatePipingColors(x);
						}
						if (conflicts != null)
						{
							if (conflicts.Item1 != null)
								conflicts.Item1.AllAccepted = value;
							if (conflicts.Item2 != null)
								conflicts.Item2.AllAccepted = value;
						}
					}
				}
				OnPropertyChanged("ListAccepted");
			}
		}
		#endregion

		private void OnAcceptListClick(object sender, RoutedEventArgs e)
		{
			//accept all of the conflict lists
			try
			{
				// Works as a toggle: when everything is already accepted it clears it all, and
				// otherwise it accepts it all. Exceptions are swallowed.
				var accept = !this.ListAccepted;
				this.ListAccepted = accept;
			}
			catch (Exception)
			{

			}
		}
	}
	
	/// <summary>
	/// One-way converter: any value that is not an AutoCAD Color, including null, gives an empty
	/// string.
	/// </summary>
	public class ColorToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Color col = value as Color;
			if (col == null)
				return String.Empty;
			return col.ToString();
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// One-way converter to a WPF colour. Anything that is not an AutoCAD Color gives opaque white
	/// (A, R, G, B all 255). Otherwise the colour's ColorValue channels are copied one to one.
	/// </summary>
	public class ColorToRGBConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			System.Drawing.Color col = System.Drawing.Color.White;
			Color acCol = value as Color;
			if (acCol != null)
				col = acCol.ColorValue;
			return System.Windows.Media.Color.FromArgb(col.A, col.R, col.G, col.B);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
