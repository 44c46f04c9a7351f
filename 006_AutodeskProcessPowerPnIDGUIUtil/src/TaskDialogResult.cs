namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>The ids of the two option buttons of the part's task dialogs (Resource/PnPGUIUtilTaskDialog.xaml).</summary>
    internal enum TaskDialogResult
    {
        Option1 = 101,
        Option2 = 102
    }
}
