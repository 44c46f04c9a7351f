/*
 * Keeps an in-memory list of FileNameFormat entries for the project part named "PnId". Initialize
 * replaces the list with the formats read from that project, and the Add/Remove methods edit it.
 * Edits touch only memory until SaveFileNameFormat runs. That method removes every stored format,
 * sorts the list by AddedIndex, then adds each entry in that order, so the list itself stays
 * sorted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class FileNameFormatDefinition
    {
        private List<FileNameFormat> m_format = new List<FileNameFormat>();

        public bool ClearAll()
        {
            this.FileNameFormat.Clear();

            return true;
        }

        /// <summary>
        /// Any exception from the project lookup or read is swallowed, so false means either no
        /// "PnId" part or a failure; the previous list is kept in both cases.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                Project project = PlantApplication.ProjectPart("PnId");

                if (project != null)
                {
                    m_format = project.GetFileFormatNames();

                    return true;
                }
            }
            catch{}

            return false;
        }

        public bool SaveFileNameFormat()
        {
            Project project = PlantApplication.ProjectPart("PnId");

            if (project == null)
            {
                return false;
            }

            // remove the formats previously created
            project.RemoveAllFileFormatNames();

            OrderFormatByAddedIndex();

            // adding the new file name format
            foreach (FileNameFormat format in m_format)
            {
                project.AddFileFormatEntry(format);
            }

            return true;
        }

        /// <summary>
        /// Ascending exchange sort in place: slot i is swapped with any later entry that has a
        /// smaller AddedIndex. Example: AddedIndex 2,0,1 becomes 0,2,1 after i=0 and 0,1,2 after
        /// i=1. Equal values are never swapped.
        /// </summary>
        private void OrderFormatByAddedIndex()
        {
            if (m_format == null)
            {
                return;
            }
            int totalCount = m_format.Count;
            for (int i = 0; i < totalCount; i++)
            {               
                for (int j = i + 1; j < totalCount; j++)
                {
                    if (m_format[i].AddedIndex > m_format[j].AddedIndex)
                    {
                        FileNameFormat format = m_format[i];
                        m_format[i] = m_format[j];
                        m_format[j] = format;
                    }
                }
            }
        }

        public List<FileNameFormat> FileNameFormat
        {
            get 
            {
                return m_format;
            }
        }


        /// <summary>
        /// Rejects the same object already in the list, or any entry whose Name matches exactly
        /// (ordinal, case-sensitive); accepted entries go to the end.
        /// </summary>
        public bool AddProperty(FileNameFormat property)
        {
            if (!m_format.Contains(property) && !IsDuplicatePropertyName(property))
            {
                // add it last
                m_format.Add(property);

                return true;
            }
            return false;
        }

        public bool IsDuplicatePropertyName(FileNameFormat property)
        {
            foreach (FileNameFormat format in m_format)
            {
                if (string.Compare(format.Name, property.Name, StringComparison.Ordinal) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Name duplicates are checked first; an index equal to Count appends, while a larger one
        /// returns false.
        /// </summary>
        public bool AddProperty(FileNameFormat property, int index)
        {
            if (IsDuplicatePropertyName(property))
            {
                return false;
            }

            if (!m_format.Contains(property) && m_format.Count >= index)
            {
                m_format.Insert(index, property);

                return true;
            }

            return false;
        }

        public bool RemoveProperty(FileNameFormat property)
        {
            if (m_format.Contains(property))
            {
                m_format.Remove(property);
                return true;
            }

            return false;
        }
    }
}
