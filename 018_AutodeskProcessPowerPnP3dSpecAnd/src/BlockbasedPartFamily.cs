/*
 * Wraps the drawing that stores the blocks of one part family, opening or creating it from a path
 * derived from the family id and the repository's name and version. The indexer reads parts by
 * block name and writes them by copying a block from another family's drawing. Accept saves the
 * drawing back to that path, and Dispose releases it. Dispose does not save, so changes persist
 * only if Accept is called first.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dContentMgd;
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{

    public class BlockbasedPartFamily : IDisposable
    {
        private PartsRepository.PartsRepository m_repository;
        private Database m_dwg;
        private string m_path;
        private string m_guid;


        /// <summary>
        /// An empty resolved path throws. An existing file is opened for shared reading, unless
        /// bCreate asks for a new drawing, in which case it throws. A missing file yields an empty
        /// in-memory drawing only when bCreate is true; otherwise it throws FileNotFoundException.
        /// </summary>
        public BlockbasedPartFamily(PartsRepository.PartsRepository rep, string guid, bool bCreate=false)
        {
            m_repository = rep;
            m_guid = guid;

            PnP3dContentConfig PLCfg = PnP3dContentConfig.GetInstance();
            // The id is upper-cased before the lookup, so callers that differ only in letter case
            // pass the same key to the config.
            m_path = PLCfg.getBlkContentDWGPath(guid.ToUpper(), rep.Name, rep.Version,false);
            if (string.IsNullOrEmpty(m_path))
            {
                throw new DirectoryNotFoundException("Directory of family drawing not found");
            }
            else if (File.Exists(m_path))
            {
                if (bCreate)
                {
                    throw new SystemException("Drawing already exists");
                }
                // Built without a default drawing, because ReadDwgFile fills it from the file.
                m_dwg = new Database(false, false);
                m_dwg.ReadDwgFile(m_path, FileOpenMode.OpenForReadAndAllShare, false, string.Empty);
            }
            else
            {
                if (bCreate)
                {
                    // Passing true builds a default drawing with standard tables, which provides
                    // the block table that the indexer and the clone need.
                    m_dwg = new Database(true, false);
                }
                else
                {
                    throw new FileNotFoundException("Part family drawing not found", m_path);
                }
            }
        }

        public PartsRepository.PartsRepository Repository { get { return m_repository; } }

        public Database Drawing { get { return m_dwg; } }

        public string PartFamilyID { get { return m_guid; } }

        /// <summary>
        /// The getter returns a new part only after confirming that a block named guid exists, and
        /// throws KeyNotFoundException otherwise. The setter copies value's block from its own
        /// family drawing into this one and renames the copy to guid.
        /// </summary>
        public BlockbasedPart this[string guid]
        {
            get
            {
                using (Transaction tr = m_dwg.TransactionManager.StartTransaction())
                {
                    BlockTable btb = tr.GetObject(m_dwg.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (btb != null && btb.Has(guid))
                    {
                        return new BlockbasedPart(this, guid);
                    }
                }
                throw new KeyNotFoundException("No such block");
            }
            set
            {
                ObjectId blockId = value.BlockId;
                ObjectId clonedId;

                using (Transaction tr = m_dwg.TransactionManager.StartTransaction())
                {
                    using (var oids = new ObjectIdCollection())
                    {
                        oids.Add(blockId);
                        using (var imap = new IdMapping())
                        {
                            // Undo recording is switched off only around the clone and switched
                            // back on immediately afterwards.
                            m_dwg.DisableUndoRecording(true);
                            // MangleName gives the copy a generated name if a block with the same
                            // name already exists here; the rename below then sets the final name.
                            value.PartFamily.Drawing.WblockCloneObjects(oids, m_dwg.BlockTableId, imap,
                                                                DuplicateRecordCloning.MangleName, false);
                            m_dwg.DisableUndoRecording(false);
                            clonedId = ObjectId.Null;
                            if (imap.Contains(blockId))
                                clonedId = imap.Lookup(blockId).Value;
                        }
                    }
                    // If there is no mapping entry or the id is invalid, nothing was cloned, so
                    // the rename is never attempted.
                    if (clonedId.IsNull || !clonedId.IsValid)
                    {
                        throw new SystemException("can't create block");
                    }
                    BlockTableRecord btr = tr.GetObject(clonedId, OpenMode.ForWrite) as BlockTableRecord;
                    btr.Name = guid;
                    // Without Commit, the rename would be discarded when the transaction is
                    // disposed.
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// An existing file is saved in place and keeps its original DWG version. A new drawing is
        /// saved in the current version, after its folder is created if needed.
        /// </summary>
        public void Accept()
        {
            if (File.Exists(m_path))
            {
                // Reading everything in releases the shared file handle so the file can be written.
                m_dwg.CloseInput(true);
                m_dwg.SaveAs(m_path, m_dwg.OriginalFileVersion);
            }
            else
            {
                string folderPath = Path.GetDirectoryName(m_path);
                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);

                m_dwg.SaveAs(m_path, DwgVersion.Current);
            }
        }

        public void Dispose()
        {
            // Only the in-memory drawing is released; nothing is written to disk here.
            if (m_dwg != null)
                m_dwg.Dispose();
        }
    }
}
