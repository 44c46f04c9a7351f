#region Using directives

using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.DataLinks;

using Math = System.Math;

#endregion




namespace PnID_AutoPLANT
{
    /// <summary>
    /// Contains helper methods
    /// </summary>
    class Helper
    {
        public static string PROJDATA_FolderName = "PROJDATA";
        public static string SCHEMA_FolderName = "SCHEMA";
        public static string VAL_LNK_FileName = "VAL_LNK.xml";
        public static string PROC_LNK_FileName = "PROC_LNK.xml";
        public static string doc_reg_FileName = "doc_reg.xml";
        
        public static string DOC_ID = "DOC_ID";

        /// <summary>
        /// Column Label for .xml file - Document Full Filename
        /// </summary>
        public static string DOC_FNAME = "DOC_FNAME";

        public static string DWG_NAME = "DWG_NAME";

        public static string LINK_ID = "LINK_ID";

        public static string TAG_TYPE = "TAG_TYPE";

        public static string AT_PIPERUN = "AT_PIPERUN";

        public static string AT_PROCESS = "AT_PROCESS";


        /// <summary>
        /// Setup the AutoCAD Geometric tolerances
        /// </summary>
        /// <returns>Return the Geometric tolerance settings of AutoCAD drawing</returns>
        public static Tolerance SetupTolerance()
        {
             // Point equality uses DistTolerance, while vector equality keeps the global AutoCAD
             // setting. m_Tol is built once by a static initializer. Static fields initialise in
             // textual order, so m_Tol must stay declared below DistTolerance. Changing
             // DistTolerance at run time does not update m_Tol.
             return new Tolerance(Tolerance.Global.EqualVector, DistTolerance);
        }

         public static bool ConnectCorners = true;

        /// <summary>
        /// Largest gap, in drawing units, that gap and corner bridging will close. It is also the
        /// longest reach from an endpoint to a neighbouring endpoint or corner intersection.
        /// </summary>
        public static double MaximumInlineAssetWidth = 10.0;// 10mm
        public static double DistTolerance = 0.01;// 0.01mm
        /// <summary>
        /// Allowed difference between an arrow rotation and a segment angle, in radians. For
        /// example, an arrow at 0.5° still matches a segment at 0°.
        /// </summary>
        public static double AngleTolerance = Math.PI / 180; // 1degree

        /// <summary>
        /// Tolerance being used by all methods in this class.
        /// </summary>
        public static Tolerance m_Tol = SetupTolerance();

