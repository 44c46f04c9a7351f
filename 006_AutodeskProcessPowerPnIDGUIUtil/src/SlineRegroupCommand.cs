/*
 * Assigns line segments that the user picks in a P&ID drawing to one existing linear-service line
 * group. A CommandWorker bound to the active document checks for a current project and the P&ID
 * data links manager. It then collects the tagged line groups and sorts them by tag, asks for the
 * segments, and asks for the target group by dialog or command-line prompt. It finally writes the
 * assignments while holding a project file lock. The sort must come before the prompt, because the
 * prompt looks tags up by binary search with the same comparer. The four expected exceptions are
 * caught and reported as resource-string messages on the editor.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public static class SlineRegroupCommand
    {
        /// <summary>
        /// Chooses dialog or command-line group selection from the CMDDIA and CMDACTIVE checks in
        /// isUsingDialogs.
        /// </summary>
        public static void runSlineRegroup(string helpTopic)
        {
            var worker = new CommandWorker(helpTopic);
            worker.runWorker(CommandTools.isUsingDialogs());
        }

        /// <summary>
        /// Always takes the command-line path, whatever CMDDIA says.
        /// </summary>
        public static void runSlineRegroupCLI(string helpTopic)
        {
            var worker = new CommandWorker(helpTopic);
            worker.runWorker(false);
        }


        #region CommandWorker

        /// <summary>
        /// Reads the database and editor when it is constructed, so it works on whichever document
        /// was active at that moment.
        /// </summary>
        private class CommandWorker
        {
            /// <summary>
            /// Shared by all workers; messages are looked up by id from the resources tied to the
            /// SlineRegroupCommand type.
            /// </summary>
            private static readonly ResourceManager m_rm =
                new ResourceManager(typeof(SlineRegroupCommand));

            private Database m_database;
            private Editor m_editor;
            private string m_helpTopic;

            public CommandWorker(string helpTopic)
            {
                Document acActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                m_database = acActiveDocument.Database;
                m_editor = acActiveDocument.Editor;

                m_helpTopic = helpTopic;
            }

            /// <summary>
            /// Runs the steps in this order: project check, data links manager, group collection
            /// and sort, segment selection, group choice, then assignment. An early return after
            /// any empty result skips the later steps.
            /// </summary>
            public void runWorker(bool useDialog)
            {
                try
                {
                    // This check comes first, so a missing project is reported before the P&ID
                    // project part is looked up.
                    CommandTools.requireCurrentProject();

                    DataLinksManager dlm = CommandTools.getRequiredPnIdDataLinksManager();

                    // The using block disposes the manager on the early returns and on the caught
                    // exceptions alike.
                    using (var lgm = new LineGroupManager(dlm))
                    {
                        uint failures;
                        var items = new List<LineGroupTools.LGInfo>();

                        // Fails only when not one linear-service group has a usable tag; the list
                        // is then empty.
                        if (!LineGroupTools.collectLineGroups(out failures, ref items, dlm, lgm))
                        {
                            writeLineId("IDS_SLINEREGROUP_NO_COMPLETE_LINE_GROUP_TAGS");
                            return;
                        }

                        // Required by promptLineGroup, which binary-searches this list with the
                        // same ordinal comparer; an unsorted list could make existing tags look
                        // missing. It also puts the dialog list in tag order.
                        items.Sort(LineGroupTools.LGInfo.LineGroupTagComparer);

                        int[] lineSegIds = LineGroupTools.selectLineSegments(out failures, m_editor, m_database.TransactionManager, dlm, lgm,
                                                                             getString("IDS_SLINEREGROUP_MESSAGE_FOR_ADDING"),
                                                                             getString("IDS_SLINEREGROUP_MESSAGE_FOR_REMOVAL"));

                        // Empty when the user cancels the selection, or when none of the picked
                        // objects resolved to a row id.
                        if (lineSegIds.Length == 0)
                        {
                            writeLineId("IDS_SLINEREGROUP_NO_LINE_SEGMENTS_SELECTED");
                            return;
                        }

                        var selected = new LineGroupTools.LGInfo();

                        if (useDialog)
                        {
                            selected = LineGroupTools.selectLineGroup(items, m_helpTopic);
                        }
                        else
                        {
                            selected = LineGroupTools.promptLineGroup(m_editor, items,
                                                                      getString("IDS_SLINEREGROUP_PROMPT_ENTER_LINE_GROUP_TAG"),
                                                                      getString("IDS_SLINEREGROUP_CANNOT_FIND_LINE_GROUP_TAG"));
                        }

                        // Both selection paths return RowId -1 on cancel, and the prompt path also
                        // returns it for an unknown tag; nothing is assigned then.
                        if (selected.RowId == -1) return; // cancel

                        uint alreadyInGroup;

                        // Can throw CannotLockCurrentProjectException, which is handled by the
                        // first catch below.
                        uint assigned = LineGroupTools.assignLineSegmentsToGroup(out alreadyInGroup, out failures, lgm, lineSegIds, selected);

                        // The count is substituted into the resource string's {0} placeholder.
                        if (alreadyInGroup > 0)
                        {
                            writeLine(string.Format(getString("IDS_SLINEREGROUP_ASSIGNMENT_SKIPPED_ALREADY_IN_LINE_GROUP"), alreadyInGroup));
                        }

                        // if nothing was assigned, let the user know
                        if (assigned == 0) writeLineId("IDS_SLINEREGROUP_NO_LINE_SEGMENTS_REGROUPED");
                    }
                }
                catch (LineGroupTools.CannotLockCurrentProjectException)
                {
                    // Each catch maps one expected exception to a message; any other exception is
                    // not caught here.
                    writeLineId("IDS_SLINEREGROUP_CANNOT_LOCK_CURRENT_PROJECT");
                }
                catch (CommandTools.NoCurrentProjectException)
                {
                    writeLineId("IDS_SLINEREGROUP_NO_CURRENT_PROJECT");
                }
                catch (CommandTools.NoPnIDDataLinksManagerException)
                {
                    writeLineId("IDS_SLINEREGROUP_NO_PNID_DATALINKSMANAGER");
                }
                catch (CommandTools.NoPnIDProjectPartException)
                {
                    writeLineId("IDS_SLINEREGROUP_NO_PNID_COMPONENT");
                }
            }

            /// <summary>
            /// ResourceManager.GetString returns null for an unknown id, which writeLine then
            /// prints as an empty line.
            /// </summary>
            private static string getString(string id)
            {
                return m_rm.GetString(id);
            }

            /// <summary>
            /// The leading newline starts each message on its own command-line row; nothing is
            /// written when there is no editor.
            /// </summary>
            private void writeLine(string message)
            {
                if (m_editor != null)
                    m_editor.WriteMessage(string.Format("\n{0}", message));
            }

            private void writeLineId(string id)
            {
                writeLine(getString(id));
            }
        }

        #endregion


        #region LineGroupTools

        private static class LineGroupTools
        {
            #region exceptions

            /// <summary>
            /// Thrown by assignLineSegmentsToGroup when no project lock is obtained, before any
            /// segment is changed.
            /// </summary>
            public class CannotLockCurrentProjectException : Exception
            {
                public CannotLockCurrentProjectException(string message) : base(message) {}
            }

            #endregion

            #region container for line group name and LineGroupId

            /// <summary>
            /// Pairs a group's tag with its row id; RowId -1 is the value the selection methods use
            /// for "no group chosen".
            /// </summary>
            public class LGInfo
            {
                /// <summary>
                /// One comparer instance serves every sort and search.
                /// </summary>
                private static readonly LGTagComparer m_lgtcomp = new SlineRegroupCommand.LineGroupTools.LGTagComparer();
                public string LineGroupTag { get; set; }
                public int RowId { get; set; }

                public static LGTagComparer LineGroupTagComparer
                {
                    get { return m_lgtcomp; }
                }

                /// <summary>
                /// Ordinal and case-sensitive: "L-10" sorts before "L-2" because '1' &lt; '2', and
                /// "Z" before "a". A null other returns -1, so it sorts after this item.
                /// </summary>
                public int compareLineGroupTag(LGInfo other)
                {
                    if (other == null) return -1;
                    return string.Compare(LineGroupTag, other.LineGroupTag, StringComparison.Ordinal);
                }
            }

            #endregion

            #region comparer for LGInfo

            public class LGTagComparer : IComparer<LGInfo>
            {
                #region IComparer<LGInfo> Members

                /// <summary>
                /// Nulls sort last: (null, x) gives 1, (x, null) gives -1, and two nulls are equal.
                /// </summary>
                public int Compare(LGInfo lhs, LGInfo rhs)
                {
                    if (lhs == null)
                    {
                        if (rhs == null)
                        {
                            return 0;
                        }
                        return 1;
                    }
                    if (rhs == null)
                    {
                        return -1;
                    }
                    return lhs.compareLineGroupTag(rhs);
                }

                #endregion
            }

            #endregion

            #region public methods

            /// <summary>
            /// Returns the number of segments newly added. Example: ids {5,7,7,9} with 5 already in
            /// the group gives alreadyInGroup 1; the second 7 is skipped silently; 7 and 9 are set,
            /// so 2 is returned if both Set calls succeed.
            /// </summary>
            public static uint assignLineSegmentsToGroup(out uint alreadyInGroup, out uint failures, LineGroupManager lgm, int[] lineSegIds,
                                                         LGInfo selected)
            {
                alreadyInGroup = 0;
                failures = 0;

                int rowId = selected.RowId;
                uint assignedCt = 0;

                // get the list of line segments currently assigned to the line group
                var existing = new HashSet<int>();
                // Snapshot of the group's current member row ids, taken before the lock, used only
                // to skip members already in the group.
                var alreadyGrouped = new LinkedList<int>(lgm.LineRowIds(rowId));
                foreach (int id in alreadyGrouped)
                    existing.Add(id);

                // if any of the selected segments are in the list, no need to reassign them to the line group
                var selectedSet = new HashSet<int>();

                // The lock is held around every Set call and released when the using block ends.
                using (FileLock flock = PnPCommonUtilClass.TryGetProjectLockWithRetry(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle,
                                                                                      PlantApplication.CurrentProject))
                {
                    // A null lock means it was not obtained; throwing here leaves the group
                    // unchanged.
                    if (flock == null)
                        throw new CannotLockCurrentProjectException(null);

                    foreach (int id in lineSegIds)
                    {
                        if (existing.Contains(id))
                        {
                            ++alreadyInGroup;
                            continue;
                        }
                        // Repeated ids in the input count neither as already grouped nor as
                        // failures.
                        if (selectedSet.Contains(id)) continue;
                        selectedSet.Add(id);
                        // The id is added to selectedSet first, so a failed Set is counted once
                        // and not retried for a later duplicate.
                        try
                        {
                            lgm.Set(rowId, id);
                            ++assignedCt;
                        }
                        catch
                        {
                            ++failures;
                        }
                    }
                }

                return assignedCt;
            }

            /// <summary>
            /// Fills items with one entry per linear-service group that has a usable Tag. It
            /// returns true when at least one entry was added; failures counts groups whose
            /// properties threw.
            /// </summary>
            public static bool collectLineGroups(out uint failures, ref List<LGInfo> items, DataLinksManager dlm, LineGroupManager lgm)
            {
                failures = 0;
                // Clearing means a reused list holds only this call's results.
                items.Clear();

                // Only the "Tag" property is requested, so a valid result has exactly one value.
                var propNames = new System.Collections.Specialized.StringCollection();
                propNames.Add("Tag");

                // Only LinearService groups are candidates.
                var lgrids = new LinkedList<int>(lgm.GroupIds(GroupType.LinearService));

                foreach (int lgrid in lgrids)
                {
                    try
                    {
                        var propValues = dlm.GetProperties(lgrid, propNames, true);
                        if (propValues.Count != propNames.Count) continue;

                        string tag = propValues[0];
                        if (string.IsNullOrEmpty(tag)) continue;
                        // Tags that are empty or contain '?' are skipped without counting as
                        // failures.
                        if (tag.Contains("?")) continue;


                        var tmp = new LGInfo();
                        tmp.RowId = lgrid;
                        tmp.LineGroupTag = propValues[0];

                        items.Add(tmp);
                    }
                    catch
                    {
                        // A group whose properties could not be read is counted and left out; the
                        // loop goes on.
                        ++failures;
                    }
                }

                return (items.Count > 0);
            }

            /// <summary>
            /// Returns RowId -1 on cancel, on empty input or on an unknown tag; otherwise the found
            /// group's row id. The returned object carries no tag.
            /// </summary>
            public static LGInfo promptLineGroup(Editor editor, List<LGInfo> lineGroups, string promptString, string messageForMissing)
            {
                var result = new LGInfo();
                result.RowId = -1;

                var pso = new PromptStringOptions(promptString);
                // With AllowSpaces, the space bar does not end input, so tags containing spaces
                // can be typed.
                pso.AllowSpaces = true;
                PromptResult pr = editor.GetString(pso);
                if (pr.Status == PromptStatus.OK)
                {
                    string tagName = pr.StringResult.Trim();

                    // After trimming, the lookup is an exact, case-sensitive match against the
                    // sorted list; "l-1" will not find "L-1".
                    if (!string.IsNullOrEmpty(tagName))
                    {
                        // at this point, we need to lookup the tag value in the lineGroups collection
                        int index = lineGroups.BinarySearch(new LGInfo {LineGroupTag = tagName}, LGInfo.LineGroupTagComparer);
                        // if we can't find it, let the user know
                        if (index < 0)
                        {
                            // messageForMissing is used as a format string, with the typed tag as
                            // {0}.
                            editor.WriteMessage(string.Format(messageForMissing, tagName));
                        }
                        else
                        {
                            result.RowId = lineGroups[index].RowId;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Shows the list in a modal window. On OK it returns the chosen list item itself;
            /// otherwise it returns a new LGInfo with RowId -1.
            /// </summary>
            static public LGInfo selectLineGroup(ICollection<LGInfo> lineGroups, string helpTopic)
            {
                var tmp = new LGInfo();

                var window = new SelectLineGroupWindow(helpTopic);
                window.LineGroupList.ItemsSource = lineGroups;
                // ShowModalWindow returns a nullable bool, so both false and null count as cancel.
                if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(window) == true)
                {
                    tmp = window.LineGroupList.SelectedItem as LGInfo;
                }
                else
                {
                    tmp.RowId = -1;
                }
                return tmp;
            }

            /// <summary>
            /// Select the line segments to be assigned to a given line group.
            /// </summary>
            /// <param name="failures">number of line segments that could not be added</param>
            /// <param name="editor">user to interact with</param>
            /// <param name="transMgr">open/close transaction manager</param>
            /// <param name="dlm">datalinks manager</param>
            /// <param name="lgm">line group manager</param>
            /// <param name="messageForAdding">message to interact with user</param>
            /// <param name="messageForRemoval">message to interact with user</param>
            static public int[] selectLineSegments(out uint failures, Editor editor, TransactionManager transMgr, DataLinksManager dlm,
                                                   LineGroupManager lgm,
                                                   string messageForAdding, string messageForRemoval)
            {
                // Returns the data-link row ids of the picked line segments, an empty array if the
                // prompt is not OK. Objects that are not line segments, or that have no row id,
                // are counted in failures.
                failures = 0;
                var ids = new List<int>();

                var pso = new PromptSelectionOptions();
                pso.MessageForAdding = messageForAdding;
                pso.MessageForRemoval = messageForRemoval;
                // Objects on locked layers are refused at pick time, not counted as failures.
                pso.RejectObjectsOnLockedLayers = true;
                pso.SingleOnly = false;

                RXClass rtClass = RXObject.GetClass(typeof(LineSegment));
                // Filters by the DXF name of the LineSegment runtime class, so the prompt only
                // accepts that entity type.
                SelectionFilter filter = new SelectionFilter(new[] {new TypedValue((Int32) DxfCode.Start, rtClass.DxfName)});

                PromptSelectionResult psr = editor.GetSelection(pso, filter);
                if (psr.Status == PromptStatus.OK)
                {
                    ObjectId[] ids2 = psr.Value.GetObjectIds();
                    // An open-close transaction, used only to open each picked object for read and
                    // test its type.
                    using (var ot = transMgr.StartOpenCloseTransaction())
                    {
                        foreach (ObjectId tid in ids2)
                        {
                            LineSegment ls = ot.GetObject(tid, OpenMode.ForRead) as LineSegment;
                            // Objects that do not open as LineSegment are counted and skipped.
                            if (ls == (LineSegment) null)
                            {
                                ++failures;
                                continue;
                            }
                            // get the PnP Id for this line segment
                            int id = -1;
                            // An exception leaves id at -1, so the segment is also dropped by the
                            // check below.
                            try
                            {
                                id = dlm.FindAcPpRowId(tid);
                            }
                            catch
                            {
                                ++failures;
                            }
                            if (id == -1)
                            {
                                ++failures;
                                continue;
                            }
                            ids.Add(id);
                        }
                    }
                }
                return ids.ToArray();
            }

            #endregion
        }

        #endregion


        private static class CommandTools
        {
            /// <summary>
            /// Throws NoPnIDDataLinksManagerException if the PnId data links manager can't be located
            /// </summary>
            public static DataLinksManager getRequiredPnIdDataLinksManager()
            {
                // Looks up the project part registered under "PnId"; a null part and a null
                // manager raise different exceptions, so the user sees which one is missing.
                Autodesk.ProcessPower.ProjectManager.Project prj = PlantApplication.ProjectPart("PnId");
                if (prj == null)
                {
                    throw new NoPnIDProjectPartException(null);
                }
                DataLinksManager dlm = prj.DataLinksManager;
                if (dlm == null)
                {
                    throw new NoPnIDDataLinksManagerException(null);
                }
                return dlm;
            }

            /// <summary>
            /// True only when CMDDIA is nonzero and no script or AutoLISP is running. Example:
            /// CMDACTIVE 5 gives 5 &amp; 36 = 4, so false; CMDACTIVE 1 gives 0, so true. If reading
            /// CMDDIA throws, the result is false; if reading CMDACTIVE throws, the CMDDIA result
            /// stands.
            /// </summary>
            public static bool isUsingDialogs()
            {
                bool usingDialogs = false;
                try
                {
                    usingDialogs = ((Int16) Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDDIA") != 0);
                }
                catch
                {
                }

                if (!usingDialogs) return false;

                try
                {
                    // CMDACTIVE bits: 4 = script, 32 = AutoLISP
                    usingDialogs =
                        ((Int16) Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDACTIVE") & 36) == 0;
                }
                catch
                {
                }
                return usingDialogs;
            }

            /// <summary>
            /// Throws NoCurrentProjectException when no Plant project is open; runWorker calls it
            /// before any other project access.
            /// </summary>
            public static void requireCurrentProject()
            {
                if (PlantApplication.CurrentProject == null)
                    throw new NoCurrentProjectException(null);
            }


            #region exceptions

            /// <summary>
            /// Each exception type exists only so that runWorker can map it to its own message; the
            /// message argument is always null here.
            /// </summary>
            public class NoCurrentProjectException : Exception
            {
                public NoCurrentProjectException(string message) : base(message) {}
            }

            public class NoPnIDDataLinksManagerException : Exception
            {
                public NoPnIDDataLinksManagerException(string message) : base(message) {}
            }


            public class NoPnIDProjectPartException : Exception
            {
                public NoPnIDProjectPartException(string message) : base(message) {}
            }

            #endregion
        }
    }
}
