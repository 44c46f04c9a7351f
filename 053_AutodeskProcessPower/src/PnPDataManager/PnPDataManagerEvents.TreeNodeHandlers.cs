#nullable enable

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.ProjectManager;
using System.Windows.Forms;


namespace Autodesk.ProcessPower.PnPDataManager;

/// <summary>
/// Event args for the event the children nodes need to be added to a node
/// </summary>
public delegate void ChildrenNodesNeededEventHandler(object sender, PnPChildrenNodesNeededEventArgs args);

/// <summary>
/// Event distincts between standard tree node and a tree node for the data view 
/// corresponding to a processparts database table.
/// </summary>
public delegate void DataViewForTreeNodeNeededEventHandler(object sender, PnPDataManagerDataViewForTreeNodeNeededEventArgs arg);

/// <summary>
/// Raised when tag information for a tree node is needed.
/// </summary>
public delegate void TreeNodeNeededEventHandler(object sender, PnPTreeTagInfoNeededEventArgs arg);

/// <summary>
/// Only left and right are told apart.
/// </summary>
public enum MouseButton
{
    Left,
    Right
}
