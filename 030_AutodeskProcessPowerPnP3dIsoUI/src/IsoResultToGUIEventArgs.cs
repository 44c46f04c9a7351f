/*
 * Event data carrying the settings of an iso run and a thread id: stop or continue on errors,
 * quick iso, issuing drawings, iso type, DWF creation, output folder, cloud generation and
 * overwriting. Values are fixed in the constructor and exposed through read-only properties.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class IsoResultToGUIEventArgs : EventArgs
    {
        /// <summary>
        /// Backing fields, written only by the constructor.
        /// </summary>
        private bool m_bStopOnErr;
        private bool m_bRunWithErr;
        private bool m_bQuickIso;
        private bool m_bIssueDWGs;
        private string m_isoType;
        private bool m_bCreateDwf;
        private long m_threadId;
        private string m_outputdir;
        private bool m_bGeneratedOnCloud;
        private bool m_bOverwriteExiting;

        public bool bRunWithErr
        {
            get
            {
                return m_bRunWithErr;
            }
        }

        /// <summary>
        /// outputDir comes before threadId in the parameter list, although the fields are assigned
        /// in the other order, so positional callers must follow the parameter order. Each argument
        /// is stored without conversion and read back through the matching property.
        /// </summary>
        public IsoResultToGUIEventArgs(bool bStopOnErrors, bool bRunWithError, bool bIsQuickIso, bool bIssueDWGs, string isoType, bool bCreateDwf, string outputDir, long threadId, bool bGeneratedOnCloud, bool bOverwriteExiting)
        {
            m_bStopOnErr = bStopOnErrors;
            m_bRunWithErr = bRunWithError;
            m_bQuickIso = bIsQuickIso;
            m_bIssueDWGs = bIssueDWGs;
            m_isoType = isoType;
            m_bCreateDwf = bCreateDwf;
            m_threadId = threadId;
            m_outputdir = outputDir;
            m_bGeneratedOnCloud = bGeneratedOnCloud;
            m_bOverwriteExiting = bOverwriteExiting;
        }

        public bool bQuickIso
        {
            get
            {
                return m_bQuickIso;
            }
        }

        public bool bStopOnErr
        {
            get
            {
                return m_bStopOnErr;
            }
        }

        public bool bIssueDWGs
        {
            get
            {
                return m_bIssueDWGs;
            }
        }

        public string isoType
        {
            get
            {
                return m_isoType;
            }
        }

        public string outputDir
        {
            get
            {
                return m_outputdir;
            }
        }

        public bool bCreateDwf
        {
            get
            {
                return m_bCreateDwf;
            }
        }

        public long threadId
        {
            get
            {
                return m_threadId;
            }
        }

        public bool bGeneratedOnCloud
        {
            get
            {
                return m_bGeneratedOnCloud;
            }
        }

        public bool bOverwriteExiting
        {
            get
            {
                return m_bOverwriteExiting;
            }
        }
    }
}
