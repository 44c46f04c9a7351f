using System;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>What was done to a selection list (picklist) in project setup.</summary>
    public enum SelectionListOperation
    {
        AddList,
        DeleteList,
        AddRow,
        DeleteRow,
        ModifyRow
    }

    /// <summary>The selection list changed (PickListDlg.SelectionListModified), and the row concerned if any.</summary>
    public class SelectionListEventArgs : EventArgs
    {
        public SelectionListEventArgs(PickListTypePropertyInfo pickInfo, SelectionListOperation operation)
            : this(null, pickInfo, operation)
        {
        }

        public SelectionListEventArgs(string rowValue, PickListTypePropertyInfo pickInfo, SelectionListOperation operation)
        {
            RowValue = rowValue;
            PickListInfo = pickInfo;
            Operation = operation;
        }

        public string RowValue { get; private set; }

        public PickListTypePropertyInfo PickListInfo { get; private set; }

        public SelectionListOperation Operation { get; private set; }
    }
}