        /// <summary>
        /// Will merge the list of polylines to as little lists of polylines as possible, and of the "igorning" leftover assets
        /// </summary>
        /// <param name="polyLineList">List of polylines to be merged</param>
        /// <returns>Returns a list of merged polylines of a list of Point3dCollections</returns>
        public static List<Point3dCollection> MergeLines(ref List<Polyline> polyLineList, Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows, bool bRemoveDuplicateVertices = true, bool bridgeGaps = true)
        {
            List<Point3dCollection> mergedLineCollectionList = new List<Point3dCollection>();
            while (polyLineList.Count > 0)
            {
                // Flow state of the run being built. True means arrows give it a direction and it
                // was oriented to follow it. False means no arrow lies on it. Null means its
                // arrows disagree; such a run never joins another line.
                bool? slineFlowAcross = false;
                Point3dCollection tempMergedLine = new Point3dCollection();
                if (tempMergedLine.Count == 0)
                {
                    Polyline line = polyLineList[0];
                    // Orients the seed line to its flow arrows before its points are copied. Runs
                    // grown from it are then expected to read in flow order.
                    slineFlowAcross = UpdateFlowDirection(ref line, dictFlowArrows);
                    //initiate a temp list of 3d points
                    for (int i = 0; i < line.NumberOfVertices; i++)
                    {
                        tempMergedLine.Add(line.GetPoint3dAt(i));
                    }
                    //remove the first polyline from the main polyline list
                    polyLineList.RemoveAt(0);
                    line.Dispose();
                }
                // A single-vertex seed is consumed here but never produces a run.
                if (tempMergedLine.Count >= 2)
                {
                    bool isConnected = true;

                    while (isConnected)
                    {
                        Point3d mergedStart = tempMergedLine[0];
                        Point3d mergedEnd = tempMergedLine[tempMergedLine.Count - 1];

                        //the direction of the line
                        Vector3d mergedStartLineDirection = mergedStart - tempMergedLine[1];
                        Vector3d mergedEndLineDirection = mergedEnd - tempMergedLine[tempMergedLine.Count - 2];

                        isConnected = false;
                        Polyline nextMergedLine = null;
                        int insertMode = 0;
                        //Enhancement
                        //if the new selection is same sline as one of the selection points then calculate the dist
                        //from the line before the vertex and the point itself
                        for (int i = 0; i < polyLineList.Count; i++)
                        {
                            Polyline currentLine = polyLineList[i];

                            // Index 1 and Count-2 are read below, so at least two vertices are
                            // required.
                            if (currentLine.NumberOfVertices < 2) continue;

                            bool? nextLineFlowAcross = UpdateFlowDirection(ref currentLine, dictFlowArrows);

                            // A line whose arrows disagree is never merged, and neither is any
                            // line while the seed's arrows disagree.
                            if (!slineFlowAcross.HasValue || !nextLineFlowAcross.HasValue)
                                continue;

                            Point3d nextStart = currentLine.GetPoint3dAt(0);
                            Point3d nextEnd = currentLine.GetPoint3dAt(currentLine.NumberOfVertices - 1);

                            Vector3d nextStartDirection = nextStart - currentLine.GetPoint3dAt(1);
                            Vector3d nextEndDirection = nextEnd - currentLine.GetPoint3dAt(currentLine.NumberOfVertices - 2);

                            // Start meets start. Joining here reverses one of the lines, so it is
                            // refused when both already carry a flow direction.
                            if (mergedStart.IsEqualTo(nextStart, m_Tol))
                            {
                                if (!slineFlowAcross.Value || !nextLineFlowAcross.Value)
                                {
                                    nextMergedLine = currentLine;
                                    insertMode = 1;
                                    // A touching but bent candidate is remembered, and the search
                                    // goes on for one that continues straight. If none is found,
                                    // the last touching candidate is used.
                                    if (mergedStartLineDirection.IsZeroLength() || nextStartDirection.IsZeroLength() || !mergedStartLineDirection.IsParallelTo(nextStartDirection))
                                        continue;
                                    break;
                                }
                            }
                            // Start meets the other line's end. Both keep their direction, so flow
                            // is never checked here.
                            if (mergedStart.IsEqualTo(nextEnd, m_Tol))
                            {
                                nextMergedLine = currentLine;
                                insertMode = 2;

                                if (mergedStartLineDirection.IsZeroLength() || nextEndDirection.IsZeroLength() || !mergedStartLineDirection.IsParallelTo(nextEndDirection))
                                    continue;
                                break;
                            }
                            if (mergedEnd.IsEqualTo(nextStart, m_Tol))
                            {
                                nextMergedLine = currentLine;
                                insertMode = 3;
                                if (mergedEndLineDirection.IsZeroLength() || nextStartDirection.IsZeroLength() || !mergedEndLineDirection.IsParallelTo(nextStartDirection))
                                    continue;
                                break;
                            }
                            if (mergedEnd.IsEqualTo(nextEnd, m_Tol))
                            {
                                // End meets end would reverse one line, so two directed lines are
                                // not joined this way.
                                if (slineFlowAcross.Value && nextLineFlowAcross.Value)
                                    continue;

                                nextMergedLine = currentLine;

                                insertMode = 4;
                                if (!mergedEndLineDirection.IsZeroLength() && !nextEndDirection.IsZeroLength())
                                {
                                    if (mergedEndLineDirection.IsParallelTo(nextEndDirection))
                                        break;
                                }
                            }
                        }

                        // With no candidate, isConnected stays false and this run is finished.
                        if (nextMergedLine == null)
                            continue;

                        switch (insertMode)
                        {
                            // Inserting each point at index 0 in forward order reverses the
                            // neighbour. Seed (5,0),(10,0) and neighbour (5,0),(0,0) become
                            // (0,0),(5,0),(5,0),(10,0). The doubled shared point is removed below.
                            case 1:
                                for (int i = 0; i < nextMergedLine.NumberOfVertices; i++)
                                    tempMergedLine.Insert(0, nextMergedLine.GetPoint3dAt(i));
                                break;
                            // Walking backwards while inserting at the front keeps the neighbour's
                            // order, and it ends at the shared start point.
                            case 2:
                                for (int i = nextMergedLine.NumberOfVertices - 1; i >= 0; i--)
                                    tempMergedLine.Insert(0, nextMergedLine.GetPoint3dAt(i));
                                break;
                            // Appending in order. The shared point appears twice until duplicate
                            // removal.
                            case 3:
                                for (int i = 0; i < nextMergedLine.NumberOfVertices; i++)
                                    tempMergedLine.Add(nextMergedLine.GetPoint3dAt(i));
                                break;
                            // Mode 4 appends the neighbour reversed so the run keeps reading from
                            // the seed's start.
                            default:
                                for (int i = nextMergedLine.NumberOfVertices - 1; i >= 0; i--)
                                    tempMergedLine.Add(nextMergedLine.GetPoint3dAt(i));
                                break;
                        }

                        isConnected = true;
                        // Removing the consumed line lets the next pass search only unused lines.
                        // The merged line is not disposed here.
                        polyLineList.Remove(nextMergedLine);

                       
                        //EnhancementEnd
                    }

                    //Revist again to remove any point that is the same as the previous or next values
                    if (bRemoveDuplicateVertices)
                    {
                        // Only consecutive repeats are removed. For example,
                        // (0,0),(5,0),(5,0),(10,0) becomes three points. A point revisited later
                        // in the run is kept.
                        for (int i = 0; i < tempMergedLine.Count; i++)
                        {
                            int j = i + 1;
                            while (j < tempMergedLine.Count)
                            {
                                if (!tempMergedLine[i].IsEqualTo(tempMergedLine[j], m_Tol))
                                    break;
                                tempMergedLine.RemoveAt(j);
                            }
                        }
                    }

                    //add to the list if there are more than 1
                    if (tempMergedLine.Count > 1)
                        mergedLineCollectionList.Add(tempMergedLine);//as the save has been performed on the actual point
                }
            }

            // Gap and corner bridging run on the fully merged runs, never on the raw polylines.
            return bridgeGaps ?
                MergeLinesOverGaps(ref mergedLineCollectionList, dictFlowArrows, true, ConnectCorners) :
                mergedLineCollectionList;
        }

