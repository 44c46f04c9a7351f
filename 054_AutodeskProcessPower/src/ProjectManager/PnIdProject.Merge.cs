/*
 * Merges project settings from a second PnID project, passed as tempPrj, into this one, driven by
 * the conflict collections held in a ProjectDiffs. Compare methods fill those collections by
 * checking the other project against this one. Merge methods then walk the same collections, apply
 * each selected conflict that is not yet fixed, and set Fixed on success, so a conflict left
 * unfixed stays pending for a later pass. Annotation styles are copied between the two
 * symbol-and-style drawings, painter styles and color settings go through the project's style
 * accessors, reports and support files are copied as files on disk, and general settings are
 * copied as properties. Each Merge method logs a category heading and opens a logger scope for
 * each conflict it applies; the PSSChanged and XmlChanged flags record which stores changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.IO;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Publishing;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnPCommonUI;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.SyncExtension;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.CommonUtils;

namespace Autodesk.ProcessPower.ProjectManager
{
    public partial class PnIdProject : Project
    {
        #region merging data

        // Annotation styles
        public virtual void MergeAnnoStyles(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Change depended settings on user selections
            if (!SomethingSelected(diffs.AnnoStyleConflicts.Values))
                return;

            // Reached only when SomethingSelected approves the annotation style conflicts; the
            // category heading goes to the log before any conflict is applied.
            diffs.WriteToLog(LocalResources.IDS_PROJECT_MERGE_CATEGORY_ANNOTATIONSTYLES);

            // Styles are copied from the other project's symbol-and-style drawing (tempdb) into
            // this project's (currdb); if either drawing is unavailable nothing is applied and
            // every conflict stays unfixed.
            Database tempdb = tempPrj.SymbolAndStyleDwg;
            Database currdb = SymbolAndStyleDwg;

            if (tempdb == null || currdb == null)
                return;

            foreach (Conflict c in diffs.AnnoStyleConflicts.Values)
            {
                // Conflicts already applied, or not chosen, are left untouched, so running the
                // merge again only retries the ones still pending.
                if (c.Fixed || !c.Selected)
                    continue;

                // The logger scope is disposed after each conflict, including when an exception is
                // swallowed by the catch inside it.
                using (diffs.NewLogger(c))
                {
                    // Any exception while applying this conflict is swallowed; the conflict then
                    // keeps Fixed false and the loop moves on to the next one.
                    try
                    {
                        switch (c.Type)
                        {
                            // Added: copies the named style with the annotation flag set, matching
                            // bAnno in UpdateStyle; a non-null ObjectId from CopyStyle counts as
                            // success and marks the symbol-and-style drawing as changed.
                            case ConflictType.Added:
                                {
                                    if (!ProjectSymbolStyleUtils.CopyStyle(
                                        c.Name, true, tempdb, currdb).IsNull)
                                    {
                                        c.Fixed = true;
                                        diffs.PSSChanged = true;
                                    }
                                    break;
                                }
                            // Updated: replaces this project's style with the source copy through
                            // UpdateStyle, which puts the old style back if the copy fails.
                            case ConflictType.Updated:
                                {
                                    if (UpdateStyle(c.Name, tempdb, currdb, true))
                                    {
                                        c.Fixed = true;
                                        diffs.PSSChanged = true;
                                    }
                                    break;
                                }
                            // Deleted: removes the style by name from this project's annotation
                            // style dictionary.
                            case ConflictType.Deleted:
                                {
                                    if (DeleteStyle(currdb, c.Name, DICTIONARY_ANNOTATIONSTYLES))
                                    {
                                        c.Fixed = true;
                                        diffs.PSSChanged = true;
                                    }
                                    break;
                                }
                        }
                        // After a successful add or update, child conflicts that are still unfixed
                        // Added attribute association schemes are marked Fixed together with the
                        // parent. Children of a deleted style are left as they are.
                        if (c.Type != ConflictType.Deleted && c.Fixed && c.ChildConflicts != null)
                        {
                            foreach (Conflict childC in c.ChildConflicts.Values)
                            {
                                if (!childC.Fixed && childC.Type == ConflictType.Added
                                    && childC.Category == ConflictCategory.AttributeAssociationScheme)
                                {
                                    childC.Fixed = true;
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Replaces the style called name in targetDb with the one from sourceDb; bAnno picks the
        /// annotation or the graphical style dictionary. An existing style of that name is first
        /// renamed to a free temporary name so the incoming style can take the original name. After
        /// the copy the old style is removed on success or renamed back on failure. Returns true
        /// only when CopyStyle yields a non-null id, and false on any exception outside the copy.
        /// </summary>
        public bool UpdateStyle(string name, Database sourceDb, Database targetDb, bool bAnno)
        {
            try
            {
                // The existing style is looked up in the dictionary chosen by bAnno; a null id
                // means there is nothing to replace, and the rename and cleanup steps are skipped
                // so the call is a plain copy.
                ObjectId currentSId = Project.GetStyle(targetDb, name,
                    bAnno ? DICTIONARY_ANNOTATIONSTYLES : DICTIONARY_GRAPHICALSTYLES); 
                ObjectId sDictId = ObjectId.Null;

                if (!currentSId.IsNull)
                {
                    // The dictionary id is kept both for the temporary name search and for the
                    // final removal below.
                    if (bAnno)
                        sDictId = DictionaryUtils.GetAnnotationStylesDictionaryId(targetDb, OpenMode.ForRead);
                    else
                        sDictId = DictionaryUtils.GetStylesDictionaryId(targetDb, OpenMode.ForRead);

                    // rename existing style
                    String currentName = null;

                    using (Transaction trans = targetDb.TransactionManager.StartOpenCloseTransaction())
                    {
                        DBDictionary stylesDict = trans.GetObject(sDictId, OpenMode.ForRead) as DBDictionary;
                        // Finds the first unused key of the form tmp0, tmp1, and so on; with tmp0
                        // and tmp1 already in the dictionary the loop settles on tmp2. It ends
                        // because the dictionary holds finitely many entries.
                        int i = 0;
                        while (true)
                        {
                            currentName = String.Format("tmp{0}", i);
                            if (!stylesDict.Contains(currentName))
                                break;
                            i++;
                        }
                        // Nothing was changed in this transaction; committing just ends it.
                        trans.Commit();
                    }

                    // The rename runs in its own committed transaction before the copy, so the
                    // original name is free for the incoming style while CopyStyle runs.
                    using (Transaction trans = targetDb.TransactionManager.StartOpenCloseTransaction())
                    {
                        Style oCurrentStyle = trans.GetObject(currentSId, OpenMode.ForWrite) as Style;
                        oCurrentStyle.Name = currentName;
                        trans.Commit();
                    }
                }

                bool result = false;
                // A failure inside CopyStyle is caught here so the existing style can still be
                // restored below rather than being left under its temporary name.
                try
                {
                    ObjectId id = ProjectSymbolStyleUtils.CopyStyle(name, bAnno, sourceDb, targetDb);
                    if (!id.IsNull)
                    {
                        result = true;
                    }
                }
                catch { }

                // Cleanup runs only when a style was renamed above.
                if (!currentSId.IsNull)
                {
                    using (Transaction trans = targetDb.TransactionManager.StartOpenCloseTransaction())
                    {
                        // On success the renamed old style's entry is removed from the style
                        // dictionary by its ObjectId. On failure the old style gets its original
                        // name back, so targetDb keeps its previous style under that name.
                        if (result)
                        {
                            DBDictionary stylesDict = trans.GetObject(sDictId, OpenMode.ForWrite) as DBDictionary;
                            stylesDict.Remove(currentSId);
                        }
                        else
                        {
                            Style oCurrentStyle = trans.GetObject(currentSId, OpenMode.ForWrite) as Style;
                            oCurrentStyle.Name = name;
                        }
                        trans.Commit();
                    }
                }
                return result;
            }
            catch { return false; }
        }

        // PainterStyles
        public virtual void CompareColorSettings(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Fills diffs.ColorSettingConflicts by comparing every painter style of the other
            // project with the style of the same name here. The other project's database is needed
            // to read the pick list types of its property tables.
            PnPDatabase tempPnPDatabase = tempPrj.DataLinksManager.GetPnPDatabase();

            // If either project cannot list its painter styles, no conflicts are recorded at all.
            List<PainterStyle> tempStyles = tempPrj.GetAllPainterStyles();
            List<PainterStyle> currentStyles = GetAllPainterStyles();

            if (tempStyles == null || currentStyles == null)
                return;

            // newly added styles and update of common styles
            foreach (PainterStyle style in tempStyles)
            {
                // All source values are read by style name from the other project; the color
                // settings come back as an unordered list, so they are matched by PropertyValue
                // below rather than by position.
                string styleName = style.Name;
                string sourceColorBy = tempPrj.GetColorByProperty(styleName);
                string sourcePropertyTableName = tempPrj.GetPropertyTableName(styleName);
                string sourceDescription = tempPrj.GetStyleDescription(styleName);
                // A style whose color settings come back null is skipped entirely: it is reported
                // neither as added nor as updated.
                List<Autodesk.ProcessPower.ProjectManager.ColorSetting> sourceColorSettings
                    = tempPrj.GetColorSettings(styleName, false); // unordered list

                // compare custom properties
                if (sourceColorSettings != null)
                {
                    // picklist
                    List<PickListTypePropertyInfo> pickListPropertyInfo = new List<PickListTypePropertyInfo>();
                    // Looks up the pick list whose name equals the ColorBy property, ignoring
                    // case; ColorBy "Status" matches a pick list named "STATUS". The result is
                    // null when no pick list in that table has that name.
                    GetPickListTypePropertiesFromTable(sourcePropertyTableName, tempPnPDatabase, pickListPropertyInfo);
                    PickListTypePropertyInfo sourceTypeInfo = pickListPropertyInfo.FirstOrDefault(x => string.Compare(x.PickListName, sourceColorBy, System.StringComparison.OrdinalIgnoreCase) == 0);

                    // store as a ObjectConflict
                    ObjectConflict colorByConflict = new ObjectConflict()
                    {
                        Name = ColorByColumn,
                        Type = ConflictType.Unchanged,
                        Category = ConflictCategory.PainterStyleProperty,
                        SourceObject = sourceColorBy
                    };
                    // Each child conflict starts as Unchanged and holds the source value; it is
                    // retyped below only when the style is new or its value differs.
                    ObjectConflict propertyTableNameConflict = new ObjectConflict()
                    {
                        Name = PropertyTableNameColumn,
                        Type = ConflictType.Unchanged,
                        Category = ConflictCategory.PainterStyleProperty,
                        SourceObject = sourcePropertyTableName
                    };
                    ObjectConflict styleDescriptionConflict = new ObjectConflict()
                    {
                        Name = DescriptionColumn,
                        Type = ConflictType.Unchanged,
                        Category = ConflictCategory.PainterStyleProperty,
                        SourceObject = sourceDescription
                    };
                    ObjectConflict colorSettingsConflict = new ObjectConflict()
                    {
                        Name = ColorSettingsTable,
                        Type = ConflictType.Unchanged,
                        Category = ConflictCategory.ColorSettingsTable,
                        SourceObject = sourceColorSettings
                    };

                    // Children are keyed by their conflict name; MergeColorSettings matches the
                    // three scalar columns by Name and the table by its ColorSettingsTable
                    // category.
                    System.Collections.Generic.Dictionary<string, Conflict> childConflicts
                        = new System.Collections.Generic.Dictionary<string, Conflict>();
                    childConflicts.Add(ColorByColumn, colorByConflict);
                    childConflicts.Add(PropertyTableNameColumn, propertyTableNameConflict);
                    childConflicts.Add(DescriptionColumn, styleDescriptionConflict);
                    childConflicts.Add(ColorSettingsTable, colorSettingsConflict);

                    // The pick list info is attached only when one was found, as an extra Misc
                    // child that stays Unchanged, so MergeColorSettings skips it when applying.
                    if (sourceTypeInfo != null)
                    {
                        childConflicts.Add("PnPPickListType", new ObjectConflict()
                        {
                            Name = "PnPPickListType",
                            Type = ConflictType.Unchanged,
                            Category = ConflictCategory.Misc,
                            SourceObject = sourceTypeInfo
                        });
                    }

                    // Styles are matched by exact, case-sensitive name.
                    PainterStyle currentStyle = currentStyles.FirstOrDefault(x => x.Name == styleName);
                    if (currentStyle == null)
                    {
                        // newly added
                        colorByConflict.Type = ConflictType.Added;
                        propertyTableNameConflict.Type = ConflictType.Added;
                        styleDescriptionConflict.Type = ConflictType.Added;
                        colorSettingsConflict.Type = ConflictType.Added;

                        // The new style's conflict carries the full child set, with every property
                        // child marked Added, and the source PainterStyle as SourceObject.
                        diffs.ColorSettingConflicts.Add(new ObjectConflict()
                        {
                            Name = styleName,
                            Type = ConflictType.Added,
                            Category = ConflictCategory.PainterStyle,
                            ChildConflicts = childConflicts,
                            SourceObject = style
                        });
                    }
                    else
                    {
                        // check update
                        bool update = true;

                        // update stays true only while nothing differs; each differing property
                        // sets it to false, retypes its child as Updated and records this
                        // project's value as TargetObject. The string comparisons are ordinal and
                        // case-sensitive.
                        string currentColorBy = GetColorByProperty(styleName);
                        string currentPropertyTableName = GetPropertyTableName(styleName);
                        string currentStyleDescription = GetStyleDescription(styleName);

                        if (sourceColorBy != currentColorBy)
                        {
                            update = false;
                            colorByConflict.Type = ConflictType.Updated;
                            colorByConflict.TargetObject = currentColorBy;
                        }
                        if (sourcePropertyTableName != currentPropertyTableName)
                        {
                            update = false;
                            propertyTableNameConflict.Type = ConflictType.Updated;
                            propertyTableNameConflict.TargetObject = currentPropertyTableName;
                        }
                        if (sourceDescription != currentStyleDescription)
                        {
                            update = false;
                            styleDescriptionConflict.Type = ConflictType.Updated;
                            styleDescriptionConflict.TargetObject = currentStyleDescription;
                        }

                        List<Autodesk.ProcessPower.ProjectManager.ColorSetting> currentColorSettings
                            = GetColorSettings(styleName, false); // unordered list

                        // When this project has no settings list, or ColorBy differs, individual
                        // entries are not compared: the table child is marked Added, so on merge
                        // the source list replaces the whole list. TargetObject then holds this
                        // project's list, which can be null.
                        if (currentColorSettings == null || sourceColorBy != currentColorBy)
                        {
                            update = false;
                            colorSettingsConflict.Type = ConflictType.Added;
                            colorSettingsConflict.TargetObject = currentColorSettings;
                        }
                        else
                        {
                            // Otherwise each source entry is matched by PropertyValue: a missing
                            // match gives an Added entry, a match with a different color or
                            // transparency an Updated one, and an identical match nothing. Entries
                            // found only in this project are not reported. With source {A red, B
                            // blue} and here {A red, B green, C}, only B is reported, as Updated.
                            System.Collections.Generic.Dictionary<string, Conflict> childConflicts2 
                                = new System.Collections.Generic.Dictionary<string, Conflict>();

                            foreach (Autodesk.ProcessPower.ProjectManager.ColorSetting setting in sourceColorSettings)
                            {
                                Autodesk.ProcessPower.ProjectManager.ColorSetting currentSetting
                                    = currentColorSettings.FirstOrDefault(x => x.PropertyValue == setting.PropertyValue);
                                if (currentSetting == null)
                                {
                                    // Indexer assignment rather than Add, so a repeated
                                    // PropertyValue in the source list replaces the earlier entry
                                    // instead of throwing.
                                    childConflicts2[setting.PropertyValue] = new ObjectConflict()
                                    {
                                        Name = setting.PropertyValue,
                                        Type = ConflictType.Added,
                                        Category = ConflictCategory.ColorSetting,
                                        SourceObject = setting
                                    };
                                }
                                else if (currentSetting.PropertyColor != setting.PropertyColor
                                    || currentSetting.TransparenceyValue != setting.TransparenceyValue)
                                {
                                    childConflicts2[setting.PropertyValue] = new ObjectConflict()
                                    {
                                        Name = setting.PropertyValue,
                                        Type = ConflictType.Updated,
                                        Category = ConflictCategory.ColorSetting,
                                        SourceObject = setting,
                                        TargetObject = currentSetting
                                    };
                                }
                            }

                            // The table child becomes Updated, and gets the per-entry children,
                            // only when at least one entry differs.
                            if (childConflicts2.Count > 0)
                            {
                                update = false;
                                colorSettingsConflict.Type = ConflictType.Updated;
                                colorSettingsConflict.ChildConflicts = childConflicts2;
                                colorSettingsConflict.TargetObject = currentColorSettings;
                            }
                        }

                        // A style is reported only when some child changed; identical styles
                        // produce no conflict.
                        if (!update)
                        {
                            diffs.ColorSettingConflicts.Add(new ObjectConflict()
                            {
                                Name = styleName,
                                Type = ConflictType.Updated,
                                Category = ConflictCategory.PainterStyle,
                                ChildConflicts = childConflicts,
                                SourceObject = style,
                                TargetObject = currentStyle
                            });
                        }
                    }
                }
            }

            // deleted styles
            if (diffs.IgnoreDeleted)
                return;
            // Styles that exist only in this project are reported as Deleted with this project's
            // style as TargetObject; this pass is skipped entirely when diffs.IgnoreDeleted is
            // set.
            foreach (PainterStyle style in currentStyles)
            {
                string styleName = style.Name;

                if (tempStyles.FirstOrDefault(x => x.Name == styleName) == null)
                {
                    diffs.ColorSettingConflicts.Add(new ObjectConflict()
                    {
                        Name = styleName,
                        Type = ConflictType.Deleted,
                        Category = ConflictCategory.PainterStyle,
                        TargetObject = style
                    });
                }
            }
        }

        // Color settings
        public virtual void MergeColorSettings(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Change depended settings on user selections
            if (!SomethingSelected(diffs.ColorSettingConflicts))
                return;

            // Applies the selected painter style conflicts by Type, except the one named
            // CurrentStyleColumn, which is handled on its own.
            diffs.WriteToLog(LocalResources.IDS_PROJECT_MERGE_CATEGORY_PAINTERSTYLES);

            foreach (Conflict c in diffs.ColorSettingConflicts)
            {
                if (c.Fixed || !c.Selected)
                    continue;

                // A conflict named CurrentStyleColumn is not a style: it copies the other
                // project's current painter style setting here and is marked Fixed whatever its
                // Type. The continue inside the using still disposes the logger.
                if (c.Name == CurrentStyleColumn)
                {
                    using (diffs.NewLogger(c))
                    {
                        // Reads the other project's current style and sets it here directly.
                        SetCurrentPainterStyle(tempPrj.GetCurrentPainterStyle());
                        c.Fixed = true;
                        continue;
                    }
                }

                switch (c.Type)
                {
                    case ConflictType.Added:
                        {
                            using (diffs.NewLogger(c))
                            {
                                // Added styles are rebuilt from the other project's current
                                // values, read by name, not from the snapshots kept in the
                                // conflict. Only the display name comes from the PainterStyle
                                // stored as SourceObject, and it stays unset when that object is
                                // missing.
                                PainterStyleInfo info = new PainterStyleInfo();
                                info.PainterStyleName = c.Name;

                                info.ColorByProperty = tempPrj.GetColorByProperty(c.Name);
                                info.PropertyTableName = tempPrj.GetPropertyTableName(c.Name);
                                info.StyleDescription = tempPrj.GetStyleDescription(c.Name);
                                info.ColorSettings = tempPrj.GetColorSettings(c.Name, false);

                                if (c is ObjectConflict)
                                {
                                    PainterStyle s = (c as ObjectConflict).SourceObject as PainterStyle;
                                    if (s != null)
                                    {
                                        info.PainterStyleDisplayName = s.DisplayName;
                                    }
                                }

                                CreatePainterStyle(info);
                                
                                // Success is judged by info.RowId after CreatePainterStyle; a
                                // RowId that is not positive leaves the conflict pending.
                                if(info.RowId > 0)
                                    c.Fixed = true;
                            }

                            break;
                        }
                    case ConflictType.Updated:
                        {
                            // Updated styles are applied child by child. The parent is logged once
                            // here, and each applied child gets its own logger scope below. update
                            // starts true and turns false whenever a changed child is unselected
                            // or fails, so the parent is marked Fixed only when all its changed
                            // children were applied.
                            diffs.WriteToLog(c);

                            bool update = true;

                            if (c.ChildConflicts != null)
                            {
                                foreach (Conflict cChild in c.ChildConflicts.Values)
                                {
                                    // Unchanged children, such as the pick list info, and already
                                    // fixed ones are skipped without affecting update.
                                    if (cChild.Fixed || cChild.Type == ConflictType.Unchanged)
                                        continue;

                                    if (!cChild.Selected)
                                    {
                                        update = false;
                                        continue;
                                    }

                                    // The color table child is handled here and always ends with
                                    // continue, so it never reaches the scalar property code
                                    // below.
                                    if (cChild.Category == ConflictCategory.ColorSettingsTable)
                                    {
                                        ObjectConflict cColors = cChild as ObjectConflict;
                                        if (cColors != null)
                                        {
                                            System.Collections.Generic.List<Autodesk.ProcessPower.ProjectManager.ColorSetting> tgtColors = null;
                                            bool bColor = true;

                                            // Added table: the list stored in the conflict
                                            // replaces this style's whole settings list, by
                                            // deleting the existing settings and adding the stored
                                            // ones.
                                            if (cColors.Type == ConflictType.Added)
                                            {
                                                // add all colors
                                                using (diffs.NewLogger(cChild, 4))
                                                {
                                                    // Uses the list stored in the conflict during the
                                                    // compare, not a fresh read from the other project.
                                                    tgtColors = cColors.SourceObject as System.Collections.Generic.List<
                                                        Autodesk.ProcessPower.ProjectManager.ColorSetting>;
                                                    DeleteColorSettings(c.Name);
                                                    AddColorSettings(c.Name, tgtColors);
                                                    cChild.Fixed = true;
                                                }
                                            }
                                            else
                                            {
                                                // colors updated
                                                tgtColors = GetColorSettings(c.Name, false);

                                                if (cColors.ChildConflicts != null && tgtColors != null)
                                                {
                                                    foreach (Conflict cColor in cColors.ChildConflicts.Values)
                                                    {
                                                        if (cColor.Fixed)
                                                            continue;

                                                        if (!cColor.Selected)
                                                        {
                                                            bColor = false;
                                                            continue;
                                                        }

                                                        using (diffs.NewLogger(cColor, 4))
                                                        {
                                                            ObjectConflict oColor = cColor as ObjectConflict;
                                                            if (oColor != null)
                                                            {
                                                                Autodesk.ProcessPower.ProjectManager.ColorSetting srcColor
                                                                    = oColor.SourceObject as Autodesk.ProcessPower.ProjectManager.ColorSetting;
                                                                // An entry without a ColorSetting source cannot be
                                                                // applied and keeps the table from being fixed.
                                                                if (srcColor == null)
                                                                {
                                                                    bColor = false;
                                                                    continue;
                                                                }

                                                                Autodesk.ProcessPower.ProjectManager.ColorSetting tgtColor
                                                                    = tgtColors.FirstOrDefault(x => x.PropertyValue == oColor.Name);

                                                                // An entry is appended when it is Added or when no
                                                                // current entry with that PropertyValue exists;
                                                                // otherwise the existing entry takes the source
                                                                // color and transparency, so the else branch runs
                                                                // whenever a match exists. With entry B Updated,
                                                                // current B green and source B blue, the in-memory B
                                                                // becomes blue.
                                                                if (oColor.Type == ConflictType.Added || tgtColor == null)
                                                                {
                                                                    // new color setting
                                                                    tgtColors.Add(srcColor);
                                                                }
                                                                else if (oColor.Type == ConflictType.Updated || tgtColor != null)
                                                                {
                                                                    // update color setting
                                                                    tgtColor.PropertyColor = srcColor.PropertyColor;
                                                                    tgtColor.TransparenceyValue = srcColor.TransparenceyValue;
                                                                }
                                                                cColor.Fixed = true;
                                                            }
                                                            else
                                                                bColor = false;
                                                        }
                                                    }
                                                }

                                                // The list is written back by delete then add, so
                                                // entries not covered by any conflict are rewritten
                                                // unchanged along with the changed ones.
                                                if (tgtColors != null)
                                                {
                                                    DeleteColorSettings(c.Name);
                                                    AddColorSettings(c.Name, tgtColors);
                                                }
                                            }

                                            // bColor still true means no selected entry was
                                            // skipped or failed.
                                            if (bColor)
                                                cChild.Fixed = true;
                                            else
                                                update = false;
                                        }
                                        else
                                            update = false;

                                        continue;
                                    }

                                    // The remaining children are the scalar properties, each
                                    // applied through its setter; a false return keeps both the
                                    // child and the parent unfixed. A child whose name matches
                                    // none of the three columns is neither fixed nor counted as a
                                    // failure.
                                    using (diffs.NewLogger(cChild, 4))
                                    {
                                        ObjectConflict obj = cChild as ObjectConflict;
                                        if (obj != null)
                                        {
                                            if (obj.Name == ColorByColumn)
                                            {
                                                if (!SetColorByProperty(
                                                    c.Name,
                                                    obj.SourceObject as string))
                                                {
                                                    update = false;
                                                    continue;
                                                }
                                                cChild.Fixed = true;
                                            }
                                            else if (obj.Name == PropertyTableNameColumn)
                                            {
                                                if (!SetPropertyTableName(
                                                    c.Name,
                                                    obj.SourceObject as string))
                                                {
                                                    update = false;
                                                    continue;
                                                }
                                                cChild.Fixed = true;
                                            }
                                            else if (obj.Name == DescriptionColumn)
                                            {
                                                if (!SetStyleDescription(
                                                    c.Name,
                                                    obj.SourceObject as string))
                                                {
                                                    update = false;
                                                    continue;
                                                }
                                                cChild.Fixed = true;
                                            }
                                        }
                                        else
                                            update = false;
                                    }
                                }
                            }

                            // Only a style whose changed children were all applied is marked
                            // Fixed; otherwise it stays pending while its applied children keep
                            // Fixed set.
                            if (update)
                            {
                                c.Fixed = true;
                            }

                            break;
                        }
                    case ConflictType.Deleted:
                        {
                            // Deleted removes the style and then its color settings, and marks the
                            // conflict Fixed without checking either result.
                            using (diffs.NewLogger(c))
                            {
                                DeletePainterStyle(c.Name);
                                DeleteColorSettings(c.Name);
                                c.Fixed = true;
                            }

                            break;
                        }
                }
            }
        }

        // Reports
        public virtual void MergeReports(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Change depended settings on user selections
            if (!SomethingSelected(diffs.ReportConflicts.Values))
                return;

            diffs.WriteToLog(LocalResources.IDS_PROJECT_MERGE_CATEGORY_REPORTS);

            // Added reports are copied into this project's report query directory under their
            // source file name.
            string queryDir = ReportQueriesDirectory;

            foreach (Conflict c in diffs.ReportConflicts.Values)
            {
                if (c.Fixed || !c.Selected)
                    continue;

                using (diffs.NewLogger(c))
                {
                    // The source path is resolved by report name in the other project; Added and
                    // Updated need that file to exist and otherwise leave the conflict pending.
                    string source = tempPrj.GetReportResolvedPathName(c.Name);

                    switch (c.Type)
                    {
                        case ConflictType.Added:
                            {
                                if (!File.Exists(source))
                                    break;
                                // The system flag is carried over from the other project.
                                // XmlChanged is set only in this case; updates and deletes below
                                // touch files only.
                                bool system = tempPrj.IsReportSystem(c.Name);
                                string target = Path.Combine(queryDir, Path.GetFileName(source));

                                // CopyFile and AddReport are chained with &&, so a failed copy
                                // registers nothing.
                                if (CopyFile(source, target)
                                    && AddReport(c.Name, target, system))
                                {
                                    c.Fixed = true;
                                    diffs.XmlChanged = true;
                                }

                                break;
                            }
                        case ConflictType.Updated:
                            {
                                if (!File.Exists(source))
                                    break;

                                // Updated overwrites this project's file at its own resolved path,
                                // which need not share the source file name.
                                string target = GetReportResolvedPathName(c.Name);
                                if (CopyFile(source, target))
                                {
                                    c.Fixed = true;
                                }

                                break;
                            }
                        case ConflictType.Deleted:
                            {
                                // Deleted removes only the file at this project's resolved path;
                                // the conflict is fixed when DeleteFile reports success.
                                string target = GetReportResolvedPathName(c.Name);
                                if (DeleteFile(target))
                                {
                                    c.Fixed = true;
                                }
                                break;
                            }
                    }
                }
            }
        }

        // Support files
        public virtual void MergeSupportFiles(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Change depended settings on user selections
            if (!SomethingSelected(diffs.SupportFileConflicts.Values))
                return;

            diffs.WriteToLog(LocalResources.IDS_PROJECT_MERGE_CATEGORY_SUPPORTFILES);

            // Template drawings are handled first by MergeDwt over the same conflicts; any
            // conflict it marks Fixed is then skipped by the loop below.
            MergeDwt(tempPrj, diffs, diffs.SupportFileConflicts.Values);

            // Anything not recognised as the palettes or spec mapping file is taken as a string
            // table in the StringTables folder of each project.
            string sourceStrDir = Path.Combine(tempPrj.ProjectDirectory, "StringTables");
            string strDir = Path.Combine(ProjectDirectory, "StringTables");
            string srcPalettes = tempPrj.SubstitutionPalettesFile;
            string PIDSpecMapping = PIDSpecMappingFile;

            foreach (Conflict c in diffs.SupportFileConflicts.Values)
            {
                if (c.Fixed || !c.Selected)
                    continue;

                using (diffs.NewLogger(c))
                {
                    string source;
                    string target;
                    // Source and target are chosen by the conflict name, compared
                    // case-insensitively: the other project's palettes file name maps to each
                    // project's palettes file, the spec mapping name to that file in each project
                    // directory, and any other name to StringTables. A name matching neither, such
                    // as "Tags.xml", is copied between the two StringTables folders.
                    if (String.Compare(c.Name, Path.GetFileName(srcPalettes), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        source = srcPalettes;
                        target = SubstitutionPalettesFile;
                    }
                    else if (String.Compare(c.Name, PIDSpecMapping, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        source = Path.Combine(tempPrj.ProjectDirectory, PIDSpecMapping);
                        target = Path.Combine(ProjectDirectory, PIDSpecMapping);
                    }
                    else
                    {
                        source = Path.Combine(sourceStrDir, c.Name);
                        target = Path.Combine(strDir, c.Name);
                    }

                    switch (c.Type)
                    {
                        // Added and Updated are both a copy over the target; a missing source or a
                        // failed copy leaves the conflict pending.
                        case ConflictType.Added:
                        case ConflictType.Updated:
                            {
                                if (!File.Exists(source))
                                    break;

                                if (!CopyFile(source, target))
                                    break;

                                c.Fixed = true;

                                break;
                            }
                        case ConflictType.Deleted:
                            {
                                // Deleted removes the target file only, and the conflict is fixed
                                // when DeleteFile reports success.
                                if (DeleteFile(target))
                                {
                                    c.Fixed = true;
                                }
                                break;
                            }
                    }
                }
            }
        }

        #endregion

        #region general settings

        /// <summary>
        /// Records one Updated conflict for each general setting whose value differs between the
        /// other project and this one, keyed by the setting's name constant. Values are stored as
        /// strings for display, while MergeGeneralSettings reads the typed values from the projects
        /// again. Settings that match produce no entry.
        /// </summary>
        public virtual void CompareGeneralSettings(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // gap
            if (tempPrj.GapLoop != GapLoop)
            {
                diffs.GeneralSettingConflicts.Add(sGeneralSettingGap, new ObjectConflict()
                {
                    Name = sGeneralSettingGap,
                    Type = ConflictType.Updated,
                    Category = ConflictCategory.GeneralSetting,
                    SourceObject = tempPrj.GapLoop.ToString(),
                    TargetObject = GapLoop.ToString()
                });
            }

            if (tempPrj.GapWidth != GapWidth)
            {
                diffs.GeneralSettingConflicts.Add(sGeneralSettingGapWidth, new ObjectConflict()
                {
                    Name = sGeneralSettingGapWidth,
                    Type = ConflictType.Updated,
                    Category = ConflictCategory.GeneralSetting,
                    SourceObject = tempPrj.GapWidth.ToString(),
                    TargetObject = GapWidth.ToString()
                });
            }

            if (tempPrj.GapSymbolName != GapSymbolName)
            {
                diffs.GeneralSettingConflicts.Add(sGeneralSettingGapSymbolName, new ObjectConflict()
                {
                    Name = sGeneralSettingGapSymbolName,
                    Type = ConflictType.Updated,
                    Category = ConflictCategory.GeneralSetting,
                    SourceObject = tempPrj.GapSymbolName.ToString(),
                    TargetObject = GapSymbolName.ToString()
                });
            }

            // StandOff
            if (tempPrj.StandOffDistance != StandOffDistance)
            {
                diffs.GeneralSettingConflicts.Add(sGeneralSettingStandOffDistance, new ObjectConflict()
                {
                    Name = sGeneralSettingStandOffDistance,
                    Type = ConflictType.Updated,
                    Category = ConflictCategory.GeneralSetting,
                    SourceObject = tempPrj.StandOffDistance.ToString(),
                    TargetObject = StandOffDistance.ToString()
                });
            }

            // Maintain Inline Connection
            if (tempPrj.MaintainInlineConnection != MaintainInlineConnection)
            {
                diffs.GeneralSettingConflicts.Add(sGeneralSettingMaintainInlineConnection, new ObjectConflict()
                {
                    Name = sGeneralSettingMaintainInlineConnection,
                    Type = ConflictType.Updated,
                    Category = ConflictCategory.GeneralSetting,
                    SourceObject = tempPrj.MaintainInlineConnection.ToString(),
                    TargetObject = MaintainInlineConnection.ToString()
                });
            }
            
            // Vertex grips index
            if (tempPrj.VGripsIndex != VGripsIndex)
            {
                diffs.GeneralSettingConflicts.Add(sGeneralSettingVGripsIndex, new ObjectConflict()
                {
                    Name = sGeneralSettingVGripsIndex,
                    Type = ConflictType.Updated,
                    Category = ConflictCategory.GeneralSetting,
                    SourceObject = tempPrj.VGripsIndex.ToString(),
                    TargetObject = VGripsIndex.ToString()
                });
            }

            // WorkHistoryPromptType
            if (tempPrj.WorkHistoryPromptType != WorkHistoryPromptType)
            {
                // The prompt type is shown through its string form from
                // GetWorkHistoryPromptTypeStringFromEnum rather than the enum's ToString.
                diffs.GeneralSettingConflicts.Add(sGeneralSettingWorkHistoryPromptType, new ObjectConflict()
                {
                    Name = sGeneralSettingWorkHistoryPromptType,
                    Type = ConflictType.Updated,
                    Category = ConflictCategory.GeneralSetting,
                    SourceObject = GetWorkHistoryPromptTypeStringFromEnum(tempPrj.WorkHistoryPromptType),
                    TargetObject = GetWorkHistoryPromptTypeStringFromEnum(WorkHistoryPromptType)
                });
            }

            // other settings
            if (tempPrj.AnnotationOffsetDistance != AnnotationOffsetDistance)
            {
                diffs.GeneralSettingConflicts.Add(sGeneralSettingAnnotationOffsetDistance, new ObjectConflict()
                {
                    Name = sGeneralSettingAnnotationOffsetDistance,
                    Type = ConflictType.Updated,
                    Category = ConflictCategory.GeneralSetting,
                    SourceObject = tempPrj.AnnotationOffsetDistance.ToString(),
                    TargetObject = AnnotationOffsetDistance.ToString()
                });
            }
        }

        public virtual void MergeGeneralSettings(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Change depended settings on user selections
            if (!SomethingSelected(diffs.GeneralSettingConflicts.Values))
                return;

            // Each selected conflict copies one setting from the other project, chosen by the
            // conflict's name.
            diffs.WriteToLog(LocalResources.IDS_PROJECT_MERGE_CATEGORY_GENERALSETTINGS);

            foreach (Conflict c in diffs.GeneralSettingConflicts.Values)
            {
                if (c.Fixed || !c.Selected)
                    continue;

                using (diffs.NewLogger(c))
                {
                    if (c.Name == sGeneralSettingGap)
                    {
                        // Each branch copies the typed value from the other project through this
                        // project's property setter.
                        GapLoop = tempPrj.GapLoop;
                    }
                    else if (c.Name == sGeneralSettingGapWidth)
                    {
                        GapWidth = tempPrj.GapWidth;
                    }
                    else if (c.Name == sGeneralSettingGapSymbolName)
                    {
                        GapSymbolName = tempPrj.GapSymbolName;
                    }
                    else if (c.Name == sGeneralSettingStandOffDistance)
                    {
                        StandOffDistance = tempPrj.StandOffDistance;
                    }
                    else if (c.Name == sGeneralSettingMaintainInlineConnection)
                    {
                        MaintainInlineConnection = tempPrj.MaintainInlineConnection;
                    }
                    else if (c.Name == sGeneralSettingVGripsIndex)
                    {
                        VGripsIndex = tempPrj.VGripsIndex;
                    }
                    else if (c.Name == sGeneralSettingWorkHistoryPromptType)
                    {
                        WorkHistoryPromptType = tempPrj.WorkHistoryPromptType;
                    }
                    else if (c.Name == sGeneralSettingAnnotationOffsetDistance)
                    {
                        AnnotationOffsetDistance = tempPrj.AnnotationOffsetDistance;
                    }

                    // The conflict is marked Fixed and XmlChanged is set even when its name
                    // matches none of the known settings.
                    c.Fixed = true;
                    diffs.XmlChanged = true;
                }
            }
        }
        #endregion
    }
}
