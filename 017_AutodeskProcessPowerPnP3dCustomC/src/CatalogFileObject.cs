using System;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PartFamilyManager;
using Autodesk.ProcessPower.PnP3dPartsMap;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using PartsRepository = Autodesk.ProcessPower.PartsRepository.PartsRepository;
    /// <summary>
    /// Loaded catalog which can be part catalog or customer catalog
    /// Has a part catalog and its file name and any modified flag.
    /// If the part catalog is a customer catalog, it has an undo recorder for the catalog.
    /// </summary>
    public class CatalogFileObject : IDisposable
    {
        #region Private Fields

        private PipePartCatalog m_pipePartCatalog;
        private string m_filename;
        private bool m_bCatalogModified;
        private UndoRecorder m_undorecorder;

        #endregion

        #region Constructor

        public CatalogFileObject(PipePartCatalog part, string filename)
        {
            m_pipePartCatalog = part;
            m_bCatalogModified = false;
            m_filename = filename;
            // PartsRepository returns the catalog itself, so the recorder tracks the catalog
            // passed here. Replacing PipePartCatalog later does not rebind the recorder.
            m_undorecorder = new UndoRecorder(PartsRepository);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the undo recorder is disposed; the catalog is left as is.
        /// </summary>
        public virtual void Dispose()
        {
            m_undorecorder.Dispose();
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            return (m_pipePartCatalog).Name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Starts false. This class never sets it otherwise, so callers own keeping it current.
        /// </summary>
        public bool CatalogModified { get { return m_bCatalogModified; } set { m_bCatalogModified = value; } }
        public string FileName { get { return m_filename; } set { m_filename = value; } }
        public PartsRepository PartsRepository { get { return m_pipePartCatalog; } }
        public PipePartCatalog PipePartCatalog { get { return m_pipePartCatalog; } set { m_pipePartCatalog = value; } }
        public UndoRecorder UndoRecorder { get { return m_undorecorder; } }

        #endregion
    }
}
