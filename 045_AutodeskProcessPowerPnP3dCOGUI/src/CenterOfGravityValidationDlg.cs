/*
 * Lists parts that failed center-of-gravity validation in a tool window, one group each for
 * missing weight, edited parts and missing linear weight, each shown as a heading followed by
 * clickable links that wrap at the form's right edge. Load subscribes to document switching and
 * builds the groups from the three id collections, which the constructor copies or the properties
 * replace beforehand. Clicking a link clears the pick-first selection, unhighlights the previous
 * part, zooms to the part's plant objects and highlights it. Switching documents closes the static
 * instance, and closing unhighlights parts, unsubscribes and resets the static per-class counter
 * that numbers untagged parts.
 */
#pragma warning disable IDE1006
#pragma warning disable IDE0044

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.EditorInput;
using AcPp = Autodesk.ProcessPower;
using AcPpCommon = Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnP3dCOGUI
{
    public partial class CenterOfGravityValidationDlg : Form
    {
        /// <summary>
        /// Setters replace the whole collection; assigning null makes showValidationIssues skip
        /// that group.
        /// </summary>
        public ObjectIdCollection MISSINGWEIGHTIDS        { get { return m_missingWeightIds;       }      set { m_missingWeightIds = value; } }
        public ObjectIdCollection EDITEDIDS               { get { return m_editedIds;              }      set { m_editedIds        = value; } }
        public ObjectIdCollection MISSINGLINEARWEIGHTIDS  { get { return m_missingLinearWeightIds; }      set { m_missingLinearWeightIds = value; } }

        private ObjectIdCollection m_missingWeightIds       = new ObjectIdCollection();
        private ObjectIdCollection m_editedIds              = new ObjectIdCollection();
        private ObjectIdCollection m_missingLinearWeightIds = new ObjectIdCollection();

        /// <summary>
        /// Selects which heading resource text setLinkLabels puts above a group.
        /// </summary>
        private enum ErrorType
        {
            MISSINGWEIGHT,
            MISSINGLINEARWEIGHT,
            EDITED
        }
        /// <summary>
        /// Shared instance handed out by GetInstance; set back to null when that form closes, and
        /// closed by the DocumentBecameCurrent handler.
        /// </summary>
        private static CenterOfGravityValidationDlg m_cogDlg = null;
        /// <summary>
        /// Ids highlighted by link clicks; after each successful click it holds only the clicked
        /// id, which is unhighlighted on the next click or on close.
        /// </summary>
        private List<ObjectId> m_highlightedObjIds = new List<ObjectId>();
        /// <summary>
        /// Per-class counter of untagged parts, keyed by PnPClassName; being static it is shared by
        /// all instances, and it is cleared on each rebuild and on close. Example: the third
        /// untagged part of one class gets number 3.
        /// </summary>
        private static Dictionary<string, int> componentType = new Dictionary<string, int>();

        public CenterOfGravityValidationDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies each id into this form's own collections, so later changes to the caller's
        /// collections do not alter the list shown; the fields already exist here because their
        /// initializers run before the constructor body.
        /// </summary>
        public CenterOfGravityValidationDlg(ObjectIdCollection missingWeightIds, ObjectIdCollection editedIds, ObjectIdCollection missingLinearWeightIds)
        {
            if (missingWeightIds.Count > 0)
            {
                foreach (var elem in missingWeightIds)
                {
                    this.m_missingWeightIds.Add(elem);
                }
            }
            if (editedIds.Count > 0)
            {
                foreach (var elem in editedIds)
                {
                    this.m_editedIds.Add(elem);
                }
            }
            if (missingLinearWeightIds.Count > 0)
            {
                foreach (var elem in missingLinearWeightIds)
                {
                    this.m_missingLinearWeightIds.Add(elem);
                }
            }

            InitializeComponent();
        }

        /// <summary>
        /// Creates the form lazily through the parameterless constructor, so its collections start
        /// empty until the properties are set; the FormClosed handler clears the field so the next
        /// call builds a new form instead of returning the closed one.
        /// </summary>
        public static CenterOfGravityValidationDlg GetInstance()
        {
            if (m_cogDlg == null)
            {
                m_cogDlg = new CenterOfGravityValidationDlg();
                m_cogDlg.FormClosed += (e, i) =>
                {
                    m_cogDlg = null;
                };
            }
            return m_cogDlg;
        }

        private void CenterOfGravityValidationDlg_Load(object sender, EventArgs e)
        {
            // Subscribed on every Load and removed in FormClosed with an equal delegate, which
            // removes this same handler.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(CenterOfGravityValidationDlg_DocumentBecameCurrent);

            showValidationIssues();
        }

        /// <summary>
        /// Rebuilds the whole list: removing all controls and re-adding the two designer controls
        /// discards links from an earlier run, and clearing the counter restarts numbering at 1.
        /// </summary>
        public void showValidationIssues()
        {
            this.StartPosition = FormStartPosition.CenterScreen;

            Controls.Clear();
            Controls.Add(pictureBox1);
            Controls.Add(m_titleLabel);

            componentType.Clear();

            // Groups start 30 pixels below the title label's height; setLinkLabels advances loc by
            // reference so each group lands below the previous one.
            Point loc   = new Point(0, m_titleLabel.Size.Height + 30);
            if (m_missingWeightIds != null)
                setLinkLabels(m_missingWeightIds, ErrorType.MISSINGWEIGHT, ref loc);

            if (m_editedIds != null)
                setLinkLabels(m_editedIds, ErrorType.EDITED, ref loc);

            if (m_missingLinearWeightIds != null)
                setLinkLabels(m_missingLinearWeightIds, ErrorType.MISSINGLINEARWEIGHT, ref loc);
        }

        private void ClearSelectionSet()
        {
            // SelectImplied reports the active editor's pick-first set, and that set is emptied
            // only when it was read with OK status.
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            PromptSelectionResult psr = ed.SelectImplied();

            if (PromptStatus.OK == psr.Status)
            {
                ed.SetImpliedSelection(new ObjectId[0]);
            }
        }


        /// <summary>
        /// Adds a heading label at location.X + 3, then one link per id separated by comma labels,
        /// moving a separator or link back to the heading's X on the next row when its right edge
        /// reaches the form width minus the vertical scroll bar width. On return location is at X
        /// 0, two heading heights below the last row. If the project, its Piping part or its
        /// data-links manager is missing, or ids is empty, the heading keeps no text and location
        /// is not moved.
        /// </summary>
        private void setLinkLabels(ObjectIdCollection ids, ErrorType errorType, ref Point location)
        {
            Label lb   = new Label();
            lb.AutoSize = true;
            lb.Location = new Point(location.X + 3, location.Y);
            Controls.Add(lb);


            AcPp.ProjectManager.PlantProject    currentPlantPrj  = AcPp.PlantInstance.PlantApplication.CurrentProject;
            if (null == currentPlantPrj) return;

            P3dProjectParts.PipingProject       projectPiping    = currentPlantPrj.ProjectParts["Piping"] as P3dProjectParts.PipingProject;
            if (null == projectPiping) return;

            AcPp.DataLinks.DataLinksManager     dlm              = projectPiping.DataLinksManager;
            if (null == dlm) return;

            if (ids.Count > 0)
            {

                switch (errorType)
                {
                    case ErrorType.MISSINGLINEARWEIGHT:
                        lb.Text = Properties.Resources.IDS_P3D_COG_VALIDATION_MISSINGLINEARWEIGHT;
                        break;
                    case ErrorType.MISSINGWEIGHT:
                        lb.Text = Properties.Resources.IDS_P3D_COG_VALIDATION_MISSINGWEIGHT;
                        break;
                    case ErrorType.EDITED:
                        lb.Text = Properties.Resources.IDS_P3D_COG_VALIDATION_EDITED;
                        break;
                }

                // Links start directly under the heading, at the heading's X.
                location = new Point(lb.Location.X, lb.Location.Y + lb.Size.Height);
                for (int i = 0; i < ids.Count; i++)
                {
                    if (i != 0)
                    {//Add seperator
                        Label separator = new Label();
                        separator.Text = ",";
                        separator.AutoSize = true;
                        separator.Location = new Point(location.X, location.Y);
                        Controls.Add(separator);
                        // A separator whose X plus the 10-pixel gap reaches the limit moves to the
                        // start of the next row. Example: form width 400 and scroll bar width 17
                        // give a limit of 383, so a separator at X 375 wraps.
                        if ((separator.Location.X + 10) >= Size.Width - SystemInformation.VerticalScrollBarWidth)
                        {
                            separator.Location = new Point(lb.Location.X, location.Y + separator.Size.Height);
                        }
                        location = new Point(separator.Location.X + 10, separator.Location.Y);  //Add 10px spacing
                    }
                    LinkLabel linkLB                = new LinkLabel();
                    linkLB.AutoSize                 = true;
                    linkLB.Location                 = new Point(location.X, location.Y);
                    // The ObjectId is kept in Tag so linklabel_LinkClicked can find the part to
                    // zoom to.
                    linkLB.Tag                      = ids[i];
                    Controls.Add(linkLB);



                    // Values come back in the order the field names are added: index 0 is Tag, 1
                    // is PnPClassName, 2 is PnPID.
                    var fields = new System.Collections.Specialized.StringCollection();
                    fields.Add("Tag");
                    fields.Add("PnPClassName");
                    fields.Add("PnPID");
                    try
                    {
                        var dataValues = dlm.GetProperties(ids[i], fields, true);
                        if (dataValues.Count > 0)
                        {
                            if (String.IsNullOrEmpty(dataValues[0]) /*tag not present*/)
                            {
                                // Without a class name or PnPID the loop continues early: this
                                // link keeps empty text, gets no click handler, and location does
                                // not advance, so the next link is placed at the same point.
                                if (String.IsNullOrEmpty(dataValues[1]))
                                {
                                    continue;
                                }
                                if (String.IsNullOrEmpty(dataValues[2]))
                                {
                                    continue;
                                }

                                var projectRef = AcPp.PlantInstance.PlantApplication.ProjectPart("Piping");
                                string strComponentType = null;
                                // Looks the class name up in the PID string table for a localized
                                // display name.
                                projectRef.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AcPpCommon.AppStringTableReader.StringTableType.PID, dataValues[1], ref strComponentType);
                                if (String.IsNullOrEmpty(strComponentType)) //Localized name not found in PID local type table, use the class name instead
                                {
                                    strComponentType = dataValues[1];
                                }




                                int componentCount;
                                // Numbers untagged parts per class in list order. Example: the
                                // second untagged part of a class with PnPID 42 reads as the
                                // localized name followed by 2(42).
                                if (componentType.TryGetValue(dataValues[1], out componentCount) /*component type exists*/)
                                {
                                    componentType[dataValues[1]] = ++componentCount;
                                    linkLB.Text = strComponentType + " " + componentCount + "(" + dataValues[2] + ")";
                                }
                                else
                                {
                                    componentType.Add(dataValues[1], 1);
                                    linkLB.Text = strComponentType + " " + 1 + "(" + dataValues[2] + ")";
                                }
                            }
                            else
                            {
                                // Tagged parts show their tag unchanged, with no number.
                                linkLB.Text                         = dataValues[0];
                            }





                        }
                    }
                    catch
                    {
                    }


                    // Also reached when the property lookup threw; such a link keeps whatever text
                    // was set and is still clickable and positioned.
                    linkLB.LinkClicked              += linklabel_LinkClicked;


                    // Wrapping is checked after the text is set because an AutoSize label takes
                    // its width from its text; a wrapped link moves one link height down.
                    if ((linkLB.Location.X + linkLB.Size.Width) >= Size.Width - SystemInformation.VerticalScrollBarWidth)
                    {
                        linkLB.Location = new Point(lb.Location.X, location.Y + linkLB.Size.Height);
                    }

                    // The next separator starts at this link's right edge on its row.
                    location = new Point(linkLB.Location.X + linkLB.Size.Width, linkLB.Location.Y);
                }
                // Each non-empty group ends with a gap two heading heights tall before the next
                // heading.
                location = new Point(0, location.Y + (lb.Size.Height * 2));  //Add spacing after every collection
            }
        }

        /// <summary>
        /// Opens the clicked part for read, unhighlights every id in m_highlightedObjIds and clears
        /// it, records the new id, zooms, then highlights. Any exception ends the handler quietly,
        /// and the finally block still commits the read-only transaction.
        /// </summary>
        private void linklabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //cleare the current selection
            ClearSelectionSet();

            // Tag holds the ObjectId stored by setLinkLabels.
            ObjectId objId          = (ObjectId)(sender as LinkLabel).Tag;
            Database db             = objId.Database;
            if (null == db) return; //Shouldn't happen if objId is valid
            using (Transaction tr   = db.TransactionManager.StartTransaction())
            {
                try
                {
                    Entity ent  = tr.GetObject(objId, OpenMode.ForRead) as Entity;
                    if (ent != null)
                    {
                        if (m_highlightedObjIds.Count > 0)
                        {
                            foreach (var id in m_highlightedObjIds)
                            {
                                Entity tmpEnt   = tr.GetObject(id, OpenMode.ForRead) as Entity;
                                if (null != tmpEnt)
                                {
                                    tmpEnt.Unhighlight();
                                }
                            }
                            m_highlightedObjIds.Clear();
                        }

                        m_highlightedObjIds.Add(objId);

                        // Zoom runs before highlighting; ZoomToEntity does nothing while the
                        // editor is not quiescent.
                        ZoomToEntity(objId);
                        ent.Highlight();
                    }
                }
                catch (System.Exception)
                {
                    // Problem encountered while Highlighting/Unhighlighting
                    // Just ignore this problem, don't do any processing
                    return;
                }
                finally
                {
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Maps the entity to its row in the plant data links, then to the object ids linked to
        /// that row, and fits the view to those objects. A null id list or any exception leaves the
        /// view unchanged.
        /// </summary>
        private void ZoomToEntity(ObjectId id)
        {
            var doc = AcAp.DocumentManager.MdiActiveDocument;
            if (doc == null || !doc.Editor.IsQuiescent)
                return;

            try
            {
                var proj        = AcPp.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"] as AcPp.P3dProjectParts.PipingProject;
                var dat         = proj.DataLinksManager;
                int RowId       = dat.FindAcPpRowId(id);
                var entitiesIds = dat.FindAcPpObjectIds(RowId, false);
                if (entitiesIds == null)
                {
                    return;
                }
                PnPCommonUiUtils.CommonUIUtils.acppZoomToEntities(entitiesIds, proj);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Undoes Load's subscription, then unhighlights remembered parts through a transaction on
        /// the active document's database, aborting it if anything throws, and finally clears the
        /// shared counter.
        /// </summary>
        private void CenterOfGravityValidationDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent -= new DocumentCollectionEventHandler(CenterOfGravityValidationDlg_DocumentBecameCurrent);
            Document doc    = AcAp.DocumentManager.MdiActiveDocument;
            if (null == doc) return;

            using (Transaction tr   = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    if (m_highlightedObjIds.Count > 0)
                    {
                        foreach (var id in m_highlightedObjIds)
                        {
                            Entity tmpEnt   = tr.GetObject(id, OpenMode.ForRead) as Entity;
                            if (null != tmpEnt)
                            {
                                tmpEnt.Unhighlight();
                            }
                        }
                        m_highlightedObjIds.Clear();
                    }


                    tr.Commit();
                }
                catch
                {
                    tr.Abort();
                }
            }
            componentType.Clear();
        }

        /// <summary>
        /// Closes the shared instance held in m_cogDlg, which need not be the form that subscribed,
        /// whenever another document becomes current.
        /// </summary>
        private void CenterOfGravityValidationDlg_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            if (null != m_cogDlg)
            {
                m_cogDlg.Close();
            }
        }
    }
}

#pragma warning restore IDE1006
#pragma warning restore IDE0044
