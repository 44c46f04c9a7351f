/*
 * Orders points by weight, holds flow-arrow placement data, and appends text lines to a log file.
 * WeightedVertexList empties itself into a Point3dCollection, taking the highest-weight vertex
 * each round. Every LogFile operation swallows I/O exceptions, so a log that failed to open makes
 * later writes do nothing.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace PnID_AutoPLANT
{
    class WeightedVertexList : List<WeightedVertex>
    {
        /// <summary>
        /// This consumes the list: each pass moves the heaviest vertex out, so the list is empty on
        /// normal return. Example: weights [2,5,5] give the orders 5 (index 1), 5, then 2, because
        /// ties keep the earliest index.
        /// </summary>
        public Point3dCollection ReturnOrderedList()
        {
            Point3dCollection orderedPoints = new Point3dCollection();

            // Any exception is swallowed, and the points gathered so far are still returned.
            try
            {
                while (Count > 0)
                {
                    int maxIndex = 0;
                    // Starting at int.MinValue lets the first element win the first comparison, so
                    // maxIndex always names a real entry.
                    int maxWeight = int.MinValue;
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (maxWeight < this[i].Weight)
                        {
                            maxWeight = this[i].Weight;
                            maxIndex = i;
                        }
                    }

                    orderedPoints.Add(this[maxIndex].Vertex);
                    this.RemoveAt(maxIndex);
                }
            }
            catch
            {

            }

            return orderedPoints;
        }
    }

    class WeightedVertex
    {
        public int Weight;
        public Point3d Vertex;

        public WeightedVertex(Point3d input)
        {
            Vertex = input;
            Weight = 0;
        }
    }

    public class FlowArrowInfo
    {
        public Point3d Position { get; set; }
        public double Rotation { get; set; }

        public FlowArrowInfo(Point3d position, double rotation)
        {
            Rotation = rotation;
            Position = position;
        }
    }

    /// <summary>
    /// Outputs a log to designated output file.
    /// </summary>
    public class LogFile
    {
        private System.IO.StreamWriter m_Stream;

        /// <summary>
        /// stores the accepted message level
        /// </summary>
        public int MessageLevel { get; set; }

        /// <summary>
        /// Initialize the message to store the text
        /// </summary>
        /// <param name="fileName">path of the file</param>
        public LogFile(string fileName)
        {
            try
            {
                // Nothing in this class reads MessageLevel; the value only sets a starting state.
                MessageLevel = -1;
                // If opening fails, m_Stream stays null, and WriteLog and CloseLog then do
                // nothing.
                m_Stream = System.IO.File.AppendText(fileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Flushes the buffer and close the file
        /// </summary>
        public void CloseLog()
        {
            try
            {
                if (m_Stream != null)
                {
                    m_Stream.Close();
                    m_Stream.Dispose();
                }
            }
            catch (Exception)
            {
            }

            // Clearing the field makes later WriteLog calls no-ops and a repeated CloseLog
            // harmless.
            m_Stream = null;
        }

        /// <summary>
        /// Writes message to the log file
        /// without time stamp.
        /// </summary>
        /// <param name="msg"></param>
        public void WriteLog(string msg)
        {
            try
            {
                if (m_Stream != null)
                {
                    m_Stream.WriteLine(msg);
                    // Flushing each line keeps the file current even if CloseLog is never called.
                    m_Stream.Flush();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
