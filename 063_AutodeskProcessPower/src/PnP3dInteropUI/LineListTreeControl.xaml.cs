/*
 * Shows P&ID line groups as a WPF tree and measures how much of each group is already modeled in
 * the 3D plant model. RefreshTree creates one top-level Node per line group, each with a
 * placeholder child. PopulateGroup later replaces that placeholder: it cuts each P&ID line segment
 * into pipe pieces, inline assets and start/end items, and joins segments that meet at shared
 * boundaries. Depending on the PlantLineListMode system variable, CalculateGroupPercentage scores
 * groups from tag lookups and connections. CalculateGroupPercentage2 instead builds a linked graph
 * of Node3d parts (ConnectLineGroup), resolves tagged items (ProcessTags), walks pipe runs between
 * known endpoints (MatchLines, MatchSegment, Match) and tallies the result (ProcessNode). Nodes
 * call back through their Tree reference for images, tooltips, selection and commands, and the
 * control reports selection to the owning LineListESW dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Specialized;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Windows.Themes;

using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnP3dInteropUI.Properties;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.Common;
using System.Drawing.Imaging;
using System.Drawing;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
  /// <summary>
  /// Interaction logic for LineListTreeControl.xaml
  /// </summary>
  public partial class LineListTreeControl : UserControl, INotifyPropertyChanged
  {
    #region Helpers

    #region class Node
    /// <summary>
    /// View model for one tree item: a line group, branch, pipe piece, asset, drawing link or blank
    /// start/end marker. Computed properties such as IsModeled, StatusMessage and the donut points
    /// have no setters, so the setters they depend on raise PropertyChanged for them by name. Most
    /// members read Tag, which is null only on the "Fake" placeholder child that RefreshTree adds.
    /// </summary>
    public class Node : INotifyPropertyChanged
    {
      /// <summary>
      /// One entry in the list of 3D parts found on a run that have no P&amp;ID counterpart:
      /// display text and an optional picture.
      /// </summary>
      public class ExtraPart
      {
        public string Name { get; set; }
        public ImageSource Picture { get; set; }
      }

      /// <summary>
      /// The progress donut is 2 * Radius = 16 units across. Its stroke sits at ArcRadius = 8 - 3 /
      /// 2 = 7 from the centre, because the division is integer.
      /// </summary>
      private const int Radius = 8;
      public int Thickness { get; } = 3;

      public Node()
      {
      }

      /// <summary>
      /// Back reference to the whole tree
      /// </summary>
      public LineListTreeControl Tree { get; set; }

      /// <summary>
      /// Parent
      /// </summary>
      public Node Parent { get; set; }

      /// <summary>
      /// Subordinates
      /// </summary>
      public ObservableCollection<Node> Children { get; set; } = new ObservableCollection<Node>();

      /// <summary>
      /// Tree node name
      /// </summary>
      public string Name { get; set; }

      /// <summary>
      /// Tree node type
      /// </summary>
      public string Type { get; set; }

      /// <summary>
      /// Start picture
      /// </summary>
      public ImageSource StartPicture { get; set; }

      /// <summary>
      /// End picture
      /// </summary>
      public ImageSource EndPicture { get; set; }

      ///<summary>
      /// End picture tooltip
      /// </summary>
      public string EndPictureTooltip { get; set; }

      /// <summary>
      /// Tag data
      /// </summary>
      public PnPInteropPIDDataItem Tag { get; set; }

      /// <summary>
      /// Whether P&ID item has a 3D class mapping
      /// </summary>
      public bool IsMapped { get; set; }

      /// <summary>
      /// Whether part can be placed in 3D
      /// </summary>
      public bool IsPlaceable { get; set; }

      /// <summary>
      /// Tree node tooltip
      /// </summary>
      public string Tooltip
      {
        get
        {
          // OPE ends get a fixed text. Drawing links say whether the linked drawing resolved,
          // which is decided by DwgGuid. Every other item combines its display name with the class
          // tooltip that the tree caches per class.
          switch (Tag.PartType)
          {
            case PnPInteropPIDDataItem.Type.OPE:
              return Properties.Resources.IDS_OPEN_END_TOOLTIP;

            case PnPInteropPIDDataItem.Type.DRAWING:
              if (String.IsNullOrEmpty(Tag.DwgGuid))
                return Tag.DisplayName + "\n" + Properties.Resources.IDS_OPC_UNCONNECTED_TOOLTIP;
              else
                return Tag.DisplayName + "\n" + String.Format(Properties.Resources.IDS_OPC_TOOLTIP, Tag.DwgTitle);


            default:
              return Tag.DisplayName + "\n" + Tree.GetTooltip(Tag.ClassName);
          }
        }
      }

      /// <summary>
      /// Whether the node is start part
      /// </summary>
      public bool IsStart { get; set; }

      /// <summary>
      /// Whether the node is end part
      /// </summary>
      public bool IsEnd { get; set; }

      public bool IsLine
      {
        get { return Tag.PartType == PnPInteropPIDDataItem.Type.LINE; }
      }

      public bool IsMainLine
      {
        get { return IsLine && Tag.Position == PnPInteropPIDDataItem.PositionOnLine.MAIN; }
      }

      /// <summary>
      /// An item whose Position marks it as leaving (FROM_BRANCH) or joining (TO_BRANCH) another
      /// line. PopulateGroup may move the other line's items under it as Children.
      /// </summary>
      public bool IsBranch
      {
        get { return IsFromBranch || IsToBranch; }
      }
      public bool IsFromBranch
      {
        get { return Tag.Position == PnPInteropPIDDataItem.PositionOnLine.FROM_BRANCH; }
      }

      public bool IsToBranch
      {
        get { return Tag.Position == PnPInteropPIDDataItem.PositionOnLine.TO_BRANCH; }
      }

      /// <summary>
      /// Only drawing links whose target drawing is known count here. Unresolved links fall into
      /// the generic picture and menu paths instead.
      /// </summary>
      public bool IsDrawing
      {
        get { return Tag.PartType == PnPInteropPIDDataItem.Type.DRAWING && !String.IsNullOrEmpty(Tag.DwgGuid); }
      }

      public bool IsStartOPC
      {
        // True for drawing items at either end of the run, whether or not their drawing resolved.
        get { return Tag.PartType == PnPInteropPIDDataItem.Type.DRAWING && Tag.Position == PnPInteropPIDDataItem.PositionOnLine.START_OPC; }
      }

      public bool IsEndOPC
      {
        get { return Tag.PartType == PnPInteropPIDDataItem.Type.DRAWING && Tag.Position == PnPInteropPIDDataItem.PositionOnLine.END_OPC; }
      }

      /// <summary>
      /// LineGroupId is the P&amp;ID row of the owning line group and LineId the P&amp;ID row of
      /// the segment the item came from. Both stay -1 on synthetic nodes.
      /// </summary>
      public int LineGroupId { get; set; } = -1;
      public int LineId { get; set; } = -1;

      /// <summary>
      /// Row of the matched 3D object, or -1 when there is none. The setter raises IsModeled
      /// because that getter reads this value.
      /// </summary>
      private int _rowId3d = -1;

      /// <summary>
      /// Corresponding object in 3D.
      /// </summary>
      public int RowId3d
      {
        get { return _rowId3d; }
        set
        {
          if (_rowId3d != value)
          {
            _rowId3d = value;
            OnPropertyChanged("IsModeled");
          }
        }
      }

      private bool _isModeled = false;

      /// <summary>
      /// Indicates item has corresponding item in 3D
      /// </summary>
      public bool IsModeled
      {
        get
        {
          // Drawing links count as modeled when their drawing resolved. Other items count when a
          // 3D row was found, or when a match set the flag directly; for example, Match sets it on
          // a line breaker once the spec change is located in 3D.
          if (Tag.PartType == PnPInteropPIDDataItem.Type.DRAWING)
            return !String.IsNullOrEmpty(Tag.DwgGuid);

          return _rowId3d > 0 || _isModeled;
        }
        set
        {
          if (_isModeled != value)
          {
            _isModeled = value;
            OnPropertyChanged("IsModeled");
          }
        }
      }

      /// <summary>
      /// Defaults to true so items never compared show no mismatch. The setter also refreshes
      /// StatusMessage, which depends on it.
      /// </summary>
      private bool _isMatching = true;

      /// <summary>
      /// Indicates item props in 3D match those of P&ID item
      /// </summary>
      public bool IsMatching
      {
        get { return _isMatching; }
        set
        {
          if (_isMatching != value)
          {
            _isMatching = value;
            OnPropertyChanged("IsMatching");
            OnPropertyChanged("StatusMessage");
          }
        }
      }

      /// <summary>
      /// Ids3d lists every 3D row consumed by this pipe item during Match, in walk order;
      /// highlighting and the nozzle check read it. BranchId3d is the 3D part where a branch
      /// attaches to the run, and BranchStartId3d is the first 3D part of the branch; ProcessTags
      /// resets both to -1.
      /// </summary>
      public PnPRowIdArray Ids3d = new PnPRowIdArray();
      public int BranchId3d { get; set; }
      public int BranchStartId3d { get; set; }

      /// <summary>
      /// Mismatch details. Each one is prefixed with a newline so StatusMessage can append them
      /// under its heading line.
      /// </summary>
      private StringBuilder _errors = new StringBuilder();

      public void ClearErrors()
      {
        // Also refreshes the status so an item whose errors were cleared stops showing them.
        _errors.Clear();
        OnPropertyChanged("StatusMessage");
      }
      public void AddError(string error)
      {
        _errors.Append("\n");
        _errors.Append(error);
        OnPropertyChanged("StatusMessage");
      }
      public string StatusMessage
      {
        get
        {
          // Order of checks: groups (Parent null) and branches show percent complete. Items with
          // Tag.RowId <= 0, such as the blank markers created with row -1, show nothing. Matching
          // items show "modeled" only when IsModeled is true. Anything else shows the mismatch
          // heading followed by the accumulated errors.
          if (IsBranch || Parent == null)
            return String.Format(Properties.Resources.IDS_PERCENT_COMPLETE_TOOLTIP, PercentDone);

          if (Tag.RowId <= 0)
            return null;

          if (IsMatching)
          {
            if (!IsModeled)
              return null;

            return Properties.Resources.IDS_STRING_STATUS_MODELED;
          }

          return Properties.Resources.IDS_STRING_STATUS_MISMATCH + _errors.ToString();
        }
      }

      /// <summary>
      /// Set by ProcessNode for components whose 3D part has open ports. It switches the
      /// end-picture tooltip; extra parts use the same tooltip, and whichever setter runs last
      /// wins.
      /// </summary>
      private bool _isDisconnected;
      public bool IsDisconnected
      {
        get { return _isDisconnected; }
        set
        {
          if (_isDisconnected != value)
          {
            _isDisconnected = value;
            if (_isDisconnected)
              EndPictureTooltip = Properties.Resources.IDS_STRING_DISCONNECTED_PART;
            else
              EndPictureTooltip = null;
            OnPropertyChanged("IsDisconnected");
            OnPropertyChanged("EndPictureTooltip");
          }
        }
      }

      public List<ExtraPart> ExtraParts { get; } = new List<ExtraPart>();
      public bool HasExtraParts
      {
        get { return ExtraParts.Count > 0; }
      }

      /// <summary>
      /// Adds a display entry for a 3D fitting that lies on the run but matches no P&amp;ID item.
      /// The search for a picture starts at a P&amp;ID class family picked from the 3D class and
      /// walks the P&amp;ID table hierarchy breadth-first through DerivedTables. It stops at the
      /// first table whose mapped 3D classes contain the part's class and, when the part has a
      /// subtype, whose mapped subtypes contain that subtype; that table's image becomes the
      /// picture.
      /// </summary>
      public void AddExtraPart(Node3d part)
      {
        // Only the first entry sets the extra-parts tooltip and raises HasExtraParts; later
        // entries only refresh the list.
        bool doCallback = ExtraParts.Count == 0;

        string className = part.Tag.ClassName;
        string subType = PnP3dInteropValidate.GetSubType(part.Tag.RowId);
        // className is passed by ref, so the class comparisons below use whatever value this call
        // leaves in it.
        string subTypeName = RuleUtils.BuildErrorClassDisplayName(ref className, subType);

        string imgClassName = null;
        if (className == "Valve")
          imgClassName = "HandValves";
        else if (className == "Reducer")
          imgClassName = "Reducers";
        else
          imgClassName = "PipingFittings";

        ImageSource img = null;

        Queue<string> imgClasses = new Queue<string>();
        imgClasses.Enqueue(imgClassName);

        PnPDatabase pDb = PnP3dInterop.GetPIDLinksManager().GetPnPDatabase();
        PnP3dInteropMapping mapping = PnP3dInteropMapping.GetInteropMapping();
        // Example: if no mapping under "HandValves" matches, every table derived from "HandValves"
        // is queued and tried in turn. The loop ends at the first image found, or when the queue
        // is empty, which leaves Picture null.
        while (imgClasses.Count > 0 && img == null)
        {
          imgClassName = imgClasses.Dequeue();
          StringCollection imgMappings = mapping.GetMapped3dClasses(imgClassName);
          if (imgMappings != null)
          {
            foreach (string imgMapping in imgMappings)
            {
              if (String.Compare(className, imgMapping, StringComparison.InvariantCultureIgnoreCase) == 0)
              {
                if (!String.IsNullOrEmpty(subType))
                {
                  StringCollection subTypes = mapping.GetMapped3dSubTypes(imgClassName, imgMapping);
                  if (subTypes == null || !subTypes.Contains(subType))
                    continue;
                }
                // FindImage returns Item1 of its cached light/dark pair while the tree's theme
                // flag is false, so flipping the flag here forces the light image. The flag is
                // restored right after the call.
                bool prevTheme = Tree.m_bIsDarkTheme;
                Tree.m_bIsDarkTheme = false;
                img = Tree.FindImage(imgClassName, false, false);
                Tree.m_bIsDarkTheme = prevTheme;
                break;
              }
            }
          }
          if (img == null && pDb.Tables.Contains(imgClassName))
          {
            foreach (string derived in pDb.Tables[imgClassName].DerivedTables)
              imgClasses.Enqueue(derived);
          }
        }

        ExtraPart extraPart = new ExtraPart
        {
          Name = part.Tag.Size + " " + subTypeName,
          Picture = img
        };

        ExtraParts.Add(extraPart);
        OnPropertyChanged("ExtraParts");

        if (doCallback)
        {
          EndPictureTooltip = Properties.Resources.IDS_STRING_EXTRA_PARTS;
          OnPropertyChanged("HasExtraParts");
        }
      }

      /// <summary>
      /// Entry for a 3D branch leaving the run with no matching P&amp;ID branch. It is named by
      /// size and has no picture.
      /// </summary>
      public void AddExtraBranch(Node3d branch)
      {
        bool doCallback = ExtraParts.Count == 0;

        ExtraPart extraPart = new ExtraPart
        {
          Name = branch.Tag.Size + " Branch"
        };

        ExtraParts.Add(extraPart);
        OnPropertyChanged("ExtraParts");

        if (doCallback)
        {
          EndPictureTooltip = Properties.Resources.IDS_STRING_EXTRA_PARTS;
          OnPropertyChanged("HasExtraParts");
        }
      }

      /// <summary>
      /// ProcessTags calls this before every comparison. Notifications are raised only when entries
      /// were actually removed.
      /// </summary>
      public void ClearExtraParts()
      {
        bool doCallback = ExtraParts.Count > 0;
        ExtraParts.Clear();
        if (doCallback)
        {
          EndPictureTooltip = null;
          OnPropertyChanged("ExtraParts");
          OnPropertyChanged("HasExtraParts");
        }
      }

      /// <summary>
      /// Indicates node has been visited when drawing comparison
      /// </summary>
      public bool Visited { get; set; }

      /// <summary>
      /// Number of parts present in this group and subordinates
      /// </summary>
      public int AllParts { get; set; }

      /// <summary>
      /// Number of modeled parts in this group and subordinates
      /// </summary>
      public int PlacedParts { get; set; }

      /// <summary>
      /// Backing value for PercentDone. Its setter also raises Complete, both donut points and
      /// StatusMessage, since all of them derive from it.
      /// </summary>
      private int _percentDone;

      /// <summary>
      /// Percent of parts modeled in this group and subordinates
      /// </summary>
      public int PercentDone
      {
        get { return _percentDone; }
        set
        {
          if (_percentDone != value)
          {
            _percentDone = value;
            OnPropertyChanged("PercentDone");
            OnPropertyChanged("Complete");
            OnPropertyChanged("Point1");
            OnPropertyChanged("Point2");
            OnPropertyChanged("StatusMessage");
          }
        }
      }

      /// <summary>
      /// Whether entire group is modeled completely
      /// </summary>
      public bool Complete
      {
        get { return PercentDone == 100; }
      }

      /// <summary>
      /// Equals 7 with the constants above.
      /// </summary>
      private int ArcRadius
      {
        get { return Radius - Thickness / 2; }
      }

      public int DonutHeight
      {
        // Height and width drop to 0 while LineListMode is 0, which hides the donut when
        // comparison is off.
        get { return Tree.LineListMode > 0 ? 2 * Radius : 0; }
      }

      public int DonutWidth
      {
        get { return Tree.LineListMode > 0 ? 2 * Radius : 0; }
      }

      public System.Windows.Size DonutSize
      {
        get
        {
          if (Tree.LineListMode > 0)
            return new System.Windows.Size(ArcRadius, ArcRadius);
          return new System.Windows.Size(0, 0);
        }
      }

      public System.Windows.Point Point0
      {
        // Top of the ring, (8, 1), where the progress arc starts at 0%.
        get { return new System.Windows.Point(Radius, Thickness / 2); }
      }

      public System.Windows.Point Point1
      {
        get
        {
          // Ends the first half of the arc. The angle starts at 90 degrees (top) and falls by 3.6
          // degrees per percent, and y is subtracted because screen y grows downward. Example: 25%
          // gives angle 0 and point (15, 8) on the right. At 50% or more the point is pinned to
          // the bottom, (8, 15), so this half never spans more than 180 degrees.
          if (PercentDone >= 50)
            return new System.Windows.Point(Radius, Radius + ArcRadius);
          double angle = 90d * Math.PI / 180d - 2d * Math.PI * PercentDone / 100d;
          return new System.Windows.Point(Radius + ArcRadius * Math.Cos(angle),
                            Radius - ArcRadius * Math.Sin(angle));
        }
      }

      public System.Windows.Point Point2
      {
        get
        {
          // Ends the second half and equals Point1 up to 50%, so the second arc has no length
          // until then. Example: 75% gives angle -180 degrees and point (1, 8) on the left; 100%
          // comes back to (8, 1), the same point as Point0.
          if (PercentDone <= 50)
            return Point1;
          double angle = 90d * Math.PI / 180d - 2d * Math.PI * PercentDone / 100d;
          return new System.Windows.Point(Radius + ArcRadius * Math.Cos(angle),
                            Radius - ArcRadius * Math.Sin(angle));
        }
      }

      /// <summary>
      /// Pictures are assigned once, on first expansion. The theme handler sets this back to true
      /// to force them to be assigned again.
      /// </summary>
      public bool IsFirstExpand { get; set; } = true;

      private bool _bSelected;

      /// <summary>
      /// Indicates item is selected in tree
      /// </summary>
      public bool IsSelected
      {
        get { return _bSelected; }
        set
        {
          if (_bSelected != value)
          {
            _bSelected = value;
            OnPropertyChanged("IsSelected");
            // Selecting pushes this node into the tree's SelectedNode, which can notify the main
            // dialog. Deselecting leaves SelectedNode as it was.
            if (value)
              Tree.SelectedNode = this;
          }
        }
      }

      /// <summary>
      /// Selects item in tree
      /// </summary>
      /// <param name="value"></param>
      public void Select(bool value)
      {
        // Acts only when the state actually changes, so repeated calls send no further selection
        // notifications.
        if (IsSelected != value)
        {
          IsSelected = value;
          OnPropertyChanged("IsSelected");
        }
      }

      private bool _bExpanded;

      /// <summary>
      /// Indicates item is expanded
      /// </summary>
      public bool IsExpanded
      {
        get { return _bExpanded; }
        set
        {
          if (_bExpanded != value)
          {
            _bExpanded = value;
            if (value)
            {
              // On first expansion a group swaps its placeholder for real items. Then every child
              // gets start and end pictures by kind. Branches get an out or in arrow plus the
              // class image, start/end items show their class image at the end, resolved drawing
              // links get the OPC icon, and ordinary items get the class image at the start. Line
              // items request line images, and main lines request them rotated 90 degrees.
              if (IsFirstExpand)
              {
                IsFirstExpand = false;
                if (Parent == null)
                  PopulateGroup();
                foreach (Node child in Children)
                {
                  if (child.IsFromBranch)
                  {
                    child.StartPicture = Tree.BranchOut;
                    child.EndPicture = Tree.FindImage(child.Tag.ClassName, true, false);
                  }
                  else if (child.IsToBranch)
                  {
                    child.StartPicture = Tree.BranchIn;
                    child.EndPicture = Tree.FindImage(child.Tag.ClassName, true, false);
                  }
                  else if (child.IsStart || child.IsEnd)
                  {
                    child.StartPicture = null;
                    child.EndPicture = Tree.FindImage(child.Tag.ClassName, child.IsLine, child.IsMainLine);
                  }
                  else if (child.IsDrawing)
                  {
                    child.StartPicture = Tree.OPC;
                    child.EndPicture = Tree.FindImage(child.Tag.ClassName, false, false);
                  }
                  else
                  {
                    child.StartPicture = Tree.FindImage(child.Tag.ClassName, child.IsLine, child.IsMainLine);
                    child.EndPicture = null;
                  }
                  child.OnPropertyChanged("StartPicture");
                  child.OnPropertyChanged("EndPicture");
                }
              }
              // Every expansion of a group, not only the first, reruns the 3D comparison with
              // validation while comparison is on. This keeps the counts and mismatch errors in
              // step with the current model.
              if (Parent == null && Tree.LineListMode > 0)
                Tree.CalculateGroupPercentage2(this, value);
            }
          }
        }
      }

      /// <summary>
      /// Expands item in tree
      /// </summary>
      /// <param name="value"></param>
      public void Expand(bool value)
      {
        // Same change-only guard as Select.
        if (IsExpanded != value)
        {
          IsExpanded = value;
          OnPropertyChanged("IsExpanded");
        }
      }

      /// <summary>
      /// Populates line group nodes
      /// </summary>
      public void PopulateGroup()
      {
        // Acts only while the single child is the "Fake" placeholder from RefreshTree, so calls
        // after population do nothing. The placeholder gives a group a child before its items are
        // loaded.
        if (Parent == null && Children.Count == 1 && Children[0].Name == "Fake")
        {
          Children.Clear();
          Tree.PopulateGroup(this);
        }
      }

      private ContextMenu _contextMenu;
      public ContextMenu ContextMenu
      {
        get
        {
          // Built once, from the node's state at first access, so later changes to IsBranch,
          // Children or IsDrawing are not reflected. The exception is the Place item, which asks
          // IsPlaceable again through its command. The autopan item is always added last, and
          // SetAutopan relies on that position.
          if (_contextMenu == null)
          {
            _contextMenu = new ContextMenu();
            if (IsBranch)
            {
              // A branch with items can be expanded in place. A branch without items is a line in
              // another group, so its "show" item jumps there through HandleDblClick.
              if (Children.Count > 0)
              {
                _contextMenu.Items.Add(new MenuItem
                {
                  Header = Properties.Resources.IDS_MENU_EXPAND_COLLAPSE,
                  Command = new MenuCommand
                  {
                    _onClick = OnMenuExpandCollapse,
                    _onCanExecute = () => true
                  }
                });
              }
              else
              {
                _contextMenu.Items.Add(new MenuItem
                {
                  Header = Properties.Resources.IDS_MENU_SHOW_BRANCH,
                  Command = new MenuCommand
                  {
                    _onClick = OnMenuDblCLick,
                    _onCanExecute = () => true
                  }
                });
              }
            }
            else if (IsDrawing)
            {
              _contextMenu.Items.Add(new MenuItem
              {
                Header = Properties.Resources.IDS_MENU_SHOW_DRAWING,
                Command = new MenuCommand
                {
                  _onClick = OnMenuDblCLick,
                  _onCanExecute = () => true
                }
              });
            }
            else if (IsPlaceable || Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_NOZZLE)
            {
              // The command is kept so MakeNodePlaceable can raise CanExecuteChanged. Nozzles get
              // this item even while they cannot be placed, and it stays disabled until
              // IsPlaceable turns true.
              PlaceCommand = new MenuCommand
              {
                _onClick = OnMenuDblCLick,
                _onCanExecute = () => IsPlaceable
              };
              _contextMenu.Items.Add(new MenuItem
              {
                Header = Properties.Resources.IDS_MENU_PLACE,
                Command = PlaceCommand
              });
            }

            // OPE ends have no zoom entry.
            if (Tag.PartType != PnPInteropPIDDataItem.Type.OPE)
            {
              _contextMenu.Items.Add(new MenuItem
              {
                Header = Properties.Resources.IDS_MENU_ZOOM,
                Command = new MenuCommand
                {
                  _onClick = OnMenuZoom,
                  _onCanExecute = () => true
                }
              });
            }

            _contextMenu.Items.Add(new Separator());
            _contextMenu.Items.Add(new MenuItem
            {
              Header = Properties.Resources.IDS_MENU_AUTOPAN,
              IsCheckable = true,
              IsChecked = Tree.MainDlg.CenterPreviewOnSelect,
              Command = new MenuCommand
              {
                _onClick = OnMenuAutopan,
                _onCanExecute = () => true
              }
            });
          }
          return _contextMenu;
        }
      }

      private MenuCommand PlaceCommand { get; set; }

      internal void MakeNodePlaceable(bool placeable)
      {
        // Setting the flag alone would not update the menu item, which caches its CanExecute state
        // until the change event fires.
        IsPlaceable = placeable;
        if (PlaceCommand != null)
          PlaceCommand.RaiseCanExecuteChanged();
      }

      private void OnMenuExpandCollapse()
      {
        Select(true);
        Expand(!IsExpanded);
      }

      private void OnMenuDblCLick()
      {
        Tree.HandleDblClick(this);
      }

      private void OnMenuZoom()
      {
        Tree.ZoomToNode(this);
      }

      private void OnMenuAutopan()
      {
        // Flips the dialog-wide setting, then updates the check mark on every menu built so far,
        // across all groups and their nested items.
        bool autoPan = !Tree.MainDlg.CenterPreviewOnSelect;
        Tree.MainDlg.CenterPreviewOnSelect = autoPan;
        foreach (Node node in Tree.Groups)
          node.SetAutopan(autoPan);
      }

      private void SetAutopan(bool value)
      {
        // Relies on the autopan item being the last menu entry. Nodes whose menu was never built
        // are skipped but still recurse into their children.
        if (_contextMenu != null && _contextMenu.Items.Count > 0)
        {
          MenuItem autoPanMenu = _contextMenu.Items[_contextMenu.Items.Count - 1] as MenuItem;
          if (autoPanMenu != null)
            autoPanMenu.IsChecked = value;
        }
        foreach (Node node in Children)
          node.SetAutopan(value);
      }

      /// <summary>
      /// Minimal ICommand over two delegates. Both must be set before WPF queries the command,
      /// because neither is checked for null.
      /// </summary>
      public class MenuCommand : ICommand
      {
        public Action _onClick;
        public Func<bool> _onCanExecute;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
          return _onCanExecute.Invoke();
        }

        public void Execute(object parameter)
        {
          _onClick.Invoke();
        }

        public void RaiseCanExecuteChanged()
        {
          CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
      {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion

    #region Struct Node3d
    /// <summary>
    /// One 3D part in the graph built by ConnectLineGroup. Prev and Next chain parts along a run in
    /// one direction, which ReverseNode keeps consistent. Branches maps each part attached through
    /// a branch port, or a neighbour at a junction, to the port name on this side; Match adds
    /// entries with an empty name when it moves a run link aside. Ports starts with every port and
    /// loses each one as its connection is processed, so what remains are open ports. IsStartEnd
    /// marks parts outside the group reached at its ends.
    /// </summary>
    public class Node3d
    {
      public Node3d() { }

      public Node3d Prev { get; set; }
      public Node3d Next { get; set; }

      public PnPInteropPIDDataItem Tag { get; set; }

      public bool IsStartEnd { get; set; }

      public bool IsLine()
      {
        // Pipes count as run material, and so does every component except the listed fittings,
        // blinds, plugs, valves and instruments. In Match, run material can report unmatched side
        // branches as extra branches, while the other parts are reported as extra parts.
        if (Tag.PartType == PnPInteropPIDDataItem.Type.LINE)
          return true;

        if (Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT &&
          String.Compare(Tag.ClassName, "BlindDisk", StringComparison.Ordinal) != 0 &&
          String.Compare(Tag.ClassName, "BlindFlange", StringComparison.Ordinal) != 0 &&
          String.Compare(Tag.ClassName, "Plug", StringComparison.Ordinal) != 0 &&
          String.Compare(Tag.ClassName, "Reducer", StringComparison.Ordinal) != 0 &&
          String.Compare(Tag.ClassName, "SpectacleBlind", StringComparison.Ordinal) != 0 &&
          String.Compare(Tag.ClassName, "Swage", StringComparison.Ordinal) != 0 &&
          String.Compare(Tag.ClassName, "Valve", StringComparison.Ordinal) != 0 &&
          String.Compare(Tag.ClassName, "Instrument", StringComparison.Ordinal) != 0 &&
          String.Compare(Tag.ClassName, "InlineInstrument", StringComparison.Ordinal) != 0)
        {
          return true;
        }

        return false;
      }

      /// <summary>
      /// For group members this is the compared 3D line group. For start/end nodes it is the
      /// connected part's own line group, or -1 for equipment.
      /// </summary>
      public int LineId { get; set; } = -1;
      public Dictionary<string, P3dConnection> Ports { get; } = new Dictionary<string, P3dConnection>();

      public Dictionary<Node3d, string> Branches { get; } = new Dictionary<Node3d, string>();
    }
    #endregion

    #region Fields
    private Node _selectedNode = null;

    /// <summary>
    /// Icons for the current theme, loaded lazily. They stay null until first read, or until a
    /// theme change clears them.
    /// </summary>
    private ImageSource _branchOutBmp = null;
    private ImageSource _branchInBmp = null;
    private ImageSource _OPCBmp = null;

    private ImageSource _addPartsBmp = null;
    private ImageSource _addPartsDefaultBmp = null;
    private ImageSource _disconnectBmp = null;
    private ImageSource _disconnectDefaultBmp = null;

    /// <summary>
    /// Caches a (light, dark) image pair per class name. The second dictionary holds the 90-degree
    /// rotated copies used for main lines.
    /// </summary>
    private Dictionary<string, Tuple<ImageSource, ImageSource>> ImageList = new Dictionary<string, Tuple<ImageSource, ImageSource>>();
    private Dictionary<string, Tuple<ImageSource, ImageSource>> Image90List = new Dictionary<string, Tuple<ImageSource, ImageSource>>();

    /// <summary>
    /// Starts dark and is corrected from the host theme in Initialize. AddExtraPart flips it for
    /// the duration of one call.
    /// </summary>
    private bool m_bIsDarkTheme = true; //default is a dark theme
    #endregion

    /// <summary>
    /// FindImage uses the returned module handle with Bitmap.FromResource.
    /// </summary>
    [DllImport("kernel32.dll")]
    public static extern IntPtr LoadLibrary(string dllToLoad);

    /// <summary>
    /// Frees the HBITMAP that GetHbitmap creates in BitmapToImageSource.
    /// </summary>
    [DllImport("gdi32")]
    private static extern int DeleteObject(IntPtr o);

    /// <summary>
    /// Back reference to the main dialog
    /// </summary>
    private LineListESW MainDlg { get; set; }

    /// <summary>
    /// Lookup table for Tooltips
    /// </summary>
    private Dictionary<string, string> Tooltips = new Dictionary<string, string>();

    /// <summary>
    /// Line list tree nodes
    /// </summary>
    public List<LineListTreeControl.Node> Groups { get; set; }

    /// <summary>
    /// Value of PlantLineListMode at the last refresh. 0 turns comparison and donuts off; any
    /// positive value compares a group on expansion. At refresh, 2 scores every group with
    /// CalculateGroupPercentage, and values above 2 populate and graph-compare every group up
    /// front.
    /// </summary>
    public int LineListMode { get; set; }

    /// <summary>
    /// Tree item is currently selected
    /// </summary>
    public LineListTreeControl.Node SelectedNode
    {
      get { return _selectedNode; }
      set
      {
        if (_selectedNode != value)
        {
          _selectedNode = value;
          // IgnoreSelection suppresses the dialog notification while selection is driven by code,
          // such as a refresh or a zoom.
          if (_selectedNode != null && !IgnoreSelection)
          {
            MainDlg.NodeSelected(_selectedNode.Name, _selectedNode.Tag, _selectedNode.IsBranch,
                                 _selectedNode.IsDrawing, _selectedNode.IsMapped, _selectedNode.IsPlaceable, _selectedNode.LineGroupId,
                                 _selectedNode.RowId3d, _selectedNode.Ids3d, false);
          }
        }
      }
    }

    private void ZoomToNode(Node node)
    {
      // Selects without the usual notification, then sends a single notification whose last
      // argument, true, asks the dialog to zoom.
      IgnoreSelection = true;
      node.Select(true);
      IgnoreSelection = false;
      MainDlg.NodeSelected(_selectedNode.Name, _selectedNode.Tag, _selectedNode.IsBranch, _selectedNode.IsDrawing,
                           _selectedNode.IsMapped, _selectedNode.IsPlaceable, _selectedNode.LineGroupId,
                           _selectedNode.RowId3d, _selectedNode.Ids3d, true);
    }

    /// <summary>
    /// Indicates selection is driven from 3D model
    /// </summary>
    private bool IgnoreSelection { get; set; }

    /// <summary>
    /// Active drawing
    /// </summary>
    private string DwgGuid { get; set; }

    /// <summary>
    /// Indicates automatic 3D highlight on mouse enter node
    /// </summary>
    public bool AutoHighlight { get; set; } = true;

    public Database PIDDatabase { get; set; }
    public bool IsDarkTheme
    {
      get { return this.m_bIsDarkTheme; }
      set
      {
        if (this.m_bIsDarkTheme != value)
        {
          this.m_bIsDarkTheme = value;
          OnPropertyChanged(nameof(IsDarkTheme));
          //update the selection bg color
          UpdateTreeViewSelectionColors();
        }
      }
    }
    private void UpdateTreeViewSelectionColors()
    {
      try
      {
        // Builds a new style derived from the current item style with both highlight brushes
        // overridden, then swaps it in. It does nothing before the control is loaded or when a
        // brush resource is missing, and any exception is swallowed.
        if (!this.IsLoaded || this.LineListTree == null) return;
        var tvi_style = this.LineListTree.ItemContainerStyle;
        if (tvi_style == null) return;
        //get the bg color
        SolidColorBrush highlightedBgColor;
        if (this.m_bIsDarkTheme)
          highlightedBgColor = this.Resources["SelectBackground_Dark"] as SolidColorBrush;
        else
          highlightedBgColor = this.Resources["SelectBackground_Light"] as SolidColorBrush;
        if (highlightedBgColor == null) return;
        //start to construct a new style for container's background
        Style new_tvi_style = new Style(typeof(TreeViewItem), tvi_style);
        //set the bg color
        new_tvi_style.Resources[System.Windows.SystemColors.HighlightBrushKey] = highlightedBgColor;
        new_tvi_style.Resources[System.Windows.SystemColors.InactiveSelectionHighlightBrushKey] = highlightedBgColor;
        //refresh the itemcontainer's style
        this.LineListTree.ItemContainerStyle = new_tvi_style;
      }
      catch { }
    }

    private ImageSource BranchOut
    {
      get
      {
        // Loaded once per theme; the ColorTheme handler nulls this cache so the next read picks
        // the other resource. A failed load leaves null and is retried on the next read. The two
        // properties below follow the same pattern.
        if (_branchOutBmp == null)
        {
          try
          {
            Bitmap bitmap = HiPPiUtils.GetBitmap(m_bIsDarkTheme ? "RCDATA_BRANCH_TO_DARK_32" : "RCDATA_BRANCH_TO_32");
            _branchOutBmp = BitmapToImageSource(bitmap, false);
          }
          catch { }
        }
        return (_branchOutBmp);
      }
    }
    private ImageSource BranchIn
    {
      get
      {
        if (_branchInBmp == null)
        {
          try
          {
            Bitmap bitmap = HiPPiUtils.GetBitmap(m_bIsDarkTheme ? "RCDATA_BRANCH_FROM_DARK_32" : "RCDATA_BRANCH_FROM_32");
            _branchInBmp = BitmapToImageSource(bitmap, false);
          }
          catch { }
        }
        return (_branchInBmp);
      }
    }

    private ImageSource OPC
    {
      get
      {
        if (_OPCBmp == null)
        {
          try
          {
            Bitmap bitmap = HiPPiUtils.GetBitmap(m_bIsDarkTheme ? "RCDATA_OPC_DARK_32" : "RCDATA_OPC_32");
            // Only this icon has its background made transparent before conversion.
            bitmap.MakeTransparent();
            _OPCBmp = BitmapToImageSource(bitmap, false);
          }
          catch { }
        }
        return (_OPCBmp);
      }
    }

    public ImageSource AddParts
    {
      get
      {
        // Public for binding. It is cached like the icons above, picking the dark or light
        // resource from the flag at first load.
        if (_addPartsBmp == null)
        {
          try
          {
            Bitmap bitmap = HiPPiUtils.GetBitmap(m_bIsDarkTheme ? "RCDATA_ADDEDPARTS_DARK_32" : "RCDATA_ADDEDPARTS_LIGHT_32");
            _addPartsBmp = BitmapToImageSource(bitmap, false);
          }
          catch { }
        }
        return (_addPartsBmp);
      }
    }

    public ImageSource AddPartsDefault
    {
      get
      {
        if (_addPartsDefaultBmp == null)
        {
          try
          {
            Bitmap bitmap = HiPPiUtils.GetBitmap(m_bIsDarkTheme ? "RCDATA_ADDEDPARTS_DEFAULT_DARK_32" : "RCDATA_ADDEDPARTS_DEFAULT_LIGHT_32");
            _addPartsDefaultBmp = BitmapToImageSource(bitmap, false);
          }
          catch { }
        }
        return (_addPartsDefaultBmp);
      }
    }

    public ImageSource Disconnect
    {
      get
      {
        if (_disconnectBmp == null)
        {
          try
          {
            Bitmap bitmap = HiPPiUtils.GetBitmap(m_bIsDarkTheme ? "RCDATA_DISCONNECT_DARK_32" : "RCDATA_DISCONNECT_LIGHT_32");
            _disconnectBmp = BitmapToImageSource(bitmap, false);
          }
          catch { }
        }
        return (_disconnectBmp);
      }
    }

    public ImageSource DisconnectDefault
    {
      get
      {
        if (_disconnectDefaultBmp == null)
        {
          try
          {
            Bitmap bitmap = HiPPiUtils.GetBitmap(m_bIsDarkTheme ? "RCDATA_DISCONNECT_DARK_DEFAULT_32" : "RCDATA_DISCONNECT_LIGHT_DEFAULT_32");
            _disconnectDefaultBmp = BitmapToImageSource(bitmap, false);
          }
          catch { }
        }
        return (_disconnectDefaultBmp);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Functions

    /// <summary>
    /// Sets back reference to main dialog and performs initialization
    /// </summary>
    /// <param name="parent"></param>
    public void Initialize(LineListESW parent)
    {
      // Must run before anything else. It sets MainDlg, which selection, tooltips and menus call
      // into, loads the XAML, makes the control its own binding source, syncs the theme and
      // subscribes to system variable changes.
      MainDlg = parent;

      InitializeComponent();
      //initialize dark theme switch
      this.DataContext = this;
      var theme = ThemeManager.PaletteSettings.CurrentTheme;
      // If the theme cannot be read at this point, the dark default stays.
      if (theme != null)
        this.IsDarkTheme = theme.IsDark;

      //initialize theme changed event
      Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged +=
        new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(AcadApp_SystemVariableChanged);

    }

    private void AcadApp_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
    {
      // A ColorTheme change swaps images. A PlantLineListMode change rebuilds the tree for the
      // current drawing, since the mode decides how groups are scored.
      if (string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
      {
        var theme = ThemeManager.PaletteSettings.CurrentTheme;
        this.IsDarkTheme = theme.IsDark;

        //clear all images to be reloaded
        _branchInBmp = null;
        // Only the single-variant icons need clearing; the class image cache already holds both
        // variants and picks by the flag.
        _branchOutBmp = null;
        _OPCBmp = null;

        //refresh all tree node expanded ones to load images
        var groups = this.Groups;
        if (groups == null) return;

        var needRefresh = from g in groups
                          where !g.IsFirstExpand
                          select g;
        if (needRefresh == null) return;
        // Each group expanded at least once is marked for first expansion again. An open group is
        // collapsed and reopened so IsExpanded reassigns pictures and reruns the comparison now; a
        // closed one gets new pictures when next expanded.
        needRefresh.ToList()?.ForEach(g =>
        {
          //refresh
          g.IsFirstExpand = true;
          if (g.IsExpanded)
          {
            g.IsExpanded = false; //to reload the images
            g.IsExpanded = true;
          }
        });
      }
      else if (string.Compare(e.Name, "PlantLineListMode", StringComparison.OrdinalIgnoreCase) == 0)
        RefreshTree(this.DwgGuid, this.PIDDatabase);
    }

    /// <summary>
    /// Loads P&ID line groups and compares them to 3D model
    /// </summary>
    /// <param name="dwgGuid">Active Drawing GUID</param>
    public void RefreshTree(string dwgGuid, Database db)
    {
      // Rebuilds all groups from scratch and drops previous nodes with their state.
      // IgnoreSelection keeps the rebuild from notifying the dialog; at the end the previous group
      // or item is re-selected by row ids, and that step does notify.
      Node prevSelNode = SelectedNode;
      if (prevSelNode != null)
        IgnoreSelection = true;

      DwgGuid = dwgGuid;
      PIDDatabase = db;

      Groups = new List<LineListTreeControl.Node>();
      // Tooltips are re-read from the dialog after a refresh.
      Tooltips.Clear();

      DataLinksManager plm = PnP3dInterop.GetPIDLinksManager();
      PnPInteropPIDDataItem[] plgs = PnP3dInterop.GetPIDLineGroups(dwgGuid);
      if (plgs == null)
        return;

      foreach (PnPInteropPIDDataItem plg in plgs)
      {
        // Groups without a tag are not shown.
        if (String.IsNullOrEmpty(plg.TagValue))
          continue;

        Node node = new Node
        {
          Tree = this,
          Parent = null,
          Name = plg.TagValue,
          Tag = plg,
          IsMapped = true,
          IsPlaceable = false,
          LineGroupId = plg.RowId
        };

        Groups.Add(node);
        // The placeholder has no Tag; Node.PopulateGroup recognises it by name.
        node.Children.Add(new Node { Name = "Fake" });
      }

      try
      {
        // The system variable is read as Int16. If the read fails, the previous mode is kept.
        LineListMode = (Int16)Application.GetSystemVariable("PlantLineListMode");
        OnPropertyChanged("LineListMode");
      }
      catch { }

      // Mode 2 scores every group without loading its items. Higher modes load every group first,
      // because the graph comparison works on the items, and they skip property validation on this
      // pass.
      if (LineListMode > 1)
      {
        if (LineListMode == 2)
        {
          Groups.ForEach(x => CalculateGroupPercentage(x));
        }
        else
        {
          Groups.ForEach(x => x.PopulateGroup());
          Groups.ForEach(x => CalculateGroupPercentage2(x, false));
        }
      }

      OnPropertyChanged("Groups");

      if (prevSelNode != null)
      {
        Node selNode = SelectedNode;
        if (selNode != null)
        {
          // Any selection made during the rebuild is cleared so the restore below starts clean.
          selNode.Select(false);
          SelectedNode = null;
        }
        IgnoreSelection = false;
        // A restored group selection uses partId -1, so Select stops at the group. Otherwise the
        // item's own row is used.
        int partId = prevSelNode.Tag.PartType == PnPInteropPIDDataItem.Type.LINE_GROUP ? -1 : prevSelNode.Tag.RowId;
        Select(prevSelNode.LineGroupId, partId);
      }
    }

    /// <summary>
    /// EDrawings Comparison
    /// </summary>
    /// <param name="linegroupnode"></param>
    private void CalculateGroupPercentage(LineListTreeControl.Node linegroupnode)
    {
      // Compares one group without building a part graph. Each P&ID segment counts 1 and is found
      // when an unclaimed 3D pipe with the same spec and size exists in the same-tag 3D line
      // group. Each tagged or mapped component adds 1. An OPC line into another group weighs 3 and
      // is found when that group connects within two hops. Equipment weighs 1 for presence plus 3
      // for connection. Example: 3 of 4 segments plus 1 of 2 components gives 4 * 100 / 6 = 66.
      PnPInteropPIDDataItem[] plsegs = PnP3dInterop.GetPIDLineGroupSegments(linegroupnode.Tag.RowId, DwgGuid);
      if (plsegs == null || plsegs.Length == 0)
        return;

      //read all parts behind Line Group
      Dictionary<int, PnPInteropPIDDataItem> parts = new Dictionary<int, PnPInteropPIDDataItem>();

      try
      {
        foreach (PnPInteropPIDDataItem plseg in plsegs)
        {
          PnPInteropPIDDataItem[] assets = PnP3dInterop.GetPIDLineSegmentAssets(plseg.RowId, false, false);
          if (assets != null)
          {
            foreach (PnPInteropPIDDataItem asset in assets)
            {
              // A component already reported by another segment sits between two segments, so it
              // is marked INLINE.
              if (parts.Keys.Contains(asset.RowId) && asset.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
                asset.Position = PnPInteropPIDDataItem.PositionOnLine.INLINE;  //reducer can return false..
              // Keyed by row, so an asset reported by several segments is counted once, and the
              // last report wins.
              parts[asset.RowId] = asset;
            }
          }
        }
      }
      catch { }

      List<PnPInteropPIDDataItem> parts3d = new List<PnPInteropPIDDataItem>();
      // Tags containing '?' are treated as unassigned and are never looked up in 3D; the same rule
      // applies throughout the file.
      if (!String.IsNullOrEmpty(linegroupnode.Tag.TagValue) &&
          !linegroupnode.Tag.TagValue.Contains('?'))
      {
        int rowId = PnP3dInterop.FindTaggedItemIn3d(linegroupnode.Tag.TagValue);
        if (rowId > 0)
        {
          linegroupnode.RowId3d = rowId;
          parts3d = PnP3dInterop.Get3dLineGroupParts(rowId, true);
        }
      }

      int allParts = plsegs.Length;
      int foundParts = 0;
      Dictionary<int, bool> matching3dParts = new Dictionary<int, bool>();
      // With no 3D group, parts3d stays empty. No segment or connection can then be found, and
      // only tag lookups add to foundParts.
      if (parts3d.Count > 0)
      {
        foreach (PnPInteropPIDDataItem plseg in plsegs)
        {
          PnPInteropPIDDataItem part3d;
          if (FindPart3d(plseg, "Pipe", parts3d, matching3dParts, out part3d) > 0)
            foundParts++;
        }
      }

      Dictionary<string, int> processedEqps = new Dictionary<string, int>();
      foreach (PnPInteropPIDDataItem part in parts.Values)
      {
        if (part.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
        {
          // Untagged components whose class has no 3D mapping are left out of the count entirely.
          if (String.IsNullOrEmpty(part.TagValue) &&
              !PnP3dInteropMapping.GetInteropMapping().IsPIDClassMapped(part.ClassName))
            continue;

          ++allParts;

          PnPInteropPIDDataItem part3d;
          if (FindAsset3d(part, parts3d, matching3dParts, out part3d) > 0)
            foundParts++;
        }
        if (part.Position == PnPInteropPIDDataItem.PositionOnLine.START_OPC ||
            part.Position == PnPInteropPIDDataItem.PositionOnLine.END_OPC)
        {
          bool bFound;
          switch (part.PartType)
          {
            case PnPInteropPIDDataItem.Type.LINE:
              bFound = false;
              // A line at an OPC that is one of this group's own segments is not counted a second
              // time.
              foreach (PnPInteropPIDDataItem segment in plsegs)
              {
                if (segment.RowId == part.RowId)
                {
                  bFound = true;
                  break;
                }
              }
              if (!bFound && parts3d.Count > 0)
              {
                allParts += 3;
                int rowId = Find3dLineGroupByPidLine(part.RowId);
                if (rowId > 0 && Is3dLineGroupConnected(rowId, parts3d))
                {
                  foundParts += 3;
                }

              }
              break;

            case PnPInteropPIDDataItem.Type.EQUIPMENT:
              int rowId1 = FindCheckEquipment(part.TagValue, processedEqps, parts3d, ref allParts, ref foundParts);
              break;

            case PnPInteropPIDDataItem.Type.EQUIPMENT_NOZZLE:
              int rowId2 = FindCheckEquipment(part.EquipTagValue, processedEqps, parts3d, ref allParts, ref foundParts);
              ++allParts;
              // The nozzle itself counts 1, and it is found when a 3D item carries both its tag
              // and its equipment's tag.
              if (rowId2 > 0)
              {
                //Nozzle is assumed to be connected to line pipe
                int rowId3 = PnP3dInterop.FindTaggedItemIn3d(part.TagValue, part.EquipTagValue);
                if (rowId3 > 0)
                  ++foundParts;
              }
              break;
          }
        }
      }

      linegroupnode.AllParts = allParts;
      linegroupnode.PlacedParts = foundParts;
      // With nothing to count, PercentDone keeps its previous value.
      if (allParts > 0)
        linegroupnode.PercentDone = foundParts * 100 / allParts;
    }

    /// <summary>
    /// Scores one piece of equipment at most once per group. The first call for a tag adds 1 to
    /// count; if the tag resolves in 3D it adds 1 to found, and when the group has 3D parts it adds
    /// 3 to count plus 3 to found if connected. Example: found and connected gives count +4 and
    /// found +4. Later calls with that tag only return the cached row. Empty and '?' tags are not
    /// cached, so each such call adds 1 to count.
    /// </summary>
    private int FindCheckEquipment(string tag,
                                   Dictionary<string, int> processedEqps,
                                   List<PnPInteropPIDDataItem> parts3d,
                                   ref int count,
                                   ref int found)
    {
      int rowId = -1;
      if (processedEqps.ContainsKey(tag))
        rowId = processedEqps[tag];
      else
      {
        count += 1;
        if (!String.IsNullOrEmpty(tag) &&
            !tag.Contains('?'))
        {
          rowId = PnP3dInterop.FindTaggedItemIn3d(tag);
          processedEqps[tag] = rowId;
          if (rowId > 0)
          {
            found += 1;
            if (parts3d.Count > 0)
            {
              count += 3;
              if (Is3dPartConnected(rowId, parts3d))
                found += 3;
            }
          }
        }
      }
      return rowId;
    }

    /// <summary>
    /// Claims the first unclaimed 3D part that has the asset's PartType, the given 3D class and the
    /// same spec, all compared case-insensitively, plus the same size. A two-part size is also
    /// accepted in reverse order, so P&amp;ID "6x4" matches 3D "4x6". The claim goes into
    /// matching3dParts so no other item can take the part. Returns -1 and a null asset3d when size
    /// or spec is empty or nothing fits.
    /// </summary>
    private int FindPart3d(PnPInteropPIDDataItem asset,
                           string className3d,
                           List<PnPInteropPIDDataItem> parts3d,
                           Dictionary<int, bool> matching3dParts,
                           out PnPInteropPIDDataItem asset3d)
    {
      asset3d = null;

      string size = asset.Size;
      string spec = asset.Spec;
      if (!String.IsNullOrEmpty(size) && !String.IsNullOrEmpty(spec))
      {
        string reversedSize = String.Empty;
        // Only a size with exactly one 'x' gets a reversed form; for any other size the reversed
        // form stays empty.
        string[] strs = size.Split('x');
        if (strs.Length == 2)
          reversedSize = strs[1] + "x" + strs[0];

        foreach (PnPInteropPIDDataItem part3d in parts3d)
        {
          // Parts claimed by any earlier item of this group are skipped, so each 3D part matches
          // at most one P&ID item.
          if (matching3dParts.Keys.Contains(part3d.RowId))
            continue;

          if (part3d.PartType != asset.PartType)    //pipe and pipeline in the same group
            continue;

          if (String.Compare(part3d.ClassName, className3d, StringComparison.InvariantCultureIgnoreCase) != 0)
            continue;

          if (String.Compare(spec, part3d.Spec, StringComparison.InvariantCultureIgnoreCase) != 0)
            continue;

          // Size must match exactly, including case.
          if (String.Compare(size, part3d.Size, StringComparison.InvariantCulture) == 0 ||
              String.Compare(reversedSize, part3d.Size, StringComparison.InvariantCulture) == 0)
          {
            matching3dParts[part3d.RowId] = true;
            asset3d = part3d;
            return part3d.RowId;
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// Tagged assets take the first unclaimed 3D component in the group with exactly the same tag
    /// and claim it. If none is found there, a model-wide tag lookup is used, and its result is not
    /// claimed. Untagged assets, or assets with '?' tags, try FindPart3d for each mapped 3D class
    /// until one hits, provided the group has parts. Returns the row or -1; asset3d is set only by
    /// a match inside the group.
    /// </summary>
    private int FindAsset3d(PnPInteropPIDDataItem asset,
                            List<PnPInteropPIDDataItem> parts3d,
                            Dictionary<int, bool> matching3dParts,
                            out PnPInteropPIDDataItem asset3d)
    {
      int rowId = -1;

      asset3d = null;

      if (!String.IsNullOrEmpty(asset.TagValue) &&
          !asset.TagValue.Contains('?'))
      {
        foreach (PnPInteropPIDDataItem part3d in parts3d)
        {
          if (matching3dParts.Keys.Contains(part3d.RowId))
            continue;

          if (part3d.PartType != PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
            continue;

          if (String.Compare(asset.TagValue, part3d.TagValue, StringComparison.InvariantCulture) != 0)
            continue;

          matching3dParts[part3d.RowId] = true;
          rowId = part3d.RowId;
          asset3d = part3d;
          break;
        }

        if (rowId < 0)
        {
          rowId = PnP3dInterop.FindTaggedItemIn3d(asset.TagValue);
        }
      }
      else if (parts3d.Count > 0)
      {
        StringCollection mappedClasses = PnP3dInteropMapping.GetInteropMapping().GetMapped3dClasses(asset.ClassName);
        if (mappedClasses != null)
        {
          foreach (string mappedClass in mappedClasses)
          {
            rowId = FindPart3d(asset, mappedClass, parts3d, matching3dParts, out asset3d);
            if (rowId > 0)
              break;
          }
        }
      }

      return rowId;
    }

    /// <summary>
    /// Maps a P&amp;ID line to the 3D line group that has the same tag as its P&amp;ID line group.
    /// It follows PipeLineGroupRelationship from the line to its group, reads the group's Tag and
    /// looks it up in 3D. A missing relation or any exception gives -1.
    /// </summary>
    private int Find3dLineGroupByPidLine(int rowId)
    {
      try
      {
        DataLinksManager plm = PnP3dInterop.GetPIDLinksManager();
        PnPRowIdArray ids = plm.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLine", rowId, "PipeLineGroup");
        if (ids.Count > 0)
        {
          StringCollection tagProps = new StringCollection();
          tagProps.Add("Tag");
          StringCollection tags = plm.GetProperties(ids.First.Value, tagProps, true);
          return PnP3dInterop.FindTaggedItemIn3d(tags[0]);
        }
      }
      catch { }
      return -1;
    }

    /// <summary>
    /// Looks two hops out through P3dPartConnection rows, first in the Part1-to-Part2 role and then
    /// in Part2-to-Part1, using the same role for both hops. It is true when any second-hop row is
    /// in parts3d, which covers a part joined to the group through one intermediate object.
    /// Exceptions count as not connected.
    /// </summary>
    private bool Is3dPartConnected(int rowId3d, List<PnPInteropPIDDataItem> parts3d)
    {
      DataLinksManager lm = PnP3dInterop.Get3dLinksManager();
      try
      {
        for (int i = 0; i < 2; ++i)
        {
          PnPRowIdArray ids = lm.GetRelatedRowIds("P3dPartConnection", i == 0 ? "Part1" : "Part2", rowId3d, i == 0 ? "Part2" : "Part1");
          foreach (int id in ids)
          {
            PnPRowIdArray xids = lm.GetRelatedRowIds("P3dPartConnection", i == 0 ? "Part1" : "Part2", id, i == 0 ? "Part2" : "Part1");
            foreach (int xid in xids)
            {
              foreach (PnPInteropPIDDataItem part in parts3d)
              {
                if (xid == part.RowId)
                  return true;
              }
            }
          }
        }
      }
      catch { }
      return false;
    }

    /// <summary>
    /// True when any part of the 3D line group rowId3d reaches parts3d within two hops. It scores
    /// OPC lines that belong to other groups.
    /// </summary>
    private bool Is3dLineGroupConnected(int rowId3d, List<PnPInteropPIDDataItem> parts3d)
    {
      PnPRowIdArray parts = PnP3dInterop.Get3dLineGroupPartIds(rowId3d);
      if (parts != null)
      {
        foreach (int part in parts)
        {
          if (Is3dPartConnected(part, parts3d))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// 3D Model Comparison
    /// </summary>
    /// <param name="linegroupnode"></param>
    private void CalculateGroupPercentage2(LineListTreeControl.Node linegroupnode, bool bValidate)
    {
      // Runs in a fixed order. It finds the 3D line group by tag and builds its part graph.
      // ProcessTags then resets every item and resolves the tagged ones, which gives MatchLines
      // its anchors. MatchLines walks the graph between anchors and assigns pipe rows, and
      // ProcessNode counts the result. With no 3D group the graph is empty, MatchLines is skipped
      // and only tag lookups can score. bValidate turns on property checks and open-port flags.
      List<PnPInteropPIDDataItem> parts3d = new List<PnPInteropPIDDataItem>();
      Dictionary<int, Node3d> nodes3d = new Dictionary<int, Node3d>();
      if (!String.IsNullOrEmpty(linegroupnode.Tag.TagValue) &&
          !linegroupnode.Tag.TagValue.Contains('?'))
      {
        int rowId = PnP3dInterop.FindTaggedItemIn3d(linegroupnode.Tag.TagValue);
        if (rowId > 0)
        {
          linegroupnode.RowId3d = rowId;
          parts3d = PnP3dInterop.Get3dLineGroupParts(rowId, false);
          nodes3d = ConnectLineGroup(rowId, parts3d);
        }
      }

      Dictionary<int, bool> matching3dParts = new Dictionary<int, bool>();
      ProcessTags(linegroupnode, nodes3d, matching3dParts);
      if (nodes3d.Count > 0)
      {
        MatchLines(linegroupnode, nodes3d, matching3dParts);
      }

      //Now look for items that match
      int allParts = 0, foundParts = 0;
      ProcessNode(linegroupnode, parts3d, nodes3d, matching3dParts, bValidate, ref allParts, ref foundParts);

      linegroupnode.AllParts = allParts;
      linegroupnode.PlacedParts = foundParts;
      // ProcessNode set these from the group's direct items only. They are replaced here by totals
      // that include nested branches. Example: 3 of 4 direct items plus 1 of 2 in a branch gives 4
      // * 100 / 6 = 66.
      if (allParts > 0)
        linegroupnode.PercentDone = foundParts * 100 / allParts;
    }

    /// <summary>
    /// Builds the run graph for one 3D line group and returns it keyed by 3D row. First pass:
    /// connector objects go into a side table; every other part becomes a Node3d whose Ports lists
    /// S1..Sn plus its actual connections. Second pass: each connected port is traced through the
    /// object on its far side to the neighbouring part and linked by AddConnection2. Processed
    /// ports are then removed, so whatever is left is an open port.
    /// </summary>
    private Dictionary<int, Node3d> ConnectLineGroup(int lineId, List<PnPInteropPIDDataItem> parts3d)
    {
      DataLinksManager lm = PnP3dInterop.Get3dLinksManager();

      Dictionary<int, Node3d> ports = new Dictionary<int, Node3d>();
      Dictionary<int, Node3d> pipes = new Dictionary<int, Node3d>();

      foreach (PnPInteropPIDDataItem part in parts3d)
      {
        List<P3dConnection> connections = PnP3dInterop.Get3dConnections(part.RowId);
        if (part.PartType == PnPInteropPIDDataItem.Type.P3D_CONNECTOR)
        {
          Node3d node = new Node3d
          {
            Tag = part,
            LineId = lineId
          };
          foreach (P3dConnection connection in connections)
            node.Ports[connection.PortName] = connection;
          ports[part.RowId] = node;
        }
        else
        {
          Node3d node = new Node3d
          {
            Tag = part,
            LineId = lineId
          };
          // Ports start as null so that a port with no connection row is still listed as open
          // afterwards.
          for (int i=0; i<part.PortsCount; ++i)
          {
            string port = "S" + (i + 1);
            node.Ports[port] = null;
          }

          foreach (P3dConnection connection in connections)
            node.Ports[connection.PortName] = connection;
          pipes[part.RowId] = node;
        }
      }

      Dictionary<int, Node3d> startEnd = new Dictionary<int, Node3d>();
      foreach (Node3d pipe in pipes.Values)
      {
        bool bBranch = false;
        // On single-branch fittings and valves only S1 and S2 form the run, and any other port is
        // a branch. On any part, a port whose name starts with D is a branch.
        if (pipe.Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
        {
          if (PnP3dInterop.IsKindOf(pipe.Tag.ClassName, "SingleBranchFitting", lm) ||
             String.Compare(pipe.Tag.ClassName, "Valve", StringComparison.OrdinalIgnoreCase) == 0)
          {
            bBranch = true;
          }
        }
        List<string> toRemove = new List<string>();
        foreach (KeyValuePair<string, P3dConnection> p in pipe.Ports)
        {
          P3dConnection connection = p.Value;
          if (connection == null)
            continue;

          // Every connected port is queued for removal, whether or not a neighbour is found below.
          toRemove.Add(p.Key);

          // Example: "D1" on any part is a branch, "S3" on a valve is a branch by the rule below,
          // and "S2" on a valve is run.
          bool bPipeBranch = p.Key.StartsWith("D", StringComparison.OrdinalIgnoreCase);
          if (!bPipeBranch)
          {
            if (bBranch &&
                String.Compare(p.Key, "S1", StringComparison.OrdinalIgnoreCase) != 0 &&
                String.Compare(p.Key, "S2", StringComparison.OrdinalIgnoreCase) != 0)
            {
              bPipeBranch = true;
            }
          }

          // A connector sits in between, so the connector port that does not point back at this
          // part leads to the neighbour.
          if (ports.ContainsKey(connection.ConnectedId))
          {
            Node3d port = ports[connection.ConnectedId];
            P3dConnection port2 = null;
            foreach (KeyValuePair<string, P3dConnection> c in port.Ports)
            {
              if (c.Value.ConnectedId != pipe.Tag.RowId)
              {
                port2 = c.Value;
                break;
              }
            }
            if (port2 != null)
              AddConnection2(pipe, connection, bPipeBranch, port2, pipes, startEnd, lm);
          }
          else
          {
            // Otherwise the connected object is treated as a pass-through only when it has exactly
            // two connections, and the one not pointing back leads on. Objects with any other
            // number of connections are not linked.
            List<P3dConnection> connections = PnP3dInterop.Get3dConnections(connection.ConnectedId);
            if (connections.Count == 2)
            {
              P3dConnection port2 = null;
              foreach(P3dConnection c  in connections)
              {
                if (c.ConnectedId != pipe.Tag.RowId)
                {
                  port2 = c;
                  break;
                }
              }
              if (port2 != null)
                AddConnection2(pipe, connection, bPipeBranch, port2, pipes, startEnd, lm);
            }
          }
        }

        //remove processed ports
        foreach (string port in toRemove)
          pipe.Ports.Remove(port);
      }

      // Start/end parts are added only now, so pipes is not modified while it is being iterated.
      foreach (KeyValuePair<int, Node3d> startend in startEnd)
        pipes[startend.Key] = startend.Value;

      return pipes;
    }

    /// <summary>
    /// Links node, through its port conn, to the part beyond conn2 (conn2.ConnectedId). That part
    /// is either in the group, an already known start/end part, or new, in which case Read3dPart
    /// creates a start/end node. Branch ports go into Branches and run ports into Prev/Next. When
    /// the free slot is on the wrong side, ReverseNode flips a run so links stay oriented along it.
    /// The far part's port is removed so the same connection, met from the other side, is not
    /// linked twice.
    /// </summary>
    private void AddConnection2(Node3d node, P3dConnection conn, bool bBranch, P3dConnection conn2,
                                Dictionary<int, Node3d> parts, Dictionary<int, Node3d> startEnd, DataLinksManager pLm)
    {
      Node3d connected = null;
      bool bStartEnd = false;
      if (parts.ContainsKey(conn2.ConnectedId))
      {
        connected = parts[conn2.ConnectedId];
      }
      else if (startEnd.ContainsKey(conn2.ConnectedId))
      {
        connected = startEnd[conn2.ConnectedId];
        bStartEnd = true;
      }

      if (connected != null)
      {
        if (bStartEnd)
        {
          // A start/end part only ever keeps node in its Branches. Node takes it either as a
          // branch or as its predecessor.
          if (bBranch)
          {
            node.Branches[connected] = conn.PortName;
          }
          else if (node.Prev == null)
          {
            node.Prev = connected;
          }
          else if (node.Next == null)
          {
            ReverseNode(node);
            node.Prev = connected;
          }
          connected.Branches[node] = conn2.ConnectedPortName;
        }
        else
        {
          string port2Name = conn2.ConnectedPortName;
          // If the far port is no longer listed, the far part already processed this connection
          // from its side and the link exists.
          if (connected.Ports.ContainsKey(port2Name))
          {
            // Node connects through a branch port, so node records the far part as a branch and
            // the far part takes node as its run predecessor.
            if (bBranch)
            {
              node.Branches[connected] = conn.PortName;
              if (connected.Prev == null)
                connected.Prev = node;
              else if (connected.Next == null)
              {
                ReverseNode(connected);
                connected.Prev = node;
              }
            }
            else
            {
              bool bPort2Branch = port2Name.StartsWith("D", StringComparison.OrdinalIgnoreCase);
              if (!bPort2Branch)
              {
                bool bSingleBranch = false;
                if (connected.Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
                {
                  if (PnP3dInterop.IsKindOf(connected.Tag.ClassName, "SingleBranchFitting", pLm) ||
                     String.Compare(connected.Tag.ClassName, "Valve", StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    bSingleBranch = true;
                  }
                }
                if (bSingleBranch &&
                    String.Compare(port2Name, "S1", StringComparison.OrdinalIgnoreCase) != 0 &&
                    String.Compare(port2Name, "S2", StringComparison.OrdinalIgnoreCase) != 0)
                {
                  bPort2Branch = true;
                }
              }

              if (bPort2Branch)
              {
                // The far side is a branch port, so the roles swap: the far part records node as a
                // branch and node takes it as predecessor.
                connected.Branches[node] = conn2.ConnectedPortName;
                if (node.Prev == null)
                  node.Prev = connected;
                else if (node.Next == null)
                {
                  ReverseNode(node);
                  node.Prev = connected;
                }
              }
              else if (node.Next == null)
              {
                // Run to run, node -> connected is preferred; when node already has a Next,
                // connected -> node is tried instead. Example: A at S2 joined to B at S1, both
                // free, gives A.Next = B and B.Prev = A.
                node.Next = connected;
                if (connected.Prev == null)
                  connected.Prev = node;
                else if (connected.Next == null)
                {
                  ReverseNode(connected);
                  connected.Prev = node;
                }
              }
              else if (node.Prev == null)
              {
                node.Prev = connected;
                if (connected.Next == null)
                  connected.Next = node;
                else if (connected.Prev == null)
                {
                  ReverseNode(connected);
                  connected.Next = node;
                }
              }
            }
            connected.Ports.Remove(port2Name);
          }
        }
      }
      else
      {
        //add startend connected part
        PnPInteropPIDDataItem part = Read3dPart(conn2.ConnectedId, pLm);
        // Outside parts carry their own line group, which Match later compares with line-end
        // items; equipment keeps -1.
        int rowId = -1;
        if (part.PartType != PnPInteropPIDDataItem.Type.EQUIPMENT)
          rowId = PnP3dInterop.Find3dLineGroup(conn2.ConnectedId);

        Node3d startEndPart = new Node3d
        {
          Tag = part,
          LineId = rowId,
          IsStartEnd = true
        };

        // Registering the part lets later connections to the same outside part reuse this node.
        startEnd[conn2.ConnectedId] = startEndPart;
        if (bBranch)
          node.Branches[startEndPart] = conn.PortName;
        else if (node.Prev == null)
          node.Prev = startEndPart;
        else if (node.Next == null)
        {
          ReverseNode(node);
          node.Prev = startEndPart;
        }
        startEndPart.Branches[node] = conn2.ConnectedPortName;
      }
    }

    /// <summary>
    /// Builds a minimal item for a 3D row: its class name, a PartType derived from that class, and
    /// Tag, Size and Spec. The three properties are requested in that order, so values[0..2] follow
    /// the props list.
    /// </summary>
    private PnPInteropPIDDataItem Read3dPart(int rowId, DataLinksManager pLm)
    {
      PnPInteropPIDDataItem part = new PnPInteropPIDDataItem { RowId = rowId };
      string className = pLm.GetObjectClassname(rowId);

      part.ClassName = className;
      if (String.Compare(className, "P3dConnector", StringComparison.Ordinal) == 0)
        part.PartType = PnPInteropPIDDataItem.Type.P3D_CONNECTOR;
      else if (String.Compare(className, "Pipe", StringComparison.Ordinal) == 0)
        part.PartType = PnPInteropPIDDataItem.Type.LINE;
      else if (PnP3dInterop.IsKindOf(className, "Equipment", pLm))
        part.PartType = PnPInteropPIDDataItem.Type.EQUIPMENT;
      else
        part.PartType = PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT;
      part.TagValue = String.Empty;
      part.Size = String.Empty;

      StringCollection props = new StringCollection();
      props.Add("Tag");
      props.Add("Size");
      props.Add("Spec");
      StringCollection values = pLm.GetProperties(rowId, props, true);
      part.TagValue = values[0];
      part.Size = values[1];
      part.Spec = values[2];
      return part;
    }

    /// <summary>
    /// Flips the direction of the run through node. It swaps node's Prev and Next, then walks
    /// forward and backward swapping each neighbour whose back link points to the previous part. It
    /// stops at the first part not linked back, such as a junction or a run end. Example:
    /// A&lt;-&gt;B&lt;-&gt;C reversed at B becomes C-&gt;B-&gt;A, with C.Next = B and A.Prev = B.
    /// </summary>
    private void ReverseNode(Node3d node)
    {
      Node3d next = node.Next;
      Node3d prev = node.Prev;
      node.Next = prev;
      node.Prev = next;
      Node3d curr = node;
      while (next != null)
      {
        if (next.Prev != curr)
          break;
        Node3d tmp = next.Next;
        next.Next = next.Prev;
        next.Prev = tmp;
        curr = next;
        next = tmp;
      }
      curr = node;
      while (prev != null)
      {
        if (prev.Next != curr)
          break;
        Node3d tmp = prev.Prev;
        prev.Prev = prev.Next;
        prev.Next = tmp;
        curr = prev;
        prev = tmp;
      }
    }

    /// <summary>
    /// Resets each child's comparison state and resolves the items that can be found in 3D by tag
    /// alone, recursing into branches that hold items. Visited marks items already accounted for:
    /// tagged components found in 3D (also claimed), all equipment and nozzles, branches, and line
    /// start/end items. ProcessNode counts visited items by RowId3d, and MatchSegment uses these
    /// rows as anchors.
    /// </summary>
    private void ProcessTags(LineListTreeControl.Node linegroupnode, Dictionary<int, Node3d> nodes3d, Dictionary<int, bool> matching3dParts)
    {
      foreach (Node child in linegroupnode.Children)
      {
        // The reset comes before any early continue, so OPC and drawing items also lose results
        // from the previous run.
        child.Visited = false;
        child.IsDisconnected = false;
        child.ClearExtraParts();
        child.ClearErrors();
        child.IsMatching = true;
        child.RowId3d = -1;
        child.Ids3d.Clear();
        child.BranchId3d = -1;
        child.BranchStartId3d = -1;
        child.IsModeled = false;

        if (child.IsStartOPC || child.IsEndOPC || child.IsDrawing)
          continue;

        if (child.IsBranch)
        {
          child.Visited = true;

          //branch can be converted to pipe line in 3d
          if (child.Children.Count == 0)
          {
            // A branch with no items of its own is a line in another group. It borrows that
            // group's totals and, when the group's tag is usable, its 3D row, so the branch shows
            // the same progress.
            try
            {
              PnPRowIdArray ids = PnP3dInterop.GetPIDLinksManager().GetRelatedRowIds("PipeLineGroupRelationship",
                                                                                  "PipeLine", child.Tag.RowId, "PipeLineGroup");
              if (ids.Count > 0)
              {
                int rowId = ids.First.Value;
                foreach(var lgNode in Groups)
                {
                  if (lgNode.LineGroupId == rowId)
                  {
                    child.AllParts = lgNode.AllParts;
                    child.PlacedParts = lgNode.PlacedParts;
                    child.PercentDone = lgNode.PercentDone;
                    child.LineGroupId = rowId;
                    //we should return the lg tag instead of branch tag
                    if (!String.IsNullOrEmpty(lgNode.Tag.TagValue) &&
                        !lgNode.Tag.TagValue.Contains('?'))
                    {
                      child.RowId3d = PnP3dInterop.FindTaggedItemIn3d(lgNode.Tag.TagValue);
                    }
                    break;
                  }
                }
              }
            }
            catch { }
            continue;
          }

          // A branch that holds items inherits the group's 3D row; FindBestBranch compares that
          // row with Node3d.LineId.
          child.RowId3d = linegroupnode.RowId3d;
          ProcessTags(child, nodes3d, matching3dParts);
          continue;
        }

        int rowId3d = -1;

        PnPInteropPIDDataItem asset = child.Tag;

        switch (asset.PartType)
        {
          case PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT:
            // Components are claimed here, so Match can never give their 3D part to a pipe piece.
            if (!String.IsNullOrEmpty(asset.TagValue) &&
                !asset.TagValue.Contains('?'))
            {
              rowId3d = PnP3dInterop.FindTaggedItemIn3d(asset.TagValue);
              if (rowId3d > 0)
              {
                child.Visited = true;
                matching3dParts[rowId3d] = true;
              }
            }
            break;

          case PnPInteropPIDDataItem.Type.EQUIPMENT:
            child.Visited = true;
            if (!String.IsNullOrEmpty(asset.TagValue) &&
                !asset.TagValue.Contains('?'))
            {
              rowId3d = PnP3dInterop.FindTaggedItemIn3d(asset.TagValue);
            }
            break;

          case PnPInteropPIDDataItem.Type.EQUIPMENT_NOZZLE:
            child.Visited = true;
            if (!String.IsNullOrEmpty(asset.EquipTagValue) &&
                !asset.EquipTagValue.Contains('?'))
            {
              rowId3d = PnP3dInterop.FindTaggedItemIn3d(asset.TagValue, asset.EquipTagValue);
            }
            break;

          case PnPInteropPIDDataItem.Type.LINE:
            if (child.IsStart || child.IsEnd)
            {
              child.Visited = true;
              // Line start/end items point at the 3D line group of the P&ID line they continue
              // into.
              rowId3d = Find3dLineGroupByPidLine(asset.RowId);
            }
            break;
        }

        // Items not handled above end with -1; this includes pipe pieces, untagged components and
        // tags not found in 3D.
        child.RowId3d = rowId3d;
      }
    }

    /// <summary>
    /// Splits the run into segments between items with known 3D counterparts and matches each
    /// segment against the graph, easiest segments first, then recurses into branches. A start item
    /// opens a segment and an end item closes it. An inline item with a 3D row closes a segment and
    /// also opens the next; nozzles and OPC/drawing items are skipped. Example: [Start, pipe,
    /// tagged valve, pipe, End] gives [Start, pipe, valve] and [valve, pipe, End].
    /// </summary>
    private void MatchLines(LineListTreeControl.Node linegroupnode, Dictionary<int, Node3d> nodes3d, Dictionary<int, bool> matching3dParts)
    {
      ObservableCollection<LineListTreeControl.Node> children = linegroupnode.Children;
      List<List<LineListTreeControl.Node>> segments = new List<List<LineListTreeControl.Node>>();
      List<LineListTreeControl.Node> segment = new List<LineListTreeControl.Node>();

      if (linegroupnode.IsBranch)
      {
        // A branch starts its own segment list with itself. A to-branch lists its items in reverse
        // so the walk begins next to the branch item.
        segment.Add(linegroupnode);
        if (linegroupnode.IsToBranch)
        {
          children = new ObservableCollection<LineListTreeControl.Node>();
          for (int i = linegroupnode.Children.Count - 1; 
                   i >= 0; --i)
          {
            children.Add(linegroupnode.Children[i]);
          }

        }
      }

      foreach (LineListTreeControl.Node node in children)
      {
        if (node.IsStartOPC || node.IsEndOPC || node.IsDrawing)
          continue;

        if (node.Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_NOZZLE)
          continue;

        bool bValid = false;
        if (node.IsBranch)
        {
          // Branch items only join a segment already under way; they never open one.
          if (segment.Count > 0)
            segment.Add(node);
        }
        else if (node.IsStart)
        {
          segment.Add(node);
        }
        else if (node.IsEnd)
        {
          // An end item with no open segment is dropped.
          if (segment.Count == 0)
            continue;

          segment.Add(node);
          bValid = true;
        }
        else
        {
          segment.Add(node);
          // A pipe piece never closes a segment here, since ProcessTags leaves pipe pieces at -1.
          if (node.RowId3d > 0 && segment.Count > 1)
            bValid = true;
        }

        if (bValid)
        {
          segments.Add(segment);
          segment = new List<LineListTreeControl.Node>();
          if (!node.IsEnd)
            segment.Add(node);
        }
      }
      // A trailing open segment is kept only if it has at least two items.
      if (segment.Count > 1)
        segments.Add(segment);

      Dictionary<List<LineListTreeControl.Node>, bool> handled = new Dictionary<List<LineListTreeControl.Node>, bool>();
      // Pass 0 takes segments whose two ends are known components, equipment or placed branches.
      // Pass 1 also accepts line start/end items that have a 3D group, and pass 2 takes the rest.
      // A pass that matched something runs again, because new matches can make more ends known.
      // Example: pass 0 matches one segment, --step keeps step at 0, and only a pass with no match
      // moves on.
      for (int step = 0; step < 3; ++step)
      {
        bool bMatched = false; ;
        foreach (List<LineListTreeControl.Node> seg in segments)
        {
          if (handled.ContainsKey(seg))
            continue;

          bool bProcess = false;
          if (step == 0)
          {
            if (IsKnownPart(seg[0]) && IsKnownPart(seg[seg.Count - 1]))
              bProcess = true;
          }
          else if (step == 1)
          {
            if (IsKnownPartOrBranch(seg[0]) && IsKnownPartOrBranch(seg[seg.Count - 1]))
              bProcess = true;
          }
          else
            bProcess = true;

          if (bProcess)
          {
            MatchSegment(linegroupnode.Tag.DwgId, linegroupnode.LineId, seg, nodes3d, matching3dParts);
            bMatched = true;
            handled[seg] = true;
          }
        }

        if (bMatched)
          --step; //repeat this step again
      }

      //next process branches
      foreach (List<LineListTreeControl.Node> seg in segments)
      {
        //try to match each branch
        foreach (LineListTreeControl.Node seg_node in seg)
        {
          // Branches are matched after their parent run, because that run's match sets the
          // BranchId3d and BranchStartId3d values that anchor them.
          if (seg_node.IsBranch && seg_node != linegroupnode)
          {
            if (seg_node.Children.Count > 0)
            {
              MatchLines(seg_node, nodes3d, matching3dParts);
            }
          }
        }
      }
    }

    /// <summary>
    /// A branch is known once Match has found its first 3D part. Other items are known only when
    /// they are components or equipment with a 3D row; pipe pieces never are.
    /// </summary>
    private bool IsKnownPart(LineListTreeControl.Node node)
    {
      bool bKnown = false;
      if (node.IsBranch)
      {
        if (node.BranchStartId3d > 0)
          bKnown = true;
      }
      else if (node.RowId3d > 0)
      {
        if (node.Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT ||
            node.Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT)
          bKnown = true;
      }

      return bKnown;
    }

    /// <summary>
    /// Also accepts line start/end items that have a 3D line group; pass 1 of MatchLines uses this.
    /// </summary>
    private bool IsKnownPartOrBranch(LineListTreeControl.Node node)
    {
      bool bKnown = IsKnownPart(node);
      if (!bKnown && node.RowId3d > 0)
      {
        if (node.IsStart || node.IsEnd)
        {
          if (node.Tag.PartType == PnPInteropPIDDataItem.Type.LINE)
            bKnown = true;
        }
      }
      return bKnown;
    }

    /// <summary>
    /// Finds the 3D path for one segment, first from its start anchor, then from its end anchor
    /// with the segment reversed. An anchor is used only when its item lies in the group's own
    /// drawing. A start at a run start or an outside part tries each branch hanging off it. A start
    /// mid-run tries Next, then reverses the run and tries again. Returns true on the first
    /// successful Match, or when a branch segment was already handled.
    /// </summary>
    private bool MatchSegment(int dwgId, int lineId, List<LineListTreeControl.Node> segment, Dictionary<int, Node3d> nodes3d,
                              Dictionary<int, bool> matching3dParts)
    {
      if (segment.Count < 2)
        return false;

      int idx0 = 0;
      // OPE ends carry no 3D information and are stepped over.
      if (segment[idx0].Tag.PartType == PnPInteropPIDDataItem.Type.OPE)
        ++idx0;
      bool bStartBranch = segment[idx0].IsBranch;
      bool bStartSameDwg = segment[idx0].Tag.DwgId == dwgId;
      Node3d startNode3d = null;
      int rowId3d = bStartBranch ? segment[idx0].BranchStartId3d : segment[idx0].RowId3d;
      if (rowId3d > 0 &&
          nodes3d.ContainsKey(rowId3d))
      {
        startNode3d = nodes3d[rowId3d];
      }
      Node3d branchNode3d = null;
      if (bStartBranch)
      {
        // The branch's first item was already assigned, so this branch counts as done.
        if (segment[idx0 + 1].Visited)
          return true;
        if (nodes3d.ContainsKey(segment[idx0].BranchId3d))
          branchNode3d = nodes3d[segment[idx0].BranchId3d];
      }

      int idxN = segment.Count - 1;
      if (segment[idxN].Tag.PartType == PnPInteropPIDDataItem.Type.OPE)
        --idxN;
      // A line item closing the segment is an end that Match recognises by 3D line group rather
      // than by a single part.
      bool bEndBranch = segment[idxN].IsEnd &&
                        segment[idxN].Tag.PartType == PnPInteropPIDDataItem.Type.LINE;
      bool bEndSameDwg = segment[idxN].Tag.DwgId == dwgId;
      Node3d endNode3d = null;
      rowId3d = segment[idxN].RowId3d;
      if (rowId3d > 0 &&
          nodes3d.ContainsKey(rowId3d))
      {
        endNode3d = nodes3d[rowId3d];
      }

      // Nothing lies between the anchors, for example in a segment made of an OPE and one item.
      if (idx0 >= idxN)
        return false;

      if (startNode3d == null && endNode3d == null)
        return false;

      if (startNode3d != null && bStartSameDwg)
      {
        // When the end is an unmatched component, its mapped 3D classes let Match stop at the
        // first part of such a class and claim it for that item.
        StringCollection endClass = null;
        if (endNode3d == null && segment[idxN].Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
        {
          endClass = PnP3dInteropMapping.GetInteropMapping().GetMapped3dClasses(segment[idxN].Tag.ClassName);
          if (endClass != null && endClass.Count == 0)
            endClass = null;
        }
        if (bStartBranch)
        {
          if (branchNode3d != null)
          {
            //reverse to branch start
            if (startNode3d.Prev != branchNode3d)
              ReverseNode(startNode3d);
            //zero is the branch index
            if (Match(segment, idx0 + 1, idxN, bEndBranch, startNode3d, endNode3d, endClass, bEndSameDwg, matching3dParts))
              return true;
          }
        }
        else if (segment[idx0].IsStart || startNode3d.IsStartEnd)
        {
          // Each part hanging off the anchor is tried as the start of the run, turned so that it
          // points away from the anchor.
          foreach (Node3d node in startNode3d.Branches.Keys)
          {
            //reverse to branch start
            if (node.Prev != startNode3d)
              ReverseNode(node);
            //zero is the branch index
            if (Match(segment, idx0 + 1, idxN, bEndBranch, node, endNode3d, endClass, bEndSameDwg, matching3dParts))
              return true;
          }
        }
        else
        {
          if (Match(segment, idx0 + 1, idxN, bEndBranch, startNode3d.Next, endNode3d, endClass, bEndSameDwg, matching3dParts))
            return true;

          // The run is walked the other way only when it has a predecessor to go to.
          if (startNode3d.Prev != null)
          {
            ReverseNode(startNode3d);
            if (Match(segment, idx0 + 1, idxN, bEndBranch, startNode3d.Next, endNode3d, endClass, bEndSameDwg, matching3dParts))
              return true;
          }
        }
      }

      if (endNode3d != null && bEndSameDwg)
      {
        StringCollection startClass = null;
        if (startNode3d == null && segment[idx0].Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
        {
          startClass = PnP3dInteropMapping.GetInteropMapping().GetMapped3dClasses(segment[idx0].Tag.ClassName);
          if (startClass != null && startClass.Count == 0)
            startClass = null;
        }
        // Reversing in place maps index i to Count - 1 - i. Example: with 5 items, idx0 0 and idxN
        // 4 become 4 and 0, so the walk now runs from the old end back to the old start.
        segment.Reverse();
        idxN = segment.Count - idxN - 1;
        idx0 = segment.Count - idx0 - 1;
        if (bStartBranch)
          startNode3d = branchNode3d;
        if (segment[idxN].IsEnd || endNode3d.IsStartEnd)
        {
          foreach (Node3d node in endNode3d.Branches.Keys)
          {
            //reverse to branch start
            if (node.Prev != endNode3d)
              ReverseNode(node);
            //zero is the branch index
            if (Match(segment, idxN + 1, idx0, bStartBranch, node, startNode3d, startClass, bStartSameDwg, matching3dParts))
              return true;
          }
        }
        else
        {
          if (Match(segment, idxN + 1, idx0, bStartBranch, endNode3d.Next, startNode3d, startClass, bStartSameDwg, matching3dParts))
            return true;
          if (endNode3d.Prev != null)
          {
            ReverseNode(endNode3d);
            if (Match(segment, idxN + 1, idx0, bStartBranch, endNode3d.Next, startNode3d, startClass, bStartSameDwg, matching3dParts))
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Works in two phases. The walk follows Next from startNode3d until it reaches the end part, a
    /// part of endClass, a claimed part (failure), the chain end or a junction. At a junction it
    /// tests each way onward with FindEnd and relinks the junction so the chosen way becomes the
    /// run. If the end was reached, the assign phase walks the same path again and gives 3D rows to
    /// branches, mapped components and pipe pieces from startIdx to endIdx.
    /// </summary>
    private bool Match(List<LineListTreeControl.Node> segment, int startIdx, int endIdx, bool bEndBranch,
                       Node3d startNode3d, Node3d endNode3d, StringCollection endClass, bool bEndSameDwg, 
                       Dictionary<int, bool> matching3dParts)
    {
      // A branch at index 0 with startIdx > 0 means the segment starts at a branch item.
      bool bStartBranch = startIdx > 0 && segment[0].IsBranch;
      bool bFound = false;
      Dictionary<int, bool> visited = new Dictionary<int, bool>();
      Node3d node = startNode3d;
      while (node != null)
      {
        if (endNode3d != null && node == endNode3d)
        {
          bFound = true;
          break;
        }

        if (endClass != null)
        {
          if (endClass.Contains(node.Tag.ClassName))
          {

            bFound = true;
            endNode3d = node;
            // The first part of a mapped end class becomes the end item's 3D counterpart and is
            // claimed at once.
            segment[endIdx].RowId3d = node.Tag.RowId;
            segment[endIdx].Visited = true;
            matching3dParts[node.Tag.RowId] = true;
            break;
          }
        }

        // A part already claimed by another item means this path belongs to something else.
        if (matching3dParts.ContainsKey(node.Tag.RowId))
          break;

        Node3d next = node.Next;
        if (next == null)
        {
          //End is unknown.
          if (!((endNode3d == null && !bEndBranch) || bStartBranch))
            break;

          bFound = true;
          break;
        }

        // Next is not linked back to node, so node reaches it through a branch port, which makes
        // next a junction.
        if (next.Prev != node)
        {
          //end
          if (next == endNode3d)
            bFound = true;
          else if (bEndBranch)
          {
            // For a line-end item, RowId3d holds a 3D line group, and any part of that group ends
            // the path.
            if (segment[endIdx].RowId3d == next.LineId)
            {
              endNode3d = next;
              bFound = true;
            }
          }
          else if (next.Branches.ContainsKey(node))
          {
            // Guards against passing through the same junction twice.
            if (visited.ContainsKey(next.Tag.RowId) && visited[next.Tag.RowId])
              break;

            visited[next.Tag.RowId] = true;

            // First choice is to continue along next's current run if the end lies that way. The
            // run link that pointed back becomes a branch with an empty port name, and node
            // becomes next's predecessor.
            if (next.Next != null && FindEnd(next, endNode3d, endClass, matching3dParts, visited))
            {
              next.Branches.Remove(node);
              next.Branches[next.Prev] = "";
              next.Prev = node;
              node = next;
              continue;
            }

            // Second choice is to reverse next's run, cutting its Next first so only the part
            // behind it flips, and test again. If that fails, the reversal and the cut are undone.
            if (next.Prev != null)
            {
              Node3d oldNext = next.Next;
              next.Next = null;
              ReverseNode(next);
              if (FindEnd(next, endNode3d, endClass, matching3dParts, visited))
              {
                next.Branches.Remove(node);
                if (oldNext != null)
                  next.Branches[oldNext] = "";
                next.Prev = node;
                node = next;
                continue;
              }
              ReverseNode(next);
              next.Next = oldNext;
            }

            // Last choice is to leave through another branch of next. The chosen branch becomes
            // next's Next, and the old run links move into Branches.
            Node3d found = null;
            foreach (Node3d n in next.Branches.Keys)
            {
              if (n != node)
              {
                if (n.Prev != next)
                  ReverseNode(n);
                if (FindEnd(n, endNode3d, endClass, matching3dParts, visited))
                {
                  found = n;
                  break;
                }
              }
            }

            if (found != null)
            {
              next.Branches.Remove(node);
              next.Branches.Remove(found);
              if (next.Prev != null)
                next.Branches[next.Prev] = "";
              if (next.Next != null)
                next.Branches[next.Next] = "";
              next.Prev = node;
              next.Next = found;
              node = next;
              continue;
            }
          }

          //find end among children
          if (bStartBranch)
          {
            // When the walk started from a branch, the first junction reached is taken as the
            // attachment point.
            endNode3d = next;
            bFound = true;
            break;
          }

          //should not be processed
          break;
        }

        node = next;
      }

      if (bFound)
      {
        // When the end is a known part or a line end, the last item is the anchor itself and is
        // not assigned here.
        int lastIdx = (bEndBranch || endNode3d != null) ? endIdx - 1 : endIdx;

        Dictionary<Node3d, bool> visitedBranches = new Dictionary<Node3d, bool>();
        Dictionary<Node3d, List<Node3d>> matchedBranches = new Dictionary<Node3d, List<Node3d>>();

        Dictionary<int, StringCollection> properties3d = new Dictionary<int, StringCollection>();
        Dictionary<int, StringCollection> propertyValuesPid = new Dictionary<int, StringCollection>();

        DataLinksManager pidLm = PnP3dInterop.GetPIDLinksManager();
        DataLinksManager lm = PnP3dInterop.Get3dLinksManager();

        //match branches
        node = startNode3d;
        // This first pass handles branches and mapped components, which then act as stops for the
        // pipe pass. node moves forward along the run and goes back to its search start when an
        // item finds nothing, so items keep their order along it.
        for (int idx = startIdx; idx <= lastIdx; ++idx)
        {
          LineListTreeControl.Node currSegmentNode = segment[idx];
          if (currSegmentNode.IsBranch)
          {
            bool found = false;
            Node3d searchStart = node;
            for (; !found && node != null && node != endNode3d; node = node.Next)
            {
              // A branch part is recorded together with the branch chosen there, so the same
              // branch is never given to two items.
              Node3d branch = FindBestBranch(currSegmentNode, node, matching3dParts, matchedBranches);
              if (branch != null)
              {
                currSegmentNode.BranchId3d = node.Tag.RowId;
                currSegmentNode.BranchStartId3d = branch.Tag.RowId;
                visitedBranches[node] = true;

                List<Node3d> branches = null;
                if (!matchedBranches.TryGetValue(node, out branches))
                {
                  branches = new List<Node3d>();
                  matchedBranches[node] = branches;
                }
                branches.Add(branch);

                found = true;

                // While the part has more branches than have been matched, the loop stays on it so
                // the next branch item can take another branch of the same part.
                if (node.Branches.Count > matchedBranches[node].Count)
                  break;
              }
            }
            if (!found)
              node = searchStart;
          }
          else if (!currSegmentNode.Visited)
          {
            if (currSegmentNode.Tag.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
            {
              currSegmentNode.Visited = true;

              //match equipment component 
              if (currSegmentNode.IsMapped)
              {
                // A mapped component takes the first unclaimed part of one of its mapped 3D
                // classes.
                StringCollection mappedClasses = PnP3dInteropMapping.GetInteropMapping()
                                                .GetMapped3dClasses(currSegmentNode.Tag.ClassName);
                if (mappedClasses != null && mappedClasses.Count > 0)
                {
                  bool found = false;
                  Node3d searchStart = node;
                  for (; !found && node != null && node != endNode3d; node = node.Next)
                  {
                    if (!matching3dParts.ContainsKey(node.Tag.RowId))
                    {
                      foreach (string mappedClass in mappedClasses)
                      {
                        if (String.Compare(node.Tag.ClassName, mappedClass, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                          matching3dParts[node.Tag.RowId] = true;
                          visitedBranches[node] = true;
                          currSegmentNode.RowId3d = node.Tag.RowId;

                          found = true;
                          break;
                        }
                      }
                    }
                  }
                  if (!found)
                    node = searchStart;
                }
              }
              else if (PnP3dInterop.IsKindOf(currSegmentNode.Tag.ClassName, "LineBreakers", pidLm) &&
                       idx > startIdx && idx < lastIdx &&
                       segment[idx - 1].Tag.PartType == PnPInteropPIDDataItem.Type.LINE &&
                       segment[idx + 1].Tag.PartType == PnPInteropPIDDataItem.Type.LINE)
              {
                //special processing for valv, offtake, diaphragm, orifice, tietie
                if (!String.IsNullOrEmpty(segment[idx + 1].Tag.Spec) &&
                    String.Compare(segment[idx - 1].Tag.Spec, segment[idx + 1].Tag.Spec, StringComparison.CurrentCulture) != 0)
                {
                  // A line breaker sits between two lines with different specs. The spec of the
                  // following line is recorded so the pipe pass can end the first line where the
                  // 3D spec changes.
                  StringCollection properties = new StringCollection();
                  StringCollection propertyValues = new StringCollection();
                  properties.Add("Spec");
                  propertyValues.Add(segment[idx + 1].Tag.Spec);
                  properties3d[idx - 1] = properties;
                  propertyValuesPid[idx - 1] = propertyValues;
                }
                else if (PnP3dInterop.IsKindOf(currSegmentNode.Tag.ClassName, "Pins", pidLm))
                {
                  //special processing for pin
                  try
                  {
                    // For pins, the mapped properties of the lines on both sides are compared, and
                    // each one that differs becomes a value that ends the first line's run.
                    PnP3dInteropMapping mapping = PnP3dInteropMapping.GetInteropMapping();
                    if (mapping.IsPIDClassMapped(segment[idx - 1].Tag.ClassName))
                    {
                      StringCollection properties = new StringCollection();
                      StringCollection mappedProperties = new StringCollection();
                      if (mapping.GetOnlyMappedProperties(segment[idx - 1].Tag.ClassName, properties, mappedProperties) &&
                          properties.Count > 0)
                      {
                        StringCollection values1 = pidLm.GetProperties(segment[idx - 1].Tag.RowId, properties, true);
                        StringCollection values2 = pidLm.GetProperties(segment[idx + 1].Tag.RowId, properties, true);
                        StringCollection props = new StringCollection();
                        StringCollection vals = new StringCollection();
                        for (int i = 0; i < values1.Count; ++i)
                        {
                          if (values1[i] != values2[i])
                          {
                            props.Add(mappedProperties[i]);
                            vals.Add(mappedProperties[i] == "NominalDiameter" ? "Size" : values2[i]);
                          }
                        }

                        if (props.Count > 0)
                        {
                          properties3d[idx - 1] = props;
                          propertyValuesPid[idx - 1] = vals;
                        }
                      }
                    }
                  }
                  catch { }
                }
              }
            }
          }
        }

        //match segments
        node = startNode3d;
        // This second pass gives each pipe piece consecutive 3D parts until a stop. visitedCount
        // counts pipe items that have stopped at a part with several matched branches.
        int visitedCount = 0;
        for (int idx = startIdx; idx <= lastIdx; ++idx)
        {
          LineListTreeControl.Node currSegmentNode = segment[idx];
          if (!currSegmentNode.IsBranch && currSegmentNode.Tag.PartType == PnPInteropPIDDataItem.Type.LINE)
          {
            currSegmentNode.Visited = true;

            StringCollection immutableProps = null;
            StringCollection immutablePropsPid = null;
            if (properties3d.ContainsKey(idx))
            {
              immutableProps = properties3d[idx];
              immutablePropsPid = propertyValuesPid[idx];
            }

            int rowId = -1;

            for (; node != null && node != endNode3d; node = node.Next)
            {
              // With a recorded change, the pipe stops at the first part carrying the next line's
              // value, and the breaker item after it is marked modeled.
              if (immutableProps != null)
              {
                bool bMatched = false;
                if (immutableProps.Count == 1 && immutableProps[0] == "Spec")
                {
                  if (node.Tag.Spec == immutablePropsPid[0])
                    bMatched = true;
                }
                else if (immutableProps.Count == 1 && immutableProps[0] == "Size")
                {
                  if (node.Tag.Size == immutablePropsPid[0])
                    bMatched = true;
                }
                else
                {
                  try
                  {
                    StringCollection propValues = lm.GetProperties(node.Tag.RowId, immutableProps, true);
                    bMatched = true;
                    for (int i = 0; i < immutableProps.Count; ++i)
                    {
                      if (immutablePropsPid[i] != propValues[i])
                      {
                        bMatched = false;
                        break;
                      }
                    }
                  }
                  catch { }
                }

                if (bMatched)
                {
                  if (idx >= lastIdx)
                    break;
                  segment[idx + 1].IsModeled = true;
                  break;
                }
              }

              //matched by size
              bool bVisited = visitedBranches.ContainsKey(node) ? visitedBranches[node] : false;
              List<Node3d> matchedBs = null;
              matchedBranches.TryGetValue(node, out matchedBs);

              // RowId3d becomes the first part taken, or the last Pipe part taken if there is one.
              if (rowId < 0)
                rowId = node.Tag.RowId;

              currSegmentNode.Ids3d.AddLast(node.Tag.RowId);
              matching3dParts[node.Tag.RowId] = true;

              if (node.IsLine())
              {
                if (String.Compare(node.Tag.ClassName, "Pipe", StringComparison.InvariantCulture)==0)
                {
                  rowId = node.Tag.RowId;
                  // On a segment that ends in another drawing, the last pipe item stops at its
                  // first Pipe part or before any other part.
                  if (idx == lastIdx && !bEndSameDwg)
                    break;
                }
                // Side branches of run material that match no P&ID branch are reported as extra
                // branches.
                if (!bVisited && node.Branches.Count > 0)
                {
                  foreach (Node3d branch in node.Branches.Keys)
                  {
                    if (matchedBs == null || !matchedBs.Contains(branch))
                      currSegmentNode.AddExtraBranch(branch);
                  }
                }
              }
              else
              {
                if (idx == lastIdx && !bEndSameDwg)
                  break;

                // Other parts that match no P&ID item are reported as extra parts.
                if (!bVisited)
                  currSegmentNode.AddExtraPart(node);
              }

              // A matched component ends this pipe, and the next pipe resumes after it. A part
              // with matched branches holds each following pipe item there until every matched
              // branch has been counted, then is released. Example with two matched branches: pipe
              // 1 stops (count 1), pipe 2 stops (count 2, released), and pipe 3 takes the part.
              if (bVisited)
              {
                if (matchedBs != null)
                {
                  ++visitedCount;
                  if (visitedCount != matchedBs.Count)
                    break;

                  visitedBranches[node] = false;
                  visitedCount = 0;
                  break;
                }
                else
                  node = node.Next;
                break;
              }
            }
            currSegmentNode.RowId3d = rowId;

            // Assignment ends once the path is used up.
            if (node == null || node == endNode3d)
              break;
          }
        }
      }

      return bFound;
    }

    /// <summary>
    /// A test-only form of Match's walk. It reports whether endNode3d, a part of endClass, or the
    /// chain end (when no end part is given) can be reached from startNode3d without passing a
    /// claimed part. The reversal used to test the way back through a junction is undone, and each
    /// junction's flag is cleared on return so other searches may pass it again.
    /// </summary>
    private bool FindEnd(Node3d startNode3d, Node3d endNode3d, StringCollection endClass, Dictionary<int, bool> matching3dParts,
                         Dictionary<int, bool> visitedBranches)
    {
      Node3d node = startNode3d;
      while (node != null)
      {
        if (endNode3d != null && node == endNode3d)
          return true;

        if (endClass != null)
        {
          if (endClass.Contains(node.Tag.ClassName))
            return true;
        }
        if (matching3dParts.ContainsKey(node.Tag.RowId))
          return false;

        Node3d next = node.Next;
        if (next == null)
        {
          // With a specific end part expected, running off the chain is a miss.
          if (endNode3d != null)
            break;
          return true;
        }
        if (next.Prev != node)
        {
          if (next == endNode3d)
            return true;

          // Next does not list node as a branch, so there is no way onward through it.
          if (!next.Branches.ContainsKey(node))
            break;

          if (visitedBranches.ContainsKey(next.Tag.RowId) && visitedBranches[next.Tag.RowId])
            break;

          visitedBranches[next.Tag.RowId] = true;

          if (next.Next != null && FindEnd(next, endNode3d, endClass, matching3dParts, visitedBranches))
          {
            visitedBranches[next.Tag.RowId] = false;
            return true;
          }

          if (next.Prev != null)
          {
            Node3d oldNext = next.Next;
            next.Next = null;
            ReverseNode(next);
            bool bFound = FindEnd(next, endNode3d, endClass, matching3dParts, visitedBranches);
            ReverseNode(next);
            next.Next = oldNext;
            if (bFound)
            {
              visitedBranches[next.Tag.RowId] = false;
              return true;
            }
          }

          foreach (Node3d n in next.Branches.Keys)
          {
            if (n != node)
            {
              if (n.Prev != next)
              {
                ReverseNode(n);
              }
              if (FindEnd(n, endNode3d, endClass, matching3dParts, visitedBranches))
              {
                visitedBranches[next.Tag.RowId] = false;
                return true;
              }
            }
          }
          visitedBranches[next.Tag.RowId] = false;
          break;
        }

        node = next;
      }

      return false;
    }

    private Node3d FindBestBranch(LineListTreeControl.Node node, Node3d part3d,
                                  Dictionary<int, bool> matching3dParts,
                                  Dictionary<Node3d, List<Node3d>> matchedBranches)
    {
      List<Node3d> branchCandidates = new List<Node3d>();
      foreach (Node3d branch in part3d.Branches.Keys)
      {
        // A candidate must be unclaimed, not already given to another item at this part, and in
        // the 3D line group held in the branch item's RowId3d. It must also have a size in which
        // one 'x'-separated piece equals the P&ID size. Example: 3D "6x2" qualifies for P&ID size
        // "2".
        if (matching3dParts.ContainsKey(branch.Tag.RowId))
          continue;

        if (matchedBranches.ContainsKey(part3d) && matchedBranches[part3d].Contains(branch))
          continue;

        if (branch.LineId != node.RowId3d)
          continue;

        if (String.IsNullOrEmpty(branch.Tag.Size) || String.IsNullOrEmpty(node.Tag.Size))
          continue;

        string[] strs = branch.Tag.Size.Split('x');
        foreach (string str in strs)
        {
          if (String.Compare(str, node.Tag.Size, StringComparison.InvariantCulture) == 0)
          {
            branchCandidates.Add(branch);
            break;
          }
        }
      }

      // No candidate gives null and one candidate is returned as it is. Among several, the first
      // with the same spec (ignoring case) wins, otherwise the first.
      switch (branchCandidates.Count)
      {
        case 0:
          return null;
        case 1:
          return branchCandidates[0];
      }
      foreach (Node3d candidate in branchCandidates)
      {
        if (String.Compare(candidate.Tag.Spec, node.Tag.Spec, StringComparison.InvariantCultureIgnoreCase) == 0)
          return candidate;
      }
      return branchCandidates[0];
    }

    /// <summary>
    /// Counts one node's items and adds them to count and found through the refs. Visited items are
    /// placed when they have a 3D row and missing when they are mapped but have none. Unvisited
    /// pipe pieces count as missing, and OPC ends weigh 3 when the group has 3D parts. With
    /// bValidate, placed components, nozzles and equipment are checked property by property, and
    /// components are checked for open ports.
    /// </summary>
    private void ProcessNode(LineListTreeControl.Node linegroupnode, List<PnPInteropPIDDataItem> parts3d,
                             Dictionary<int, Node3d> nodes3d,
                             Dictionary<int, bool> matching3dParts, bool bValidate,
                             ref int count, ref int found)
    {
      int parts = 0;
      int parts3 = 0;

      for (int i = 0; i < linegroupnode.Children.Count; ++i)
      {
        LineListTreeControl.Node node = linegroupnode.Children[i];

        // OPC and drawing items add only through their neighbours' OPC position, never by
        // themselves.
        if (node.IsStartOPC || node.IsEndOPC || node.IsDrawing)
          continue;

        if (node.IsBranch)
        {
          // Nested branches add to count and found directly, not to this node's own figures.
          ProcessNode(node, parts3d, nodes3d, matching3dParts, bValidate, ref count, ref found);
          continue;
        }

        int rowId3d = -1;

        PnPInteropPIDDataItem asset = node.Tag;

        if (node.Visited)
        {
          // Visited items are placed when they have a 3D row; without one they count as missing
          // only if mapped.
          if (node.RowId3d > 0)
          {
            ++parts;
            ++parts3;
            rowId3d = node.RowId3d;
          }
          else if (node.IsMapped)
            ++parts;
        }
        else
        {
          switch (asset.PartType)
          {
            case PnPInteropPIDDataItem.Type.LINE:
              // Unvisited pipe pieces count as missing; start/end items do not.
              if (!node.IsStart && !node.IsEnd)
                ++parts;
              if (rowId3d > 0)
                ++parts3;
              break;

            case PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT:
              // Unmapped components are skipped entirely and keep their RowId3d.
              if (!node.IsMapped)
                continue;
              ++parts;
              if (rowId3d > 0)
                ++parts3;
              break;
          }
        }

        if (bValidate && rowId3d > 0)
        {
          switch (asset.PartType)
          {
            case PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT:
            case PnPInteropPIDDataItem.Type.EQUIPMENT_NOZZLE:
            case PnPInteropPIDDataItem.Type.EQUIPMENT:
              node.IsMatching = IsMatchingProps(node, rowId3d);
              if (asset.PartType == PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT)
              {
                if (nodes3d.ContainsKey(rowId3d))
                {
                  // A graph part with ports left over is open. A part outside the graph is checked
                  // by comparing its port count with its connections.
                  node.IsDisconnected = nodes3d[rowId3d].Ports.Count > 0;
                }
                else
                {
                  node.IsDisconnected = Is3dAssetDisconnected(rowId3d);
                }
              }
              break;
          }
        }

        if (asset.Position == PnPInteropPIDDataItem.PositionOnLine.START_OPC || asset.Position == PnPInteropPIDDataItem.PositionOnLine.END_OPC)
        {
          // OPC ends weigh 3, but only when the group has 3D parts. A line end counts as placed
          // when its 3D line group has any part in this graph, and components and equipment count
          // when their part is in the graph. Nozzles are only checked for the right port.
          if (parts3d.Count > 0)
          {
            switch (asset.PartType)
            {
              case PnPInteropPIDDataItem.Type.LINE:
                parts += 3;
                if (rowId3d > 0)
                {
                  PnPRowIdArray parts32 = PnP3dInterop.Get3dLineGroupPartIds(rowId3d);
                  if (parts32 != null)
                  {
                    foreach (int rid in parts32)
                    {
                      if (nodes3d.ContainsKey(rid))
                      {
                        parts3 += 3;
                        break;
                      }
                    }
                  }
                }
                break;

              case PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT:
              case PnPInteropPIDDataItem.Type.EQUIPMENT:
                if (rowId3d > 0)
                {
                  parts += 3;
                  if (nodes3d.ContainsKey(rowId3d))
                  {
                    parts3 += 3;
                  }
                }
                else if (node.IsMapped)
                  parts += 3;
                break;

              case PnPInteropPIDDataItem.Type.EQUIPMENT_NOZZLE:
                if (bValidate)
                  CheckNozzleConnection(i, linegroupnode.Children, nodes3d);
                break;
            }
          }
        }
        // Unvisited items lose any row left from an earlier run.
        node.RowId3d = rowId3d;
      }

      //change ratio of branch
      linegroupnode.AllParts = parts;
      // These cover the node's own items only; nested branches report through count and found,
      // which the caller totals.
      linegroupnode.PlacedParts = parts3;
      if (parts > 0)
        linegroupnode.PercentDone = parts3 * 100 / parts;
      
      found += parts3;
      count += parts;
    }

    /// <summary>
    /// Checks a placed item against its 3D object and records every problem as an error. A 3D class
    /// not mapped from the P&amp;ID class returns false at once. A 3D subtype not among the mapped
    /// subtypes is an error. When validation is enabled for the class, each mapped property pair
    /// with different values is an error. Any exception before a verdict yields true. Example:
    /// P&amp;ID size "6x4" against 3D "4x6" is accepted.
    /// </summary>
    private bool IsMatchingProps(LineListTreeControl.Node assetNode, int rowId3d)
    {
      assetNode.ClearErrors();
      PnPInteropPIDDataItem asset = assetNode.Tag;
      DataLinksManager pLm = PnP3dInterop.Get3dLinksManager();
      DataLinksManager pidLm = PnP3dInterop.GetPIDLinksManager();
      PnP3dInteropMapping mapping = PnP3dInteropMapping.GetInteropMapping();
      try
      {
        string sClassName = pLm.GetObjectClassname(rowId3d);
        if (sClassName != null)
        {
          string subtype = PnP3dInteropValidate.GetSubType(rowId3d);
          // A class mismatch makes the property comparison meaningless, so the check ends here.
          if (!mapping.IsPIDClassMapped(asset.ClassName, sClassName))
          {
            string subTypeName = RuleUtils.BuildErrorClassDisplayName(ref sClassName, subtype);
            string pidClassName = RuleUtils.GetPIDClassDisplayName(asset.ClassName);
            assetNode.AddError(String.Format(Properties.Resources.IDS_STRING_TYPE_MISMATCH, pidClassName, subTypeName));
            return false;
          }

          bool bRetval = true;
          if (!String.IsNullOrEmpty(subtype))
          {
            StringCollection subtypes = mapping.GetMapped3dSubTypes(asset.ClassName, sClassName);
            if (subtypes == null || !subtypes.Contains(subtype))
            {
              string subTypeName = RuleUtils.BuildErrorClassDisplayName(ref sClassName, subtype);
              string pidClassName = RuleUtils.GetPIDClassDisplayName(asset.ClassName);
              assetNode.AddError(String.Format(Properties.Resources.IDS_STRING_TYPE_MISMATCH, pidClassName, subTypeName));
              bRetval = false;
            }
          }

          if (mapping.GetPIDClassValidate(asset.ClassName))
          {
            StringCollection propertiesPid = new StringCollection();
            StringCollection properties3d = new StringCollection();
            StringCollection mappedPropertiesPid = new StringCollection();
            StringCollection mappedProperties3d = new StringCollection();
            mapping.GetMappedPropertiesForValidate(asset.ClassName, mappedPropertiesPid, mappedProperties3d);
            if (mappedPropertiesPid.Count > 0)
            {
              for (int i = 0; i < mappedPropertiesPid.Count; ++i)
              {
                string s3d = mappedProperties3d[i];
                string spid = mappedPropertiesPid[i];

                // Sizes are compared through the 3D object's Size property rather than
                // NominalDiameter.
                if (spid == "Size" && s3d == "NominalDiameter")                  //special processing for nominal diameter
                  s3d = spid;

                properties3d.Add(s3d);
                propertiesPid.Add(spid);
              }
              try
              {
                StringCollection values1 = pidLm.GetProperties(asset.RowId, propertiesPid, true);
                StringCollection values2 = pLm.GetProperties(rowId3d, properties3d, true);

                for (int i = 0; i < propertiesPid.Count; ++i)
                {
                  if (propertiesPid[i] == "Size")                                           //special case for reducer size
                  {
                    // A two-part P&ID size that matches the 3D size once reversed is not a
                    // mismatch.
                    string[] strs = values1[i].Split('x');
                    if (strs.Length == 2 &&
                        String.Compare(strs[1] + "x" + strs[0], values2[i], StringComparison.CurrentCulture) == 0)
                    {
                      continue;
                    }
                  }

                  if (String.Compare(values1[i], values2[i], StringComparison.CurrentCulture) != 0)
                  {
                    string pidPropName = String.Empty;
                    // Errors show the localized property name when the string table has one,
                    // otherwise the raw name.
                    if (!PnP3dInterop.GetPIDProject().OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.PROPERTIES,
                                                asset.ClassName, propertiesPid[i], ref pidPropName) || String.IsNullOrEmpty(pidPropName))
                    {
                      pidPropName = propertiesPid[i];
                    }

                    assetNode.AddError(String.Format(Properties.Resources.IDS_STRING_PROPERTY_MISMATCH,
                                                      pidPropName, values1[i], values2[i]));

                    bRetval = false;
                  }
                }
              }
              catch { }
            }
          }
          return bRetval;
        }
      }
      catch { }
      return true;
    }

    /// <summary>
    /// An object is open when it declares more ports (ConnectionPortCount) than it has connection
    /// rows in either role. Example: 3 ports with 2 connections gives true. An unreadable count or
    /// any exception gives false.
    /// </summary>
    private bool Is3dAssetDisconnected(int rowId3d)
    {
      DataLinksManager pLm = PnP3dInterop.Get3dLinksManager();
      try
      {
        StringCollection props = new StringCollection();
        props.Add("ConnectionPortCount");
        int cntPorts;
        if (int.TryParse(pLm.GetProperties(rowId3d, props, true)[0], out cntPorts) && cntPorts > 0)
        {
          PnPRowIdArray ids = pLm.GetRelatedRowIds("P3dPartConnection", "Part1", rowId3d, "Part2");
          PnPRowIdArray ids2 = pLm.GetRelatedRowIds("P3dPartConnection", "Part2", rowId3d, "Part1");
          if (ids.Count + ids2.Count < cntPorts)
            return true;
        }
      }
      catch { }
      return false;
    }

    /// <summary>
    /// For a nozzle at a run end, checks that the line beside it in 3D uses that nozzle's port. The
    /// equipment is the neighbouring item on the outer side and must be in the graph. Each part
    /// branching off it is looked for in the Ids3d of line items going inward, up to the opposite
    /// OPC. The equipment port it uses resolves to a nozzle row; a row other than this nozzle's
    /// puts a wrong-nozzle error on that line item.
    /// </summary>
    private void CheckNozzleConnection(int idx, ObservableCollection<LineListTreeControl.Node> nodes, Dictionary<int, Node3d> nodes3d)
    {
      LineListTreeControl.Node nodeE = nodes[idx];
      if (nodeE.RowId3d < 0)
        return;

      int idx_line = idx;
      bool bStart;
      // A start OPC nozzle has its equipment before it and the line after it; an end OPC nozzle is
      // the other way round.
      if (nodeE.Tag.Position == PnPInteropPIDDataItem.PositionOnLine.START_OPC)
      {
        --idx_line;
        bStart = true;
      }
      else
      {
        ++idx_line;
        bStart = false;
      }

      if (idx_line < 0 || idx_line >= nodes.Count)
        return;
      LineListTreeControl.Node node_line = nodes[idx_line];
      if (node_line.Tag.PartType != PnPInteropPIDDataItem.Type.EQUIPMENT)
        return;

      if (node_line.RowId3d < 0 || !nodes3d.ContainsKey(node_line.RowId3d))
        return;

      Node3d node_line3d = nodes3d[node_line.RowId3d];
      DataLinksManager plm = PnP3dInterop.Get3dLinksManager();
      ObjectId equipment = ObjectId.Null;
      try
      {
        // The equipment's drawing object is needed to look up a nozzle by port name.
        PpObjectIdArray pids = plm.FindAcPpObjectIds(node_line.RowId3d);
        if (pids.Count > 0)
        {
          PpObjectId pid = pids.First();
          equipment = plm.MakeAcDbObjectId(pid);
        }
      }
      catch { }

      if (equipment.IsNull)
        return;

      LineListTreeControl.Node node_other = null;
      string portName = null;
      // The inner loops stop once a line item is found, so the first matching branch decides which
      // port is checked.
      foreach (KeyValuePair<Node3d, string> branch in node_line3d.Branches)
      {
        int rowId3d = branch.Key.Tag.RowId;
        if (bStart)
        {
          for (int k = idx + 1;
               k < nodes.Count && node_other == null && nodes[k].Tag.Position != PnPInteropPIDDataItem.PositionOnLine.END_OPC;
               ++k)
          {
            if (nodes[k].Tag.PartType == PnPInteropPIDDataItem.Type.LINE && nodes[k].Ids3d.Contains(rowId3d))
            {
              node_other = nodes[k];
              portName = branch.Value;
              break;
            }
          }
        }
        else
        {
          for (int k = idx - 1;
               k >= 0 && node_other == null && nodes[k].Tag.Position != PnPInteropPIDDataItem.PositionOnLine.START_OPC;
               --k)
          {
            if (nodes[k].Tag.PartType == PnPInteropPIDDataItem.Type.LINE && nodes[k].Ids3d.Contains(rowId3d))
            {
              node_other = nodes[k];
              portName = branch.Value;
              break;
            }
          }
        }
      }
      if (node_other == null)
        return;

      try
      {
        int rowPort = PnP3dInterop.Find3dNozzleIndexByPortName(equipment, portName);
        if (rowPort > 0)
        {
          int row = plm.FindAcPpRowId(plm.MakeAcPpObjectId(equipment, rowPort));
          if (row != nodeE.RowId3d)
          {
            node_other.AddError(Properties.Resources.IDS_STRING_WRONG_NOZZLE);
            node_other.IsMatching = false;
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Populate node with parts and add line breakpoints
    /// </summary>
    /// <param name="linegroupnode"></param>
    public void PopulateGroup(LineListTreeControl.Node linegroupnode)
    {
      // Fills a group from its P&ID line segments in the current drawing. Each segment's assets,
      // in order along it, are interleaved with pipe pieces cut between them by curve parameter;
      // gaps within dTolerance produce no piece. A segment becomes a list bounded by start/end
      // items. Lists meeting at a shared non-line boundary are joined, and lists that continue a
      // branch item elsewhere move under it as Children. Each remaining list gets blank markers
      // where needed, and all lists are appended to the group in order.
      const double dTolerance = 0.000001;
      int lgId = linegroupnode.Tag.RowId;
      PnPInteropPIDDataItem[] plsegs = PnP3dInterop.GetPIDLineGroupSegments(lgId, DwgGuid);
      if (plsegs == null)
        return;

      DataLinksManager lm = PnP3dInterop.GetPIDLinksManager();

      List<List<LineListTreeControl.Node>> branches = new List<List<LineListTreeControl.Node>>();

      int dwgId = lm.GetDrawingId(DwgGuid);
      // MatchSegment compares every item's DwgId with the value stored here.
      linegroupnode.Tag.DwgId = dwgId;
      foreach (PnPInteropPIDDataItem plseg in plsegs)
      {
        if (String.IsNullOrEmpty(plseg.TagValue))
          continue;

        PpObjectIdArray pids = lm.FindAcPpObjectIds(plseg.RowId);
        if (pids == null)
          continue;
        // A segment can have several graphics objects; each one in this drawing becomes its own
        // list.
        foreach (PpObjectId pid in pids)
        {
          ObjectId id;
          // Only objects in the current drawing whose handle resolves are read.
          if (pid.DwgId != dwgId || !PIDDatabase.TryGetObjectId(new Handle(pid.dbHandle), out id))
            continue;

          using (OpenCloseTransaction tr = PIDDatabase.TransactionManager.StartOpenCloseTransaction())
          {
            try
            {
              DBObject obj = tr.GetObject(id, OpenMode.ForRead);

              PnIDObjects.LineSegment lineSegment = obj as PnIDObjects.LineSegment;
              if (lineSegment == null)
              {
                // Non-line objects are skipped, but the read transaction is still committed.
                tr.Commit();
                continue;
              }
              double start = lineSegment.StartParam;
              double end = lineSegment.EndParam;

              bool bStartBranch = false;
              bool bEndBranch = false;
              int startCheckId = -1;
              int endCheckId = -1;

              double linestart = start;

              List<LineListTreeControl.Node> branch = new List<LineListTreeControl.Node>();

              //read breakpoints from db and put them in the tree
              PnPInteropPIDDataItem[] assets = PnP3dInterop.GetPIDLineSegmentAssets(tr, plseg.RowId, lineSegment, dwgId);
              // Example: a segment from 0 to 10 with an inline valve at 3 to 4 and an end OPC at
              // 10 gives piece 0-3, valve, piece 4-10, OPC. No trailing piece follows, because the
              // end OPC closes the segment.
              if (assets != null && assets.Length > 0)
              {
                // An OPC first or last bounds the segment at that end, and its row is kept for
                // joining with other segments.
                if (assets[0].Position == PnPInteropPIDDataItem.PositionOnLine.START_OPC)
                {
                  startCheckId = assets[0].RowId;
                  bStartBranch = true;
                }
                if (assets[assets.Length - 1].Position == PnPInteropPIDDataItem.PositionOnLine.END_OPC)
                {
                  endCheckId = assets[assets.Length - 1].RowId;
                  bEndBranch = true;
                }

                PnPInteropPIDDataItem.PositionOnLine prevPosition = PnPInteropPIDDataItem.PositionOnLine.UNKNOWN;
                foreach (PnPInteropPIDDataItem asset in assets)
                {
                  switch (asset.Position)
                  {
                    case PnPInteropPIDDataItem.PositionOnLine.INLINE:
                    case PnPInteropPIDDataItem.PositionOnLine.FROM_BRANCH:
                    case PnPInteropPIDDataItem.PositionOnLine.TO_BRANCH:
                      // A piece is added only if the gap since the last asset exceeds the
                      // tolerance. Two assets touching at 4.0 produce no piece between them.
                      if (asset.StartParam - linestart > dTolerance)
                      {
                        // Pieces are clones of the segment item, each carrying the object id and
                        // the parameter range it covers.
                        PnPInteropPIDDataItem pipeline = plseg.Clone();
                        pipeline.DbId = id;
                        pipeline.StartParam = linestart;
                        pipeline.EndParam = asset.StartParam;

                        LineListTreeControl.Node linenode = new LineListTreeControl.Node
                        {
                          Tree = this,
                          Parent = linegroupnode,
                          Name = plseg.TagValue,
                          Tag = pipeline,
                          IsMapped = true,
                          IsPlaceable = true,
                          LineGroupId = lgId,
                          LineId = plseg.RowId
                        };

                        branch.Add(linenode);
                      }
                      linestart = asset.EndParam;
                      break;

                    case PnPInteropPIDDataItem.PositionOnLine.END_OPC:
                      // Several end OPC items in a row close the segment only once.
                      if (prevPosition != PnPInteropPIDDataItem.PositionOnLine.END_OPC)
                      {
                        if (end - linestart > dTolerance)
                        {
                          PnPInteropPIDDataItem pipeline = plseg.Clone();
                          pipeline.DbId = id;
                          pipeline.StartParam = linestart;
                          pipeline.EndParam = end;

                          LineListTreeControl.Node linenode = new LineListTreeControl.Node
                          {
                            Tree = this,
                            Parent = linegroupnode,
                            Name = plseg.TagValue,
                            Tag = pipeline,
                            IsMapped = true,
                            IsPlaceable = true,
                            LineGroupId = lgId,
                            LineId = plseg.RowId
                          };
                          branch.Add(linenode);
                        }
                        linestart = end;
                      }
                      break;
                  }

                  prevPosition = asset.Position;

                  string tagValue = asset.TagValue;
                  // An unassigned '?' tag is shown as the size when one is known.
                  if (tagValue == "?" && !String.IsNullOrEmpty(asset.Size))
                    tagValue = asset.Size;

                  string suffix = " (" + asset.DisplayName + ")";

                  bool bMatched = true;
                  bool bPlaceable = true;
                  switch (asset.PartType)
                  {
                    case PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT:
                      // Components without a 3D mapping are marked unmapped, which keeps unvisited
                      // ones out of the counts.
                      bMatched = PnP3dInteropMapping.GetInteropMapping().IsPIDClassMapped(asset.ClassName);
                      break;

                    case PnPInteropPIDDataItem.Type.EQUIPMENT_NOZZLE:
                      // A nozzle can be placed only once its equipment exists in 3D;
                      // MakeNozzlePlaceable enables it later.
                      bPlaceable = PnP3dInterop.FindTaggedItemIn3d(asset.EquipTagValue) > 0;
                      break;

                    case PnPInteropPIDDataItem.Type.LINE:
                      // Lines that are not pipe runs follow the class mapping for both flags.
                      // Branch lines are never placeable from here.
                      bool bPipeRun = PnP3dInterop.IsKindOf(asset.ClassName, "PipeLines", lm);
                      if (!bPipeRun)
                      {
                        bMatched = PnP3dInteropMapping.GetInteropMapping().IsPIDClassMapped(asset.ClassName);
                        bPlaceable = bMatched;
                      }

                      switch (asset.Position)
                      {
                        case PnPInteropPIDDataItem.PositionOnLine.UNKNOWN:
                          suffix = null;
                          break;
                        case PnPInteropPIDDataItem.PositionOnLine.START_OPC:
                        case PnPInteropPIDDataItem.PositionOnLine.END_OPC:
                          if (bPipeRun) suffix = " (" + Properties.Resources.IDS_STRING_PIPERUN + ")";
                          break;

                        case PnPInteropPIDDataItem.PositionOnLine.FROM_BRANCH:
                        case PnPInteropPIDDataItem.PositionOnLine.TO_BRANCH:
                          if (bPipeRun) suffix = " (" + Properties.Resources.IDS_STRING_PIPERUN + ")";
                          bPlaceable = false;
                          break;
                      }
                      break;

                    case PnPInteropPIDDataItem.Type.DRAWING:
                      bPlaceable = false;
                      // Drawing links show the drawing title, and the suffix says whether the
                      // drawing was found.
                      tagValue = asset.DwgTitle;
                      if (String.IsNullOrEmpty(asset.DwgGuid))
                      {
                        if (String.IsNullOrEmpty(asset.DwgTitle))
                        {
                          tagValue = Properties.Resources.IDS_STRING_UNSPECIFIED_LOCATION;
                          suffix = null;
                        }
                        else
                          suffix = " (" + Properties.Resources.IDS_STRING_PID_NOT_FOUND + ")";
                      }
                      else
                        suffix = " (" + Properties.Resources.IDS_STRING_PID + ")";
                      break;
                  }

                  LineListTreeControl.Node node = new LineListTreeControl.Node
                  {
                    Tree = this,
                    Parent = linegroupnode,
                    Name = tagValue,
                    Type = suffix,
                    Tag = asset,
                    IsMapped = bMatched,
                    IsPlaceable = bPlaceable,
                    LineGroupId = lgId,
                    LineId = plseg.RowId
                  };

                  branch.Add(node);
                }
              }

              if (branch.Count > 0)
              {
                // Start and end flags go on the first and last item only when those items are OPC
                // items.
                if (bStartBranch)
                  branch[0].IsStart = true;
                if (bEndBranch)
                  branch[branch.Count - 1].IsEnd = true;
              }

              // get last section
              if (!bEndBranch && Math.Abs(end - linestart) > dTolerance)
              {
                // Without an end OPC, the rest of the segment up to its end becomes a final piece.
                PnPInteropPIDDataItem pipeline = plseg.Clone();
                pipeline.DbId = id;
                pipeline.StartParam = linestart;
                pipeline.EndParam = end;

                LineListTreeControl.Node linenode = new LineListTreeControl.Node
                {
                  Tree = this,
                  Parent = linegroupnode,
                  Name = plseg.TagValue,
                  Tag = pipeline,
                  IsMapped = true,
                  IsPlaceable = true,
                  LineGroupId = lgId,
                  LineId = plseg.RowId
                };

                branch.Add(linenode);
              }

              // If this segment starts at a non-line OPC that ends an earlier list, the earlier
              // dead end is dropped, this start flag is cleared and the items are appended. The
              // joined earlier list then stands for this segment.
              bool bMerged = false;
              if (startCheckId > 0 && branch[0].Tag.PartType != PnPInteropPIDDataItem.Type.LINE)
              {
                foreach(List<LineListTreeControl.Node> children in branches)
                {
                  if (children[children.Count - 1].IsEnd && children[children.Count - 1].Tag.RowId== startCheckId)
                  {
                    bMerged = true;
                    //remove deadend
                    children.RemoveAt(children.Count - 1);
                    branch[0].IsStart = false;

                    //copy items
                    children.AddRange(branch);
                    branch = children;
                    break;
                  }
                }
              }

              // Likewise, if this segment ends at a non-line OPC that starts a later list, this
              // end is dropped, the other start flag is cleared and this list is prepended there.
              // When both joins happen, everything ends up in the later list and the earlier one
              // is removed.
              if (endCheckId > 0 && branch[branch.Count - 1].Tag.PartType != PnPInteropPIDDataItem.Type.LINE)
              {
                bool bRemove = false;
                foreach (List<LineListTreeControl.Node> children in branches)
                {
                  if (children[0].IsStart && children[0].Tag.RowId == endCheckId)
                  {
                    if (bMerged)
                      bRemove = true;
                    //remove deadend
                    bMerged = true;

                    branch.RemoveAt(branch.Count - 1);
                    children[0].IsStart = false;
                    children.InsertRange(0, branch);
                    break;
                  }
                }

                if (bRemove)
                  branches.Remove(branch);
              }

              if (!bMerged)
                branches.Add(branch);
            }
            catch { }
            tr.Commit();
          }
        }
      }

      //particular simple cases of branches, updates another branch
      List<List<LineListTreeControl.Node>> toRemove = new List<List<LineListTreeControl.Node>>();
      // A list that starts or ends at a line continues a branch item in another list. That item's
      // Tag row is this list's segment, and its LineId is the line named by the start or end item.
      // The list's items, minus that start or end item, become the branch item's Children, and the
      // list is dropped.
      foreach (List<LineListTreeControl.Node> children in branches)
      {
        if (children[0].IsStart && children[0].Tag.PartType == PnPInteropPIDDataItem.Type.LINE)
        {
          int rowId = children[0].Tag.RowId;
          int lineId = children[0].LineId;
          bool bFound = false;
          foreach (List<LineListTreeControl.Node> nodes in branches)
          {
            if (nodes == children)
              continue;
            foreach (LineListTreeControl.Node node in nodes)
            {
              if (node.IsFromBranch && node.Tag.RowId==lineId && node.LineId==rowId)
              {
                foreach (LineListTreeControl.Node inBranch in children)
                {
                  if (!inBranch.IsStart)
                    node.Children.Add(inBranch);
                }
                bFound = true;
                toRemove.Add(children);
                break;
              }
            }
            if (bFound)
              break;
          }
        }
        if(children[children.Count - 1].IsEnd && children[children.Count-1].Tag.PartType== PnPInteropPIDDataItem.Type.LINE)
        {
          int rowId = children[children.Count - 1].Tag.RowId;
          int lineId = children[children.Count - 1].LineId;
          bool bFound = false;
          foreach (List<LineListTreeControl.Node> nodes in branches)
          {
            if (nodes == children)
              continue;
            foreach (LineListTreeControl.Node node in nodes)
            {
              if (node.IsToBranch && node.Tag.RowId == lineId && node.LineId == rowId)
              {
                foreach (LineListTreeControl.Node inBranch in children)
                {
                  if (!inBranch.IsEnd)
                    node.Children.Add(inBranch);
                }
                bFound = true;
                toRemove.Add(children);
                break;
              }
            }
            if (bFound)
              break;
          }
        }
      }

      foreach (List<LineListTreeControl.Node> nodes in toRemove)
        branches.Remove(nodes);

      // Lists still missing a start or end get a blank marker with row -1, so every run in the
      // group is bounded; such markers show no status.
      foreach (List<LineListTreeControl.Node> nodes in branches)
      {
        if (nodes.Count > 0)
        {
          if (!nodes[0].IsStart)
          {
            PnPInteropPIDDataItem part = new PnPInteropPIDDataItem(-1,
                                                                   String.Empty,
                                                                   String.Empty,
                                                                   String.Empty,
                                                                   String.Empty);
            LineListTreeControl.Node node = new LineListTreeControl.Node
            {
              Tree = this,
              Parent = linegroupnode,
              Name = String.Empty,
              Type = String.Empty,
              Tag = part,
              IsMapped = false,
              IsPlaceable = false,
              IsStart = true,
              LineGroupId = lgId,
              LineId = -1
            };
            nodes.Insert(0, node);
          }

          if (!nodes[nodes.Count - 1].IsEnd)
          {
            PnPInteropPIDDataItem part = new PnPInteropPIDDataItem(-1,
                                                                   String.Empty,
                                                                   String.Empty,
                                                                   String.Empty,
                                                                   String.Empty);
            LineListTreeControl.Node node = new LineListTreeControl.Node
            {
              Tree = this,
              Parent = linegroupnode,
              Name = String.Empty,
              Type = String.Empty,
              Tag = part,
              IsMapped = false,
              IsPlaceable = false,
              IsEnd = true,
              LineGroupId = lgId,
              LineId = -1
            };
            nodes.Add(node);
          }
        }

        // Lists are appended one after another to the group's flat child collection.
        foreach (LineListTreeControl.Node node in nodes)
          linegroupnode.Children.Add(node);
      }
    }

    /// <summary>
    /// Inverts RGB and keeps alpha: the matrix maps each channel c to 1 - c. Example: white becomes
    /// black, and (0.2, 0.5, 1.0) becomes (0.8, 0.5, 0.0). It derives dark-theme pictures from
    /// palette images, and the caller owns the returned bitmap.
    /// </summary>
    private static Bitmap RevertImageColor(Bitmap originBmp)
    {
      if (originBmp == null) return null;

      //revert colors
      ColorMatrix revertMatrix = new ColorMatrix(new float[][] {
        new float[]{ -1, 0, 0, 0, 0 },  //r
        new float[]{ 0, -1, 0, 0, 0 },  //g
        new float[]{ 0, 0, -1, 0, 0 },  //b
        new float[]{ 0, 0, 0, 1, 0 },   //a
        new float[]{ 1, 1, 1, 0, 1 }    //const
      });
      Bitmap revertBitmap = new Bitmap(originBmp.Width, originBmp.Height);
      using (ImageAttributes revertImgAttr = new ImageAttributes())
      {
        revertImgAttr.SetColorMatrix(revertMatrix);
        using (Graphics revertGraphics = Graphics.FromImage(revertBitmap))
        {
          revertGraphics.DrawImage(originBmp, new System.Drawing.Rectangle(0, 0, originBmp.Width, originBmp.Height),
            0, 0, originBmp.Width, originBmp.Height, GraphicsUnit.Pixel, revertImgAttr);
        }
      }
      return revertBitmap;
    }

    /// <summary>
    /// Returns the picture for a class in the current theme, caching a (light, dark) pair per class
    /// and rotation. It tries two fixed named images, then, for lines, the standard-specific line
    /// image from the resource library. Two class names always get no image. Otherwise it uses the
    /// substitution palette image with an inverted dark copy, else the built-in asset image. Dark
    /// resources end in "_DARK". Misses are not cached, so they are retried on the next call.
    /// </summary>
    public ImageSource FindImage(string className, bool bLine, bool bRotated90)
    {
      ImageSource imgSrc = null;
      Dictionary<string, Tuple<ImageSource, ImageSource>> imgs = bRotated90 ? Image90List : ImageList;
      Tuple<ImageSource, ImageSource> imgTuple = null;
      if (imgs.TryGetValue(className, out imgTuple))
      {
        if (m_bIsDarkTheme)
          return (imgTuple?.Item2);
        else
          return (imgTuple?.Item1);
      }

      if (className == "disconnected")
      {
        try
        {
          BitmapImage bmpsrc = new BitmapImage(new Uri("Resources/disconnect.png", UriKind.Relative));
          imgs[className] = new Tuple<ImageSource, ImageSource>(bmpsrc, bmpsrc);
          return bmpsrc;
        }
        catch { return null; }
      }
      else if (className == "extra_parts")
      {
        try
        {
          BitmapImage bmpsrc = new BitmapImage(new Uri("Resources/extra_parts.png", UriKind.Relative));
          imgs[className] = new Tuple<ImageSource, ImageSource>(bmpsrc, bmpsrc);
          return bmpsrc;
        }
        catch { return null; }
      }
      else if (bLine)
      {
        //builtin images
        try
        {
          PnIdProject project = PnP3dInterop.GetPIDProject() as PnIdProject;
          string imgName = Util.GetLineImageName(className, project.PnidStandard);

          IntPtr hModule = LoadLibrary("PnIDUiRes.dll");
          using (var bitmap = Bitmap.FromResource(hModule, imgName))
          {
            bitmap.MakeTransparent();
            //HiPPI support
            ImageSource imgSrc_light = BitmapToImageSource(bitmap, bRotated90);
            if (imgSrc_light != null)
            {
              // The light image is cached before the dark one is loaded, so a missing dark variant
              // leaves the light image cached for both themes.
              imgs[className] = new Tuple<ImageSource, ImageSource>(imgSrc_light, imgSrc_light);
              var imgName_dark = imgName + "_DARK";
              using (var bitmap_dark = Bitmap.FromResource(hModule, imgName_dark))
              {
                bitmap_dark.MakeTransparent();
                ImageSource imgSrc_dark = BitmapToImageSource(bitmap_dark, bRotated90);
                if (imgSrc_dark != null)
                {
                  imgs[className] = new Tuple<ImageSource, ImageSource>(imgSrc_light, imgSrc_dark);
                }
              }
              if (m_bIsDarkTheme)
                imgSrc = imgs[className].Item2;
              else
                imgSrc = imgs[className].Item1;
            }
          }
        }
        catch { }

        return imgSrc;
      }

      // non-existed classes?
      if (String.Compare(className, "ACPPASSET", StringComparison.OrdinalIgnoreCase) == 0 ||
        String.Compare(className, "SLINE", StringComparison.OrdinalIgnoreCase) == 0)
        return null;

      //substitution paletters
      if (Util.GetSubstitutionPaletteInfo(className, out SubPaletteItem[] subPaletteItems, true))
      {
        // Only the first palette item for this class is used. One without image data ends the
        // palette search and falls through to the built-in image.
        foreach (var s in subPaletteItems)
        {
          if (s == null) continue;
          if (String.Compare(className, s.ClassName, StringComparison.OrdinalIgnoreCase) != 0)
            continue;
          if (s.ImageData == null)
            break;

          try
          {
            using (var stream = new MemoryStream(s.ImageData))
            {
              using (var bitmap = new Bitmap(stream))
              {
                ImageSource imgSrc_light = BitmapToImageSource(bitmap, bRotated90);
                if (imgSrc_light != null)
                {
                  imgs[className] = new Tuple<ImageSource, ImageSource>(imgSrc_light, imgSrc_light);
                  var bitmap_revert = RevertImageColor(bitmap);
                  ImageSource imgSrc_dark = BitmapToImageSource(bitmap_revert, bRotated90);
                  if (imgSrc_dark != null)
                  {
                    imgs[className] = new Tuple<ImageSource, ImageSource>(imgSrc_light, imgSrc_dark);
                  }
                  if(m_bIsDarkTheme)
                    imgSrc = imgs[className].Item2;
                  else
                    imgSrc = imgs[className].Item1;
                }
              }
            }
          }
          catch { }
          break;
        }
      }

      if (imgSrc==null)
      {
        //builtin images
        try
        {
          var imgName = Util.GetAssetImageName(className);
          if (!String.IsNullOrEmpty(imgName))
          {
            IntPtr hModule = LoadLibrary("PnIDUiRes.dll");
            using (var bitmap = Bitmap.FromResource(hModule, imgName))
            {
              bitmap.MakeTransparent();
              //HiPPI support
              ImageSource imgSrc_light = BitmapToImageSource(bitmap, bRotated90);
              if (imgSrc_light != null)
              {
                imgs[className] = new Tuple<ImageSource, ImageSource>(imgSrc_light, imgSrc_light);
                var imgName_dark = imgName + "_DARK";
                if (!String.IsNullOrEmpty(imgName_dark))
                {
                  using (var bitmap_dark = Bitmap.FromResource(hModule, imgName_dark))
                  {
                    bitmap_dark.MakeTransparent();
                    ImageSource imgSrc_dark = BitmapToImageSource(bitmap_dark, bRotated90);
                    if (imgSrc_dark != null)
                    {
                      imgs[className] = new Tuple<ImageSource, ImageSource>(imgSrc_light, imgSrc_dark);
                    }
                  }
                }
                if (m_bIsDarkTheme)
                  imgSrc = imgs[className].Item2;
                else
                  imgSrc = imgs[className].Item1;
              }
            }
          }
        }
        catch
        {
        }
      }
      return imgSrc;
    }

    /// <summary>
    /// Converts a GDI+ bitmap into a WPF image through an HBITMAP, optionally rotated 90 degrees.
    /// The HBITMAP is freed in finally even when conversion fails, and a failure returns null.
    /// </summary>
    private System.Windows.Media.ImageSource BitmapToImageSource(Bitmap bmp, bool bRotate90)
    {
      IntPtr bmpPt = IntPtr.Zero;
      try
      {
        bmpPt = bmp.GetHbitmap();
        return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bmpPt, IntPtr.Zero, Int32Rect.Empty,
          bRotate90 ? System.Windows.Media.Imaging.BitmapSizeOptions.FromRotation(System.Windows.Media.Imaging.Rotation.Rotate90) :
          System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
      }
      catch { return null; }
      finally
      {
        if (bmpPt != IntPtr.Zero) DeleteObject(bmpPt);
      }
    }
    #endregion

    #region Public functions

    /// <summary>
    /// Focuses on a built line group in line list
    /// </summary>
    /// <param name="lgId">Line group</param>
    /// <param name="partId">Line part</param>
    public bool Select(int lgId, int partId)
    {
      // Selects the line group with row lgId. For partId > 0 it also selects the item with that
      // row, searching the group's items and one level below, where it expands the owning branch.
      // If no item matches, the group is collapsed again but stays selected. Returns whether the
      // group exists.
      bool bFound = false;
      foreach (LineListTreeControl.Node group in Groups)
      {
        if (group.Tag.RowId == lgId)
        {
          bFound = true;
          group.Select(true); 
          if (partId <= 0)
            break;

          // Expanding loads the group's items first, so the search below has something to look at.
          group.Expand(true);
          bool innerFound = false;
          foreach (LineListTreeControl.Node node in group.Children)
          {
            if (node.Tag.RowId == partId)
            {
              node.Select(true);
              innerFound = true;
              break;
            }

            foreach (LineListTreeControl.Node node2 in node.Children)
            {
              if (node2.Tag.RowId == partId)
              {
                node.Expand(true);
                node2.Select(true);
                innerFound = true;
                break;
              }
            }
          }
          if (innerFound)
            break;

          group.Expand(false);
          break;
        }
      }
      return bFound;
    }

    /// <summary>
    /// Double-click marks the event handled only when HandleDblClick acted.
    /// </summary>
    private void OnItemMouseDoubleClick(object sender, MouseButtonEventArgs args)
    {
      TreeViewItem item = sender as TreeViewItem;
      if (item != null)
      {
        Node node = item.Header as Node;
        if (node != null)
        {
          if (HandleDblClick(node))
            args.Handled = true;
        }
      }
    }

    /// <summary>
    /// Serves both double-click and the context menu. An empty branch jumps to the group its line
    /// belongs to and selects that line there. A resolved drawing link asks the dialog to switch
    /// drawings, then selects the linked line in its group. A placeable item is selected and
    /// placed. Returns true when one of these happened.
    /// </summary>
    private bool HandleDblClick(Node node)
    {
      if (node.IsBranch && node.Children.Count == 0)
      {
        int rowId = node.Tag.RowId;
        PnPRowIdArray ids = PnP3dInterop.GetPIDLinksManager().GetRelatedRowIds("PipeLineGroupRelationShip", "PipeLine", rowId, "PipeLineGroup");
        if (ids.Count > 0)
        {
          Select(ids.First.Value, rowId);
          return true;
        }
      }
      else if (node.IsDrawing)
      {
        int rowId = node.Tag.RelatedRowId;
        PnPRowIdArray ids = PnP3dInterop.GetPIDLinksManager().GetRelatedRowIds("PipeLineGroupRelationShip", "PipeLine", rowId, "PipeLineGroup");
        if (ids.Count > 0 && MainDlg.SelectDrawing(node.Tag.DwgGuid))
        {
          Select(ids.First.Value, rowId);
          return true;
        }
      }
      else if (node.IsPlaceable)
      {
        node.Select(true);
        MainDlg.Btn_Place_Click(node, null);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Highlights the 3D counterpart while the pointer is over an item, if AutoHighlight is on. A
    /// branch with items highlights everything SelectBranchIds collects; any other item highlights
    /// its Ids3d, or its RowId3d alone. OPC ends and items without a row are ignored.
    /// </summary>
    private void OnItemMouseEnter(object sender, MouseEventArgs args)
    {
      if (AutoHighlight)
      {
        TreeViewItem item = sender as TreeViewItem;
        if (item != null)
        {
          LineListTreeControl.Node node = item.Header as LineListTreeControl.Node;
          if (node != null)
          {
            if (!node.IsStartOPC && !node.IsEndOPC && node.RowId3d > 0)
            {
              if (node.IsBranch && node.Children.Count > 0)
              {
                PnPRowIdArray ids = SelectBranchIds(node);
                if (ids.Count > 0)
                  PnP3dInterop.Highlight3dItemsByRowIds(ids);
              }
              else
              {
                if (node.Ids3d.Count > 0)
                  PnP3dInterop.Highlight3dItemsByRowIds(node.Ids3d);
                else
                  PnP3dInterop.Highlight3dItemByRowId(node.RowId3d);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Collects 3D rows under a branch, recursing into nested branches and skipping OPC ends and
    /// start/end markers. Pipe items contribute every consumed row, and other items their single
    /// row.
    /// </summary>
    private PnPRowIdArray SelectBranchIds(LineListTreeControl.Node branch)
    {
      PnPRowIdArray ids = new PnPRowIdArray();
      foreach (LineListTreeControl.Node node in branch.Children)
      {
        if (node.Parent != null &&
            !node.IsStartOPC && !node.IsEndOPC &&
            !node.IsStart && !node.IsEnd)
        {
          if (node.IsBranch)
          {
            if (node.Children.Count > 0)
            {
              PnPRowIdArray ids2 = SelectBranchIds(node);
              foreach (int id in ids2)
                ids.AddLast(id);
            }
          }
          else
          {
            if (node.RowId3d > 0)
            {
              if (node.Ids3d.Count > 0)
              {
                foreach (int id in node.Ids3d)
                  ids.AddLast(id);
              }
              else
                ids.AddLast(node.RowId3d);
            }
          }
        }
      }
      return ids;
    }

    /// <summary>
    /// Leaving any item clears the whole highlight.
    /// </summary>
    private void OnItemMouseLeave(object sender, MouseEventArgs args)
    {
      if (AutoHighlight)
      {
        TreeViewItem item = sender as TreeViewItem;
        if (item != null && item.Header is Node)
        {
          PnP3dInterop.Unhighlight3dItems();
        }
      }
    }

    /// <summary>
    /// Enables placing the nozzle with P&amp;ID row rid, taking the first match among direct group
    /// items. In comparison mode, if the nozzle already exists in 3D, its row is recorded and the
    /// group gains one placed part. Example: 3 of 4 becomes 4 of 5, which is 80%.
    /// </summary>
    private void MakeNozzlePlaceable(int rid)
    {
      foreach (Node group in Groups)
      {
        foreach (Node child in group.Children)
        {
          if (child.Tag != null && child.Tag.RowId == rid)
          {
            child.MakeNodePlaceable(true);
            if (LineListMode > 0 &&
                child.RowId3d < 0)
            {
              int rowId3d = PnP3dInterop.FindTaggedItemIn3d(child.Tag.TagValue, child.Tag.EquipTagValue);
              if (rowId3d > 0)
              {
                child.RowId3d = rowId3d;
                child.IsMatching = IsMatchingProps(child, rowId3d);
                group.AllParts += 1;
                group.PlacedParts += 1;
                group.PercentDone = group.PlacedParts * 100 / group.AllParts;
              }
            }
            return;
          }
        }
      }
    }

    /// <summary>
    /// Called after the selected equipment was placed as 3D row rowId3d. Its nozzles become
    /// placeable. In comparison mode, every group that lists the equipment directly records the row
    /// and gains one placed part.
    /// </summary>
    public void EquipmentPlaced(int rowId3d)
    {
      if (SelectedNode != null)
      {
        PnPRowIdArray nozzles = PnP3dInterop.FindPIDNozzles(SelectedNode.Tag.RowId);
        if (nozzles != null)
        {
          foreach (int rid in nozzles)
            MakeNozzlePlaceable(rid);
        }

        if (LineListMode > 0 &&
            SelectedNode.RowId3d < 0)
        {
          foreach(var g in Groups)
          {
            bool found = false;
            foreach(var node in g.Children)
            {
              if (node.Tag.RowId == SelectedNode.Tag.RowId)
              {
                node.RowId3d = rowId3d;
                node.IsMatching = IsMatchingProps(node, rowId3d);
                found = true;
              }
            }

            if (found)
            {
              g.AllParts += 1;
              g.PlacedParts += 1;
              g.PercentDone = g.PlacedParts * 100 / g.AllParts;
            }
          }
        }
      }
    }

    /// <summary>
    /// Records the new 3D row on the selected nozzle and adds one placed part to the first group
    /// that lists it directly. Nothing happens if the nozzle already had a row.
    /// </summary>
    public void NozzlePlaced(int rowId3d)
    {
      if (SelectedNode != null && LineListMode > 0 &&
          SelectedNode.RowId3d < 0)
      {
        SelectedNode.RowId3d = rowId3d;
        SelectedNode.IsMatching = IsMatchingProps(SelectedNode, rowId3d);
        foreach (Node group in Groups)
        {
          foreach (Node child in group.Children)
          {
            if (child == SelectedNode)
            {
              group.AllParts += 1;
              group.PlacedParts += 1;
              group.PercentDone = group.PlacedParts * 100 / group.AllParts;
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Finds the selected nozzle again by its tags after an edit. The row may become -1, and
    /// validation runs only when the nozzle is found; group totals are left unchanged.
    /// </summary>
    public void NozzleEdited()
    {
      if (SelectedNode != null && LineListMode > 0)
      {
        int rowId3d = PnP3dInterop.FindTaggedItemIn3d(SelectedNode.Tag.TagValue, SelectedNode.Tag.EquipTagValue);
        SelectedNode.RowId3d = rowId3d;
        if (rowId3d > 0)
        {
          SelectedNode.ClearErrors();
          SelectedNode.IsMatching=IsMatchingProps(SelectedNode, rowId3d);
        }
      }
    }

    /// <summary>
    /// Recomputes every expanded group with validation while comparison is on. Collapsed groups are
    /// recomputed on their next expansion.
    /// </summary>
    public void PartsPlaced(PnPRowIdArray ids)
    {
      if (LineListMode > 0)
      {
        foreach (var g in Groups)
        {
          if (g.IsExpanded)
            CalculateGroupPercentage2(g, true);
        }
      }
    }

    /// <summary>
    /// Retrieves tooltip for symbol of the specified class
    /// </summary>
    /// <param name="className"></param>
    /// <returns></returns>
    public string GetTooltip(string className)
    {
      // Memoizes the dialog's tooltip per class name; RefreshTree clears the cache.
      string toolTip = null;
      if (Tooltips.TryGetValue(className, out toolTip))
        return (toolTip);
      toolTip = MainDlg.GetItemTooltip(className);
      Tooltips[className] = toolTip;
      return (toolTip);
    }

    private void LineListTree_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // A left press anywhere in the tree tells the dialog to clear its selection.
      if (e.LeftButton == MouseButtonState.Pressed)
      {
        MainDlg.Unselect();
      }
    }

    #endregion
  }
}
