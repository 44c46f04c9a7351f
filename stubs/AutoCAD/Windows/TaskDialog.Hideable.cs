// Stand-in for the host UI layer's store of hideable task dialogs (Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary,
// Autodesk.Internal.Windows.HideableDialogSettingsDictionary): the answer kept for each dialog the user chose not to see
// again, by dialog id; Save writes them as "id=answer" lines and Load reads such text back.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Internal.Windows;

namespace Autodesk.Internal.Windows
{
    public class HideableDialogSettingsDictionary : Dictionary<string, int>
    {
        public string Save()
        {
            return string.Join(Environment.NewLine, this.Select(pair => pair.Key + "=" + pair.Value));
        }

        public void Load(string text)
        {
            Clear();
            foreach (string line in (text ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int at = line.LastIndexOf('=');
                if (at > 0 && int.TryParse(line.Substring(at + 1), out int answer))
                    this[line.Substring(0, at)] = answer;
            }
        }
    }
}

namespace Autodesk.Windows
{
    public partial class TaskDialog
    {
        public static HideableDialogSettingsDictionary HideableDialogSettingsDictionary { get; } = new HideableDialogSettingsDictionary();
    }
}
