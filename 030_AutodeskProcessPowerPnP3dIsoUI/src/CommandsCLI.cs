/*
 * Runs the command-line prompt flows for production isometrics and for importing split points and
 * start points. arx_ProductionIsoCreateCLI turns "name;id" line entries into settings, then loops
 * a keyword menu where the user toggles lines, the iso type, the DWF flag and the overwrite flag,
 * and finally locks and starts production through Commands. arx_SplitPointsSetISOStyleCLI chooses
 * the iso run type and stores it in ISOUIUtils.CurrentIsoRunType. arx_SplitPointsCLI clears
 * ISOUIUtils.AffectedDocs, reads a filter of line numbers, and calls the PnP3dIso.arx exports to
 * remove or import break points. It then hands the filter terms to addStartPoints and queues a
 * save of every affected document. IsoUserSettings and ISOUIUtils hold the state that these
 * methods share, and the list overload of picCLI_LineNumber depends on PipelinesPnPIDs having been
 * seeded first.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;
using EditorInput = Autodesk.AutoCAD.EditorInput;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Static, stateless helpers: every value that must outlive a prompt loop lives in
    /// IsoUserSettings or ISOUIUtils.
    /// </summary>
    public class CommandsCLI
    {
        /// <summary>
        /// Splits an entry at ';' into a display name and an id. For example, "P-101;A7" gives
        /// pipeline "P-101" and pipelineData "A7". Text after a second ';' is dropped. With no ';',
        /// both outputs get the whole entry.
        /// </summary>
        private static void picCLI_SplitLineNumber(string LNumb, ref string pipeline, ref string pipelineData)
        {
            pipeline = LNumb.ToString();
            string[] LN = pipeline.Split(';');

            if (LN.Length > 1)
            {
                pipeline = LN[0];
                pipelineData = LN[1];
            }
            else
            {
                pipelineData = pipeline;
            }
        }

        /// <summary>
        /// Shows a keyword prompt with "ALL" plus one keyword per line, and toggles the chosen id
        /// in IsoUserSettings.PipelinesPnPIDs. The prompt is rebuilt on every pass so the "(*)"
        /// marks show the current selection. The loop ends on Cancel, on None, or on an empty
        /// keyword.
        /// </summary>
        public static void picCLI_LineNumber(List<string> listL, EditorInput.Editor m_Editor, List<string> mPipelinesData)
        {
            while(true)
            {
                EditorInput.PromptKeywordOptions keywordOpts = new EditorInput.PromptKeywordOptions("Line Numbers");

                keywordOpts.AllowNone = true;

                // ALL gets the number 0 so that the line entries can be numbered from 1.
                keywordOpts.Keywords.Add("ALL", "0......All", "0......All");

                for (int ii = 0; ii < listL.Count; ii++)
                {
                    string pipeline = string.Empty;
                    string pipelineData = string.Empty;

                    picCLI_SplitLineNumber(listL[ii], ref pipeline, ref pipelineData);

                    // For ii = 0 and pipeline "P-101" this gives "1...P-101", and a selected line
                    // gets "(*)" appended.
                    string sLine = string.Format("{0}...{1}", ii + 1, pipeline);

                    if (IsoUserSettings.PipelinesPnPIDs.Contains(pipelineData)) //select
                    {
                        sLine += "(*)";
                    }

                    // The global keyword name is the id, not the display text, so
                    // result.StringResult below is the id to toggle.
                    keywordOpts.Keywords.Add(pipelineData, sLine, sLine);
                }

                keywordOpts.AllowNone = true;

                EditorInput.PromptResult result = m_Editor.GetKeywords(keywordOpts);
                if (result.Status == EditorInput.PromptStatus.OK)
                {
                    // ALL takes its direction from the first line: if that line is unselected
                    // every id is added, otherwise every id is removed.
                    if (string.Compare(result.StringResult, "ALL", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Example: with ids [A,B,C] and only B selected, A is unselected, so the
                        // flag becomes 0 and A and C are added. Pressing ALL again finds A
                        // selected, sets the flag to 1, and removes all three.
                        int numCTLselected = -1; // init -1 unknown, 0 no selection, 1 selection

                        for (int jj = 0; jj < mPipelinesData.Count; jj++)
                        {
                            string pipelineData = mPipelinesData[jj];

                            if (numCTLselected < 0) numCTLselected = IsoUserSettings.PipelinesPnPIDs.Contains(pipelineData) ? 1 : 0;

                            if (numCTLselected == 0)
                            {
                                // The Contains checks keep the selected list free of duplicates.
                                if (!IsoUserSettings.PipelinesPnPIDs.Contains(pipelineData)) IsoUserSettings.PipelinesPnPIDs.Add(pipelineData);
                            }
                            else
                            {
                                if (IsoUserSettings.PipelinesPnPIDs.Contains(pipelineData)) IsoUserSettings.PipelinesPnPIDs.Remove(pipelineData);
                            }
                        }
                    }
                    else
                    {
                        string pipelineData = result.StringResult;
                        // An empty keyword leaves the menu, the same as Cancel.
                        if (string.IsNullOrEmpty(pipelineData)) break;

                        if (IsoUserSettings.PipelinesPnPIDs.Contains(pipelineData))
                        {
                            IsoUserSettings.PipelinesPnPIDs.Remove(pipelineData);
                        }
                        else
                        {
                            IsoUserSettings.PipelinesPnPIDs.Add(pipelineData);
                        }
                    }
                }
                else if (result.Status == EditorInput.PromptStatus.Cancel || result.Status == EditorInput.PromptStatus.None)
                {
                    // Any other status, such as an invalid keyword, goes back around and shows the
                    // prompt again.
                    break;
                }
            }
        }

        /// <summary>
        /// This overload prompts for the iso type, not line numbers. Its keywords come from
        /// PnPIsoFilePathsManager.GetIsoTypes(), and defValIT is the default. An OK status stores
        /// the pick in IsoUserSettings.IsoType, while every status except OK and Cancel shows the
        /// prompt again.
        /// </summary>
        public static void picCLI_LineNumber(string defValIT, EditorInput.Editor m_Editor)
        {
            string[] IsoTypes = PnPIsoFilePathsManager.GetIsoTypes();

            EditorInput.PromptKeywordOptions keywordOpts;
            EditorInput.PromptResult result;

            do
            {
                keywordOpts = new EditorInput.PromptKeywordOptions("Iso Type");

                for (int ii = 0; ii < IsoTypes.Length; ii++)
                {
                    keywordOpts.Keywords.Add(IsoTypes[ii], IsoTypes[ii], IsoTypes[ii]);
                }

                // defValIT has to be one of the added keywords to be a valid default.
                keywordOpts.Keywords.Default = defValIT;
                keywordOpts.AllowNone = true;

                result = m_Editor.GetKeywords(keywordOpts);
                if (result.Status == EditorInput.PromptStatus.OK)
                {
                    // An OK status with empty text returns without changing the stored iso type.
                    if (string.IsNullOrEmpty(result.StringResult)) return;

                    IsoUserSettings.IsoType = result.StringResult;
                    return;
                }

            } while (result.Status != EditorInput.PromptStatus.Cancel);
        }

        /// <summary>
        /// Entry point for production iso creation from the command line. The menu loop runs until
        /// the user picks the default "Create" keyword, and only then is the iso locked and
        /// production started. Any status other than OK leaves without creating anything.
        /// </summary>
        public static void arx_ProductionIsoCreateCLI(List<string> listL)
        {
            try
            {
                EditorInput.Editor m_Editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                // These are the global keyword names, which must not contain spaces; the Replace
                // calls below strip any that are there. The switch matches on their first six
                // characters.
                string LN_Line = "LineNumbers";                   // Line Numbers
                string IT_Line = "IsoType";                       // Iso Type
                string DWF_Create = "DWFCreate";                   // DWF Create

                string OW_Existing = "OverwriteExisting";           // Overwrite Existing

                string CreateAll = "Create";                   // Create All

                bool isExitAndRefresh = false;

                List<string> listPln = new List<string>();
                List<string> listPPnpID = new List<string>();

                List<string> mPipelinesData = new List<string>();

                // listPPnpID becomes the selected set and is changed by toggling. mPipelinesData
                // keeps the full id list that the ALL toggle walks.
                for (int ii = 0; ii < listL.Count; ii++)
                {
                    string pipeline = string.Empty;
                    string pipelineData = string.Empty;

                    picCLI_SplitLineNumber(listL[ii], ref pipeline, ref pipelineData);

                    listPln.Add(pipeline);
                    listPPnpID.Add(pipelineData);
                    mPipelinesData.Add(pipelineData);
                }

                // Seeding the settings with every parsed line means the menu starts with all lines
                // selected.
                IsoUserSettings.PipelinesNames = listPln;
                IsoUserSettings.PipelinesPnPIDs = listPPnpID;

                do
                {
                    // The labels are rebuilt on each pass so that the "(*)" marks and the iso type
                    // in brackets show the current settings.
                    bool DWFcreate = IsoUserSettings.CreateDWF;
                    string sDWFCreate = Resources.ISO_PROD_ISO_DWFCREATE + (DWFcreate ? "(*)" : "");

                    bool Overwrite = IsoUserSettings.OverwriteExisting;
                    string sOverwrite = Resources.ISO_PROD_ISO_OVERWRITEEXISTING + (Overwrite ? "(*)" : "");

                    string IsoType = IsoUserSettings.IsoType;
                    string sIsoType = string.Format("{0}({1})", Resources.ISO_PROD_ISO_ISOTYPE, IsoType);

                    EditorInput.PromptKeywordOptions keywordOpts = new EditorInput.PromptKeywordOptions(Resources.ISO_PROD_ISO_PROMPT);

                    keywordOpts.Keywords.Add(LN_Line.Replace(" ", ""), Resources.ISO_PROD_ISO_LINENUMBER, Resources.ISO_PROD_ISO_LINENUMBER);
                    keywordOpts.Keywords.Add(IT_Line.Replace(" ", ""), sIsoType, sIsoType);
                    keywordOpts.Keywords.Add(DWF_Create.Replace(" ", ""), sDWFCreate, sDWFCreate);
                    keywordOpts.Keywords.Add(OW_Existing.Replace(" ", ""), sOverwrite, sOverwrite);
                    keywordOpts.Keywords.Add(CreateAll.Replace(" ", ""), Resources.ISO_PROD_ISO_CREATE, Resources.ISO_PROD_ISO_CREATE);

                    // Making Create the default lets the user confirm the current settings with a
                    // single keyword.
                    keywordOpts.Keywords.Default = CreateAll;
                    keywordOpts.AllowNone = true;

                    EditorInput.PromptResult result = m_Editor.GetKeywords(keywordOpts);
                    if (result.Status == EditorInput.PromptStatus.OK)
                    {
                        // Only the first six characters are compared. For example,
                        // "OverwriteExisting" becomes "Overwr" and "Create" is exactly "Create",
                        // which falls to the default case and ends the loop. Every keyword is at
                        // least six characters, so Substring does not run past the end.
                        switch (result.StringResult.Substring(0, 6))
                        {
                            case "LineNu":
                            case "LineNumbers":
                                {
                                    picCLI_LineNumber(listL, m_Editor, mPipelinesData);
                                }
                                break;
                            case "IsoType":
                            case "IsoTyp":
                                {
                                    // IsoType holds the value read at the top of this pass and is
                                    // shown as the prompt's default.
                                    picCLI_LineNumber(IsoType, m_Editor);
                                }
                                break;
                            case "DWFCre":
                            case "DWFCreate":
                                {
                                    // The toggle is based on the value read at the top of this
                                    // pass, which has not changed since then.
                                    IsoUserSettings.CreateDWF = !DWFcreate;
                                }
                                break;
                            case "Overwr":
                            case "OverwriteExisting":
                                {
                                    IsoUserSettings.OverwriteExisting = !Overwrite;
                                }
                                break;
                            default:
                                {
                                    isExitAndRefresh = true;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Cancel and other non-OK statuses leave without locking or starting
                        // anything.
                        return;
                    }

                } while (!isExitAndRefresh);


                // If the lock cannot be taken, production is not started.
                if (!Commands.LockIso()) return;

                Commands.callArx_StartProductionIso();



            }
            catch
            {
                // Any exception in the menu or the start call ends up here and releases the iso
                // lock.
                Commands.unLockIso();
            }
        }


        /// <summary>
        /// Chooses the iso type for split points and stores it in ISOUIUtils.CurrentIsoRunType. It
        /// returns false only when no types exist or an unknown type is typed. Cancel, Enter, a
        /// valid type, or a swallowed exception all return true.
        /// </summary>
        public static bool arx_SplitPointsSetISOStyleCLI()
        {
            try
            {
                EditorInput.Editor m_Editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                string ISOType = string.Empty;

                while (true)
                {

                    // The type list and the suggested style are worked out again on every pass,
                    // including after a "?" listing.
                    string[] IsoTypes = PnPIsoPathHelper.GetIsoTypes();

                    // The suggestion is taken in this order: the current run type, then the
                    // current iso style, then the first known type. With none of these available,
                    // the method fails.
                    string lastIsoStyle = string.Empty;

                    if (!string.IsNullOrEmpty(ISOUIUtils.CurrentIsoRunType))
                    {
                        lastIsoStyle = ISOUIUtils.CurrentIsoRunType;
                    }
                    else if (!string.IsNullOrEmpty(ISOUIUtils.GetCurrentIsoStyle()))
                    {
                        lastIsoStyle = ISOUIUtils.GetCurrentIsoStyle();
                    }
                    else if (IsoTypes.Length > 0)
                    {
                        lastIsoStyle = IsoTypes[0];
                    }
                    else
                        return false;

                    // The '%' in the prompt resource is replaced with the suggested style.
                    EditorInput.PromptStringOptions stringOpts = new EditorInput.PromptStringOptions(Resources.ISO_SPLIT_POINTS_STYLE_PROMPT.Replace("%", lastIsoStyle));
                    stringOpts.AllowSpaces = true;

                    EditorInput.PromptResult result = m_Editor.GetString(stringOpts);
                    if (result.Status.Equals(EditorInput.PromptStatus.OK))
                    {
                        ISOType = result.StringResult;
                        if (string.IsNullOrEmpty(ISOType))
                        {
                            // Pressing Enter with no text accepts the suggestion.
                            ISOUIUtils.CurrentIsoRunType = lastIsoStyle;
                            break;
                        }
                        else if (string.Compare(ISOType, "?", StringComparison.Ordinal) == 0)
                        {
                            if (IsoTypes.Length > 0)
                            {
                                for (int ii = 0; ii < IsoTypes.Length; ii++)
                                {
                                    // "?" prints one type per line and then prompts again.
                                    m_Editor.WriteMessage(IsoTypes[ii] + "\n");
                                }
                            }
                        }
                        else
                        {
                            string curISOType = ISOType;

                            List<string> listISOTypes = new List<string>(IsoTypes);

                            // The check trims and ignores case on both sides, so " final " matches
                            // a type named "Final". The stored run type keeps the text as typed.
                            if (listISOTypes.ConvertAll<string>((string x) =>
                                {
                                    return x.Trim().ToUpper();

                                }).Contains(curISOType.Trim().ToUpper()))
                            {
                                // IsLastIsoRunType is true when the pick equals the suggestion,
                                // ignoring case. For example, typing "final" when the suggestion
                                // is "Final" sets it to true.
                                if (string.Compare(lastIsoStyle, curISOType, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    ISOUIUtils.IsLastIsoRunType = true;
                                }
                                else
                                {
                                    ISOUIUtils.IsLastIsoRunType = false;
                                }

                                ISOUIUtils.CurrentIsoRunType = curISOType;
                                break;
                            }
                            else
                            {
                                m_Editor.WriteMessage("Errors: Doesn't exist this ISO type\n");
                                return false;

                            }

                        }
                    }
                    else if (result.Status.Equals(EditorInput.PromptStatus.Cancel))
                    {
                        // Cancel keeps the current run type and returns true.
                        break;
                    }
                }
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Native exports from PnP3dIso.arx use the cdecl convention and Unicode strings, with the
        /// bool result marshalled as one byte. This one imports break points for a single line
        /// number.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"PnP3dIso.arx", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool importBreakPoints(string lineNumber, bool bPreCheck);

        /// <summary>
        /// Imports break points for every line, and its result decides whether the imported lines
        /// are listed.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"PnP3dIso.arx", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool importAllBreakPoints();

        /// <summary>
        /// Removes break points for one line number; its result is ignored.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"PnP3dIso.arx", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool removeBreakPoints(string lineNumber, bool bPreCheck);

        /// <summary>
        /// Removes every break point before a replace-all import.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"PnP3dIso.arx", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool removeAllBreakPoints();

        /// <summary>
        /// Imports a start point for one line, and its result decides whether the line is reported
        /// as added.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"PnP3dIso.arx", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool importStartPoint(string lineNumber);

        /// <summary>
        /// Imports start points for every line in a single native call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"PnP3dIso.arx", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool importAllStartPoints();

        /// <summary>
        /// Imports break points for the line numbers that match a comma-separated filter, then
        /// offers start points. "?" lists the cached lines and prompts again. "*" or an empty entry
        /// imports every line, and other input is matched term by term. Documents are saved only
        /// when the loop finishes normally, so Cancel or a cancelled Yes/No returns without saving.
        /// </summary>
        public static void arx_SplitPointsCLI()
        {
            try
            {
                // Clear the affected documents caching
                ClearAffectedDocuments();

                string filterInput = string.Empty;

                // 1. Ask for the filter logic expression.
                EditorInput.Editor m_Editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                // caching  P&ID tags
                List<string> cachingLines = ISOUIUtils.getCachingLineNumbers(false);
                // Without any cached line numbers there is nothing to match, so the command ends
                // here.
                if (cachingLines == null || cachingLines.Count <= 0)
                {
                    m_Editor.WriteMessage(Resources.ISO_SPLIT_POITNTS_PROMPT_NOTEXIST);
                    return;
                }
                do
                {
                    EditorInput.PromptStringOptions stringOpts = new EditorInput.PromptStringOptions(Resources.ISO_SPLIT_POINTS_PROMPT);

                    stringOpts.AllowSpaces = true;

                    EditorInput.PromptResult result = m_Editor.GetString(stringOpts);
                    if (result.Status == EditorInput.PromptStatus.OK)
                    {
                        filterInput = result.StringResult;
                        if (string.Compare(filterInput, "?", StringComparison.Ordinal) == 0)
                        {
                            m_Editor.WriteMessage(Resources.ISO_SPLIT_POINTS_PROMPT_QUESTION);
                            // The lines are joined as "A,B,C.\n", with commas between entries and
                            // a full stop after the last one.
                            for (int iCachingL = 0; iCachingL < cachingLines.Count; iCachingL++)
                            {
                                m_Editor.WriteMessage(cachingLines[iCachingL]);
                                if (iCachingL < cachingLines.Count - 1)
                                {
                                    m_Editor.WriteMessage(",");
                                }
                                else
                                {
                                    m_Editor.WriteMessage(".\n");
                                }
                            }
                        }
                        else if (string.Compare(filterInput, "*", StringComparison.Ordinal) == 0 || string.IsNullOrEmpty(filterInput))
                        {
                            if (cachingLines.Count.Equals(0))
                            {
                                m_Editor.WriteMessage(Resources.ISO_SPLIT_POINTS_PROMPT_UNMATCHED_MSG + "\n");
                                return;
                            }

                            // using wildcard all
                            // replace the break point confirm
                            bool? replace = GetYesNoOpt(Resources.ISO_SPLIT_POINTS_PROMPT_REPLACE);
                            // A null answer means the Yes/No prompt was cancelled, which ends the
                            // command before any import and without saving.
                            if (!replace.HasValue)
                            {
                                return;
                            }

                            if (replace.Equals(true))
                            {
                                removeAllBreakPoints();
                            }

                            if (importAllBreakPoints())
                            {
                                m_Editor.WriteMessage(Resources.ISO_SPLIT_POINTS_PROMPT_IMPORT);
                                for (int iCachingL = 0; iCachingL < cachingLines.Count; iCachingL++)
                                {
                                    m_Editor.WriteMessage(cachingLines[iCachingL]);
                                    if (iCachingL < cachingLines.Count - 1)
                                    {
                                        m_Editor.WriteMessage(",");
                                    }
                                    else
                                    {
                                        m_Editor.WriteMessage(".\n");
                                    }
                                }
                            }

                            // For start points, every cached start-point line name is used as its
                            // own filter term, so all of them are candidates.
                            addStartPoints(ISOUIUtils.getCachingLineNumbers(true));
                        }
                        else
                        {
                            if (cachingLines.Count.Equals(0))
                            {
                                m_Editor.WriteMessage(Resources.ISO_SPLIT_POINTS_PROMPT_UNMATCHED_MSG + "\n");
                                return;
                            }
                            // parse the filter logic expression
                            string splitLogicChar = ",";
                            // The split is on commas that do not follow a backslash, so an escaped
                            // comma stays inside its term. For example, "A*,B\,C" becomes ["A*",
                            // "B\,C"], and the backslash is kept.
                            string[] FilterArray = Regex.Split(filterInput, @"(?<!\\)" + "," + @"", RegexOptions.IgnoreCase);
                            List<string> matchedLineNumbers = null;
                            if (FilterArray != null && FilterArray.Length > 0)
                            {
                                bool noMatchedFilter = true;
                                bool matchedAll = true;
                                string matchedBreakPointsStr = string.Empty;
                                int totalMatched = 0;
                                // Every term is checked against every cached line.
                                // matchedLineNumbers keeps each matching line once, while
                                // totalMatched counts every hit, duplicates included.
                                for (int i = 0; i < FilterArray.Length; i++)
                                {
                                    foreach (string cachedLine in cachingLines)
                                    {
                                        if (ISOUIUtils.checkFilter(FilterArray[i].Trim(), cachedLine, true))
                                        {
                                            totalMatched++;
                                            noMatchedFilter = false;
                                            if (matchedLineNumbers == null)
                                            {
                                                matchedLineNumbers = new List<string>();
                                            }
                                            else if (matchedLineNumbers.Contains(cachedLine))
                                            {
                                                continue;
                                            }
                                            matchedLineNumbers.Add(cachedLine);
                                        }
                                    }
                                }

                                // This compares total hits with the number of terms. For example,
                                // with terms ["A*","Z"] where "A*" hits A1 and A2, the count is 2
                                // and not less than 2, so matchedAll stays true even though "Z"
                                // matched nothing.
                                if (totalMatched < FilterArray.Length)
                                {
                                    matchedAll = false;
                                }

                                if (noMatchedFilter.Equals(true))
                                {
                                    // With no matches at all, no break points change, but start
                                    // points are still offered below.
                                    m_Editor.WriteMessage(Resources.ISO_SPLIT_POINTS_PROMPT_UNMATCHED_MSG + "\n");
                                }
                                else
                                {
                                    if (matchedAll.Equals(false))
                                    {
                                        // The MATCHED_MSG resource has its '%' replaced with the
                                        // comma-joined list of matched lines.
                                        string unMatchedStr = Resources.ISO_SPLIT_POINTS_PROMPT_MATCHED_MSG;
                                        for (int iMbp = 0; iMbp < matchedLineNumbers.Count; iMbp++)
                                        {
                                            if (string.IsNullOrEmpty(matchedBreakPointsStr))
                                            {
                                                matchedBreakPointsStr = matchedLineNumbers[iMbp];
                                            }
                                            else
                                            {
                                                matchedBreakPointsStr = matchedBreakPointsStr + splitLogicChar + matchedLineNumbers[iMbp];
                                            }
                                        }
                                        m_Editor.WriteMessage(unMatchedStr.Replace("%", matchedBreakPointsStr) + "\n");
                                    }

                                    // do the operation
                                    bool replaceYesorNo = false;
                                    string logString = string.Empty;
                                    // Yes removes each matched line's existing break points before
                                    // importing, No only imports, and cancelling ends the command
                                    // without saving.
                                    bool? replace = GetYesNoOpt(Resources.ISO_SPLIT_POINTS_PROMPT_REPLACE);

                                    if (!replace.HasValue)
                                    {
                                        return;
                                    }

                                    // Each name here came from cachingLines, so the Contains check
                                    // always passes. The native results are ignored, and a line is
                                    // logged whether or not its import succeeded.
                                    foreach (string breakpontStr in matchedLineNumbers)
                                    {
                                        if (cachingLines.Contains(breakpontStr))
                                        {
                                            if (replace.Equals(true))
                                            {
                                                removeBreakPoints(breakpontStr, false);
                                            }
                                            importBreakPoints(breakpontStr, false);
                                            replaceYesorNo = true;
                                            if (string.IsNullOrEmpty(logString))
                                            {
                                                logString = breakpontStr;
                                            }
                                            else
                                            {
                                                logString = logString + splitLogicChar + breakpontStr;
                                            }
                                        }
                                    }

                                    if (replaceYesorNo.Equals(true))
                                    {
                                        string unMatchedStr = Resources.ISO_SPLIT_POINTS_PROMPT_MATCHED_MSG;
                                        m_Editor.WriteMessage(unMatchedStr.Replace("%", logString) + "\n");
                                    }
                                }

                                // When nothing matched, the list is still null here, so it is
                                // created before being refilled.
                                if (matchedLineNumbers == null)
                                {
                                    matchedLineNumbers = new List<string>();
                                }
                                matchedLineNumbers.Clear();
                                // The list is refilled with the trimmed filter terms, not the matched
                                // line numbers. addStartPoints then runs each term through
                                // checkFilter again against its own cached list.
                                matchedLineNumbers.AddRange(Array.ConvertAll(FilterArray, s => s.Trim()));


                                addStartPoints(matchedLineNumbers);
                            }
                        }
                    }
                    else if (result.Status == EditorInput.PromptStatus.Cancel)
                    {
                        return;
                    }
                } while (string.Compare(filterInput, "?", StringComparison.Ordinal) == 0);

                // This is reached only when the loop ends on a non-"?" entry, so every early
                // return skips the save.
                SaveAllAffectedDocs();
            }
            catch
            {
            }
            return;
        }

        /// <summary>
        /// Optionally add the start points based on the supplied line numbers.
        /// </summary>
        /// <param name="lines"></param>
        private static void addStartPoints(List<string> lines)
        {
            // The method matches each term against the cached start-point lines from
            // getCachingLineNumbers(true) and lists the unique matches. After a Yes, it imports a
            // start point for each match and reports the ones that succeeded. No or Cancel returns
            // without importing.
            string splitLogicChar = ",";
            // add start points
            EditorInput.Editor m_Editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            List<string> cachingLines = ISOUIUtils.getCachingLineNumbers(true);

            // caching P&ID tags
            if (cachingLines == null || cachingLines.Count <= 0)
            {
                m_Editor.WriteMessage(Resources.ISO_START_POINTS_NOTEXIST);
                return;
            }

            string matchedLineNumbersStr = string.Empty;
            List<string> matchedLineNumbers = null;
            bool isMatched = false;
            int countMatchedCount = 0;
            // countMatchedCount counts every hit from every term. For example, the terms
            // ["A*","B1"] against the cache [A1,A2,C1] give 2 hits and the matches [A1,A2].
            foreach (string line in lines)
            {
                foreach (string cachedLine in cachingLines)
                {
                    if (ISOUIUtils.checkFilter(line, cachedLine, true))
                    {
                        isMatched = true;
                        countMatchedCount++;

                        if (matchedLineNumbers == null)
                        {
                            matchedLineNumbers = new List<string>();
                        }

                        if (!matchedLineNumbers.Contains(cachedLine))
                        {
                            matchedLineNumbers.Add(cachedLine);
                        }
                    }
                }
            }

            // With nothing matched, the not-exist message is shown and no question is asked.
            if (matchedLineNumbers == null || matchedLineNumbers.Count <= 0)
            {

                m_Editor.WriteMessage(Resources.ISO_START_POINTS_NOTEXIST);
                return;
            }

            foreach (string mbp in matchedLineNumbers)
            {
                if (string.IsNullOrEmpty(matchedLineNumbersStr))
                {
                    matchedLineNumbersStr = mbp;
                }
                else
                {
                    matchedLineNumbersStr = matchedLineNumbersStr + splitLogicChar + mbp;
                }
            }

            // The AVAILABLE resource is a composite format string, with {0} filled by the
            // comma-joined matches.
            m_Editor.WriteMessage(string.Format(Resources.ISO_START_POINTS_AVAILABLE_PROMPT, matchedLineNumbersStr) + "\n");

            // start points add confirm
            bool? startPoint = GetYesNoOpt(Resources.ISO_START_POINTS_ADD_PROMPT);

            if (!startPoint.HasValue)
            {
                return;
            }

            if (startPoint.Equals(true))
            {
                bool start_Yes_Or_No = false;
                string start_Yes_Or_No_MF = string.Empty;
                foreach (string mbp in matchedLineNumbers)
                {
                    // Only lines where the native call returns true go into the confirmation list.
                    if (importStartPoint(mbp))
                    {
                        start_Yes_Or_No = true;
                        if (string.IsNullOrEmpty(start_Yes_Or_No_MF))
                        {
                            start_Yes_Or_No_MF = mbp;
                        }
                        else
                        {
                            start_Yes_Or_No_MF = start_Yes_Or_No_MF + splitLogicChar + mbp;
                        }
                    }
                }

                // As with break points, this compares hits with terms rather than counting the
                // terms that matched. With 3 terms and 2 hits, the matched list is printed.
                if (isMatched && countMatchedCount < lines.Count)
                {
                    string strFormat = Resources.ISO_SPLIT_POINTS_PROMPT_MATCHED_MSG;
                    m_Editor.WriteMessage(strFormat.Replace("%", matchedLineNumbersStr) + "\n");
                }

                if (!isMatched)
                {
                    m_Editor.WriteMessage(Resources.ISO_START_POINTS_NOTEXIST);
                }

                // start points add confirm
                if (start_Yes_Or_No)
                {
                    m_Editor.WriteMessage(string.Format(Resources.ISO_START_POINTS_ADD_CONFIRM, start_Yes_Or_No_MF) + "\n");
                }
                return;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Asks a Yes/No question with Yes as the default. It returns true or false for an OK
        /// status, and null for Cancel or any other non-OK status, which callers treat as
        /// abandoning the command.
        /// </summary>
        private static bool? GetYesNoOpt(string prompt)
        {
            bool? val = null;
            EditorInput.PromptKeywordOptions keywordOpts = new EditorInput.PromptKeywordOptions(prompt);

            keywordOpts.AllowNone = true;

            // The first argument is the global name that comes back in StringResult, and the
            // second is the localized display text.
            keywordOpts.Keywords.Add("Yes", Resources.OPT_YES);
            keywordOpts.Keywords.Add("No", Resources.OPT_NO);

            string defVal = "Yes";
            keywordOpts.Keywords.Default = defVal;

            EditorInput.PromptResult result = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetKeywords(keywordOpts);
            if (result.Status == EditorInput.PromptStatus.OK)
            {
                if (result.StringResult.Equals("Yes"))
                {
                    val = true;
                }
                else if (result.StringResult.Equals("No"))
                {
                    val = false;
                }
            }
            else
            {
                return val;
            }
            return val;
        }

        /// <summary>
        /// Queues an AutoCAD QSave in every document listed in ISOUIUtils.AffectedDocs. The "_."
        /// prefix calls the English built-in command name, and "\r" acts as Enter. The commands run
        /// when each document processes its queued input, not during this call.
        /// </summary>
        private static void SaveAllAffectedDocs()
        {
            foreach (Autodesk.AutoCAD.ApplicationServices.Document acadDoc in ISOUIUtils.AffectedDocs)
            {
                acadDoc.SendStringToExecute("_.QSave\r", false, false, false);
            }
        }

        /// <summary>
        /// Emptying the shared list at the start of a split-points run means the final save covers
        /// only documents added to the list after this point.
        /// </summary>
        private static void ClearAffectedDocuments()
        {
            if (ISOUIUtils.AffectedDocs != null && ISOUIUtils.AffectedDocs.Count > 0)
            {
                ISOUIUtils.AffectedDocs.Clear();
            }
        }
    }
}
