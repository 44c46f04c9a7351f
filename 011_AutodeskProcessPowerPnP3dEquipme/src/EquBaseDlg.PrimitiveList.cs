/*
 * Manages the equipment dialog's list of shapes and accessories, its snapshot template menu and
 * the buttons that act on them. The list box items and SelectedType.Categories are kept parallel,
 * index for index, and CurrentPrimitiveListMark marks each position as a shape (false) or an
 * accessory (true). Each shape is followed by its own accessories, so remove and move operations
 * work on a shape plus that trailing run. After a move, MatchCategoryOutLetInfo copies matching
 * outlet parameter values between neighbouring shapes, and SetButtonStatus enables Up and Down
 * under the same outlet-count rules the click handlers check. The snapshot menu is rebuilt from a
 * directory tree of templates, and picking one loads the template and merges it into the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;

using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.Internal.Windows;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
  public partial class EquBaseDlg : Form
   {
        /// <summary>
        /// Data and equipment property pages are only refreshed lazily: when edits have set
        /// m_Dirty, the page being switched to is rebuilt for the selected type.
        /// </summary>
        private void m_Tabs_Selected(object sender, TabControlEventArgs e)
        {
            if (m_Dirty == true)
            {
                if (e.TabPage == m_TabData)
                {
                    RefreshDatProperties(this.SelectedType);
                }
                else if (e.TabPage == m_TabEquipment)
                {
                    RefreshEquPartProperties(this.SelectedType);
                }
            }
        }

      /// <summary>
      /// Recursively inserts one menu item per subdirectory, then one per template file, starting
      /// at position where and advancing it so entries keep their listing order. A subdirectory
      /// item is kept only if its subtree yielded at least one entry; otherwise it is disposed.
      /// Template items carry their full path in Tag, while directory items keep a null Tag so the
      /// click handler ignores them.
      /// </summary>
      public void SnapshotMenuAddDirectory(ToolStripItemCollection items, string path, int where)
      {
         foreach (string f in Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly))
         {
            ToolStripMenuItem ti = new ToolStripMenuItem(Path.GetFileName(f));
            SnapshotMenuAddDirectory(ti.DropDownItems, Path.Combine(path, f), 0);
            if (ti.DropDownItems.Count > 0)
            {
               ti.Tag = null;
               items.Insert(where, ti);
               // Nested drop-downs raise their own ItemClicked event, so each kept submenu is
               // wired to the shared handler here.
               ti.DropDownItemClicked += new ToolStripItemClickedEventHandler(m_SnapshotMenu_ItemClicked);
               ++where;
            }
            else
               ti.Dispose();
         }

         foreach (string t in UIWrapper.m_EquipmentHelper.GetEquipmentTemplates(path))
         {
            ToolStripMenuItem ti = new ToolStripMenuItem(Path.GetFileNameWithoutExtension(t));
            ti.Tag = t;
            items.Insert(where, ti);
            ++where;
         }
      }

      public void RefreshSnapshotMenu()
      {
         string dir = UIWrapper.GetSnapshotDirectory();
         // Clears the previous entries between index 1 and m_MoreSnapshots, keeping index 0 and
         // the single item just before m_MoreSnapshots. For example, with m_MoreSnapshots at index
         // 5, i runs 4, 3, 2, so three items are removed at index 1 and three items remain.
         for (int i = m_SnapshotMenu.Items.IndexOf(m_MoreSnapshots) - 1; i > 1; i--)
            m_SnapshotMenu.Items.RemoveAt(1);
         // With no snapshot directory, only the fixed entries are shown; failures while reading
         // the directory tree are swallowed, which leaves whatever entries were added before the
         // failure.
         if (dir.Length > 0)
         {
            try
            {
               SnapshotMenuAddDirectory(m_SnapshotMenu.Items, dir, 1);
            }
            catch
            {
            }
         }
      }

      public void ShowSnapshotMenu(Control ctrl)
      {
         Size s = m_BtnSnapshot.Size;
         // The menu opens just below ctrl, but its offset uses the snapshot button's height
         // whatever control is passed.
         m_SnapshotMenu.Show(ctrl, new Point(0, s.Height));
      }

      private void loadSnapshot(string fname)
      {
         string blockName;
         double blockScale;
         // A null result means the file could not be read as a template. A template that reads
         // correctly but that MergeTemplate rejects gets a different message.
         EquipmentType t = UIWrapper.m_EquipmentHelper.LoadTemplate(fname, out blockName, out blockScale);
         if (t != null)
         {
            if (!this.MergeTemplate(t))
               MessageBox.Show(this, Properties.Resources.IDS_MSG_TEMPLATENOTLOADED, Properties.Resources.IDS_MSG_LECAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
            {
                // The block name and scale from the template are stored on UIWrapper only after a
                // successful merge, so a failed load leaves the earlier values in place.
                UIWrapper.m_snapshotBlock = blockName;
                UIWrapper.m_snapshotBlockScale = blockScale;
            }
         }
         else
            MessageBox.Show(this, Properties.Resources.IDS_MSG_TEMPLATEINVALID, Properties.Resources.IDS_MSG_LECAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

        private void m_SnapshotMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem item = e.ClickedItem;
            // Only template entries have a Tag (their file path); clicks on directory entries fall
            // through without action.
            if (item.Tag != null)
                loadSnapshot(item.Tag.ToString());
        }

      private void m_MoreSnapshots_Click(object sender, EventArgs e)
      {
         // The current working directory is saved before the file dialog opens and restored after
         // it closes, whatever the result. The dialog is limited to local files: no URLs, no FTP
         // sites and no transfer of remote files.
         string oldDir = Directory.GetCurrentDirectory();
         OpenFileDialog fd = new OpenFileDialog(Properties.Resources.IDS_SFD_MORETITLE, "", UIWrapper.m_EquipmentHelper.EquipmentTemplateExtension, "P3DMoreSnapshotDialog",
            OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles|OpenFileDialog.OpenFileDialogFlags.NoUrls|OpenFileDialog.OpenFileDialogFlags.NoFtpSites);
         DialogResult res = fd.ShowDialog();
         Directory.SetCurrentDirectory(oldDir);
         if (res == DialogResult.OK)
            loadSnapshot(fd.Filename);
      }

        private void m_BtnSnapshot_Click(object sender, EventArgs e)
        {
            ShowSnapshotMenu(m_BtnSnapshot);
        }

        private void m_EquParameters_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (SelectedType.IsParametricEquipment() == true)
            {
                // For parametric equipment each grid row stores its BaseInfo in the first cell's
                // Tag and its ParameterInfo in the second's, and entering a row previews that
                // parameter.
                RefreshEquPreview((BaseInfo)m_EquParameters.Rows[e.RowIndex].Cells[0].Tag,
                              (ParameterInfo)m_EquParameters.Rows[e.RowIndex].Cells[1].Tag);
            }
        }

        private void m_EquPrimitiveList_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Negative indexes occur when the list box has nothing to draw, and items that aren't
            // CategoryInfo are not drawn.
            if (e.Index < 0)
                return;

            ListBox lb = sender as ListBox;
            if (lb == null)
                return;

            string text;
            CategoryInfo category = lb.Items[e.Index] as CategoryInfo;
            if (category == null)
                return;

            // Accessory names are numbered per owning shape, counting only same-named accessories
            // below the item, so the lowest one gets 1. For example, with Shape, Nozzle, Nozzle,
            // Platform, the owner is 0, the run has 3 accessories, and the first Nozzle sees one
            // more Nozzle below it and is drawn as "  Nozzle 2".
            if (IsEquipmentAccessoryName(category.Name) == true)
            {
                // find the shape owning the accessory
                int ownerIndex = 0;
                // ownerIndex stays 0 if no shape precedes the item.
                for (int i = 0; i < e.Index; i++)
                {
                    CategoryInfo c = lb.Items[i] as CategoryInfo;
                    if (c != null && !IsEquipmentAccessoryName(c.Name))
                        ownerIndex = i;
                }
                // count the accessories following the shape
                int accessoryCount = 0;
                for (int i = ownerIndex + 1; i < lb.Items.Count; i++)
                {
                    CategoryInfo c = lb.Items[i] as CategoryInfo;
                    if (c != null && !IsEquipmentAccessoryName(c.Name))
                        break;
                    accessoryCount++;
                }
                // number the accessories of the same kind from the bottom
                int accessoryNumber = 1;
                for (int i = ownerIndex + accessoryCount; i > e.Index; i--)
                {
                    CategoryInfo c = lb.Items[i] as CategoryInfo;
                    if (c != null && c.Name.Equals(category.Name))
                        accessoryNumber++;
                }
                text = "  " + lb.Items[e.Index].ToString() + " " + accessoryNumber.ToString();
            }
            else
            {
                // Shapes are numbered from 1 by counting the shapes at or above the item, so
                // accessories between shapes don't shift the numbers: in Shape, Nozzle, Shape the
                // second shape is drawn as "2 Shape".
                int shapeNumber = 0;
                for (int i = 0; i <= e.Index; i++)
                {
                    CategoryInfo c = lb.Items[i] as CategoryInfo;
                    if (c != null && !IsEquipmentAccessoryName(c.Name))
                        shapeNumber++;
                }
                text = shapeNumber.ToString() + " " + lb.Items[e.Index].ToString();
            }
            ListBox_DrawItem(lb, e, text);
        }

      private void updatePreview(Size imageSize, string imageName)
        {
            object objResource = null;
            this.m_Preview.Size = imageSize;
            // The resource name is the preview key built by the caller; if no resource has that
            // name, or no thumbnail is produced, m_ImgEquipmentPreview keeps its previous image.
            objResource = Properties.Resources.ResourceManager.GetObject(imageName, Properties.Resources.Culture);
          Image i = null;
          if (objResource != null)
            i = EquipmentType.GetThumbnailImage(this.m_Preview.Size, (Bitmap)objResource);
          if (i != null)
            this.m_ImgEquipmentPreview = i;

            // update the preview with either selected image from level1 or the level2 parametric images.
            if (this.m_HasImgEquipmentPreview)
            {
                m_Shapes_Preview.Image = this.m_ImgEquipmentPreview;
            }
            else
            {
                this.m_Preview.Image = this.m_ImgEquipmentPreview;
            }

        }

        protected void changeParameterSet(CategoryInfo newPrimitive)
        {
            // fill primitive parameters
            this.BeginRefresh();
            this.m_EquParameters.Rows.Clear();
            this.addParameters(this.m_EquParameters, this.m_TabEquipment, newPrimitive.Parameters, newPrimitive, false);
            this.EndRefresh();
            // The preview key is the lower-cased category name. Platform, skirt, lug and saddle
            // accessories also append the values of their type or orientation parameters, as
            // written, so each variant gets its own image; for example a name "Lug" with type
            // value "A" gives "lugA".
            string preImageName = newPrimitive.Name.ToLower();
            if (IsEquipmentAccessoryName(newPrimitive.Name) == true)
            {
                if (newPrimitive.Name.Equals(PNP3D_EQ_ACC_PLATFORM))
                {
                    preImageName = newPrimitive.Name.ToLower() + newPrimitive.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_T].Value + newPrimitive.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO].Value;
                }
                else if (newPrimitive.Name.Equals(PNP3D_EQ_ACC_SKIRT))
                {
                    preImageName = newPrimitive.Name.ToLower() + newPrimitive.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T].Value;
                }
                else if (newPrimitive.Name.Equals(PNP3D_EQ_ACC_LUG))
                {
                    preImageName = newPrimitive.Name.ToLower() + newPrimitive.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE].Value;
                }
                else if (newPrimitive.Name.Equals(PNP3D_EQ_ACC_SADDLE))
                {
                    preImageName = newPrimitive.Name.ToLower() + newPrimitive.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION].Value;
                }
                else
                {
                    preImageName = newPrimitive.Name.ToLower();
                }
            }
            // update the preview image
            this.updatePreview(m_ShapeSize, preImageName);
        }

        private void m_EquPrimitiveList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes made during a programmatic refresh are ignored. The list index is
            // used directly as the Categories index, which relies on the two staying parallel.
            if (!this.isRefreshing)
            {
                if (m_EquPrimitiveList.SelectedIndex >= 0)
                {
                    EquipmentType t = SelectedType;
                    if (t.IsFabricatedEquipment())
                    {
                        changeParameterSet(t.Categories[m_EquPrimitiveList.SelectedIndex]);
                    }

                    this.SetButtonStatus();
                }
            }
        }

        private void m_EquPrimitiveRemove_Click(object sender, EventArgs e)
        {
            try
            {
                // Removing an accessory removes just that entry. Removing a shape also removes the
                // accessories that follow it, after the user confirms in a warning dialog; any
                // other dialog result cancels the whole removal.
                int idx = m_EquPrimitiveList.SelectedIndex;
                if (idx >= 0)
                {
                    EquipmentType etc = SelectedType;
                    int end = idx+1;
                    int count = 1;
                    // only  one shape can not be removed considering overall
                    if(this.CurrentPrimitiveListMark[idx] == false)
                    {
                       // end scans forward past entries marked as accessories and stops at the
                       // next shape or at the end of the list; end - idx is then the shape plus
                       // its accessories.
                       while (end < etc.Categories.Count)
                       {
                          if (this.CurrentPrimitiveListMark[end] == false)
                            break;
                          end++;
                       }
                       if (end > idx + 1)
                       {
                          // 1001 is the result value that ShowEquipmentRemoveShapeWarningDialog is
                          // compared against for a confirmed removal.
                          const int removeConfirmedResult = 1001;
                          var dlgres = TaskDialogs.ShowEquipmentRemoveShapeWarningDialog(this);
                          if ((int)dlgres == removeConfirmedResult)
                             count = end - idx;
                          else
                             return;
                       }
                    }
                    // Removing at the same index count times takes out consecutive entries from
                    // both the list box and Categories, keeping them aligned.
                    for(int i=0;i<count;i++)
                    {
                       m_EquPrimitiveList.Items.RemoveAt(idx);
                       etc.Categories.RemoveAt(idx);
                    }
                    this.BeginRefresh();
                    this.m_EquParameters.Rows.Clear();
                    this.EndRefresh();

                    m_EquPrimitiveList.Focus();

                    // Moves the selection to the nearest remaining item: with 5 items and entries
                    // 3 and 4 removed from idx 3, only 3 remain, so idx drops to 2. An empty list
                    // leaves nothing selected.
                    while ((idx >= m_EquPrimitiveList.Items.Count) && (idx > 0))
                    {
                        idx--;
                    }

                    if (idx < m_EquPrimitiveList.Items.Count)
                    {
                        m_EquPrimitiveList.SelectedIndex = idx;
                    }

                }

               m_Dirty = true;
            }
            catch (IndexOutOfRangeException)
            {
            }

            this.SetButtonStatus();
        }

        /// <summary>
        /// Copies parameter values onto the category at idx from the neighbouring shape attached at
        /// the given outlet, using parameter names paired by common prefix. Nothing happens if the
        /// category has no such outlet or no neighbour is found.
        /// </summary>
        private void MatchCategoryOutLetInfo(int idx, int outletId, EquipmentType eqt)
        {
            CategoryInfo curCI = eqt.Categories[idx];
            // Outlets are numbered from 0, so asking for outlet 1 of a one-outlet shape returns
            // here.
            if (outletId + 1 > curCI.NumberOfOutlets)       // One nozzle
                return;
            CategoryInfo matchCI;
            int matchOutletId;
            getNeighborPrimitive(curCI, idx, outletId, false, out matchCI, out matchOutletId);
            if (matchCI != null)    // setOutletInfo if the match Outlet exists
            {
                // make some special cases that can match other cases
                if (getUpdownValue(curCI.Parameters))
                {
                    // When getUpdownValue reports true for the current shape, the outlet id flips
                    // (0 becomes 1, 1 becomes 0) before its parameter names are looked up; the
                    // neighbour's outlet id is left as found.
                    outletId = Math.Abs(outletId - 1);
                }
                List<string> parameters = new List<string>();
                List<string> matchParams = new List<string>();
                // Get all the parameters information for the pair of category
                UIWrapper.GetOutletInfo(curCI.Name, outletId, parameters);
                UIWrapper.GetOutletInfo(matchCI.Name, matchOutletId, matchParams);
                SortedList<string, string> matches = new SortedList<string, string>();
                // Make sure the prefixes are the same for this kind of category
                matchParameters(parameters, matchParams, ref matches);

                HashSet<string> roundRectBoxPyramidSet = new HashSet<string> { PNP3D_EQ_SHAPE_EQROUNDRECT, 
                                                                               PNP3D_EQ_SHAPE_EQBOX, 
                                                                               PNP3D_EQ_SHAPE_EQPYRAMID };

                HashSet<string> diamType = new HashSet<string> { "D", PNP3D_EQ_PARAMETER_D2 };
                // Filters the paired names before copying. Between two different shapes of the
                // RoundRect/Box/Pyramid group, diameter pairs (D and D2 with each other, D1 with
                // D2) are skipped. When only the current shape is in that group, just a
                // RoundRect's D2 is copied. When only the neighbour is in it, just pairs whose
                // neighbour side is a RoundRect's D2 are copied.
                foreach(var matchedPair in matches)
                {
                    // If the equipment shapes are different shapes of the RoundRect, Box, Pyramid
                    // category, the diameter pairs (D/D2 to each other, D1 = D2) are not applied
                    if(roundRectBoxPyramidSet.Contains(curCI.Name) &&
                       roundRectBoxPyramidSet.Contains(matchCI.Name) &&
                       !curCI.Name.Equals(matchCI.Name))
                    {
                        if((diamType.Contains(matchedPair.Key) &&
                            diamType.Contains(matchedPair.Value)) ||
                            (matchedPair.Key.Equals(PNP3D_EQ_PARAMETER_D1) &&
                             matchedPair.Value.Equals(PNP3D_EQ_PARAMETER_D2)) ||
                            (matchedPair.Key.Equals(PNP3D_EQ_PARAMETER_D2) &&
                             matchedPair.Value.Equals(PNP3D_EQ_PARAMETER_D1)))
                            continue;
                    }
                    if (roundRectBoxPyramidSet.Contains(curCI.Name) &&
                        !roundRectBoxPyramidSet.Contains(matchCI.Name) &&
                        (!curCI.Name.Equals(PNP3D_EQ_SHAPE_EQROUNDRECT) ||
                         !matchedPair.Key.Equals(PNP3D_EQ_PARAMETER_D2)))
                        continue;
                    if (!roundRectBoxPyramidSet.Contains(curCI.Name) &&
                         roundRectBoxPyramidSet.Contains(matchCI.Name))
                    {
                        if ((!matchCI.Name.Equals(PNP3D_EQ_SHAPE_EQROUNDRECT) ||
                             !matchedPair.Value.Equals(PNP3D_EQ_PARAMETER_D2)))
                            continue;
                    }
                    // A parameter whose valueMode is set to anything other than true is never
                    // overwritten from, or copied to, its partner.
                    if(curCI.Parameters[matchedPair.Key].valueMode != null)
                    {
                        if (curCI.Parameters[matchedPair.Key].valueMode.Equals(true) == false)
                            continue;
                    }
                    if (matchCI.Parameters[matchedPair.Value].valueMode != null)
                    {
                        if (matchCI.Parameters[matchedPair.Value].valueMode.Equals(true) == false)
                            continue;
                    }

                    curCI.Parameters[matchedPair.Key].Value = matchCI.Parameters[matchedPair.Value].Value;
                }
            }
        }

        /// <summary>
        /// Returns the leading characters both strings share, as many as the shorter string allows;
        /// for example "D1" and "D2" give "D", and an empty input gives "".
        /// </summary>
        private string commonPrefix(string s1, string s2)
        {
            int cmpLen = s1.Length < s2.Length ? s1.Length : s2.Length;
            int i = 0;
            for (; i < cmpLen && s1[i] == s2[i]; i++)
                ;
            return s1.Substring(0, i);
        }

        /// <summary>
        /// Pairs each name in p1 with a name in p2 that has at least the same first character. When
        /// several p2 names qualify, the last one wins because later assignments overwrite the key:
        /// p1 ["D"] against p2 ["D", "D2"] yields D mapped to D2.
        /// </summary>
        private void matchParameters(List<string> p1, List<string> p2, ref SortedList<string, string> matches)
        {
            // Compare all the p1's prefix with p2 and store them in sortedlist as 
            // key and value pairs
            foreach( string param1 in p1)
            {
                foreach (string param2 in p2)
                {
                    if (commonPrefix(param1, param2).Length > 0)
                        matches[param1] = param2;
                }
            }
        }

        bool IsAllowedForHorizontalEqupipment(string accessoryName)
        {
           // Platforms, skirts, lugs and legs are rejected; every other accessory name is allowed.
           if (accessoryName.Equals(PNP3D_EQ_ACC_PLATFORM) ||
              accessoryName.Equals(PNP3D_EQ_ACC_SKIRT) ||
              accessoryName.Equals(PNP3D_EQ_ACC_LUG) ||
              accessoryName.Equals(PNP3D_EQ_ACC_LEG))
              return false;

           return true;
        }

        private void m_EquPrimitiveUp_Click(object sender, EventArgs e)
        {
            // The whole move runs inside BeginRefresh/EndRefresh, so the selection changes below
            // don't trigger the parameter-set reload.
            BeginRefresh();

            int idx = m_EquPrimitiveList.SelectedIndex;

            if (idx > 0)
            {
                EquipmentType etc = SelectedType;
                CategoryInfo modifyCategory = etc.Categories[idx];
                int afterIndex = -1;
                // The moved block is the selected shape plus the accessories after it, and
                // beforeIndex is found by scanning back past accessories to the previous shape.
                List<CategoryInfo> modifyCategories = this.GetListToMove(idx);
                int beforeIndex = idx - 1;
                while(beforeIndex >= 0)
                {
                   if (this.CurrentPrimitiveListMark[beforeIndex] == false)
                      break;
                   beforeIndex--;
                }
                int toBeforeIndex = beforeIndex;
                int toAfterIndex = idx + modifyCategories.Count;
                // It has two outlets and has not sibling to move around with.
                if (modifyCategory.NumberOfOutlets > 1)
                {
                    if ((idx > toBeforeIndex && toBeforeIndex > 0) ||
                        etc.Categories[0].NumberOfOutlets > 1)
                        afterIndex = toBeforeIndex;
                }
                // It has one outlet and is the last shape: it moves to the top
                // if the first shape has two outlets.
                else if(toAfterIndex == etc.Categories.Count && etc.Categories[0].NumberOfOutlets > 1)
                    afterIndex = 0;
                // If it can be moved
                if( afterIndex >= 0)
                {
                    // The block is removed before reinserting. afterIndex is below idx, so the
                    // removal does not shift the insert position.
                    etc.Categories.RemoveRange(idx, modifyCategories.Count);
                    etc.Categories.InsertRange(afterIndex, modifyCategories);
                    // Rewires the connections at the new position: the moved shape's outlet 1 from
                    // its neighbour, the shape now just after the block at its outlet 0, then the
                    // moved shape's outlet 0.
                    MatchCategoryOutLetInfo(afterIndex, 1, etc);
                    MatchCategoryOutLetInfo(afterIndex + modifyCategories.Count, 0, etc);
                    MatchCategoryOutLetInfo(afterIndex, 0, etc);

                    // Both the new position and the vacated index may now hold a different shape,
                    // so the accessory parameters are updated for each.
                    updateAccessoryParameters(afterIndex, etc.Categories[afterIndex]);
                    updateAccessoryParameters(idx, etc.Categories[idx]);
                    
                    RefreshViews();

                    m_EquPrimitiveList.SelectedIndex = afterIndex;
                    m_Dirty = true;
                }

                this.SetButtonStatus();
                m_EquPrimitiveList.Focus();
            }

            EndRefresh();
        }

        private void m_EquPrimitiveDown_Click(object sender, EventArgs e)
        {
            BeginRefresh();

            int idx = m_EquPrimitiveList.SelectedIndex;

            if (idx >= 0)
            {
                EquipmentType etc = SelectedType;
                // The last item cannot move down.
                if (idx < (m_EquPrimitiveList.Items.Count - 1))
                {
                    CategoryInfo modifyCategory = etc.Categories[idx];
                    int afterIndex = -1;
                    List<CategoryInfo> modifyCategories = this.GetListToMove(idx);
                    // Finds the start of the last shape. The search always starts from the last
                    // item, whether or not the moved block has accessories.
                    int afterAccessory = etc.Categories.Count-1;
                    if (modifyCategories.Count > 1)
                        afterAccessory = etc.Categories.Count - 1;
                    while (afterAccessory >= 0)
                    {
                       if (this.CurrentPrimitiveListMark[afterAccessory] == false)
                          break;
                       --afterAccessory;
                    }
                    int toAfterIndex = idx + modifyCategories.Count;
                    // A two-outlet block moves after the next shape's block, provided that shape
                    // isn't the final item or the last shape has two outlets. A one-outlet block
                    // can move down only from index 0, to the end, and only when the last shape
                    // has two outlets.
                    if (modifyCategory.NumberOfOutlets > 1)
                    {
                        if ((idx < toAfterIndex &&
                            toAfterIndex < etc.Categories.Count - 1) ||
                            etc.Categories[afterAccessory].NumberOfOutlets > 1)
                            afterIndex = toAfterIndex;
                    }
                    else if(idx == 0 &&
                            etc.Categories[afterAccessory].NumberOfOutlets > 1)
                        afterIndex = afterAccessory;
                    
                    if (afterIndex >= 0)
                    {
                        // When the target is the last shape, whether for a one-outlet shape at
                        // index 0 or because the next shape is the last one, the block is appended
                        // at the end of Categories.
                        if (afterIndex == afterAccessory)
                        {
                            etc.Categories.RemoveRange(idx, modifyCategories.Count);
                            etc.Categories.AddRange(modifyCategories);
                            RefreshViews();
                            m_EquPrimitiveList.SelectedIndex = etc.Categories.Count - modifyCategories.Count;
                        }
                        else
                        {
                            // offset is the size of the next shape's block (the shape plus its
                            // accessories). For example, with S0, A, S1, B, S2 and S0 selected,
                            // offset reaches 2, and the list becomes S1, B, S0, A, S2 with index 2
                            // selected.
                            int offset = 1;
                            while (toAfterIndex + offset < etc.Categories.Count)
                            {
                               if (this.CurrentPrimitiveListMark[toAfterIndex + offset] == false)
                                  break;
                               offset++;
                            }
                            etc.Categories.RemoveRange(idx, modifyCategories.Count);
                            etc.Categories.InsertRange(idx+offset, modifyCategories);
                            RefreshViews();
                            m_EquPrimitiveList.SelectedIndex = idx + offset;
                        }
                        // Outlet parameters and accessory parameters are re-matched only when
                        // afterIndex is at least 1.
                        if (afterIndex >= 1)
                        {
                            MatchCategoryOutLetInfo(afterIndex, 0, etc);
                            MatchCategoryOutLetInfo(idx, 1, etc);
                            MatchCategoryOutLetInfo(afterIndex, 1, etc);
                            updateAccessoryParameters(afterIndex, etc.Categories[afterIndex]);
                            updateAccessoryParameters(idx, etc.Categories[idx]);
                        }
                        m_Dirty = true;
                    }
                }

                this.SetButtonStatus();
                m_EquPrimitiveList.Focus();
            }

            EndRefresh();
        }
        /// <summary>
        /// Returns the category at index together with the run of entries marked as accessories
        /// directly after it, stopping at the next shape or the end of the list.
        /// </summary>
        List<CategoryInfo> GetListToMove(int index)
        {
           EquipmentType t = this.SelectedType;
           List<CategoryInfo> list = new List<CategoryInfo>();
           list.Add(t.Categories[index]);
           for(int i= index + 1; i<t.Categories.Count;i++)
           {
              if(this.CurrentPrimitiveListMark[i] == true)
                 list.Add(t.Categories[i]);
              else
                 break;
           }
           return list;
        }

        private void m_EquSetDirtyFlag(object sender, DataGridViewCellEventArgs e)
        {
            SetDirty();
        }

        public void SetDirty()
        {
            m_Dirty = true;
            // Apply is enabled when the primitive list is hidden (non-fabricated types) or, if
            // shown, holds at least one item.
            this.m_BtnModApply.Enabled = !m_EquPrimitiveList.Visible || m_EquPrimitiveList.Items.Count > 0;
        }

        //
        // Sets the state of the buttons.
        //
        public void SetButtonStatus()
        {
            EquipmentType t = SelectedType;
            // Fabricated equipment needs at least one primitive before creating or confirming;
            // imported, parametric and library types are always allowed.
            bool upDownState = (t.IsFabricatedEquipment() && m_EquPrimitiveList.Items.Count > 0) ||
                               (t.IsImportedEquipment() || t.IsParametricEquipment()) ||
                               t.IsLibraryEquipment();

            this.m_EquPrimitiveRemove.Enabled = upDownState && !(m_EquPrimitiveList.SelectedIndex < 0);
            this.m_BtnCreCreate.Enabled = upDownState;
            this.m_EquPrimitiveAccessory.Enabled = upDownState;
            this.m_BtnModOK.Enabled = upDownState;
            this.m_BtnModApply.Enabled = upDownState && m_Dirty;

            bool allowedMoveUp = false;
            bool allowedMoveDown = false;
            if (t.IsFabricatedEquipment())
            {
                int index = m_EquPrimitiveList.SelectedIndex;
                if (index >= 0)
                {
                    // Accessories can't take accessories or be moved on their own, so with one
                    // selected the accessory button is disabled and Up and Down stay off.
                    if (this.CurrentPrimitiveListMark[index] == true)
                        m_EquPrimitiveAccessory.Enabled = false;
                    else
                    {
                        m_EquPrimitiveAccessory.Enabled = true;
                        CategoryInfo c = t.Categories[index];
                        List<int> indexList = new List<int>();
                        // Collects the positions of all shapes; this assumes the mark yields its
                        // keys in list order, so the last two entries are the final two shapes.
                        foreach (KeyValuePair<int, bool> pair in this.CurrentPrimitiveListMark)
                        {
                            if (pair.Value == false)
                                indexList.Add(pair.Key);
                        }
                        if (indexList.Count > 1)
                        {
                            int indexLast1 = indexList[indexList.Count - 2];
                            int indexLast2 = indexList[indexList.Count - 1];
                            // These conditions mirror the Up and Down click handlers. A two-outlet
                            // shape may go down when it lies before the second-to-last shape, or
                            // is that shape and the last shape has two outlets. It may go up when
                            // it lies past the second shape, or is the second shape and the first
                            // has two outlets.
                            if (c.NumberOfOutlets > 1)
                            {
                                if (index < indexLast1 ||
                                    (index == indexLast1 &&
                                      t.Categories[indexLast2].NumberOfOutlets > 1))  // one nozzle condition            
                                    allowedMoveDown = true;
                                int indexSecond = indexList[1];
                                if( ( index > indexSecond && indexSecond > 0) ||
                                    (index == indexSecond && t.Categories[0].NumberOfOutlets > 1))
                                    allowedMoveUp = true;
                            }
                            else if (index == 0 && t.Categories[indexLast2].NumberOfOutlets > 1)
                                allowedMoveDown = true;
                            else if (t.Categories[0].NumberOfOutlets > 1)
                                allowedMoveUp = true;
                        }
                    }
                }
            }

            m_EquPrimitiveUp.Enabled = allowedMoveUp;
            m_EquPrimitiveUpToolTip.SetToolTip(m_EquPrimitiveUp, PnP3dEquipmentUI.Properties.Resources.IDS_TLTP_PRIMITIVEUP);
            m_EquPrimitiveDown.Enabled = allowedMoveDown;
            m_EquPrimitiveDownToolTip.SetToolTip(m_EquPrimitiveDown, PnP3dEquipmentUI.Properties.Resources.IDS_TLTP_PRIMITIVEDOWN);
        }
    }
}
