/*
 * Event plumbing for the import. PCFINEventManager wraps one multicast event that the commands,
 * windows and translator raise, and each handler runs synchronously on the raising thread. Each
 * PCFIN_EventArgs pairs an event type with an optional payload derived from RootEventArgsData.
 * PCFStatusData carries a file name and its stage, FileProgressData adds an overall progress
 * value, and StringData carries a single string.
 */
using System;

namespace PCFIn
{
    public class PCFINEventManager
    {
        public event PCFIN_EventHandler PCFIN_Event;

        /// <summary>
        /// Does nothing when no handler is subscribed; a null sender is allowed, as Commands passes
        /// one.
        /// </summary>
        public void RaiseEvent(object sender, PCFIN_EventArgs e)
        {
            if (PCFIN_Event != null)
            {
                PCFIN_Event(sender, e);
            }
        }

        /// <summary>
        /// Adding the same handler twice makes it run twice per event, and RemoveHandler removes
        /// one instance.
        /// </summary>
        public void AddHandler(PCFIN_EventHandler eh)
        {
            PCFIN_Event += eh;
        }

        public void RemoveHandler(PCFIN_EventHandler eh)
        {
            PCFIN_Event -= eh;
        }

        public Boolean BeCanceled { get; set; }

        public PCFINEventManager()
        {
            BeCanceled = false;
        }
    }

    public class PCFIN_EventArgs : EventArgs
    {
        private RootEventArgsData m_Data;
        private PCFINEventType m_EventType;

        public RootEventArgsData Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }

        public PCFINEventType EventType
        {
            get
            {
                return m_EventType;
            }
            set
            {
                m_EventType = value;
            }
        }

        /// <summary>
        /// Data may be null, as it is for eImportingCompleted raised in Commands.
        /// </summary>
        public PCFIN_EventArgs(PCFINEventType EventType, RootEventArgsData Data)
        {
            m_EventType = EventType;
            m_Data = Data;
        }
    }

    public class RootEventArgsData
    {
        public RootEventArgsData()
        {

        }
    }

    public class StringData : RootEventArgsData
    {
        private string m_StringData;
        public string String
        {
            get { return m_StringData; }
            set { m_StringData = value; }
        }

        public StringData(string StringData)
        {
            m_StringData = StringData;
        }
    }

    public class PCFStatusData : RootEventArgsData
    {
        private string m_FileName;
        private ProgressType m_FileProgress;
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public ProgressType FileProgress
        {
            get { return m_FileProgress; }
            set { m_FileProgress = value; }
        }

        public PCFStatusData(string fileName, ProgressType eProgress)
        {
            m_FileName = fileName;
            m_FileProgress = eProgress;
        }
    }

    public class FileProgressData : RootEventArgsData
    {
        private string m_FileName;
        private ProgressType m_FileProgress;
        private double m_wholeProgressValue;
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public ProgressType FileProgress
        {
            get { return m_FileProgress; }
            set { m_FileProgress = value; }
        }

        public double WholeProgressValue
        {
            get { return m_wholeProgressValue; }
            set { m_wholeProgressValue = value; }
        }

        public FileProgressData(string fileName, ProgressType eProgress, double wholeProgressValue)
        {
            m_FileName = fileName;
            m_FileProgress = eProgress;
            m_wholeProgressValue = wholeProgressValue;
        }
    }

    
}