        /// <summary>
        /// Static function used to bridge the gap between sline endpoints using an inline asset
        /// </summary>
        /// <param name="rawVerticesList">raw point lists of the sline</param>
        /// <param name="removeCollinearVertices">boolean to remove collinear vertices</param>
        /// <param name="bConnectCorners">boolean to attempt to connect corners.  if false, only straight gaps are bridged</param>
        /// <returns>point list of collections to be used</returns>
        private static List<Point3dCollection> MergeLinesOverGaps(ref List<Point3dCollection> rawVerticesList,
            Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows, bool removeCollinearVertices, bool bConnectCorners)
        {
            List<Point3dCollection> verticesList = new List<Point3dCollection>();
            #region GapBridgeBeforeConnecting
            // Index 0 of each pair belongs to the run's start and index 1 to its end. Each end
            // looks for its nearest partner independently.
            Point3d[] slineEndPtVertex = new Point3d[2];
            Vector3d[] slineEndDirection = new Vector3d[2];
            Ray3d[] slineEndVector = new Ray3d[2];
            double[] slineGap = new double[2];
            int[] slineGapIndex = new int[2];
            Point3d[] abutLineEndPt = new Point3d[2];
            int[] abutLineIndex = new int[2];
            bool?[] abutFlowAcross = new bool?[2];
            // Consumed entries are set to null rather than removed, so the stored indices of other
            // entries stay valid during the scan.
            for (int i = 0; i < rawVerticesList.Count; i++)
            {
                Point3dCollection sline = rawVerticesList[i];
                if (sline == null)
                    continue;

                bool? slineFlowAcross = false;
                bool? abutLineFlowAcross = false;
                // The collection itself is refilled when it is reoriented, so the list entry sees
                // the new order too.
                slineFlowAcross = UpdateFlowDirection(ref sline, dictFlowArrows);

                // After a join the ends have moved, so the same run is searched again until
                // nothing more attaches.
                bool glued = true;
                while (glued)
                {
                    glued = false;
                    slineEndPtVertex[0] = sline[0];
                    slineEndPtVertex[1] = sline[sline.Count - 1];

                    //disclude closed polylines
                    if (slineEndPtVertex[0].IsEqualTo(slineEndPtVertex[1], m_Tol))
                        break;

                    //set direction vectors
                    slineEndDirection[0] = slineEndPtVertex[0] - sline[1];
                    slineEndDirection[1] = slineEndPtVertex[1] - sline[sline.Count - 2];

                    //Endpoint length extension vector
                    for (int j = 0; j < 2; j++)
                    {
                        slineEndVector[j] = new Ray3d(slineEndPtVertex[j], slineEndDirection[j]);
                        slineGap[j] = double.MaxValue;
                        slineGapIndex[j] = -1;
                    }

                    //search through polyline list to determine if the sline is abutted by another sline
                    for (int j = 0; j < rawVerticesList.Count; j++)
                    {
                        Point3dCollection abutSline = rawVerticesList[j];
                        if (abutSline == null || abutSline == sline)
                            continue;

                        abutLineFlowAcross = UpdateFlowDirection(ref abutSline, dictFlowArrows);
                        //set the two endpoints of the abutting polyline
                        abutLineEndPt[0] = abutSline[0];
                        abutLineEndPt[1] = abutSline[abutSline.Count - 1];

                        //disclude closed polylines
                        if (abutLineEndPt[0].IsEqualTo(abutLineEndPt[1], m_Tol))
                            continue;

                        for (int k = 0; k < 2; k++)
                        {
                            for (int l = 0; l < 2; l++)
                            {
                                //get the radial distance of the abutting endpoint
                                double distance = slineEndPtVertex[k].DistanceTo(abutLineEndPt[l]);

                                //check if the raydial distance is within the tolerance as well as if the ray'd out endpoint intersects the abutting line
                                if (distance <= MaximumInlineAssetWidth && slineEndVector[k].IsOn(abutLineEndPt[l], m_Tol))
                                {
                                    //if the distance calculated is smaller than the previous calculation for the same endpoint
                                    //store it as the other endpoint does not have to be the same one
                                    if (slineGap[k] > distance)
                                    {
                                        slineGap[k] = distance;
                                        slineGapIndex[k] = j;
                                        abutLineIndex[k] = l;
                                        abutFlowAcross[k] = abutLineFlowAcross;
                                    }
                                }
                            }
                        }
                    }
                    //will provide the abutsline slnes with the right orientation
                    if (slineFlowAcross.HasValue)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            //if the entry has not been updated with a min distance, continue;
                            if (slineGapIndex[j] == -1) continue;
                            abutLineFlowAcross = abutFlowAcross[j];
                            
                            //if it hasn't been updated for some reason, continue
                            if (!abutLineFlowAcross.HasValue) continue;

                            Point3dCollection abutLine = rawVerticesList[slineGapIndex[j]];
                            if (abutLine == null)
                                continue;

                            bool stichable = false;
                            if (j == 0)
                            {
                                // The partner's start faces this run's start, so the partner is
                                // added reversed. That is refused when both are directed.
                                if (abutLineIndex[j] == 0)
                                {
                                    if (slineFlowAcross.Value && abutLineFlowAcross.Value)
                                        continue;

                                    //sline, 1, withabutSline, reversed order
                                    for (int k = 0; k < abutLine.Count; k++)
                                        sline.Insert(0, abutLine[k]);
                                    stichable = true;
                                }
                                else
                                {
                                    //sline, 0, with abutSline,correct order
                                    for (int k = abutLine.Count - 1; k >= 0; k--)
                                        sline.Insert(0, abutLine[k]);
                                    stichable = true;
                                }
                            }
                            else
                            {
                                if (abutLineIndex[j] == 0)
                                {
                                    for (int k = 0; k < abutLine.Count; k++)
                                        sline.Add(abutLine[k]);
                                    stichable = true;
                                }
                                else
                                {
                                    // The partner's end faces this run's end, so appending
                                    // reverses it. That is refused when both are directed.
                                    if (slineFlowAcross.Value && abutLineFlowAcross.Value)
                                        continue;
                                    for (int k = abutLine.Count - 1; k >= 0; k--)
                                        sline.Add(abutLine[k]);
                                    stichable = true;
                                }
                            }

                            if (stichable)
                            {
                                // The partner is now part of this run and drops out of every later
                                // search.
                                rawVerticesList[slineGapIndex[j]] = null;
                                glued = true;
                            }
                        }
                    }
                }

