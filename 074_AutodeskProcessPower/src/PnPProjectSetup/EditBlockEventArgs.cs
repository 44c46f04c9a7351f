using System;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>A settings page asks to edit a block of the current drawing (the setup dialog closes for it).</summary>
    public class EditBlockEventArgs : EventArgs
    {
        public EditBlockEventArgs(string blockName)
        {
            BlockName = blockName;
        }

        public string BlockName { get; }
    }

    /// <summary>A settings page asks to edit a block of another drawing file (a title block template).</summary>
    public class EditFileBlockEventArgs : EditBlockEventArgs
    {
        public EditFileBlockEventArgs(string fileName, string blockName)
            : base(blockName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
