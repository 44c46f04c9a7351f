/*
 * Fills the property dictionary carried by an information-needed event with facts about the
 * current plant project. PrjEvent casts the event's property bag to a Dictionary<string, object>
 * and passes that one dictionary through five helpers in a fixed order: project type, general
 * settings, shared pick lists, validation settings, then file counts. Every helper shown adds a
 * key only when it is absent, so a value already in the dictionary is never overwritten and Add
 * never throws on a duplicate. A single try around all five calls means an exception in one helper
 * skips the helpers after it.
 */
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class PnIDCIPProject
{
    /// <summary>
    /// Handles the event by filling args.Properties in place. If the property bag is not a
    /// Dictionary&lt;string, object&gt;, the first cast throws and the catch returns with nothing
    /// added.
    /// </summary>
    public static void PrjEvent(object sender, CIPInformationNeededEventArgs args)
    {
        // No data is collected unless the logger reports that it is operational.
        if (PnPCIPLogger.IsADPOperational())
        {
            try
            {
                // add Project Part Type
                ProjectType((Dictionary<string, object>)args.Properties);

                // add General settings
                GeneralSetting((Dictionary<string, object>)args.Properties);

                // add Shared picklist info
                AddSharedPickListsInfo((Dictionary<string, object>)args.Properties);

                // add Validation Settings
                ValidationSettings((Dictionary<string, object>)args.Properties);

                // add count of each project file item type in each project part
                AddFileInfo((Dictionary<string, object>)args.Properties);
            }
            catch (Exception)
            {
                // The exception is swallowed. Keys added before the failing helper stay in the
                // dictionary, and the helpers after it do not run.
                return;
            }
        }
    }

    /// <summary>
    /// Adds the P&amp;ID part's settings: five validation states and fifteen report-error states.
    /// All of them are skipped unless a part named "PnId" exists and is a PnIdProject.
    /// </summary>
    private static void ValidationSettings(Dictionary<string, object> record)
    {
        if (record != null)
        {
            Project project = PlantApplication.ProjectPart("PnId");
            if (null != project)
            {
                // The "as" cast yields null for any other project type, and then no keys are
                // added.
                PnIdProject pp = project as PnIdProject;
                if (null != pp)
                {
                    if (!record.ContainsKey("PNID.PRJ.VALSETTINGS.ARCHIVEPRJ"))
                        record.Add("PNID.PRJ.VALSETTINGS.ARCHIVEPRJ", pp.GetValidationState(ValidationState.VS_ARCCONS));

                    if (!record.ContainsKey("PNID.PRJ.VALSETTINGS.REPORT"))
                        record.Add("PNID.PRJ.VALSETTINGS.REPORT", pp.GetValidationState(ValidationState.VS_REPORT));

                    if (!record.ContainsKey("PNID.PRJ.VALSETTINGS.REFRESHPRJ"))
                        record.Add("PNID.PRJ.VALSETTINGS.REFRESHPRJ", pp.GetValidationState(ValidationState.VS_REFRESH));

                    if (!record.ContainsKey("PNID.PRJ.VALSETTINGS.LOADPRJ"))
                        record.Add("PNID.PRJ.VALSETTINGS.LOADPRJ", pp.GetValidationState(ValidationState.VS_DBLOAD));

                    if (!record.ContainsKey("PNID.PRJ.VALSETTINGS.PLOTPUBLISH"))
                        record.Add("PNID.PRJ.VALSETTINGS.PLOTPUBLISH", pp.GetValidationState(ValidationState.VS_PLTPUB));

                    // Report-error states are looked up by the enum member's name, for example the
                    // string "RES_SIZEMISMATCH", rather than by the enum value itself.
                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.SIZEMISMATCH"))
                        record.Add("PNID.PRJ.REPORTERR.SIZEMISMATCH", pp.GetReportErrorStateString(ReportErrorState.RES_SIZEMISMATCH.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.SPECMISMATCH"))
                        record.Add("PNID.PRJ.REPORTERR.SPECMISMATCH", pp.GetReportErrorStateString(ReportErrorState.RES_SPECMISMATCH.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.NONTERMINATINGLINE"))
                        record.Add("PNID.PRJ.REPORTERR.NONTERMINATINGLINE", pp.GetReportErrorStateString(ReportErrorState.RES_NONTERMINATINGLINE.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.APPARENTCONNECTION"))
                        record.Add("PNID.PRJ.REPORTERR.APPARENTCONNECTION", pp.GetReportErrorStateString(ReportErrorState.RES_APPARENTCONNECTION.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.FLOWDIRECTIONCONFLICT"))
                        record.Add("PNID.PRJ.REPORTERR.FLOWDIRECTIONCONFLICT", pp.GetReportErrorStateString(ReportErrorState.RES_FLOWDIRECTIONCONFLICT.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.ORPHANEDANNOTATION"))
                        record.Add("PNID.PRJ.REPORTERR.ORPHANEDANNOTATION", pp.GetReportErrorStateString(ReportErrorState.RES_ORPHANEDANNOTATION.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.UNRESOLVEDOFFPAGEARROW"))
                        record.Add("PNID.PRJ.REPORTERR.UNRESOLVEDOFFPAGEARROW", pp.GetReportErrorStateString(ReportErrorState.RES_UNRESOLVEDOFFPAGEARROW.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.ALLENTITIES"))
                        record.Add("PNID.PRJ.REPORTERR.ALLENTITIES", pp.GetReportErrorStateString(ReportErrorState.RES_ALLENTITIES.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.LINE"))
                        record.Add("PNID.PRJ.REPORTERR.LINE", pp.GetReportErrorStateString(ReportErrorState.RES_LINE.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.POLYLINE"))
                        record.Add("PNID.PRJ.REPORTERR.POLYLINE", pp.GetReportErrorStateString(ReportErrorState.RES_POLYLINE.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.CIRCLE"))
                        record.Add("PNID.PRJ.REPORTERR.CIRCLE", pp.GetReportErrorStateString(ReportErrorState.RES_CIRCLE.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.ANNOTATION"))
                        record.Add("PNID.PRJ.REPORTERR.ANNOTATION", pp.GetReportErrorStateString(ReportErrorState.RES_ANNOTATION.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.BLOCK"))
                        record.Add("PNID.PRJ.REPORTERR.BLOCK", pp.GetReportErrorStateString(ReportErrorState.RES_BLOCK.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.FLIPPEDREDUCER"))
                        record.Add("PNID.PRJ.REPORTERR.FLIPPEDREDUCER", pp.GetReportErrorStateString(ReportErrorState.RES_FLIPPEDREDUCER.ToString()));

                    if (!record.ContainsKey("PNID.PRJ.REPORTERR.NONREDUCINGREDUCER"))
                        record.Add("PNID.PRJ.REPORTERR.NONREDUCINGREDUCER", pp.GetReportErrorStateString(ReportErrorState.RES_NONREDUCINGREDUCER.ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Records one file count per project part. The key is built from the part's upper-cased name,
    /// so a part named "Piping" gives "PNID.PRJ.FILES.PIPING", holding the number of items of that
    /// part's file item type.
    /// </summary>
    private static void AddFileInfo(Dictionary<string, object> record)
    {
        if (record != null)
        {
            PlantProject plantProject = PlantApplication.CurrentProject;
            if (null != plantProject)
            {
                foreach (Project pp in plantProject.ProjectParts)
                {
                    string itemTypeDescription = plantProject.ProjectPartName(pp);
                    // Parts with a null or empty name produce no key.
                    if (string.IsNullOrEmpty(itemTypeDescription))
                        continue;

                    string keyName = "PNID.PRJ.FILES." + itemTypeDescription.ToUpper();
                    // An existing key skips the whole part, including the spec count below, so a
                    // value set earlier is kept.
                    if (record.ContainsKey(keyName))
                        continue;

                    List<PnPProjectItem> items = pp.GetProjectItemsByType(pp.ProjectFileItemType);
                    record.Add(keyName, items.Count);

                    // for specification case, show count of spec items contained
                    if (string.Compare(itemTypeDescription, "Piping", true) == 0)
                    {
                        // Only a part whose name matches "Piping", ignoring case, also gets a
                        // count of its "SPEC" items, stored under a single fixed key.
                        keyName = "PNID.PRJ.FILES.SPEC";
                        if (!record.ContainsKey(keyName))
                        {
                            List<PnPProjectItem> specDisplayItems = pp.GetProjectItemsByType("SPEC");
                            record.Add(keyName, specDisplayItems.Count);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the shared pick list count, read from the "PnId" part, or from the "Piping" part
    /// when the first lookup yields null.
    /// </summary>
    private static void AddSharedPickListsInfo(Dictionary<string, object> record)
    {
        if (record != null)
        {
            PlantProject plantProject = PlantApplication.CurrentProject;
            if (null != plantProject)
            {
                Project pp = plantProject.ProjectParts["PnId"];
                if (null == pp)
                {
                    pp = plantProject.ProjectParts["Piping"];
                }

                if (null != pp)
                {
                    if (!record.ContainsKey("PNID.PRJ.GENSETTINGS.SHAREDSELECTIONLIST"))
                    {
                        // A failure while reading SharedPickListCount only leaves this key out; it
                        // does not reach PrjEvent's catch, so ValidationSettings and AddFileInfo
                        // still run.
                        try
                        {
                            record.Add("PNID.PRJ.GENSETTINGS.SHAREDSELECTIONLIST", pp.SharedPickListCount);
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
        }
    }
}