                // The list entry is replaced by a new collection. It is null if the run has fewer
                // than two points or cleaning fails, and later passes skip it.
                if (removeCollinearVertices)
                    rawVerticesList[i] = RemoveCollinearVertices(sline);
            }
            #endregion
            #region ConnectingCorners



            // Corner bridging joins runs whose end rays cross near both endpoints, such as an
            // elbow left out at a bend.
            if (bConnectCorners)
            {

                Point3d[] slineEndPtVertexC = new Point3d[2];
                Vector3d[] slineEndDirectionC = new Vector3d[2];
                Ray3d[] slineEndVectorC = new Ray3d[2];
                double[] slineGapC = new double[2];
                int[] slineGapIndexC = new int[2];
                Point3d[] abutLineEndPtC = new Point3d[2];
                Vector3d[] abutLineDirectionC = new Vector3d[2];
                Ray3d[] abutLineRay3dC = new Ray3d[2];
                int[] abutLineIndexC = new int[2];
                Point3d[] intersectionPointsC = new Point3d[2];
                bool?[] abutFlowAcrossC = new bool?[2];
                for (int i = 0; i < rawVerticesList.Count; i++)
                {
                    Point3dCollection sline = rawVerticesList[i];
                    if (sline == null)
                        continue;

                    bool? slineFlowAcross = false;
                    bool? abutLineFlowAcross = false;
                    slineFlowAcross = UpdateFlowDirection(ref sline, dictFlowArrows);

                    bool glued = true;
                    while (glued)
                    {
                        glued = false;
                        slineEndPtVertexC[0] = sline[0];
                        slineEndPtVertexC[1] = sline[sline.Count - 1];

                        //disclude closed polylines
                        if (slineEndPtVertexC[0].IsEqualTo(slineEndPtVertexC[1], m_Tol))
                            break;

                        //set direction vectors
                        slineEndDirectionC[0] = slineEndPtVertexC[0] - sline[1];
                        slineEndDirectionC[1] = slineEndPtVertexC[1] - sline[sline.Count - 2];

                        //Endpoint length extension vector
                        for (int j = 0; j < 2; j++)
                        {
                            slineEndVectorC[j] = new Ray3d(slineEndPtVertexC[j], slineEndDirectionC[j]);
                            slineGapC[j] = double.MaxValue;
                            slineGapIndexC[j] = -1;
                        }

                        //search through polyline list to determine if the sline is abutted by another sline
                        for (int j = i + 1; j < rawVerticesList.Count; j++)
                        {
                            Point3dCollection abutSline = rawVerticesList[j];
                            if (abutSline == null)
                                continue;

                            abutLineFlowAcross = UpdateFlowDirection(ref abutSline, dictFlowArrows);

                            //set the two endpoints of the abutting polyline
                            abutLineEndPtC[0] = abutSline[0];
                            abutLineEndPtC[1] = abutSline[abutSline.Count - 1];

                            //disclude closed polylines
                            if (abutLineEndPtC[0].IsEqualTo(abutLineEndPtC[1], m_Tol))
                                continue;

                            //get the abutsline direction line for linear intersection tests
                            abutLineDirectionC[0] = abutLineEndPtC[0] - abutSline[1];
                            abutLineDirectionC[1] = abutLineEndPtC[1] - abutSline[abutSline.Count - 2];
                            for (int k = 0; k < 2; k++)
                                abutLineRay3dC[k] = new Ray3d(abutLineEndPtC[k], abutLineDirectionC[k]);

                            for (int k = 0; k < 2; k++)
                            {
                                for (int l = 0; l < 2; l++)
                                {

                                    //check if the raydial distance is within the tolerance as well as if the ray'd out endpoint intersects the abutting line
                                    //get the radial distance of the abutting endpoint
                                    double distance = slineEndPtVertexC[k].DistanceTo(abutLineEndPtC[l]);
                                    // Parallel rays have no single crossing point, so only
                                    // non-parallel ends are tested.
                                    if (distance <= MaximumInlineAssetWidth && !slineEndVectorC[k].IsParallelTo(abutLineRay3dC[l], m_Tol))
                                    {
                                        Point3d[] intersectionPoints = slineEndVectorC[k].IntersectWith(abutLineRay3dC[l], m_Tol);
                                        if (intersectionPoints != null)
                                        {
                                            foreach (
                                                Point3d pointIntersection in intersectionPoints)
                                            {
                                                distance = slineEndPtVertexC[k].DistanceTo(pointIntersection);
                                                // The crossing must lie within
                                                // MaximumInlineAssetWidth of the partner's endpoint,
                                                // as well as the endpoints lying within that
                                                // distance of each other. Run (-20,0)->(0,0) and
                                                // partner (3,-3)->(3,-20) cross at (3,0). The
                                                // endpoints are 4.24 apart and the crossing is 3
                                                // from the partner's end.
                                                if (pointIntersection.DistanceTo(abutLineEndPtC[l]) <= MaximumInlineAssetWidth)
                                                {
                                                    //if the distance calculated is smaller than the previous calculation for the same endpoint
                                                    //store it as the other endpoint does not have to be the same one
                                                    if (slineGapC[k] > distance)
                                                    {
                                                        slineGapC[k] = distance;
                                                        slineGapIndexC[k] = j;
                                                        abutLineIndexC[k] = l;
                                                        intersectionPointsC[k] = pointIntersection;
                                                        abutFlowAcrossC[k] = abutLineFlowAcross;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //will provide the abutsline slnes with the right orientation
                        if (slineFlowAcross.HasValue)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                //if the entry has not been updated with a min distance, continue;
                                if (slineGapIndexC[j] == -1) continue;



                                abutLineFlowAcross = abutFlowAcrossC[j];
                                //if it hasn't been updated for some reason, continue
                                if (!abutLineFlowAcross.HasValue) continue;


                                Point3dCollection abutLine = rawVerticesList[slineGapIndexC[j]];
                                if (abutLine == null)
                                    continue;

                                bool stichable = false;
                                if (j == 0)
                                {
                                    if (abutLineIndexC[j] == 0)
                                    {
                                        if (slineFlowAcross.Value && abutLineFlowAcross.Value)
                                            continue;

                                        //sline, 1, withabutSline, reversed order
                                        sline[0] = intersectionPointsC[j];
                                        for (int k = 1; k < abutLine.Count; k++)
                                            sline.Insert(0, abutLine[k]);
                                        stichable = true;
                                    }
                                    else
                                    {
                                        //sline, 0, with abutSline,correct order
                                        sline[0] = intersectionPointsC[j];
                                        for (int k = abutLine.Count - 2; k >= 0; k--)
                                            sline.Insert(0, abutLine[k]);
                                        stichable = true;
                                    }
                                }
                                else
                                {
                                    if (abutLineIndexC[j] == 0)
                                    {
                                        // Using the example above, the run becomes
                                        // (-20,0),(3,0),(3,-20).
                                        sline[sline.Count - 1] = intersectionPointsC[j];
                                        for (int k = 1; k < abutLine.Count; k++)
                                            sline.Add(abutLine[k]);
                                        stichable = true;
                                    }
                                    else
                                    {
                                        // Appending the partner reversed is refused when both are
                                        // directed.
                                        if (slineFlowAcross.Value && abutLineFlowAcross.Value)
                                            continue;

                                        sline[sline.Count - 1] = intersectionPointsC[j];
                                        for (int k = abutLine.Count - 2; k >= 0; k--)
                                            sline.Add(abutLine[k]);
                                        stichable = true;
                                    }
                                }

                                if (stichable)
                                {
                                    rawVerticesList[slineGapIndexC[j]] = null;
                                    glued = true;
                                }
                            }
                        }
                    }
                }
            }



            #endregion
            //Finalizing
            for (int i = 0; i < rawVerticesList.Count; i++)
                if (rawVerticesList[i] != null)
                    verticesList.Add(rawVerticesList[i]);

            return verticesList;
        }

        /// <summary>
        /// Goes through the list of vertices and removes vertices that are on the same line as their neighbors.
        /// </summary>
        /// <param name="uneditedColl">Input list of vertices to remove the collinear vertices from.</param>
        /// <returns>A list of vertices with collinear vertices removed.</returns>
        private static Point3dCollection RemoveCollinearVertices(Point3dCollection uneditedColl)
        {
            try
            {
                // Null is returned for fewer than two points, and the caller stores that null.
                if (uneditedColl.Count < 2)
                    return null;
                Point3dCollection retVal = new Point3dCollection();
                retVal.Add(uneditedColl[0]);

                // prev is the last kept vertex, so the direction is measured across any run of
                // dropped collinear points.
                Point3d prev = uneditedColl[0];
                for (int i = 1; i < uneditedColl.Count - 1; i++)
                {
                    // Repeated points are skipped so that a zero-length direction never forms a
                    // ray.
                    if (!prev.IsEqualTo(uneditedColl[i], m_Tol))
                    {
                        // A vertex is kept only when the following point leaves the ray from prev
                        // through it. Points (0,0),(5,0),(10,0) reduce to (0,0),(10,0).
                        if (!new Ray3d(uneditedColl[i], uneditedColl[i] - prev).IsOn(uneditedColl[i + 1], m_Tol))
                        {
                            prev = uneditedColl[i];
                            retVal.Add(prev);
                        }
                    }
                }

                // The first and last points are always kept, even if they coincide.
                retVal.Add(uneditedColl[uneditedColl.Count - 1]);
                return retVal;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Flips the point3DCollection if needed.  The returns bool represents (as in many other cases) that there was a disagreement between flow-arrows
        /// This function will block the cross-walk: if a cross walk occurs, the results will still be false;
        /// </summary>
        /// <param name="slinePolylineVertices"></param>
        /// <param name="dictFlowArrows"></param>
        /// <returns></returns>
        public static bool? UpdateFlowDirection(ref Point3dCollection slinePolylineVertices, Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows)
        {
            // The polyline is built in 2D, so Z values are lost when the points are copied back.
            Polyline polyLine = new Polyline();
            for (int i = 0; i < slinePolylineVertices.Count; i++)
                polyLine.AddVertexAt(i, new Point2d(slinePolylineVertices[i].X, slinePolylineVertices[i].Y), 0.0, 0.0, 0.0);

            bool? result = UpdateFlowDirection(ref polyLine, dictFlowArrows);
            // The points are rewritten only for a result of true. For false or null the caller's
            // points stay untouched.
            if (result.GetValueOrDefault())
            {
                slinePolylineVertices.Clear();
                for (int i = 0; i < polyLine.NumberOfVertices; i++)
                    slinePolylineVertices.Add(polyLine.GetPoint3dAt(i));
            }
            polyLine.Dispose();
            return result;
        }

        /// <summary>
        /// Flips the polyline if needed.  The returns bool represents (as in many other cases) that there was a disagreement between flow-arrows
        /// This function will block the cross-walk: if a cross walk occurs, the results will still be false;
        /// </summary>
        /// <param name="slinePolyline"></param>
        /// <param name="dictFlowArrows"></param>
        /// <returns></returns>
        public static bool? UpdateFlowDirection(ref Polyline slinePolyline, Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows)
        {
            bool flowsTowardsEnd = false;
            bool flowsTowardsStart = false;

            // Every arrow on this line contributes a vote. A failure while testing one arrow is
            // ignored and that arrow gives no vote.
            foreach (var item in dictFlowArrows)
            {
                try
                {

                    Point3d pointOnCurve = slinePolyline.GetClosestPointTo(item.Value.Position, false);
                    // Arrows farther than DistTolerance from the line are not treated as on it.
                    if (!pointOnCurve.IsEqualTo(item.Value.Position, m_Tol))
                        continue; // the arrow's position is not on the line, continue with the loop
                    // The integer part of the parameter is the index of the segment's first
                    // vertex.
                    double gpc = slinePolyline.GetParameterAtPoint(pointOnCurve);
                    // The point is contained in the min and max poini of the parameters of the curve.
                    int closestPoint = (int)gpc;
                    // A parameter within 0.001 of a whole number counts as on a vertex. Both
                    // adjacent segments are then tested.
                    bool isAbutter = Math.Abs(gpc - closestPoint) <= 0.001;
                    double iAngle = FixAngle(item.Value.Rotation);
                    if (isAbutter)// the gpc is on a vertex
                    {
                        if (closestPoint - 1 >= 0)
                        {
                            // Fix it to 0 to 360 degs.)
                            double angle = FixAngle((slinePolyline.GetPoint3dAt(closestPoint) - slinePolyline.GetPoint3dAt(closestPoint - 1))
                            .GetAngleTo(Vector3d.XAxis,
                            Vector3d.ZAxis.Negate()));
                            // Fix it to 0 to 360 degs.
                            double anticlockAngle = FixAngle((slinePolyline.GetPoint3dAt(closestPoint) - slinePolyline.GetPoint3dAt(closestPoint - 1))
                            .Negate().GetAngleTo(Vector3d.XAxis,
                            Vector3d.ZAxis.Negate()));
                            // The arrow agrees with the segment drawn towards the end when its
                            // normalised rotation matches the segment angle within AngleTolerance.
                            // It agrees with the opposite way when it matches the reversed angle.
                            if (Math.Abs(angle - iAngle) <= AngleTolerance)
                            {
                                flowsTowardsEnd = true;
                            }
                            else if (Math.Abs(anticlockAngle - iAngle) <= AngleTolerance)
                            {
                                flowsTowardsStart = true;
                            }
                        }
                        if (closestPoint + 1 < slinePolyline.NumberOfVertices)
                        {
                            // Fix it to 0 to 360 degs.
                            double angle = FixAngle((slinePolyline.GetPoint3dAt(closestPoint + 1) - slinePolyline.GetPoint3dAt(closestPoint))
                            .GetAngleTo(Vector3d.XAxis,
                            Vector3d.ZAxis.Negate()));
                            // Fix it to 0 to 360 degs.
                            double anticlockAngle = FixAngle((slinePolyline.GetPoint3dAt(closestPoint + 1) - slinePolyline.GetPoint3dAt(closestPoint))
                            .Negate(). 
                            GetAngleTo(Vector3d.XAxis,
                            Vector3d.ZAxis.Negate()));
                            if (Math.Abs(angle - iAngle) <= AngleTolerance)
                            {
                                flowsTowardsEnd = true;
                            }
                            else if (Math.Abs(anticlockAngle - iAngle) <= AngleTolerance)
                            {
                                flowsTowardsStart = true;
                            }
                        }
                    }
                    else // Closest point is on a segment
                    {
                        // Fix it to 0 to 360 degs.
                        double angle = FixAngle((slinePolyline.GetPoint3dAt(closestPoint + 1) - slinePolyline.GetPoint3dAt(closestPoint))
                        .GetAngleTo(Vector3d.XAxis,
                        Vector3d.ZAxis.Negate()));
                        // Fix it to 0 to 360 degs.
                        double anticlockAngle = FixAngle((slinePolyline.GetPoint3dAt(closestPoint + 1) - slinePolyline.GetPoint3dAt(closestPoint))
                        .Negate().
                        GetAngleTo(Vector3d.XAxis,
                        Vector3d.ZAxis.Negate()));
                        if (Math.Abs(angle - iAngle) <= AngleTolerance)
                        {
                            flowsTowardsEnd = true;
                        }
                        else if (Math.Abs(anticlockAngle - iAngle) <= AngleTolerance)
                        {
                            flowsTowardsStart = true;
                        }
                    }
                }
                catch
                {}
            }
            // The line is reversed only when every matching arrow points towards the start.
            // Afterwards it flows from start to end.
            if (flowsTowardsStart && !flowsTowardsEnd)
                slinePolyline.ReverseCurve();

            // Null means arrows on this line point both ways. True means a single direction, and
            // the line now follows it. False means no arrow lies on it.
            if (flowsTowardsStart && flowsTowardsEnd)
                return null;
            if (flowsTowardsStart || flowsTowardsEnd)
                return true;

            return false;
        }
        /// <summary>
        /// Fixes the angle passed in the function.
        /// It will be capped into [0,360] degs. This will check the global value of the tolerance, and
        /// any angle lesser than that will be zeroed.
        /// </summary>
        /// <param name="angle">angle to be checked.</param>
        /// <returns></returns>
        public static double FixAngle(double angle)
        {
            // 2π is added only once, so inputs are expected no lower than -2π. For example, -π/2
            // becomes 3π/2.
            if (angle < 0)
                angle += (2 * Math.PI);
            // Angles within AngleTolerance of a full turn snap to 0, so 359.5° and 0° compare as
            // equal.
            if (Math.Abs(angle - (2 * Math.PI)) <= AngleTolerance)
                angle = 0.0;
            return angle;
        }
        /// <summary>
        /// For a repeated KeyTag the first entity wins. Entities with an empty tag or a null PpId
        /// are skipped.
        /// </summary>
        public static void BuildKeyTagPpIdDictionary(ref Dictionary<string, PpObjectId> dictKeyTagPpId, ICollection<AutoPlantEntity> entList)
        {
            foreach (AutoPlantEntity p3dObj in entList)
            {
                if (!string.IsNullOrEmpty(p3dObj.KeyTag))
                {
                    if (!p3dObj.PpId.IsNull)
                    {
                        if (!dictKeyTagPpId.ContainsKey(p3dObj.KeyTag))
                            dictKeyTagPpId.Add(p3dObj.KeyTag, p3dObj.PpId);
                    }
                }
            }
        }
    }
}
