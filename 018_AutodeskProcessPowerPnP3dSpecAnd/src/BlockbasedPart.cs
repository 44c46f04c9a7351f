/*
 * Represents one block inside a part family drawing, identified by a size record id that also
 * serves as the block name. BlockId looks that name up in the family's drawing each time it is
 * read, so the result always reflects the drawing's current block table.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class BlockbasedPart
    {
        private readonly BlockbasedPartFamily m_partFamily;
        private string m_sizeRecordId;

        public BlockbasedPart(BlockbasedPartFamily family,string sRecordId)
        {
            m_partFamily = family;
            m_sizeRecordId = sRecordId;
        }

        public BlockbasedPartFamily PartFamily { get { return m_partFamily; } }

        public string SizeRecordId { get { return m_sizeRecordId; } }


        public ObjectId BlockId
        {
            get
            {
                Database blkDatabase = m_partFamily.Drawing;
                string key = m_sizeRecordId.ToString();
                ObjectId blockId = ObjectId.Null;
                // Opens a read-only transaction that is disposed without a commit. If the block
                // table has no block with this name, the result stays ObjectId.Null.
                using (var trans = blkDatabase.TransactionManager.StartTransaction())
                {
                    var blkTable = trans.GetObject(blkDatabase.BlockTableId, OpenMode.ForRead)
                        as BlockTable;
                    if (blkTable != null && blkTable.Has(key))
                    {
                        blockId = blkTable[key];
                    }
                }
                return blockId;
            }
        }
    }
}
