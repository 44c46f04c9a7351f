/*
 * Shows spec check results in a single dockable AutoCAD palette set held in static fields. The
 * first Show call creates the palette set and the form, hooks the destroy event, and docks it at
 * the bottom at its minimum size. Later calls only reload the existing form's grid with the new
 * results. Before each Show, the items of the previous results are disposed and that dictionary is
 * cleared. The latest results are kept until the next Show or until the palette set is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public class DimensionUpdateESW
    {
        static PaletteSet ps = null;
        static DimensionUpdateForm m_formDimensionUpdate;
        /// <summary>
        /// Results from the last Show call, released on the next Show or when the palette set is
        /// destroyed.
        /// </summary>
        private static Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> preResults = null;
        public static void Show(Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> results)
        {
            // Frees the items of the previous results before the new ones replace them. On the
            // first call preResults is null, which ReleaseResource ignores.
            ReleaseResource(preResults);
            var isNewResult = false;

            if (ps == null)
            {
                Guid id = new Guid("9DF7FBEE-CB97-4a12-B943-85FA9614493C");
                ps = new PaletteSet("", id);
                ps.Style = PaletteSetStyles.UsePaletteNameAsTitleForSingle | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowPropertiesMenu;
                ps.DockEnabled = DockSides.Top | DockSides.Bottom;
                ps.Name = LocalResources.IDS_DIMENSIONUPDATEESW_PS_DEMENSION_UPDATE;

                m_formDimensionUpdate = new DimensionUpdateForm(results);
                ps.Add(LocalResources.IDS_DIMENSIONUPDATEESW_PS_DEMENSION_UPDATE, m_formDimensionUpdate);

                ps.MinimumSize = new Size(500, 250);
                ps.KeepFocus = false;

                ps.PaletteSetDestroy += new PaletteSetDestroyEventHandler(ps_PaletteSetDestroy);

                isNewResult = true;
            }
            else
            {
                if (m_formDimensionUpdate != null)
                {
                    m_formDimensionUpdate.LoadDataGridView(results);
                }
                isNewResult = false;
            }

            ps.Visible = true;

            // Size and dock are set only when the palette set is new, so later calls leave its
            // current size and docking as they are.
            if (isNewResult)
            {
                ps.Size = ps.MinimumSize;
                ps.Dock = DockSides.Bottom;
            }

            preResults = results;
        }

        static void ps_PaletteSetDestroy(object sender, EventArgs e)
        {
            ReleaseResource(preResults);
        }

        /// <summary>
        /// Disposes every PnP3dSpecCheckValueItem in all entries, skips items of other types, then
        /// empties the dictionary. A null dictionary is ignored.
        /// </summary>
        public static void ReleaseResource(Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> results)
        {
            if (results == null)
                return;

            // Locking the dictionary keeps any other code that locks it from using it while its
            // items are disposed and cleared.
            lock (results)
            {
                foreach (KeyValuePair<PnP3dSpecCheckKey, PnP3dSpecCheckValue> kvp in results)
                {
                    foreach (var obj in kvp.Value.Items)
                    {
                        PnP3dSpecCheckValueItem vItem = obj as PnP3dSpecCheckValueItem;
                        if (vItem != null)
                        {
                            vItem.Dispose();
                        }
                    }
                }
                //for remove the reference of objectid
                results.Clear();
            }
        }
    }
}
