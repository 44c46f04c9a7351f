/*
 * Extends ConflictSource with picklist-specific data: the merged target items held by a
 * PickListConflict, whether the source and target lists are shared, and a lazily created wrapper
 * for the list's setting conflict. PickListUtils merges the items of a picklist into a SortedList
 * keyed by each item's Value, with or without replacing existing keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    public class PickListConflictSource : ConflictSource
    {
        private bool m_isTargetSLShared = false;
        /// <summary>
        /// Hides the base member. Reads null, and ignores any assignment, when the wrapped conflict
        /// is not a PickListConflict; a notification is raised only when the value was stored.
        /// </summary>
        public new SortedList<string, PnPPicklistItem> MergedTargetItems
        {
            get 
            {
                if (_conflict is Autodesk.ProcessPower.ProjectManager.PickListConflict)
                    return (_conflict as Autodesk.ProcessPower.ProjectManager.PickListConflict).MergedTargetItems;
                return null;
            }
            set 
            {
                if (_conflict is Autodesk.ProcessPower.ProjectManager.PickListConflict)
                {
                    (_conflict as Autodesk.ProcessPower.ProjectManager.PickListConflict).MergedTargetItems = value;
                    OnPropertyChanged("MergedTargetItems");
                }
            }
        }

        /// <summary>
        /// Only held here; a caller has to set it, and each change raises a notification.
        /// </summary>
        public bool IsTargetSharedList
        {
            get { return m_isTargetSLShared; }
            set
            {
                m_isTargetSLShared = value;
                OnPropertyChanged("IsTargetSharedList");
            }
        }

        /// <summary>
        /// When the setting wrapper has already been created through PickListSetting, its answer is
        /// used. Otherwise the result is true only when the source object is a shared regular
        /// picklist.
        /// </summary>
        public bool IsSourceSharedList
        {
            get
            {
                if (m_picklistConflictSource != null)
                    return m_picklistConflictSource.IsSourceSharedList;
                var conflict = _conflict as Autodesk.ProcessPower.ProjectManager.ObjectConflict;
                if (conflict != null)
                {
                    PnPRegularPicklist picklist = conflict?.SourceObject as PnPRegularPicklist;
                    if (picklist != null && picklist?.IsShared==true)
                        return true;
                }
                return false;
            }
        }

        private ListSettingConflictSource m_picklistConflictSource = null;
        /// <summary>
        /// Created on first read and cached. While the conflict has no ListSettingConflict the
        /// result is null, and it is looked up again on each later read.
        /// </summary>
        public ListSettingConflictSource PickListSetting
        {
            get
            {
                if (m_picklistConflictSource == null)
                {
                    var conflict = _conflict as Autodesk.ProcessPower.ProjectManager.PickListConflict;
                    if (conflict != null)
                    {
                        if (conflict.ListSettingConflict == null)
                            m_picklistConflictSource = null;
                        else
                            m_picklistConflictSource = new ListSettingConflictSource(conflict.ListSettingConflict);
                    }
                }
                return m_picklistConflictSource;
            }            
        }

        public PickListConflictSource(Conflict c, CompareWindow parent)
            : base(c, parent)
        {
        }
    }

    public class PickListUtils
    {
        public PickListUtils()
        {
        }

        /// <summary>
        /// Returns null when fromList is null or empty, even if toList holds items. A null or empty
        /// toList is replaced by a new list, so callers must use the returned list. Null entries
        /// are skipped. With b_override, a later item replaces the entry under the same Value;
        /// without it, the first one wins. For example, if toList has "A" mapped to x and fromList
        /// has "A" mapped to y, the result maps "A" to y with override and to x without.
        /// </summary>
        static public SortedList<string, PnPPicklistItem> AppendMergedTargetList(SortedList<string, PnPPicklistItem> toList, PnPPicklist fromList, bool b_override = false)
        {
            if (fromList == null || fromList.Count <= 0)
                return null;
            if (toList == null || toList.Count == 0)
                toList = new SortedList<string, PnPPicklistItem>();

            foreach (var item in fromList)
            {
                if (item == null)
                    continue;
                var lItem = item as PnPPicklistItem;
                if (b_override)
                {
                    if (toList.ContainsKey(lItem.Value))
                        toList[lItem.Value] = lItem;
                    else
                        toList.Add(lItem.Value, lItem);
                }
                else
                {
                    if (!toList.ContainsKey(lItem.Value))
                        toList.Add(lItem.Value, lItem);
                }
            }
            return toList;
        }
    }
}
