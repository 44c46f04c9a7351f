// The wizard's strings (LocalResources): the names the wizard reads, with plain English values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Serves all of the wizard's display text from one fixed table through GetString. Callers ask
    /// for text by name, for example ExtractionManager.PopulateTypeTable asks for "Block" or
    /// "Nonblock" and gets back the text shown in the type column. The class has no state other
    /// than that table and needs no setup call before its first use.
    /// </summary>
    public static class LocalResources
    {
        /// <summary>
        /// Names are matched exactly with the default case-sensitive comparer, so asking for
        /// "block" misses "Block" and GetString returns "block" unchanged. The initializer uses
        /// indexer assignments, so a repeated name would not throw; its later value would quietly
        /// replace the earlier one. Values with a leading "\n" are command-line prompts and
        /// messages that start on a new line. Values holding {0}, such as "Loading {0}", need one
        /// argument from string.Format. Nothing changes the table after it is built, because it is
        /// private and only GetString reads it.
        /// </summary>
        private static readonly Dictionary<string, string> s_strings = new Dictionary<string, string>
        {
            ["BeginPanel.Title"] = "Begin",
            ["DefineSourcePanel.Title"] = "Define Data Source",
            ["SelectObjectPanel.Title"] = "Select Objects",
            ["SelectPropertyPanel.Title"] = "Select Properties",
            ["RefineDataPanel.Title"] = "Refine Data",
            ["ChooseOutputPanel.Title"] = "Choose Output",
            ["TableStylePanel.Title"] = "Table Style",
            ["FinishPanel.Title"] = "Finish",
            ["Block"] = "Block",
            ["Nonblock"] = "Non-block",
            ["Object"] = "Object",
            ["Property"] = "Property",
            ["DisplayName"] = "Display Name",
            ["Type"] = "Type",
            ["Category"] = "Category",
            ["Canceling"] = "Canceling...",
            ["CheckingCaption"] = "Data Extraction - Checking",
            ["CheckingStatus"] = "Checking {0}",
            ["LoadingCaption"] = "Data Extraction - Loading",
            ["LoadingStatus"] = "Loading {0}",
            ["UpdatingCaption"] = "Data Extraction - Updating",
            ["UpdatingStatus"] = "Updating {0}",
            ["CommandLine.OverwritePrompt"] = "\nThe file exists. Overwrite it?",
            ["CommandLine.SaveFailure"] = "\nThe data extraction file could not be saved.",
            ["CommandLine.SavePrompt.Format"] = "\nSave the data extraction settings as",
            ["IDS_GETDXE_PROMPT"] = "\nEnter the data extraction file (or ~ to browse)",
            ["IDS_LOCKED_LAYER_PROMPT_SINGLE"] = "\nThe table is on a locked layer.",
            ["IDS_YESNO_KEYWORDS_PROMPT"] = " [Yes/No] <Yes>",
            ["Template.FilesNotFound.CommandLine"] = "\nSome drawings listed in the data extraction file were not found.",
            ["TemplateBad"] = "\nThe file is not a valid data extraction file.",
            ["InvalidName"] = "\nThe file does not exist.",
            ["InvalidTDName"] = "The name is not valid.",
            ["InvalidDisplayTDName"] = "The display name holds a character that is not allowed.",
            ["DxFileInUse"] = "The data extraction file is in use: {0}",
            ["DxFileInUseTitle"] = "Data Extraction",
            ["ExtractAlert"] = "Data Extraction",
            ["FailEvaluate"] = "#ERROR",
            ["FailEvaluateToolTip"] = "The formula could not be evaluated.",
            ["MsgTitle"] = "{0} - Data Extraction",
            ["OpenDialog"] = "Open Data Extraction File",
            ["SaveDataExtractionDialog"] = "Save Data Extraction As",
            ["Prompt.InsertionPoint"] = "\nSpecify insertion point",
            ["SelectColumn"] = "Select column",
            ["SetCellFormat"] = "Set Cell Format",
        };

        /// <summary>The string of a name; an unknown name comes back as itself.</summary>
        public static string GetString(string name) => s_strings.TryGetValue(name, out string value) ? value : name;
    }
}
