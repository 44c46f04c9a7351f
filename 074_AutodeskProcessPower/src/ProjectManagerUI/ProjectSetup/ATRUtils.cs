/*
 * Sorts dotted property names into two settings tables held by ATRSettingsMgr. Names that start
 * with the line-group class become new numbered rows in the attribute table, and the rest are
 * merged into the BOM attribute list. WriteAttributes splits one input list and hands each part to
 * its writer. Each writer strips spaces from the names and calls SaveAllChanges when bSave is
 * true. GetAttributeId and GetProperty search the attribute table in opposite directions, ignoring
 * case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.PnP3dIsoUI;
using static Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class ATRUtils
    {
        public const string PipeLineGroupClass = "P3dLineGroup";

        private const string AtrPrefix = "Attribute";

        public static void WriteBOMAttributes(HashSet<string> newAtrs, bool bSave = true)
        {
            if (newAtrs == null || newAtrs.Count <= 0) return;

            // Spaces are removed before merging, so "Pipe Run.Size" and "PipeRun.Size" collapse
            // into one entry; the set also drops exact duplicates, comparing case-sensitively.
            newAtrs = new(newAtrs.Select(atr => atr.Replace(" ", "")));

            List<string> currentAtrs = [];
            foreach (object atr in ATRSettingsMgr.BomAttributesTable)
                currentAtrs.Add(atr.ToString());

            if (currentAtrs.Count > 0)
                newAtrs.UnionWith(currentAtrs);

            // The table is cleared and refilled from the union, so existing entries survive, but
            // the new order is whatever order the set enumerates.
            ATRSettingsMgr.BomAttributesTable.Clear();
            ATRSettingsMgr.BomAttributesTable.AddRange(newAtrs.ToList());

            if (bSave)
                ATRSettingsMgr.SaveAllChanges();
        }

        public static void WritePipeLineGroupAttributes(List<string> newAtrs, bool bSave = true)
        {
            if (newAtrs == null || newAtrs.Count <= 0)
                return;

            newAtrs = newAtrs.Select(atr => atr.Replace(" ", "")).ToList();

            List<ATRData> currentAtrs = [];
            foreach (ATRData atr in ATRSettingsMgr.ATRTable)
                if (atr != null) currentAtrs.Add(atr);

            // New ids continue after the count of non-null rows; with 3 existing rows, the first
            // added entry gets id 4.
            int id = currentAtrs.Count + 1;
            newAtrs?.ForEach(a =>
            {
                // A name that already exists in the table, ignoring case, is skipped.
                if (currentAtrs.Any(ca => string.Compare(ca.Property, a, StringComparison.OrdinalIgnoreCase) == 0))
                    return;

                // Only names that start with the class name (case-sensitive) and contain a dot are
                // added; any other name is dropped without notice.
                if (a.StartsWith(PipeLineGroupClass, StringComparison.Ordinal) && a.Contains("."))
                {
                    ATRData newData = new(id) { Property = a };
                    ATRSettingsMgr.ATRTable.Add(newData);
                    id++;
                }
            });

            if (bSave)
                ATRSettingsMgr.SaveAllChanges();
        }

        public static void WriteAttributes(List<string> props, bool bSave = true)
        {
            if (props == null || props.Count <= 0)
                return;

            List<string> modelProps = [];
            HashSet<string> bomProps = [];
            props.ForEach(p =>
            {
                // Names without a dot go to neither table.
                if (!p.Contains(".")) return;

                // The prefix check is case-sensitive, so "p3dLineGroup.X" is routed to the BOM
                // list.
                if (p.StartsWith(PipeLineGroupClass, StringComparison.Ordinal))
                    modelProps.Add(p);
                else
                    bomProps.Add(p);
            });

            // Both writers get the same bSave, so a save can run twice; a writer whose group is
            // empty returns before saving.
            WritePipeLineGroupAttributes(modelProps, bSave);
            WriteBOMAttributes(bomProps, bSave);
        }

        public static string GetAttributeId(string property)
        {
            if (string.IsNullOrEmpty(property)) return null;

            List<ATRData> currentAtrs = [];
            foreach (ATRData atr in ATRSettingsMgr.ATRTable)
                if (atr != null) currentAtrs.Add(atr);

            // Returns the Attribute of the first row whose Property matches, or null when none
            // does.
            var a = currentAtrs.Find(ca => string.Compare(ca.Property, property, StringComparison.OrdinalIgnoreCase) == 0);
            return a?.Attribute;
        }

        public static string GetProperty(string attributeId)
        {
            if (string.IsNullOrEmpty(attributeId)) return null;

            string result = attributeId;
            // Only ids that start with "Attribute" (any case) are looked up. Any other string is
            // returned unchanged, and so is an id with no matching row or with an empty Property.
            if (attributeId.StartsWith(AtrPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                List<ATRData> currentAtrs = [];
                foreach (ATRData atr in ATRSettingsMgr.ATRTable)
                    if (atr != null) currentAtrs.Add(atr);

                var property = currentAtrs.Find(ca => string.Compare(ca.Attribute, attributeId, StringComparison.OrdinalIgnoreCase) == 0)?.Property;
                if (!string.IsNullOrEmpty(property))
                    result = property;
            }

            return result;
        }
    }
}
