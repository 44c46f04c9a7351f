/*
 * Wraps one pipe part specification being edited with its file name, a modified flag, catalog file
 * references and an undo recorder bound to the specification. The modified state combines an
 * explicit flag with the specification database's own change check, and disposing the object
 * releases the undo recorder.
 */
using System;

using Autodesk.ProcessPower.PartsRepository;

using Autodesk.ProcessPower.PartsRepository.Specification;

using Autodesk.ProcessPower.PartsRepository.Catalog;



namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using PartsRepository = Autodesk.ProcessPower.PartsRepository.PartsRepository;
    public class SpecFileObject : IDisposable
    {
        private PipePartSpecification m_pipePartSpecification;
        private string m_filename;
        private bool m_bSpecModified;
        private UndoRecorder m_undorecorder;
        private EditorCatalogFileReferences m_CatalogFileReferences;

        public SpecFileObject(PipePartSpecification part, string filename)
        {
            this.m_pipePartSpecification = part;
            this.m_bSpecModified = false;
            this.m_filename = filename;
            // Must follow the specification assignment above, since PartsRepository reads that
            // field; the recorder stays tied to this specification even if PipePartSpecification
            // is later replaced.
            this.m_undorecorder = new UndoRecorder(this.PartsRepository);

            this.m_CatalogFileReferences = new EditorCatalogFileReferences();
        }

        virtual public void Dispose()
        {
            m_undorecorder.Dispose();
        }

        public override string ToString()
        {
            return this.m_pipePartSpecification.Name;
        }

        public bool SpecModified
        {
            // Setting false clears only the flag, so this still reports true while the database
            // has changes.
            get { return this.m_bSpecModified || this.m_pipePartSpecification.Database.HasChanges(); }
            set { this.m_bSpecModified = value; }
        }

        public string FileName
        {
            get { return this.m_filename; }
            set { this.m_filename = value; }
        }

        public EditorCatalogFileReferences CatalogFileReferences
        {
            get { return this.m_CatalogFileReferences; }
            set { this.m_CatalogFileReferences = value; }
        }

        public PartsRepository PartsRepository
        {
            // Returns the same specification object, exposed as its PartsRepository base type.
            get { return this.m_pipePartSpecification; }
        }

        public PipePartSpecification PipePartSpecification
        {
            get { return this.m_pipePartSpecification; }
            set { this.m_pipePartSpecification = value; }
        }

        public UndoRecorder UndoRecorder { get { return this.m_undorecorder; } }

    }
}
