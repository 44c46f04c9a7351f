using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPCommonUiUtils
{
    /// <summary>
    /// Implements the CommonUIUtils class.
    /// </summary>
    public partial class CommonUIUtils
    {
        /// <summary>
        /// Returned by TransWCS2UCS when a point transform or the viewport lookup fails, so callers
        /// can tell a failure apart from ErrorStatus.OK.
        /// </summary>
        private const ErrorStatus TransformFailedStatus = (ErrorStatus)431;

        /// <summary>
        /// Gets the name of the current palette group.
        /// </summary>
        /// <returns></returns>
        /// <summary>Makes the named tool palette group the active one.</summary>
        public static bool setActivePaletteGroup(string group)
        {
            return Module1.AcPpSetActivePaletteGroup(group);
        }

        public static unsafe string getActivePaletteGroup()
        {
            // The native call yields a pointer to a null-terminated UTF-16 string. new String
            // copies characters up to the terminator into a managed string.
            return new String((char*)Module1.AcPpGetActivePaletteGroup());
        }

        /// <summary>
        /// Gets the name of the current palette.
        /// </summary>
        /// <returns></returns>
        public static unsafe string getActivePalette()
        {
            return new String((char*)Module1.AcPpGetActivePalette());
        }

        /// <summary>
        /// Indicates whether the tool palette is rolled up.
        /// </summary>
        /// <returns></returns>
        public static unsafe bool IsToolPaletteSetRollup()
        {
            bool createdRes;
            void* pPaletteWin = Module1.AcTcUiGetToolPaletteWindow();
            CAdUiPaletteSet* pPaletteSet = ((CAdUiPaletteSet*)pPaletteWin);
            // When there is no palette window at all, the palette set is reported as rolled up.
            if (pPaletteSet == null)
                return true;

            // Any nonzero result from the native query counts as rolled up, and zero as not rolled
            // up.
            createdRes = ((Module1.GetPaletteSetRolledUp(pPaletteSet) != 0) ? 1 != 0 : false);
            return createdRes;
        }

        ///<summary>Highlighted entities per database</summary>
        static Dictionary<IntPtr, ObjectIdCollection> m_highlightedEnts = new Dictionary<IntPtr, ObjectIdCollection>();

        ///<summary>Open the drawing with the guid</summary>
        public static Document acppOpenOrActivateDrawing(string strGuid, Project oProject)
        {
            // The transient flag from the full overload is dropped, so callers of this overload
            // cannot learn whether the drawing was opened transiently.
            bool bTransient = false;
            return CommonUIUtils.acppOpenOrActivateDrawing(strGuid, oProject, false, ref bTransient);
        }

        ///<summary>Clean up all highlighted for a database</summary>
        public static unsafe void CleanUpHighlightedEnts(AcDbDatabase* pDb)
        {
            // Entries are keyed by the raw native database pointer, so a lookup only matches the
            // exact database instance the ids were stored under.
            if (m_highlightedEnts.ContainsKey((IntPtr)pDb))
            {
                ObjectIdCollection idCollection = m_highlightedEnts[(IntPtr)pDb];
                idCollection.Clear();
                // The entry leaves the dictionary before its collection is disposed, so the
                // dictionary never hands out a disposed collection.
                m_highlightedEnts.Remove((IntPtr)pDb);
                if (null != idCollection)
                    idCollection.Dispose();
            }

        }

        /// <summary>
        /// Cleans up the highlighted ents dictionary.
        /// </summary>
        public static void CleanUpHighlightedEntsDict()
        {
            IntPtr objPtr;
            ObjectIdCollection idCollection;
           
            // Inside the loop each collection is only cleared and disposed. The dictionary is
            // emptied after the loop, because removing keys while enumerating them would throw.
            foreach (var key in m_highlightedEnts.Keys)
            {
                objPtr = key;
                idCollection = m_highlightedEnts[objPtr];
                idCollection.Clear();
                if (null != idCollection)
                    idCollection.Dispose();
            }
            m_highlightedEnts.Clear();
        }



        /// <summary>
        /// Upgrades the document open mode and sets its title.
        /// </summary>
        public static unsafe void UpgradeDocOpenAndTitle(Document doc)
        {
            if (doc == null)
                throw new System.NullReferenceException();
            // The open mode is upgraded before the native document pointer is read and passed on.
            doc.UpgradeDocOpen();
            AcApDocument* pAcDoc = (AcApDocument*)doc.UnmanagedObject.ToPointer();
            // A missing native document throws instead of returning, matching the null-document
            // check above.
            if (pAcDoc == null)
                throw new System.NullReferenceException();
            Module1.SetDocumentTitleFlags(pAcDoc, 0);
        }



        #region PostCommandPrompt

        public static void acedPostCommandPrompt()
        {
            Module1.acedPostCommandPrompt();
        }

        #endregion

        public static unsafe int acedSetCurrentView(IntPtr viewRec, IntPtr pVP)
        {
            Acad.ErrorStatus eErrStatus = 
               Module1.acedSetCurrentView((AcDbViewTableRecord*)viewRec.ToPointer(), (AcDbViewport*)pVP.ToPointer());
            // Maps the native status to an int: 1 only for OK, 0 for every other status.
            return eErrStatus == Acad.ErrorStatus.OK ? 1 : 0;
        }

        /// <summary>
        /// Determines whether [is pn id drawing] [the specified doc].
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <returns><c>true</c> if [is pn id drawing] [the specified doc]; otherwise, <c>false</c>.</returns>
        public static bool IsPnIdDrawing(Document doc)
        {
            if (null == doc)
                return false;

            string strDocProjPartType = null;
            strDocProjPartType = PnPProjectUtils.GetDocumentProjectPartType(doc);
            // A document with no project part type, null or empty, is never treated as a P&ID
            // drawing.
            if (string.IsNullOrEmpty(strDocProjPartType))
                return false;
            // The part type is compared case-insensitively, so "PnId" and "PNID" both match.
            return (string.Compare(strDocProjPartType, "PnId", true) == 0);
        }

        /// <summary>
        /// Determines whether [is current drawing PID].
        /// </summary>
        /// <returns><c>true</c> if [is current drawing PID]; otherwise, <c>false</c>.</returns>
        public static bool IsCurrentDrawingPID()
        {
            DocumentCollection docs = Application.DocumentManager;
            // With no document manager, no open documents or no active document, the answer is
            // false.
            if (null != docs && docs.Count > 0)
            {
                Document doc = docs.MdiActiveDocument;
                if (null == doc)
                    return false;

                return IsPnIdDrawing(doc);
            }
            return false;
        }

        /// <summary>
        /// Determines whether [is P3D drawing] [the specified doc].
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <returns><c>true</c> if [is P3D drawing] [the specified doc]; otherwise, <c>false</c>.</returns>
        public static bool IsP3DDrawing(Document doc)
        {
            if (null == doc)
                return false;

            string strDocProjPartType = null;
            strDocProjPartType = PnPProjectUtils.GetDocumentProjectPartType(doc);
            if (string.IsNullOrEmpty(strDocProjPartType))
                return false;
            // Case-insensitive match on the part type "Piping".
            return (string.Compare(strDocProjPartType, "Piping", true) == 0);
        }

        /// <summary>
        /// Determines whether [is current drawing P3 d].
        /// </summary>
        /// <returns><c>true</c> if [is current drawing P3 d]; otherwise, <c>false</c>.</returns>
        public static bool IsCurrentDrawingP3D()
        {
            // Same guards as IsCurrentDrawingPID: no manager, no documents or no active document
            // gives false.
            DocumentCollection docs = Application.DocumentManager;
            if (null != docs && docs.Count > 0)
            {
                Document doc = docs.MdiActiveDocument;
                if (null == doc)
                    return false;

                return IsP3DDrawing(doc);
            }
            return false;
        }

        /// <summary>
        /// Gets the drawing guid.
        /// </summary>
        /// <param name="oDataLinksManager">The dataLinks manager.</param>
        /// <param name="nDwgId">dwgID</param>
        /// <returns>the drawing guid</returns>
        private static string  GetDrawingGuid(DataLinksManager oDataLinksManager, int nDwgId)
        {
            // Any exception from the lookup is swallowed, so an empty string means either an
            // unknown id or a failed lookup.
            string strGuid = string.Empty;
            try
            {
                strGuid = oDataLinksManager.GetDrawingGuid(nDwgId);
            }
            catch (System.Exception)
            {
          
            }
            return strGuid;
        }

     
        /// <summary>
        /// Transforms the WCS to ucs.
        /// </summary>
        /// <param name="ptIn"></param>
        /// <param name="ptOut"></param>
        /// <returns></returns>
        static ErrorStatus TransWCS2UCS(Point3d ptIn, ref Point3d ptOut)
        {
            // ptOut starts as the input, so on an early failure it still holds the untransformed
            // point.
            ptOut = ptIn;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            
            if (!TransformPoint(0, 1, ptIn, ref ptOut))
                return TransformFailedStatus;
            // In tiled model space only the first transform applies. The paper-space adjustments
            // run only when TileMode is off.
            if (!db.TileMode)
            {
                try
                {
                    bool bLocked = false;
                    int nVPort = 0;
                    if (!GetVportProps(ref bLocked, ref nVPort))
                        return TransformFailedStatus;
                    // The extra display and paper-space steps run only for viewport number 1 or a
                    // locked viewport.
                    if (1 == nVPort || bLocked)
                    {
                        if (!TransformPoint(0, 1, ptIn, ref ptOut))
                            return TransformFailedStatus;
                        
                        Point3d ucsPt = ptIn;
                        if (!TransformPoint(0, 2, ptIn, ref ucsPt))
                            return TransformFailedStatus; // to display                        
                        if (!TransformPoint(2, 3, ucsPt, ref ptOut))
                            return TransformFailedStatus;
                        Matrix3d matInvPSUCS = new Matrix3d();
                        matInvPSUCS = GetPaperSpaceUCSMatrix();
                        matInvPSUCS = matInvPSUCS.Inverse();

                        // Translate that point to MS
                        ucsPt = (Point3d)(ptOut.TransformBy(matInvPSUCS));

                        ptOut = ucsPt;
                    }
                }
                catch (System.Exception)
                {
                    // non system critial let's allow
                }
            }
            return ErrorStatus.OK;
        }


        /// <summary>
        /// Gets the vport props.
        /// </summary>
        /// <param name="locked">if set to <c>true</c> [locked].</param>
        /// <param name="cvport">The cvport.</param>
        /// <returns></returns>
        static bool GetVportProps(ref bool locked, ref int cvport)
        {
            bool bVportPropsFound = false;
            locked = false;
            // These defaults, unlocked and viewport 1, are what callers see when the lookup fails.
            cvport = 1;//Active Space
            Transaction pTrans = null;
            try
            {
                // The transaction runs on the working database, while the viewport id comes from
                // the active document's editor.
                pTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction();
                ObjectId vportId = Application.DocumentManager.MdiActiveDocument.Editor.CurrentViewportObjectId;
                Viewport vptbl = (Viewport)pTrans.GetObject(vportId, OpenMode.ForRead);
                locked = vptbl.Locked;
                cvport = vptbl.Number;
                pTrans.Commit();
                bVportPropsFound = true;
            }
            catch (System.Exception)
            {
                pTrans.Abort();
                bVportPropsFound = false;
            }
            finally
            {
                if (null != pTrans && null != pTrans)
                    pTrans.Dispose();
            }
            return bVportPropsFound;
        }


        /// <summary>
        /// Gets the paper space UCS matrix.
        /// </summary>
        /// <returns></returns>
        private static Matrix3d GetPaperSpaceUCSMatrix()
        {
            Database dwg = Application.DocumentManager.MdiActiveDocument.Database;
            Vector3d pucsZDir, pucsXDir;
            Point3d pucsOrg;
            Vector3d normalVector = new Vector3d(0.0, 0.0, 1.0);
            pucsZDir = dwg.Pucsydir;
            pucsXDir = dwg.Pucsxdir;
            pucsOrg = dwg.Pucsorg;

            Vector3d vZdir = new Vector3d(0.0, 0.0, 1.0), vYdir = new Vector3d(0.0, 1.0, 0.0),
                vXDir = new Vector3d(1.0, 0.0, 0.0);
            Point3d ptOrg = new Point3d(0.0, 0.0, 0.0);
            // Maps world X/Y/Z onto the paper-space UCS origin and axes. Pucsydir fills the second
            // target axis and world Z is kept as the third. For an origin of (5,0,0) with default
            // axes, the matrix is a pure shift by 5 along X.
            return Matrix3d.AlignCoordinateSystem(ptOrg, vXDir, vYdir, vZdir, pucsOrg, pucsXDir, pucsZDir, normalVector);
        }
    }

}
