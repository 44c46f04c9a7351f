/*
 * Records changes to a parts repository for undo. While recording, each OperationOccurred event
 * from the repository is wrapped in a PnPDatabaseOperation and handed to the base recorder, and
 * RevertOperation passes a stored buffer back to the repository. Recording starts in the
 * constructor, so the repository must be non-null there.
 */
using System;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class UndoRecorder : PnPUndoRecorder
    {
        PartsRepository.PartsRepository m_repository;

        public UndoRecorder(PartsRepository.PartsRepository rep)
            : base()
        {
            m_repository = rep;

            this.StartRecording();
        }

        public virtual void Dispose()
        {
            StopRecording();
            m_repository = null;
        }

        public PartsRepository.PartsRepository Repository
        {
            get { return m_repository; }
        }

        public override void StartRecording()
        {
            base.StartRecording();
            m_repository.OperationOccurred += new RepositoryOperationOccurredEventHandler(Repository_OperationOccurred);
        }

        public override void StopRecording()
        {
            base.StopRecording();
            // Removing with a new delegate instance works because delegates compare equal when
            // they point to the same method on the same object.
            m_repository.OperationOccurred -= new RepositoryOperationOccurredEventHandler(Repository_OperationOccurred);
        }

        public override void RevertOperation(byte[] opbuffer)
        {
            Repository.RevertOperation(opbuffer);
        }

        void Repository_OperationOccurred(object sender, RepositoryOperationOccurredEventArgs args)
        {
            PnPDatabaseOperation dbOp = new PnPDatabaseOperation(this, args.Buffer);
            WriteOperationOccurred(dbOp);
        }
    }
}
